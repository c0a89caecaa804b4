/*
 * Drives a ranged player class on the owning client: Update reads mouse and key input each frame,
 * and the Shoot, TriplleShot and AoeZone actions spawn real projectiles or zones locally. Each
 * action then sends a server RPC that relays the shot to every client with the sender's id.
 * Receiving clients other than the sender spawn copies marked FakeBullet or fake, with no damage
 * assigned. Both bullet actions share one cooldown timer, and charge on the parent PlayerLogic
 * gates the triple shot and the zone. FixedUpdate keeps damage in step with the parent's
 * damageBoost.
 */
using Unity.Netcode;
using UnityEngine;

public class RangerClass : NetworkBehaviour
{

    [SerializeField]
    private Sprite ranger;
    [SerializeField]
    private Sprite rifleTexture;

    public GameObject bullet;
    public AudioClip shotAudio;
    public AudioClip hardShotAudio;
    public AudioClip barrageAudio;
    public GameObject aoeZone;
    public float baseDamage = 20f;
    public float specialDamage = 50f;
    /// <summary>
    /// Overwritten every FixedUpdate with baseDamage times damageBoost, so a value set here or in
    /// the Inspector does not last.
    /// </summary>
    public float damage = 20f;
    [SerializeField]
    protected float shootCooldown = 0.25f;
    /// <summary>
    /// Aim direction, copied from transform.up each owner frame and sent in RPCs, so remote copies
    /// fly in the shooter's direction.
    /// </summary>
    public Vector2 rotationG;
    /// <summary>
    /// Only read by AoeZone as the zone's target, and this file never writes it.
    /// </summary>
    public Vector3 mousePos;
    private PlayerLogic playerLogic;
    /// <summary>
    /// Seconds since the last shot, shared by Shoot and TriplleShot, so firing either one delays
    /// both.
    /// </summary>
    private float curentShootTime = 0f;

    void Start()
    {
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
    }

    /// <summary>
    /// Expects the parent object to carry PlayerLogic, PlayerMovement, PlayerDamagable and a
    /// SpriteRenderer, and PlayerLogic.weaponTexture to have a SpriteRenderer. It overwrites their
    /// stats and sprites with this class's values.
    /// </summary>
    public void InitClass()
    {
        playerLogic = transform.parent.GetComponent<PlayerLogic>();
        playerLogic.AggroRange = 0f;
        transform.parent.GetComponent<PlayerMovement>().baseSpeed = 8f;
        transform.parent.GetComponent<PlayerDamagable>().baseDamageResist = 0.1f;
        transform.parent.GetComponent<SpriteRenderer>().sprite = this.ranger;
        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().sprite = this.rifleTexture;
        playerLogic.weaponTexture.GetComponent<SpriteRenderer>().size = new Vector2(0.4f,1f);
        playerLogic.weaponTexture.transform.localScale = new Vector3(1.171253f, 0.4613729f, 0.09900705f);
    }

    private void Shoot()
    {
        if (curentShootTime < shootCooldown)
        {
            return;
        }
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(shotAudio, 0.07f);
        curentShootTime = 0;
        // Spawns one unit ahead of the player along the aim, so the bullet starts clear of the
        // shooter.
        GameObject tempBullet = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, this.transform.rotation);
        tempBullet.GetComponent<Bullet>().damage = this.damage;
        tempBullet.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12f;
        // Sent after the local bullet already exists, so the shooter sees the shot at once and
        // other players see it after the round trip.
        ShootServerRpc(rotationG);
    }

    [ServerRpc(RequireOwnership = false)]
    private void ShootServerRpc(Vector2 rotationG, ServerRpcParams serverRpcParams = default)
    {
        // Forwards the sender's client id so the ClientRpc can skip the client that already
        // spawned the real bullet.
        ShootClientRpc(rotationG, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void ShootClientRpc(Vector2 rotationG, ulong id)
    {
        // The sender already made its own real bullet, so it returns here and does not spawn a
        // duplicate.
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(shotAudio, transform.position, 0.25f);
        GameObject tempBullet = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, this.transform.rotation);
        // Copies get no damage value and are flagged FakeBullet, which leaves the damaging bullet
        // only on the shooting client.
        tempBullet.GetComponent<Bullet>().FakeBullet = true;
        tempBullet.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12f;
    }

    [ServerRpc(RequireOwnership = false)]
    private void TriplleShootServerRpc(Vector2 rotationG, Quaternion rotation, ServerRpcParams serverRpcParams = default)
    {
        TriplleShootClientRpc(rotationG, rotation, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void TriplleShootClientRpc(Vector2 rotationG, Quaternion rotation, ulong id)
    {
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(hardShotAudio, transform.position, 0.1f);
        curentShootTime = 0;
        var v = rotationG.normalized;
    
        // Same fixed rotation as in TriplleShot. The matrix is not exactly unit length (0.965² +
        // 0.25² ≈ 0.994), which is why the results are normalized before scaling.
        var v1 = new Vector2(0.965f*v.x-0.25f*v.y, 0.25f*v.x+0.965f*v.y);
        var v2 = new Vector2(0.965f*v.x+0.25f*v.y, 0.965f*v.y-0.25f*v.x);

        GameObject tempBullet = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, rotation);
        tempBullet.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12f;

        GameObject tempBullet2 = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, rotation);
        tempBullet2.GetComponent<Rigidbody2D>().velocity = v1.normalized * 12f;

        GameObject tempBullet3 = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, rotation);
        tempBullet3.GetComponent<Rigidbody2D>().velocity = v2.normalized * 12f;

        tempBullet.GetComponent<Bullet>().FakeBullet = true;
        tempBullet2.GetComponent<Bullet>().FakeBullet = true;
        tempBullet3.GetComponent<Bullet>().FakeBullet = true;
    }

    private void TriplleShot()
    {
        if (curentShootTime < shootCooldown)
        {
            return;
        }
        else if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 10)
        {
            return;
        }
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(hardShotAudio, 0.1f);
        curentShootTime = 0;

        transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(10);
        var v = rotationG.normalized;
        
        // Rotates the aim by about ±14.5° (sin ≈ 0.25). For example, v = (0, 1) gives v1 = (-0.25,
        // 0.965), turned counterclockwise, and v2 = (0.25, 0.965), turned clockwise.
        var v1 = new Vector2(0.965f*v.x-0.25f*v.y, 0.25f*v.x+0.965f*v.y);
        var v2 = new Vector2(0.965f*v.x+0.25f*v.y, 0.965f*v.y-0.25f*v.x);
        
        GameObject tempBullet = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, this.transform.rotation);
        tempBullet.GetComponent<Rigidbody2D>().velocity = rotationG.normalized * 12f;

        GameObject tempBullet2 = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, this.transform.rotation);
        tempBullet2.GetComponent<Rigidbody2D>().velocity = v1.normalized * 12f;

        GameObject tempBullet3 = Instantiate(bullet, (Vector2)this.transform.position + rotationG.normalized, this.transform.rotation);
        tempBullet3.GetComponent<Rigidbody2D>().velocity = v2.normalized * 12f;
        TriplleShootServerRpc(rotationG, this.transform.rotation);

        tempBullet.GetComponent<Bullet>().damage = this.damage;
        // Side bullets deal 80% of the current damage. With damageBoost 1.5, damage is 30, so the
        // side bullets deal 24 and the center bullet 30.
        tempBullet2.GetComponent<Bullet>().damage = this.damage * 0.8f;
        tempBullet3.GetComponent<Bullet>().damage = this.damage * 0.8f;


    }

    [ServerRpc]
    private void AoeServerRpc(Vector3 mousePos, ServerRpcParams serverRpcParams = default)
    {
        AoeClientRpc(mousePos, serverRpcParams.Receive.SenderClientId);
    }

    [ClientRpc]
    private void AoeClientRpc(Vector3 mousePos, ulong id)
    {
        if (NetworkManager.LocalClientId == id)
        {
            return;
        }
        GameObject tempAOE = Instantiate(aoeZone, mousePos, this.transform.rotation);
        tempAOE.GetComponent<CircleZone>().fake = true;
        AudioSource.PlayClipAtPoint(barrageAudio, transform.position, 0.2f);
    }

    private void AoeZone()
    {
        // Needs 80 charge. No check against curentShootTime is made here, so the zone does not
        // reset or wait on the bullet cooldown.
        if (transform.parent.GetComponent<PlayerLogic>().currentCharge < 80)
        {
            return;
        }

        transform.parent.GetComponent<PlayerLogic>().ConsumeCharge(80);
        // Uses the player's own z rather than mousePos.z, so the zone sits on the player's plane.
        Vector3 cursorPosition = new Vector3(mousePos.x, mousePos.y, transform.position.z);
        GameObject tempAOE = Instantiate(aoeZone, cursorPosition, this.transform.rotation);
        // Reads damageBoost at cast time, so a later change to the boost does not affect a zone
        // already placed.
        tempAOE.GetComponent<CircleZone>().damage = this.specialDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
        GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(barrageAudio, 0.2f);

        AoeServerRpc(cursorPosition);
    }

    void FixedUpdate()
    {
        damage = baseDamage * transform.parent.GetComponent<PlayerLogic>().damageBoost;
    }

    void Update()
    {
        if (IsOwner)
        {
            rotationG = transform.up;
            // The timer only advances on the owner, which is the only instance that calls Shoot or
            // TriplleShot.
            curentShootTime += Time.deltaTime;

            // The right button wins when both are held. A triple shot blocked by cooldown or low
            // charge does not fall back to a single shot that frame.
            if (Input.GetMouseButton(1))
            {
                TriplleShot();
            }
            else if (Input.GetMouseButton(0))
            {
                Shoot();
            }

            // GetKeyDown fires once per press, so holding the key casts at most one zone.
            if (Input.GetKeyDown("e"))
            {
                AoeZone();
            }
        }
    }
}
