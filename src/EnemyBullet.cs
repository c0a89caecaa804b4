/*
 * Enemy projectile that passes through layers 7, 9 and 11 and the floor, is removed on anything
 * else, and damages a player only from that player's owning client.
 */
using UnityEngine;
using Unity.Netcode;

public class EnemyBullet : MonoBehaviour
{

    public float damage = 4;
    public bool FakeBullet;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.layer == 11)
        {
            return;
        }
        if (collider.gameObject.layer == 8)
        {
            Destroy(gameObject);
        }
        if (collider.gameObject.layer == 9)
        {
            return;
        }
        if (collider.gameObject.layer == 7)
        {
            return;
        }
        if (collider.gameObject.tag == "Floor")
        {
            return;
        }
        // A fake bullet still disappears on hitting a player but deals no damage.
        if (!FakeBullet && collider.gameObject.layer == 6 && collider.GetComponent<PlayerLogic>().IsOwner)
        {
            collider.gameObject.GetComponent<PlayerDamagable>().DamageServerRpc(damage);
        }
        Destroy(gameObject);
    }
}
