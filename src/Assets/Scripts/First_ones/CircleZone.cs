/*
 * Area zone that lasts 5 seconds. While a Damagable-tagged collider stays inside, it takes damage
 * scaled by deltaTime, so damage is per second, unless fake is set.
 */
using UnityEngine;

public class CircleZone : MonoBehaviour
{
    public float damage = 50f;
    public bool fake;

    void Start() {
        Destroy(gameObject, 5f);
    }

    private void OnTriggerStay2D(Collider2D collider) {
        if(collider.gameObject.tag == "Damagable" && !fake) {
            collider.gameObject.GetComponent<Damagable>().Damage(Time.deltaTime * damage, 0f, false);
        }
    }
}
