/*
 * Relay for aiming data. PlayerMovement writes mousePos here, and each frame the owner copies it
 * to the RangerClass and WizardClass components on this object.
 */
using Unity.Netcode;
using UnityEngine;

public class WeaponParent : NetworkBehaviour
{
    private GameLogic gameLogic;
    
    [SerializeField] protected float attackCooldown = 0.4f;
    [SerializeField] protected float shootCooldown = 0.25f;
    protected float attackDuration = 0.16f;

    public Vector3 mousePos;
    private Camera mainCam;

    //sword
    public GameObject sword;

    PlayerLogic playerLogic;

    private float curentAttackTime;
    private float curentShootTime;

    public Vector2 rotationG;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Start");
        // The parent must hold a PlayerLogic.
        playerLogic = transform.parent.GetComponent<PlayerLogic>();

        curentAttackTime = attackDuration;
        

        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
    }

    // Update is called once per frame
    void Update()
    {
        if(IsOwner) {
            // Both class components must be present, or GetComponent gives null and the assignment
            // throws.
            gameObject.GetComponent<RangerClass>().mousePos = mousePos;
            gameObject.GetComponent<WizardClass>().mousePos = mousePos;
        }
    }
}
