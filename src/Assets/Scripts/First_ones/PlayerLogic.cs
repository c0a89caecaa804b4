/*
 * Per-player stats and a charge meter. Start registers the player in GameLogic.playerList, and
 * only the owner binds the charge slider and the camera. On the owner, FixedUpdate drains charge
 * while discharge is set and otherwise regenerates it once rechargeCooldown has passed since the
 * last spend. The boost fields are read by movement and raised by pickups.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class PlayerLogic : NetworkBehaviour
{
    public WeaponParent wp;
    public GameObject weaponTexture;

    public float damageBoost = 1f;
    public float speedBoost = 1f;
    public float rechargeRateBoost = 1f;
    public float rechargeCooldown = 0.5f;

    private GameLogic gameLogic;
    public GameObject cam;
    public float AggroRange;

    public float resistBoost;
    public bool stealth;
    public float currentCharge = 100f;
    public float maxCharge = 100f;
    [SerializeField] private float chargeConsumeRate = 10f;
    [SerializeField] private float rechargeRate = 10f;
    public bool discharge;
    public int id;
    public GameObject spectator;
    private float rechargeCooldownTimer;
    [SerializeField] private Slider slider;

    // Start is called before the first frame update
    void Start() {
        if(IsOwner) {
            slider = GameObject.Find("PlayerChargeBar").GetComponent<Slider>();
            cam = GameObject.Find("Main Camera");
            cam.GetComponent<CameraScript>().target = gameObject;
        }

        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        gameLogic.playerList.Add(gameObject);
        // The id is the list count after adding, so ids start at 1.
        id = (gameLogic.playerList.Count);
    }

    /// <summary>
    /// Resetting the cooldown timer pauses regeneration for rechargeCooldown seconds after each
    /// spend. Nothing here stops charge going below zero.
    /// </summary>
    public void ConsumeCharge(float charge) {
        currentCharge -= charge;
        rechargeCooldownTimer = 0;
    }

    void FixedUpdate() {
        if(IsOwner) {
            rechargeCooldownTimer += Time.deltaTime;

            // The slider shows the value from before this step's change.
            slider.value = currentCharge;
            if (discharge && currentCharge > 0) {
                rechargeCooldownTimer = 0;
                currentCharge -= Time.deltaTime * chargeConsumeRate;
            } else if (!discharge && currentCharge < maxCharge && rechargeCooldownTimer >= rechargeCooldown) {
                // Regeneration scales with the boost: rate 10 with boost 1.5 gives 15 per second.
                // The last step can overshoot maxCharge slightly.
                currentCharge += Time.deltaTime * rechargeRate * rechargeRateBoost;
            }
        }


    }
}
