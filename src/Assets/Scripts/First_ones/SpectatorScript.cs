using UnityEngine;

public class SpectatorScript : MonoBehaviour
{
    private float horizontal;
    private float vertical;
    private float speed = 10f;

    private int id;

    private GameLogic gameLogic;

    [SerializeField] private Rigidbody2D rb;

    // Start is called before the first frame update
    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();

    }

    // Update is called once per frame
    void Update()
    {
        // Input is read each frame and applied on the physics step. The normalized direction gives
        // 10 units per second in any direction.
        horizontal = Input.GetAxisRaw("Horizontal");
        vertical = Input.GetAxisRaw("Vertical");
    }

    void FixedUpdate() {
        rb.velocity = new Vector2(horizontal, vertical).normalized * speed;
    }
}
