/*
 * Runs the match scene. Start asks the server to send its enable flag to the clients, sets the 2D
 * layer collision rules, hides the menu, hooks client disconnects and starts hosting. After the
 * object spawns on the network, it waits briefly and then asks the server to create a player at
 * the origin, owned by the client that asked. The server recounts the connected clients on every
 * physics step. Each frame, Escape toggles the menu and R respawns the player when isDead is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLogic : NetworkBehaviour
{
    public GameObject playerPrefab;
    public GameObject weaponHolder;
    public List<GameObject> playerList;

    public NetworkVariable<int> score = new NetworkVariable<int>(0);
    public List<GameObject> hudList;

    public bool IsAttacking = false;
    GameObject menu;
    bool menuState;
    public bool enable = false;
    public int players;
    public bool isDead=false;

    public GameObject hud;

    /// <summary>
    /// Any client may call this. The server answers with its own enable value, so every client's
    /// copy is replaced by the server's.
    /// </summary>
    [ServerRpc(RequireOwnership =false)]
    void enableServerRpc()
    {
        enableClientRpc(enable);
    }
    [ClientRpc]
    private void enableClientRpc(bool enable)
    {
        this.enable = enable;
    }

    void Start()
    {
        enableServerRpc();
        Physics2D.IgnoreLayerCollision(6, 11);//Player and PlayerAttack
        Physics2D.IgnoreLayerCollision(6, 8);//Player and CC
        Physics2D.IgnoreLayerCollision(6, 6);//Player and Player
        Physics2D.IgnoreLayerCollision(7, 7);//Zombie and Zombie
        Debug.Log("Game Logic Started");
        menu = GameObject.Find("Menu");
        menu.SetActive(menuState);
        if (IsClient)
        {
            NetworkManager.OnClientDisconnectCallback += ConnectionBad;
            Debug.Log("Connection made");
        }
        NetworkManager.Singleton.StartHost();
        if (IsServer)
            players = NetworkManager.ConnectedClientsList.Count;
    }

    public override void OnDestroy()
    {
        if (NetworkManager != null)
            NetworkManager.OnClientDisconnectCallback -= ConnectionBad;
        base.OnDestroy();
    }

    public override void OnNetworkSpawn()
    {
        if (playerPrefab == null) return;
        // Invoke finds Spawn by its name string 0.1 seconds later, so renaming Spawn would
        // silently stop this call.
        Invoke("Spawn", 0.1f);
    }

    private void Spawn()
    {
        SpawnServerRpc();
    }

    private void SpawnTest()
    {
        Instantiate(playerPrefab, new Vector3(0,0,0), Quaternion.identity);
    }

    [ServerRpc(RequireOwnership = false)]
    void SpawnServerRpc(ServerRpcParams serverRpcParams = default)
    {
        GameObject go = Instantiate(playerPrefab,new Vector3(0,0,0),Quaternion.identity);
        Debug.Log("Init");
        // Ownership goes to the client that sent the RPC, so each caller controls the player
        // object made for it.
        go.GetComponent<NetworkObject>().SpawnWithOwnership(serverRpcParams.Receive.SenderClientId);
    }

    [ServerRpc(RequireOwnership = false)]
    public void ClientFireServerRpc(ServerRpcParams serverRpcParams = default)
    {
        if (!IsServer) return;
        ulong clientId = serverRpcParams.Receive.SenderClientId;
        var client = NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject;
    }
    void ConnectionBad(ulong clientId)
    {
        Debug.Log("Connection lost");
        // The handler ignores clientId, so any disconnect reported here ends the whole session and
        // loads the main menu.
        Disconnect();
    }
    public void Check(){
        Debug.Log("Check");
    }
    public void Disconnect(){
        Debug.Log("Disconnecting");
        NetworkManager.Singleton.Shutdown();
        SceneManager.LoadScene("MainMenu");
    }
    public void Exit(){
        Application.Quit();
    }
    
   void FixedUpdate()
   {
    
    // Only the server refreshes this count, so on clients players keeps whatever value it last
    // had.
    if (IsServer)
        players = NetworkManager.ConnectedClientsList.Count;
   }
    // Update is called once per frame
    void Update()
    {
        for(int i=0; i<playerList.Count;i++){
            if(playerList[i]==null){
                playerList.RemoveAt(i);
            }
        }
        if(Input.GetKeyDown("escape")){
            // menuState starts false, so the first Escape shows the menu and the next one hides
            // it.
            menuState=!menuState;
            menu.SetActive(menuState);
            }
        if(Input.GetKeyDown("r")&&isDead)
        {
            // Clearing isDead first means holding R again cannot request a second spawn until
            // isDead is set again.
            isDead=false;
            hud.SetActive(true);
            Spawn();
        }
    }
}
