/*
 * Tracks a networked player's health: the server-written NetworkVariable hp holds the value, and
 * the local health field mirrors it through the change callback. Any client can deal damage or
 * healing through server RPCs. Each change reaches every copy, which refreshes either the owner's
 * own slider or a HUD bar borrowed for another player. The owner checks its mirrored health every
 * frame and, at zero or below, asks the server to broadcast death effects and destroy the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class PlayerDamagable : NetworkBehaviour
{
    /// <summary>
    /// Seconds since the last accepted hit. Update grows it and DamageServerRpc resets it, so hits
    /// less than invul seconds apart are ignored.
    /// </summary>
    private float invulTime;
    public float health = 100;
    public float invul = 0.4f;
    public float maxHealth = 100;
    public float baseDamageResist;
    public float damageResist;
    public GameObject dedicatedBar;

    public NetworkVariable<float> hp = new NetworkVariable<float>(100);
    [SerializeField] private Slider slider;
    [SerializeField] private AudioClip deathAudio;
    [SerializeField] private AudioClip damageAudio;
    // Start is called before the first frame update
    void Start()
    {
        // Subscribing first keeps later server updates in sync; the manual call below applies the
        // value already present at spawn.
        hp.OnValueChanged += OnHpChanged;
        slider = GameObject.Find("PlayerHealthBar").GetComponent<Slider>();
        OnHpChanged(health, hp.Value);
    }

    private void OnHpChanged(float oldValue, float newValue)
    {
        health = newValue;
        if (IsOwner)
        {
            UpdateHealthBar();
            return;
        }

        GameLogic global = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        // A non-owned player claims the first inactive bar in the shared hudList once and keeps it
        // until OnDestroy hides it again.
        if (dedicatedBar == null)
        {
            for (int i = 0; i < global.hudList.Count; i++)
            {
                if (!global.hudList[i].activeSelf)
                {
                    global.hudList[i].SetActive(true);
                    dedicatedBar = global.hudList[i];
                    break;
                }
            }
        }
        dedicatedBar.GetComponent<Slider>().value = health;
    }

    [ServerRpc(RequireOwnership = false)]
    public void DamageServerRpc(float damage, ServerRpcParams serverRpcParams = default)
    {
        if (invulTime > invul)
        {
            ulong id = serverRpcParams.Receive.SenderClientId;
            // Resistance divides damage: with damageResist 1, a 30 damage hit removes 30 * 1/2 =
            // 15 hp, and at 0 the full amount applies.
            hp.Value -= damage * (1 / (1 + damageResist));
            invulTime = 0;
            // The sender's id is passed on so that only the client that sent the damage plays the
            // hit sound.
            DamageClientRpc(id);
        }
    }
    [ClientRpc]
    void DamageClientRpc(ulong clientId)
    {
        if (NetworkManager.LocalClientId == clientId) { AudioSource.PlayClipAtPoint(damageAudio, this.transform.position, 1f); }
    }

    [ServerRpc(RequireOwnership = false)]
    public void HealServerRpc(float heal)
    {
        // The cap is applied after adding: at 90 of 100 max health, a heal of 25 gives 115, which
        // is then set back to 100.
        hp.Value += heal;
        if (hp.Value > maxHealth)
        {
            hp.Value = maxHealth;
        }
    }

    public void UpdateHealthBar()
    {
        slider.maxValue = maxHealth;
        slider.value = health;
    }
    [ServerRpc]
    void DeathServerRpc()
    {
        DeathClientRpc();
        Destroy(this.gameObject);
    }

    [ClientRpc]
    void DeathClientRpc()
    {
        AudioSource.PlayClipAtPoint(deathAudio, this.transform.position, 0.35f);
        if (this.IsOwner)
        {
            // The owner's camera switches to a spectator spawned from PlayerLogic, and the panel
            // holding its own slider is hidden.
            GameObject.Find("Main Camera").GetComponent<CameraScript>().target = Instantiate(this.GetComponent<PlayerLogic>().spectator, this.transform.position, this.transform.rotation);
            slider.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        if (!IsOwner)
        {
            dedicatedBar.SetActive(false);
            dedicatedBar = null;
        }
    }

    void FixedUpdate()
    {
        // Recomputed every physics step, so a change to resistBoost applies to the next hit.
        damageResist = baseDamageResist + this.GetComponent<PlayerLogic>().resistBoost;
    }
    // Update is called once per frame
    void Update()
    {
        invulTime += Time.deltaTime;
        if (health <= 0)
        {
            // Only the owner acts on death; it sets GameLogic.isDead before asking the server to
            // destroy the player.
            if (this.IsOwner)
            {
                GameObject.Find("GameLogic").GetComponent<GameLogic>().isDead = true;
                DeathServerRpc();
            }
        }
    }
}
