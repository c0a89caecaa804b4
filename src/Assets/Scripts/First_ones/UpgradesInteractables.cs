/*
 * Stat pickup. When the owning player (layer 6) touches it, it plays a sound and adds its deltas
 * to that player's boosts on that client. It then asks the server to despawn it and destroys the
 * local copy 0.1 s later.
 */
using UnityEngine;
using Unity.Netcode;

public class UpgradesInteractables : NetworkBehaviour
{
    [SerializeField] private AudioClip clip;

    [SerializeField] private float speed;
    [SerializeField] private float damage;
    [SerializeField] private float damageResist;
    [SerializeField] private float rechargeRate;

    /// <summary>
    /// RequireOwnership false lets any client request the despawn, not only the pickup's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)] void PickServerRpc() {
        NetworkObject.Despawn(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        if(collider.gameObject.layer != 6) {
            return;
        }
        // Layer 6 colliders are expected to carry PlayerLogic.
        PlayerLogic player = collider.gameObject.GetComponent<PlayerLogic>();
        if(player.IsOwner) {
            AudioSource.PlayClipAtPoint(clip, gameObject.transform.position, 1.0f);
            player.damageBoost = player.damageBoost + damage;
            player.speedBoost = player.speedBoost + speed;
            player.resistBoost = player.resistBoost + damageResist;
            player.rechargeRateBoost = player.rechargeRateBoost + rechargeRate;
            PickServerRpc();
            Destroy(gameObject, 0.1f);
        }

        
    }
}
