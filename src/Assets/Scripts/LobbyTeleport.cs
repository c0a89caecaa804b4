/*
 * Counts how many players stand in a lobby trigger on the server. When that count equals
 * GameLogic's players, it sets enable on the server and on the clients. While enable is set, each
 * client moves its own player to spawnPoint while that player stays in the trigger.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Components;

public class LobbyTeleport : NetworkBehaviour
{
    [SerializeField]
    private Vector2 spawnPoint;
   [SerializeField]
    private int players;
    GameLogic gameLogic;
    // Start is called before the first frame update
    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
    }
    void OnTriggerEnter2D(Collider2D collision){
        // Only layer 6 objects change the count, and both enter and exit use the same check.
        if (collision.gameObject.layer!=6)
            return;
         if (IsServer)
            players++;
         // Example: with gameLogic.players at 3, the third entry raises players to 3 and turns
         // teleporting on everywhere.
         if (IsServer && players==gameLogic.players)
         {
             gameLogic.enable=true;
            enableClientRpc();
         }
    }

    [ClientRpc]
    private void enableClientRpc()
    {
        gameLogic.enable = true;
    }

    void OnTriggerExit2D(Collider2D collision){
        if (collision.gameObject.layer!=6)
            return;
        if (IsServer)
            players--;
    }
    // Update is called once per frame
    void FixedUpdate()
    {
    }

    void OnTriggerStay2D(Collider2D collision){
        if (!gameLogic.enable) return;
        if (collision.gameObject.layer!=6)
            return;
        if(collision.gameObject.GetComponent<PlayerLogic>().IsOwner)//If its the player
            collision.gameObject.transform.position=spawnPoint;
    }
}
