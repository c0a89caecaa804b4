/*
 * Handles health, stun and death for a networked damageable object. Damage applies a hit locally
 * under an invulnerability window and forwards it to the server, which lowers the hp
 * NetworkVariable and tells the other clients to start the stun. Changes to hp flow back into the
 * local health field and the slider through OnHpChanged. Update counts stun time down, toggles the
 * stuned flag on the attached enemy script, and at zero health either refills an immortal object
 * or asks the server to kill it, drop loot and add score.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class Damagable : NetworkBehaviour
{

    /// <summary>
    /// Seconds since the last accepted hit; Damage ignores hits until this reaches invul.
    /// </summary>
    private float invulTime = 0f;

    public float health = 100;
    public float maxHealth = 100;
    /// <summary>
    /// stunTimer is the total stun length and currentStunTimer the time already spent in it, so
    /// their difference is the remaining stun.
    /// </summary>
    private float stunTimer = 0;
    private float currentStunTimer = 0;
    public float stunResist;

    public NetworkVariable<float> hp = new NetworkVariable<float>(100);
    public NetworkVariable<float> maxHp = new NetworkVariable<float>(100);

    [SerializeField]
    bool IsImmortal = false;

    [SerializeField]
    float invul; // in sec

    [SerializeField]
    Slider slider;

    [SerializeField]
    Slider stunSlider;

    [SerializeField]
    GameObject[] drops;

    void Start()
    {
        // The server seeds the network variables from the inspector maxHealth, then every peer
        // copies them back, so clients start from the server's values.
        health = maxHealth;
        if (IsServer)
        {
            maxHp.Value = maxHealth;
            hp.Value = health;
        }
        health = hp.Value;
        maxHealth = maxHp.Value;
        slider.maxValue = maxHealth;

        // Subscribed after the initial read, so later replicated changes keep health, maxHealth
        // and the slider in step.
        hp.OnValueChanged += OnHpChanged;
        maxHp.OnValueChanged += OnMaxHpChanged;

        UpdateHealthBar();
    }

    private void OnHpChanged(float oldValue, float newValue)
    {
        health = newValue;
        UpdateHealthBar();
    }

    private void OnMaxHpChanged(float oldValue, float newValue)
    {
        maxHealth = newValue;
        health = hp.Value;
        slider.maxValue = maxHealth;
        UpdateHealthBar();
    }

    [ServerRpc(RequireOwnership = false)]
    public void DamageServerRpc(float damage, float stunTimer, bool Audio = true, ServerRpcParams serverRpcParams = default)
    {
        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }

        hp.Value -= damage;

        ulong senderClientId = serverRpcParams.Receive.SenderClientId;

        SyncHealthClientRpc(stunTimer, Audio, senderClientId);
    }

    /// <summary>
    /// Sets hp to the given value rather than adding to it; the parameter hides the health field.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void HealServerRpc(float health)
    {

        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }

        hp.Value = health;
    }



    /// <summary>
    /// Example: with stunTimer 2 and currentStunTimer 1.5 the remaining stun is 0.5, so an incoming
    /// stun of 1 replaces it and restarts at 1 minus stunResist, while an incoming 0.3 leaves the
    /// current stun running. Health drops locally at once, and the server's hp update later
    /// overwrites it through OnHpChanged.
    /// </summary>
    public void Damage(float damage, float stunTimer, bool Audio = true)
    {
        if (invulTime >= invul)
        {
            health -= damage;
            invulTime = 0;
            if (this.stunTimer - currentStunTimer < stunTimer)
            {
                currentStunTimer = 0;
                this.stunTimer = stunTimer - stunResist;
            }

            if(Audio)
            {
                AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, transform.position, 0.3f);
            }
            DamageServerRpc(damage, this.stunTimer, Audio);
            UpdateHealthBar();
            
        }
    }

    [ClientRpc]
    private void SyncHealthClientRpc(float stunTimer, bool Audio, ulong clientId = 0)
    {

        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }

        // The client that sent the hit already reset its stun and played the sound inside Damage,
        // so only the other peers apply it here.
        if (clientId != NetworkManager.Singleton.LocalClientId)
        {
            this.stunTimer = stunTimer;
            invulTime = 0;
            currentStunTimer = 0;
            if(Audio)
            {
                AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, transform.position, 0.3f);
            }
        }
    }

    public void UpdateHealthBar()
        {
            slider.value = health;


        }

    [ServerRpc(RequireOwnership = false)]
    private void KillServerRpc()
    {
        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }
        // Integer Random.Range returns 0 to 99, so the 11 values 0 to 10 give drops[0] an 11%
        // chance.
        if (UnityEngine.Random.Range(0, 100) <= 10)
        {
            GameObject item = Instantiate(drops[0], transform.position, new Quaternion(0, 0, 0, 0));
            item.GetComponent<NetworkObject>().Spawn();
        }
        BloodClientRpc();
        GameObject.Find("GameLogic").GetComponent<GameLogic>().score.Value += 1;
        NetworkObject.Despawn(gameObject);
    }

    [ClientRpc]
    private void BloodClientRpc()
    {
        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }

        // drops[1] is created locally on each client without a network spawn and parented under
        // the Floor object.
        GameObject item = Instantiate(drops[1], transform.position, transform.rotation);
        item.transform.parent = GameObject.Find("Floor").transform;
    }
    // Update is called once per frame
    void Update()
    {

        // An immortal object is refilled to maxHealth through the server; any other is despawned
        // by the server and destroyed locally 0.5 s later.
        if (health <= 0)
        {
            if (IsImmortal)
            {
                HealServerRpc(maxHealth);
            }
            else
            {
                KillServerRpc();
                Destroy(gameObject, 0.5f);
            }
        }

        invulTime += Time.deltaTime;
        // A nonzero stunTimer shows the slider counting down the remaining stun.
        if(stunTimer!=0)
        {
            stunSlider.gameObject.SetActive(true);
            stunSlider.value = stunTimer - currentStunTimer;
            stunSlider.maxValue = stunTimer;
        }
        else
        {
            stunSlider.gameObject.SetActive(false);
        }
        if (stunTimer > currentStunTimer)
        {
            currentStunTimer += Time.deltaTime;
            // Only the first attached enemy script in this order gets its stuned flag set.
            if (GetComponent<TestEnemyAi>() != null)
            {
                GetComponent<TestEnemyAi>().stuned = true;
            }
            else if (GetComponent<TestEnemyRanged>() != null)
            {
                GetComponent<TestEnemyRanged>().stuned = true;
            }
            else if (GetComponent<Enemy>() != null)
            {
                GetComponent<Enemy>().stuned = true;
            }
            else if (GetComponent<EnemyRanged>() != null)
            {
                GetComponent<EnemyRanged>().stuned = true;
            }
        }
        else
        {
            // Once the stun has run out both timers are cleared, which hides the slider on the
            // next frame.
            stunTimer = 0;
            currentStunTimer = 0;
            if (GetComponent<TestEnemyAi>() != null)
            {
                GetComponent<TestEnemyAi>().stuned = false;
            }
            else if (GetComponent<TestEnemyRanged>() != null)
            {
                GetComponent<TestEnemyRanged>().stuned = false;
            }
            else if (GetComponent<Enemy>() != null)
            {
                GetComponent<Enemy>().stuned = false;
            }
            else if (GetComponent<EnemyRanged>() != null)
            {
                GetComponent<EnemyRanged>().stuned = false;
            }
        }
    }
}
