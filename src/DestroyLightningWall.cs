/*
 * Destroys its parent object when its trigger touches anything outside layers 6, 8, 9 and 11 that
 * is not tagged Damagable or Floor.
 */
using UnityEngine;

public class DestroyLightningWall : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.layer == 6 || collider.gameObject.layer == 11)
        {
            return;
        }
        if (collider.gameObject.layer == 8)
        {
            return;
        }
        if(collider.gameObject.layer == 9)
        {
            return;
        }
        if (collider.gameObject.tag == "Damagable")
        {
            return;
        }
        if (collider.gameObject.tag == "Floor")
        {
            return;
        }

        Destroy(gameObject.transform.parent.gameObject);
    }
}
