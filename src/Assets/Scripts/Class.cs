using Unity.Netcode;
using Unity.Collections;
using UnityEngine;

public class Class : NetworkBehaviour
{
    public Vector2 rotationG;
    // Update is called once per frame
    void Update()
    {

        // Points opposite the parent's up axis and is recomputed every frame, so it follows the
        // parent's rotation.
        rotationG = -transform.parent.transform.up;
        Debug.Log(rotationG);
    }
}
