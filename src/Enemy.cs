/*
 * Melee enemy that in each physics step picks a player from GameLogic's player list, steers toward
 * where that player will shortly be, and damages players it touches. It stops while stunned and
 * idles while GameLogic's enable flag is off.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
public class Enemy : NetworkBehaviour
{
    public float speed = 4;

    public float damage = 5;

    private GameLogic gameLogic;

    public bool stuned;

    private float horizontal;
    private float vertical;

    private List<GameObject> playersList;

    [SerializeField]
    Rigidbody2D rb;

    [SerializeField]
    bool enable;
    // Start is called before the first frame update
    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        enable = gameLogic.enable;
        // Holds a reference to GameLogic's list, so players added or removed there are seen here.
        playersList = gameLogic.playerList;
    }

    // Update is called once per frame
    void Update()
    {
        enable = gameLogic.enable;
    }

    void FixedUpdate()
    {
        if (stuned)
        {
            rb.velocity = new Vector2(0, 0);
            return;
        }
        if (!enable)
        {
            return;
        }
        if (playersList.Count == 0)
        {
            return;
        }

        GameObject hunted = null;
        // Candidates are ranked by distance minus their AggroRange, lowest wins: a player 10 away
        // with AggroRange 3 scores 7 and beats one 8 away with range 0. Scores of 1000 or more are
        // never picked, and stealthed or destroyed players are skipped.
        float dist = 1000;
        for (int i = 0; i < playersList.Count; i++)
        {
            if (playersList[i] != null && (!playersList[i].GetComponent<PlayerLogic>().stealth))
            {
                horizontal = playersList[i].transform.position.x - transform.position.x;
                vertical = playersList[i].transform.position.y - transform.position.y;
                Vector2 direction = new Vector2(horizontal, vertical);

                if (dist > direction.magnitude- playersList[i].GetComponent<PlayerLogic>().AggroRange)
                {
                    dist = direction.magnitude- playersList[i].GetComponent<PlayerLogic>().AggroRange;
                    hunted = playersList[i];
                }

            }
        }

        if (hunted == null)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        horizontal = hunted.transform.position.x - transform.position.x;
        vertical = hunted.transform.position.y - transform.position.y;
        Vector2 playerDirection = new Vector2(horizontal, vertical);

        //Player speed multiplier
        Vector2 huntedSpeed = hunted.GetComponent<Rigidbody2D>().velocity;
        // Aims 0.2 s ahead along the player's current velocity; subtracting 90 degrees turns the
        // sprite's up axis toward that point.
        Vector2 targetPosition = playerDirection + (huntedSpeed * 0.2f);
        float angle = Mathf.Atan2(targetPosition.y,targetPosition.x) * Mathf.Rad2Deg- 90f;
        transform.rotation = Quaternion.Euler(0f, 0f, angle);

        rb.velocity = targetPosition.normalized * speed;
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (stuned)
        {
            return;
        }
        // Only the client owning the touched player sends the damage, so each contact step is
        // reported once instead of by every peer.
        if (collision.gameObject.layer == 6 && collision.gameObject.GetComponent<PlayerDamagable>().IsOwner)
        {
            collision.gameObject.GetComponent<PlayerDamagable>().DamageServerRpc(damage);
        }
    }
}
