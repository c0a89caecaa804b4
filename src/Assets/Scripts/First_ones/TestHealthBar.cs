using UnityEngine;

public class TestHealthBar : MonoBehaviour
{
    Transform parent;
    public Vector3 offset;
    // Start is called before the first frame update
    void Start()
    {
        // Detaching keeps the bar from rotating with its owner. It follows position plus offset
        // and destroys itself once the owner is gone.
        parent = transform.parent;
        transform.SetParent(null);
    }

    // Update is called once per frame
    void Update()
    {
        if(parent == null) {
            Destroy(gameObject);
            return;
        }
        transform.position = parent.position + offset;
    }
}
