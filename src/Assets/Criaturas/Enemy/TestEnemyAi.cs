using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Melee enemy that chases the nearest non-stealthed player through A* pathfinding and deals
/// contact damage.
/// </summary>
public class TestEnemyAi : NetworkBehaviour
{
    public float damage = 5f;

    private List<GameObject> playersList;
    private GameLogic gameLogic;

    public bool stuned = false;

    private float horizontal;
    private float vertical;

    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private bool enable;

    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        enable = gameLogic.enable;
        playersList = gameLogic.playerList;
    }
    private void Update()
    {
        enable = gameLogic.enable;
    }

    void FixedUpdate()
    {

        if (stuned) // se stuned tiver ativa, ela fica parada
        {

            rb.velocity = Vector2.zero;
            // Pathing is turned off during the stun so it does not keep moving the enemy. It is
            // turned back on on every step without a stun.
            GetComponent<Pathfinding.AIPath>().enabled = false;
            return;
        }
        GetComponent<Pathfinding.AIPath>().enabled = true;

        if (!enable) { return; }  //verifica se o momento para interagir exige interação com inimigos se não, o inimigo não faz nada

        if (playersList.Count == 0) { return; }


        // calcular o player mais proximo

        GameObject closest = null; //player mais proximo

        // Players scoring 1000 or more, as distance minus AggroRange, are never chosen.
        float closestValue = 1000f;
        for (int i = 0; i < playersList.Count; i++)
        {
            if (playersList[i] != null && !playersList[i].GetComponent<PlayerLogic>().stealth)
            {
                horizontal = playersList[i].transform.position.x - transform.position.x;
                vertical = playersList[i].transform.position.y - transform.position.y;
                Vector2 direction = new Vector2(horizontal, vertical);

                if (closestValue > direction.magnitude- playersList[i].GetComponent<PlayerLogic>().AggroRange)
                {

                    closestValue = direction.magnitude - playersList[i].GetComponent<PlayerLogic>().AggroRange;
                    
                    closest = playersList[i];
                }


            }

        }

        if (closest == null)
        {
            rb.velocity = Vector2.zero;
            // Clearing the target stops the chase when every player is stealthed or gone.
            gameObject.GetComponent<Pathfinding.AIDestinationSetter>().target = null;
            return;
        }

        gameObject.GetComponent<Pathfinding.AIDestinationSetter>().target = closest.transform;// persegue o player mais proximo pelo pF
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (stuned) { return; } // se stuned estiver ativo, n faz nada

        // Only the owner of the player sends the damage request, on every contact step.
        if (collision.gameObject.layer == 6 && collision.gameObject.GetComponent<PlayerDamagable>().IsOwner) //se o player estiver no layer correto da o dano
        {
            collision.gameObject.GetComponent<PlayerDamagable>().DamageServerRpc(damage);

        }
    }
}
