/*
 * Runs the rogue class on a networked player object whose parent carries PlayerLogic,
 * PlayerMovement, PlayerDamagable and a SpriteRenderer. InitClass writes the class's stats and
 * weapon look into those components. Update, on the owning client only, turns mouse and E key
 * input into melee attacks, dagger throws that cost charge, and a stealth toggle. Attacks and
 * throws play their sound locally, then go through a server RPC that relays to every client, and
 * each client RPC skips the sender so only other players get the copy. FixedUpdate recomputes
 * damage from the parent's damageBoost on every physics step.
 */
using Unity.Netcode;
using UnityEngine;

public class RogueClass : NetworkBehaviour
{
    [SerializeField] protected float attackCooldown = 0.4f;
    [SerializeField] protected float shootCooldown = 0.7f;

    public AudioClip attackAudio;
    public AudioClip throwAudio;
    public float baseDamage = 10f;
    public float specialDamage = 20f;
    public float damage = 10f;

    private float curentAttackTime;


    [SerializeField]
    private GameObject throwingDagger;
    public Animator anim;
    public Vector2 rotationG;

    [SerializeField]
    private Sprite rogue;
    [SerializeField]
    private Sprite daggerTexture;

    private PlayerLogic playerLogic;

    private float curentShootTime;
    private void Start()
    {
        // The parent lookup requires this object to be a child of the player object.
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
    }

    public void InitClass()
    {
        // InitClass fetches PlayerLogic again, so it works even if it is called before Start has
        // run.
        playerLogic = transform.parent.GetComponent<PlayerLogic>();

        playerLogic.AggroRange = -1f;
        transform.parent.GetComponent<PlayerMovement>().baseSpeed = 8.5f;
        transform.parent.GetComponent<PlayerDamagable>().baseDamageResist = 0.2f;
        transform.parent.GetComponent<SpriteRenderer>().sprite = rogue;

        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().sprite = daggerTexture;
        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().size = new Vector2(0.3f, 2f);
        playerLogic.weaponTexture.transform.localScale = new Vector3(0.69f, 0.2718005f, 0.0583262f);
        playerLogic.weaponTexture.GetComponent<SwordScript>().isDagger = true;
        playerLogic.weaponTexture.GetComponent<SwordScript>().damage = 10f;
    }
    private void Shoot()
    {
        // Both checks must pass, and only then are 20 charge consumed. For example, with 25 charge
        // one throw leaves 5, and the next throw is refused even after the cooldown.
        if (curentShootTime < shootCooldown)
        {
            return;
        }
        if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 20f)
		{
            return;
		}
        transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(20f);
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(throwAudio, 0.07f);
        curentShootTime = 0;

        // The dagger spawns one unit ahead along the aim direction and flies at 12 units per
        // second.
        var dagger = Instantiate(throwingDagger, (Vector2)transform.position + rotationG.normalized, transform.rotation);
        dagger.GetComponent<ThrowingDagger>().damage = damage;
        // Only specialDamage is scaled by damageBoost here, because damage was already scaled in
        // FixedUpdate.
        dagger.GetComponent<ThrowingDagger>().specialDamage = specialDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
        dagger.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12;
        ShootServerRpc(rotationG);
    }

    [ServerRpc(RequireOwnership = false)]
	private void ShootServerRpc(Vector2 rotationG, ServerRpcParams serverRpcParams = default)
	{
        ShootClientRpc(rotationG, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void ShootClientRpc(Vector2 rotationG, ulong id)
    {
        // The sender already spawned its own dagger in Shoot, so it skips the copy.
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(throwAudio, transform.position, 0.25f);
        var dagger = Instantiate(throwingDagger, (Vector2)transform.position + rotationG.normalized, transform.rotation);
        // Remote copies are marked FakeBullet and get no damage values, unlike the dagger the
        // shooter spawns.
        dagger.GetComponent<ThrowingDagger>().FakeBullet = true;
        dagger.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12;
        
    }

    [ServerRpc(RequireOwnership = false)]
    private void AttackServerRpc(ServerRpcParams serverRpcParams = default)
    {
        AttackClientRpc(serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void AttackClientRpc(ulong clientId)
    {
        if (NetworkManager.LocalClientId == clientId)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(attackAudio, transform.position, 0.25f);
    }

    public void Attack()
    {
        // The comparison is strict and the timer restarts at zero. With a cooldown of 0.4, the
        // next attack needs more than 0.4 seconds of accumulated frame time.
        if (curentAttackTime > attackCooldown)
        {
            GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(attackAudio, 0.09f);
            anim.SetBool("daggerAttacking", true);
            curentAttackTime = 0f;
            AttackServerRpc();
        }
    }

    /// <summary>
    /// This RPC uses the default ownership rule, so only the owner may call it. It sets stealth on
    /// the server, then tints the player sprite half transparent on every client.
    /// </summary>
    [ServerRpc]
    private void StealthServerRpc(bool state)
	{
        transform.parent.GetComponent<PlayerLogic>().stealth = state;
        StealthClientRpc(state);
        
    }

    [ClientRpc]
    private void StealthClientRpc(bool state)
	{
        if (state)
            transform.parent.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        else transform.parent.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
	}

    private void FixedUpdate()
    {
        // For example, baseDamage 10 and damageBoost 1.5 give a damage of 15 for both the dagger
        // throw and the melee weapon.
        damage = baseDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
        playerLogic.weaponTexture.GetComponent<SwordScript>().damage = damage;
    }
    // Update is called once per frame
    private void Update()
    {
        if (IsOwner)
        {

            // The aim follows the object's up vector rather than the cursor position.
            rotationG = transform.up;
            curentShootTime += Time.deltaTime;




            // The flag is cleared every frame before Attack may set it, so it stays true for at
            // most one frame per attack.
            anim.SetBool("daggerAttacking", false);
            curentAttackTime += Time.deltaTime;
            if (Input.GetMouseButton(1))
            {
                Shoot();
            }


            if (Input.GetMouseButton(0))
            {
                Attack();
            }

            // The two E branches return early, so the zero-charge branch below only runs on frames
            // where stealth did not toggle.
            if (Input.GetKeyDown("e") && transform.parent.GetComponent<PlayerLogic>().currentCharge > 0f && transform.parent.GetComponent<PlayerLogic>().stealth == false)
            {
                transform.parent.GetComponent<PlayerLogic>().discharge = true;
                StealthServerRpc(true);
                transform.parent.GetComponent<PlayerLogic>().stealth = true;
                
                return;
            }
            else if (Input.GetKeyDown("e") && transform.parent.GetComponent<PlayerLogic>().stealth == true)
            {
                transform.parent.GetComponent<PlayerLogic>().discharge = false;
                StealthServerRpc(false);
                transform.parent.GetComponent<PlayerLogic>().stealth = false;
                
                return;
            }
            else if (transform.parent.GetComponent<PlayerLogic>().currentCharge <= 0f)
            {
                // This branch runs every frame while charge is at or below zero, and each time it
                // clears discharge and sends stealth off.
                transform.parent.GetComponent<PlayerLogic>().discharge = false;
                StealthServerRpc(false);
                transform.parent.GetComponent<PlayerLogic>().stealth = false;
                
            }
        }



    }

}
