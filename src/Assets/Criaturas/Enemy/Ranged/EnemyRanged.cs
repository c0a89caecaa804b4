using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Ranged enemy that targets the nearest non-stealthed player, tries to stay within its shooting
/// distance band, and fires at the target.
/// </summary>
public class EnemyRanged : NetworkBehaviour
{
    private GameLogic gameLogic;
    public bool stuned = false;

    private float horizontal;
    private float vertical;

    [SerializeField] protected float shootCooldown = 0.5f;

    public float minShootDist;
    public float maxShootDist;
    private float curentShootTime;

    public GameObject bullet;
    public float speed = 4f;
    public float damage = 5f;
    private List<GameObject> playersList;
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private bool enable;

    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        enable = gameLogic.enable;
        // This is the same list object as gameLogic.playerList, so players added there later are
        // seen here too.
        playersList = gameLogic.playerList;
    }

    void Update()
    {
        enable = gameLogic.enable;
    }

    void FixedUpdate()
    {
        // The timer keeps running while stunned or disabled, so a shot can fire as soon as the
        // enemy recovers.
        curentShootTime += Time.deltaTime;
        if (stuned) // se stuned tiver ativa, ela fica parada
        {

            rb.velocity = new Vector2(0, 0);
            return;
        }

        if (!enable) { return; } //verifica se o momento para interagir exige interação com inimigos se não, o inimigo não faz nada

        if (playersList.Count == 0) { return; }


        // calcular o player mais proximo

        GameObject closest = null; //player mais proximo

        float closestValue = 100000f;
        for (int i = 0; i < playersList.Count; i++)
        {
            if (playersList[i] != null && !playersList[i].GetComponent<PlayerLogic>().stealth)
            {
                horizontal = playersList[i].transform.position.x - transform.position.x;
                vertical = playersList[i].transform.position.y - transform.position.y;
                Vector2 direction = new Vector2(horizontal, vertical);

                // Players are ranked by distance minus AggroRange. A player 10 away with aggro 6
                // scores 4 and beats one 5 away with aggro 0.
                if (closestValue >  direction.magnitude - playersList[i].GetComponent<PlayerLogic>().AggroRange)
                {

                    closestValue = direction.magnitude - playersList[i].GetComponent<PlayerLogic>().AggroRange;
                    closest = playersList[i];
                }


            }

        }

        if (closest == null) // se for null o inimigo fica parado
        {
            rb.velocity = Vector2.zero;
            return;
        }

        horizontal = closest.transform.position.x - transform.position.x;
        vertical = closest.transform.position.y - transform.position.y;

        Vector2 direcao = new Vector2(horizontal,vertical);

        Vector2 playerVelocity = closest.GetComponent<Rigidbody2D>().velocity;
        // Aims 0.2 s ahead. A player 3 units right moving at (5,0) gives an aim point of (4,0).
        // The shot itself uses the unled direcao.
        Vector2 targetPosition = direcao + (playerVelocity * 0.2f); // sweetspot para atirar

        float angle = Mathf.Atan2(targetPosition.y, targetPosition.x) * Mathf.Rad2Deg - 90; //calcula o angulo para rodar o Sprite
    
        transform.rotation = Quaternion.Euler(0,0, angle);

        if (direcao.magnitude <= maxShootDist) // se estiver no range de distancia estabelecido, atira
        {
            rb.velocity = Vector2.zero;
            if (curentShootTime >= shootCooldown)
            {
                // Only the server resets the timer and fires, so each shot is sent once.
                if (IsServer) {  curentShootTime = 0; ShootServerRpc(direcao,transform.rotation); }
             
               
            }
        }
        
        // This runs after the range check, so when the target is too close, fleeing replaces the
        // zero velocity set above.
        if (direcao.magnitude < minShootDist) // foge do player se for muito perto
        {

            // Retreat speed is speed minus 2. The default 4 backs off at 2 units/s.
            rb.velocity = direcao.normalized * (-speed + 2);

        }
        else if (direcao.magnitude > maxShootDist) // persegue se estiver longe
        {

            rb.velocity = targetPosition.normalized * speed;

        }


    }

    [ServerRpc]
    private void ShootServerRpc(Vector2 velocity, Quaternion rotation)
    {
        if(NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        if (IsServer || IsHost)
        {
            // Every peer spawns its own local projectile copy.
            ShootClientRpc(velocity, rotation);
        }
    }

    [ClientRpc]
    private void ShootClientRpc(Vector2 velocity, Quaternion rotation)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        if (IsClient || IsHost) {
            GameObject projetil = Instantiate(bullet, transform.position, rotation);
            // Only the direction of velocity is used. Projectile speed is always 10.
            projetil.GetComponent<Rigidbody2D>().velocity = velocity.normalized * 10; // cria o projetil e manda ele para a direçao
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (stuned) { return; } // se stuned estiver ativo, n faz nada

        // Only the player's owner requests damage, so one peer sends it. This fires on every
        // contact step.
        if (collision.gameObject.layer == 6 && collision.gameObject.GetComponent<PlayerDamagable>().IsOwner) //se o player estiver no layer correto da o dano
        {
            collision.gameObject.GetComponent<PlayerDamagable>().DamageServerRpc(damage);

        }
    }
}
