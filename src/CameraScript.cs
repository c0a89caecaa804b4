using UnityEngine;

public class CameraScript : MonoBehaviour
{

    public GameObject target;
    public Vector2 offset;
    public float damping;

    Vector2 velocity = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(target!=null)
        {
            Vector2 endPos = (Vector2)target.transform.position + offset;
            endPos = Vector2.SmoothDamp(transform.position, endPos, ref velocity, damping);
            // SmoothDamp moves only x and y, so z is pinned at -2 rather than left at the zero a
            // Vector2 would give.
            transform.position = new Vector3(endPos.x, endPos.y, -2);
        }
    }
}
