/*
 * Pickup that reacts when a collider on layer 6 enters its trigger, branching on state. State 1
 * heals the player and removes the pickup over the network, while states 2 to 5 switch the
 * player's weapon object to one of four class components. The class switch runs in
 * OnTriggerEnter2D on each peer that sees the contact, with no RPC in this file, and its sound
 * plays only for the owning player.
 */
using UnityEngine;
using Unity.Netcode;

public class CollectableScript : NetworkBehaviour
{
    [SerializeField]
    AudioClip clip;

    public int state;//1 heal //2 knight //3 ranger //4 wizard //5 rogue

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// RequireOwnership false lets whichever client touched the pickup ask the server to despawn
    /// it; the guards skip the despawn when no network session is running.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void PickServerRpc()
    {
        if (NetworkManager == null)
        {
            return;
        }
        else if (!NetworkManager.IsListening)
        {
            return;
        }
        NetworkObject.Despawn(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        //Player Hit
        if (collider.gameObject.layer != 6)
        {

            return;
        }

        // Fetched before the switch but used only by cases 2 to 5; a layer 6 object is expected to
        // carry PlayerLogic.
        PlayerLogic pl = collider.gameObject.GetComponent<PlayerLogic>();

        switch (state)
        {
            //Player new hp
            case 1:

                AudioSource.PlayClipAtPoint(clip, transform.position, 1f);
                // The heal amount is fixed at 30 and goes through the player's PlayerDamagable
                // RPC.
                collider.gameObject.GetComponent<PlayerDamagable>().HealServerRpc(30f);
                PickServerRpc();
                // The local destroy 0.1 s later removes the object on this peer independently of
                // the server despawn.
                Destroy(gameObject, 0.1f);
                break;

            //Player to KNight
            case 2:

                // Played through the Main Camera's AudioSource instead of at the pickup's
                // position, and only on the client that owns the player, so other players don't
                // hear it.
                if (collider.GetComponent<PlayerLogic>().IsOwner)
                {
                    GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(clip, 0.6f);
                }

                // All four components are set so that whichever class was active before is turned
                // off and exactly one stays enabled before InitClass runs.
                pl.wp.GetComponent<KnightClass>().enabled = true;
                pl.wp.GetComponent<RangerClass>().enabled = false;
                pl.wp.GetComponent<WizardClass>().enabled = false;
                pl.wp.GetComponent<RogueClass>().enabled = false;

                pl.wp.GetComponent<KnightClass>().InitClass();
                break;

            //Player to Ranger
            case 3:

                if (collider.GetComponent<PlayerLogic>().IsOwner)
                {
                    GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(clip, 0.6f);
                }

                pl.wp.GetComponent<KnightClass>().enabled = false;
                pl.wp.GetComponent<RangerClass>().enabled = true;
                pl.wp.GetComponent<WizardClass>().enabled = false;
                pl.wp.GetComponent<RogueClass>().enabled = false;

                pl.wp.GetComponent<RangerClass>().InitClass();
                break;

            //Player to Wizard
            case 4:

                if (collider.GetComponent<PlayerLogic>().IsOwner)
                {
                    GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(clip, 0.6f);
                }

                pl.wp.GetComponent<KnightClass>().enabled = false;
                pl.wp.GetComponent<RangerClass>().enabled = false;
                pl.wp.GetComponent<WizardClass>().enabled = true;
                pl.wp.GetComponent<RogueClass>().enabled = false;

                pl.wp.GetComponent<WizardClass>().InitClass();
                break;

            //Player to Rogue
            case 5:

                if (collider.GetComponent<PlayerLogic>().IsOwner)
                {
                    GameObject.Find("Main Camera").GetComponent<AudioSource>().PlayOneShot(clip, 0.6f);
                }

                pl.wp.GetComponent<KnightClass>().enabled = false;
                pl.wp.GetComponent<RangerClass>().enabled = false;
                pl.wp.GetComponent<WizardClass>().enabled = false;
                pl.wp.GetComponent<RogueClass>().enabled = true;

                pl.wp.GetComponent<RogueClass>().InitClass();
                break;

            // Any other state value does nothing and leaves the pickup in place.
            default:
                break;

        }
    }
}
