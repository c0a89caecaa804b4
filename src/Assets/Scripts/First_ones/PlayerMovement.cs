/*
 * Top-down movement and aiming driven by the owner. Each physics step it turns the mouse into a
 * world point and faces the player toward it. It passes the aim vector and point to WeaponParent
 * and sets velocity from raw axis input. Speed is recalculated each step from
 * PlayerLogic.speedBoost. On the first step, Initialize replaces Start's camera with the scene's
 * Main Camera.
 */
using UnityEngine;
using Unity.Netcode;

public class PlayerMovement : NetworkBehaviour
{
    private float horizontal;
    private float vertical;

    public GameObject weaponParent;

    private Vector3 mousePos;
    private Camera mainCam;
    public float baseSpeed = 8f;
    public float speed = 8f;
    protected float normalSpeed;
    protected float slowSpeed;

    private Rigidbody2D rb;

    public Vector2 rotationG;
    bool init;
    private float rotZ;

    // Start is called before the first frame update
    void Start() {
        mainCam = gameObject.GetComponent<PlayerLogic>().cam.GetComponent<Camera>();

        Debug.Log("Priem");


        slowSpeed = speed / 1.5f;
        normalSpeed = speed;


        rb = GetComponent<Rigidbody2D>();
    }

    public void Initialize() {
        mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();

        Debug.Log("Priem");


        slowSpeed = speed / 1.5f;
        normalSpeed = speed;
        

        rb = GetComponent<Rigidbody2D>();
    }

    // FixedUpdate is called once per fixed framerate frame
    void FixedUpdate() {
        // speedBoost 0 gives factor 1 (8), and boost 1 gives 2 − 0.5 = 1.5 (12). The factor
        // approaches 2× baseSpeed as the boost grows.
        speed = baseSpeed * (2 - 1 / (1 + GetComponent<PlayerLogic>().speedBoost));
        if (!init) {
            Initialize();
            init = true;
        }

        if(IsOwner) {
            // The camera is fetched again from PlayerLogic.cam, which only the owner sets in
            // PlayerLogic.Start.
            mainCam = gameObject.GetComponent<PlayerLogic>().cam.GetComponent<Camera>();
            mousePos = mainCam.ScreenToWorldPoint(Input.mousePosition);
            Vector3 aimDirection = mousePos - transform.position;
            rotationG = aimDirection;
            weaponParent.GetComponent<WeaponParent>().rotationG = rotationG;
            weaponParent.GetComponent<WeaponParent>().mousePos = mousePos;
            
            // Converting to degrees around Z points the transform's right axis at the cursor.
            rotZ = Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg;
            horizontal = Input.GetAxisRaw("Horizontal");
            vertical = Input.GetAxisRaw("Vertical");

            transform.rotation = Quaternion.Euler(0, 0, rotZ);
            // Normalizing keeps diagonal movement from being faster. No input gives zero velocity.
            rb.velocity = new Vector2(horizontal, vertical).normalized * speed;
        }
    }
}
