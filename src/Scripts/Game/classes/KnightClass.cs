/*
 * Sets up and runs the knight player class in a networked game. InitClass writes the parent
 * player's range, speed, resistance, sprite and sword setup. On the owning client, Update reads
 * input: the right button holds a shield, the left attacks on a cooldown, and E fires a
 * charge-costing stun zone. Each action takes effect locally first, then goes through a server RPC
 * that relays it to all clients; every client except the sender replays the sound or shield state.
 * FixedUpdate keeps the sword's damage in step with the player's damage boost.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class KnightClass : NetworkBehaviour
{
    /// <summary>
    /// Compared against curentAttackTime, which Update adds frame time to on the owner.
    /// </summary>
    [SerializeField]
    protected float attackCooldown = 0.4f;

    public float baseDamage = 34f;
    /// <summary>
    /// Overwritten every FixedUpdate from baseDamage times the player's damageBoost, so setting it
    /// directly has no lasting effect.
    /// </summary>
    public float damage = 34f;

    public GameObject shield;

    [SerializeField]
    private Sprite knight;

    [SerializeField]
    private Sprite knifeTexture;
    public AudioClip attackAudio;
    private float curentAttackTime;
    public Animator anim;
    public AudioClip shieldAudio;
    private PlayerLogic playerLogic;

    public AudioClip stunAudio;

    private void Start()
    {
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
    }

    public void InitClass()
    {
        // Fetched again here so InitClass works whether or not Start has already run.
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
        playerLogic.AggroRange = 4f;
        transform.parent.GetComponent<PlayerMovement>().baseSpeed = 6f;
        transform.parent.GetComponent<PlayerDamagable>().baseDamageResist = 0.4f;

        transform.parent.GetComponent<SpriteRenderer>().sprite = knight;

        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().sprite =
            knifeTexture;

        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().size =
            new Vector2(.3f, 2f);

        playerLogic.weaponTexture.transform.localScale =
            new Vector3(1.171253f, 0.4613729f, 0.09900705f);
        playerLogic.weaponTexture.GetComponent<SwordScript>().isDagger = false;
        // Only an initial value; FixedUpdate keeps the sword's damage current after this.
        playerLogic.weaponTexture.GetComponent<SwordScript>().damage = damage;
    }

    [ServerRpc(RequireOwnership = false)]
    private void AttackServerRpc(ServerRpcParams serverRpcParams = default)
    {
        // Passes the sender's id on so each client can tell whether it made the attack.
        AttackClientRpc(serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void AttackClientRpc(ulong clientId)
    {
        // The sender already played its own sound in Attack, so it skips here to avoid hearing it
        // twice.
        if (NetworkManager.LocalClientId == clientId)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(
            attackAudio, transform.position, 0.25f);
    }

    public void Attack()
    {
        // With a 0.4 s cooldown, holding the left button attacks once the elapsed time passes 0.4
        // s, then the timer restarts from zero.
        if (curentAttackTime > attackCooldown)
        {
            GameObject
                .Find("Main Camera")
                .GetComponent<AudioSource>()
                .PlayOneShot(attackAudio, 0.09f);
            // Update clears this flag at the start of each owner frame, so it stays true for about
            // one frame.
            anim.SetBool("IsAttacking", true);
            curentAttackTime = 0f;

            AttackServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void ShieldServerRpc(bool state,
                                 ServerRpcParams serverRpcParams = default)
    {
        ShieldClientRpc(state, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void ShieldClientRpc(bool state, ulong id)
    {
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }

        // Other clients apply the same state so their copy shows the shield and its physics.
        Shield(state);
    }

    private void Shield(bool state)
    {
        // On sets resistance to 0.5, and mass 100 with drag 30 nearly pins the body. Off sets
        // fixed values of 0.2, 2 and 0 rather than restoring earlier ones.
        if (state)
        {
            transform.parent.GetComponent<PlayerDamagable>().damageResist = 0.5f;
            AudioSource.PlayClipAtPoint(
                shieldAudio, transform.position, 1f);
            transform.parent.GetComponent<PlayerLogic>().discharge = true;
            shield.SetActive(true);
            transform.parent
                .GetComponent<Rigidbody2D>()
                .mass = 100;
            transform.parent
                .GetComponent<Rigidbody2D>()
                .drag = 30;
        } else
        {
            transform.parent.GetComponent<PlayerDamagable>().damageResist = 0.2f;
            transform.parent.GetComponent<PlayerLogic>().discharge = false;
            shield.SetActive(false);
            transform.parent
                .GetComponent<Rigidbody2D>()
                .mass = 2;
            transform.parent
                .GetComponent<Rigidbody2D>()
                .drag = 0;
        }
    }

    /// <summary>
    /// Without RequireOwnership = false, Netcode accepts this RPC only from the object's owner.
    /// </summary>
    [ServerRpc]
    private void StunServerRpc(ServerRpcParams serverRpcParams = default)
    {
        StunClientRpc(serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void StunClientRpc(ulong id)
    {
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(
            stunAudio, transform.position, 1f);
    }

    private void StunZone()
    {
        // Needs at least 80 charge, so 79.9 does nothing and costs nothing.
        if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 80f)
        {
            return;
        }
        transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(80f);

        // A zero direction makes this an overlap test of radius 4 around the knight.
        RaycastHit2D[] hits =
            Physics2D
                .CircleCastAll(gameObject.transform.position,
                               4f,
                               Vector2.zero);

        for (int i = 0; i < hits.Length; i++)
        {
            // Skips the knight's own player object so the stun never hits its caster.
            if (hits[i].collider.gameObject.tag ==
                "Damagable" &&
                hits[i].collider.gameObject.transform !=
                transform.parent)
            {
                hits[i]
                    .collider
                    .GetComponent<Damagable>()
                    .Damage(0, 4, true);
            }
        }
        GameObject
            .Find("Main Camera")
            .GetComponent<AudioSource>()
            .PlayOneShot(stunAudio, 1f);
        StunServerRpc();
    }

    private void FixedUpdate()
    {
        // For example, a base of 34 with a boost of 1.5 gives 51.
        damage =
            baseDamage *
            transform.parent.GetComponent<PlayerLogic>().damageBoost;

        playerLogic.weaponTexture.GetComponent<SwordScript>().damage = damage;
    }

    // Update is called once per frame
    private void Update()
    {
        if (IsOwner)
        {
            anim.SetBool("IsAttacking", false);
            curentAttackTime += Time.deltaTime;
            // The off branch wins when charge is zero or below, so it runs and sends an RPC on
            // every such frame, even while the right button is held.
            if (Input.GetMouseButtonUp(1) ||
                transform
                    .parent
                    .GetComponent<PlayerLogic>()
                    .currentCharge <=
                0)
            {
                ShieldServerRpc(false);
                Shield(false);
            } else if (Input.GetMouseButtonDown(1))
            {
                Shield(true);
                ShieldServerRpc(true);
            }

            if (Input.GetMouseButton(0))
            {
                Attack();
            }
            if (Input.GetKeyDown("e"))
            {
                StunZone();
            }
        }
    }
}
