using TMPro;
using UnityEngine;

public class ScoreScript : MonoBehaviour
{
    private GameLogic gameLogic;

    [SerializeField] private TextMeshProUGUI TextF;

    // Start is called before the first frame update
    void Start()
    {
        TextF = GetComponent<TextMeshProUGUI>();
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();

        // The text changes only when the score changes, so it keeps its initial content until the
        // first change.
        gameLogic.score.OnValueChanged += OnValueChanged;

    }

    private void OnValueChanged(int oldN, int newN) {
        TextF.text = "Врагов убито: " + newN.ToString() ;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
