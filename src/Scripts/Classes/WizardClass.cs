/*
 * Runs a wizard player's attacks. Holding the left mouse button grows a fireball parented to this
 * object and releasing fires it; right click spends 20 charge on a lightning wall, and E spends 60
 * charge to teleport to mousePos when a Floor collider lies there. Only the owner reads input.
 * Charging and shooting are relayed through server RPCs to the other clients, which run the same
 * Charge logic on their own copy and mark the released fireball as FakeBullet. Charge, Shoot and
 * ShootClientRpc share chargable, curentChargeTime and charging, so Charge must create the
 * fireball before either shot path detaches it. InitClass writes this class's stats and sprites
 * onto the parent player.
 */
using UnityEngine;
using Unity.Netcode;

public class WizardClass : NetworkBehaviour
{
    public GameObject fireball;
    public GameObject lightningWall;
    public AudioClip shotAudio;
    public Vector2 rotationG;
    /// <summary>
    /// The fireball being charged. It is set by the first Charge call and cleared when a shot
    /// releases it.
    /// </summary>
    private GameObject chargable;
    public Vector3 mousePos;
    private float curentSpecialAttackTime;
    private float curentChargeTime;
    public float specialDamage;
    public bool charging;
    private Vector3 originalScale;
    private PlayerLogic playerLogic;
    [SerializeField] private Sprite wandTexture;
    [SerializeField] private Sprite wizard;
    [SerializeField] protected float ChargeCooldown = 1f;
    [SerializeField] protected float SpecialAttackCooldown = 0.4f;
    public float startDamage = 20f;
    public float baseDamage = 20f;
    public float maxCharge = 1f;
    public float sizeModifier = 1f;

    void Start()
    {
        // Components are read from the parent, so this object must sit under the player object
        // that carries PlayerLogic.
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
    }

    public void InitClass()
    {
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
        playerLogic.AggroRange = 0f;
        transform.parent.GetComponent<PlayerMovement>().baseSpeed = 7f;
        transform.parent.GetComponent<PlayerDamagable>().baseDamageResist = 0f;
        transform.parent.GetComponent<SpriteRenderer>().sprite = wizard;
        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().sprite = wandTexture;
        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().size = new Vector2(0.4f, 1f);
        playerLogic.weaponTexture.transform.localScale = new Vector3(1.171253f, 0.4613729f, 0.09900705f);
    }
    void Shoot()
    {
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(shotAudio, 0.04f);
        chargable.transform.parent = null;
        chargable.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 15f;
        // Damage scales with hold time: with startDamage 20 and 0.5 s charged, the fireball deals
        // 10.
        chargable.GetComponent<Fireball>().damage = startDamage * curentChargeTime;
        chargable.GetComponent<Fireball>().charging = false;
        // The collider stays off while the fireball grows in front of the player and is only
        // turned on at release.
        chargable.GetComponent<Collider2D>().enabled = true;
        chargable = null;
        curentChargeTime = 0f;
        charging = false;
        ShootServerRpc(rotationG);
    }

    void SpecialAttack()
    {
        // The cooldown and at least 20 charge are both checked before anything is consumed.
        if (curentSpecialAttackTime < SpecialAttackCooldown) { return; }
        if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 20) { return; }
        curentSpecialAttackTime = 0;
        transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(20);
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(shotAudio, 0.04f);
        // Spawned one unit ahead along the aim direction and moving at the same speed as a
        // fireball.
        GameObject specAtk = Instantiate(lightningWall, (Vector2)transform.position + (rotationG.normalized), transform.rotation);
        specAtk.GetComponent<LightningWall>().damage = specialDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
        specAtk.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 15f;
    }

    [ServerRpc]
    void ChargeServerRpc(Vector2 rotationG, ServerRpcParams serverRpcParams = default)
    {
        // The sender's id is forwarded so that the owner, which already ran Charge locally, skips
        // the echo.
        ChargeClientRpc(rotationG, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void ChargeClientRpc(Vector2 rotationG, ulong id)
    {
        if (NetworkManager.LocalClientId == id) { return; }
        Charge(rotationG);
    }

    void Charge(Vector2 rotationG)
    {
        this.rotationG = rotationG;
        // A fireball is only created on the first call of a charge; later calls only add time and
        // rescale it.
        if (!charging)
        {
            chargable = Instantiate(fireball, (Vector2)transform.position + (rotationG.normalized), transform.rotation, transform);
            chargable.GetComponent<Fireball>().charging = true;
            chargable.GetComponent<Collider2D>().enabled = false;
            originalScale = chargable.transform.localScale;
        }
        charging = true;
        // Time stops accumulating once it reaches maxCharge, so the last frame can overshoot it by
        // at most one deltaTime.
        if (curentChargeTime < maxCharge)
        {
            curentChargeTime += Time.deltaTime;
        }
        if (chargable != null)
        {
            // Each axis grows by curentChargeTime * sizeModifier: at 0.5 s with modifier 1, x and
            // y become 1.5 times their original size.
            chargable.transform.localScale = new Vector3(originalScale.x + originalScale.x * curentChargeTime * sizeModifier, originalScale.y + originalScale.y * curentChargeTime * sizeModifier, originalScale.y); //chargable fireball becomes larger
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void ShootServerRpc(Vector2 rotationG, ServerRpcParams serverRpcParams = default)
    {
        ShootClientRpc(rotationG, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void ShootClientRpc(Vector2 rotationG, ulong id)
    {
        if (NetworkManager.LocalClientId == id) { return; }
        AudioSource.PlayClipAtPoint(shotAudio, this.transform.position, 0.15f);
        // Mirrors Shoot on a remote copy, using that copy's own charge time for damage, and flags
        // the projectile as FakeBullet.
        chargable.transform.parent = null;
        chargable.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 15f;
        chargable.GetComponent<Fireball>().damage = startDamage * curentChargeTime;
        chargable.GetComponent<Fireball>().charging = false;
        chargable.GetComponent<Collider2D>().enabled = true;
        chargable.GetComponent<Fireball>().FakeBullet = true;
        chargable = null;
        curentChargeTime = 0f;
        charging = false;
    }

    void Teleport()
    {
        if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 60) { return; }
        bool clickInWall = false;
        RaycastHit2D[] hits;
        // A zero-direction cast with a tiny radius acts as a point test at mousePos; the flag
        // becomes true when any hit carries the Floor tag.
        hits = Physics2D.CircleCastAll(mousePos, 0.01f, Vector2.zero);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.tag == "Floor")
            {
                clickInWall = true;
            }
        }
        if (clickInWall == true)
        {
            // Only x and y move to the cursor; the parent keeps its own z.
            transform.parent.position = new Vector3(mousePos.x, mousePos.y, transform.parent.position.z);
            transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(60);
        }
    }
    void FixedUpdate()
    {
        // Recomputed every physics step, so a change to damageBoost applies to the next fireball.
        startDamage = baseDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
    }
    void Update()
    {
        if (!IsOwner) { return; }
        curentSpecialAttackTime += Time.deltaTime;

        // Aim follows this object's up vector.
        rotationG = transform.up;

        if (Input.GetMouseButton(0))
        {
            Charge(rotationG);
            ChargeServerRpc(rotationG);
        }
        else if (charging == true)
        {
            // After the button is released, a short charge keeps growing until it reaches
            // ChargeCooldown and then fires on its own.
            if (curentChargeTime < ChargeCooldown)
            {
                Charge(rotationG);
                ChargeServerRpc(rotationG);
            }
            else
            {
                Shoot();
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing fires at once only when the charge time already exceeds ChargeCooldown.
            if (curentChargeTime > ChargeCooldown)
            {
                Shoot();
            }
        }
        else if (Input.GetMouseButtonDown(1))
        {
            SpecialAttack();
        }
        else if (Input.GetKeyDown("e"))
        {
            Teleport();
        }
    }
}
