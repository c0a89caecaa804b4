using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Startup scene that immediately opens "MainMenu".
/// </summary>
public class FirstLoading : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SceneManager.LoadScene("MainMenu"); 
    }
}
