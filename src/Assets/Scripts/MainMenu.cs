/*
 * Drives the start screen. Create loads the game scene. Join shows the connecting panel and starts
 * a client at the address set through SetIp. Start registers the connect and disconnect callbacks,
 * and OnDestroy removes them. A disconnect that comes before any successful connection hides the
 * panel and lets Create work again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Netcode;
using UnityEngine.UI;
using Unity.Netcode.Transports.UTP;

public class MainMenu : NetworkBehaviour   
{
    [SerializeField] 
    private AudioClip pressAudio=default;
    bool connecting=false;
    public GameObject conectPanel;
    public string ip;
    bool connected=false;

    public void SetIp(string ip){
        this.ip=ip;
        // The address is written into the transport at once, so the next StartClient uses it.
        NetworkManager.GetComponent<UnityTransport>().ConnectionData.Address=ip;
    }
    public void Create(){
        // Create does nothing while a join attempt is in progress.
        if (!connecting){
            AudioSource.PlayClipAtPoint(pressAudio, GameObject.Find("Main Camera").transform.position,3);
            SceneManager.LoadScene("SampleScene");
        }
    }
    public void Join(){
        conectPanel.SetActive(true);
        connecting=true;
        AudioSource.PlayClipAtPoint(pressAudio, GameObject.Find("Main Camera").transform.position,3);
        NetworkManager.Singleton.StartClient();
        
    }
    public void Exit(){
        AudioSource.PlayClipAtPoint(pressAudio, GameObject.Find("Main Camera").transform.position,3);
        Application.Quit();
    }
    // Start is called before the first frame update

    void Start()
    {
        // The serialized ip goes into the transport at startup, so that value applies even if
        // SetIp is never called.
        NetworkManager.GetComponent<UnityTransport>().ConnectionData.Address=ip;
        conectPanel = GameObject.Find("Connecting");
        conectPanel.SetActive(false);
        NetworkManager.Singleton.OnClientDisconnectCallback += HandleClientDisconnected;
        NetworkManager.Singleton.OnClientConnectedCallback += ClientConnected;
    }

    public override void OnDestroy()
    {
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientDisconnectCallback -= HandleClientDisconnected;
            NetworkManager.Singleton.OnClientConnectedCallback -= ClientConnected;
        }
        base.OnDestroy();
    }

    private void ClientConnected(ulong clientId)
    {
        connected=true;
    }

    private void HandleClientDisconnected(ulong clientId)
    {
    // Only failed attempts are handled here. Once ClientConnected has set connected, later
    // disconnects leave the panel and flags unchanged.
    if (!connected)
    {
            Debug.Log("Disconnect");
            conectPanel = GameObject.Find("Connecting");
            conectPanel.SetActive(false);
            connecting=false;
            connected = false;
    }
    }
}
