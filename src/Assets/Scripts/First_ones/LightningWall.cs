/*
 * Damaging trigger that filters layers like the projectiles but has no Floor check. It never
 * destroys itself, so it keeps hitting each Damagable-tagged object that enters it.
 */
using UnityEngine;

public class LightningWall : MonoBehaviour
{
    public float damage = 20f;
    public bool FakeBullet;

    private void OnTriggerEnter2D(Collider2D collider) {
        if(collider.gameObject.layer == 6 || collider.gameObject.layer == 11) {
            return;
        }
        if (collider.gameObject.layer == 8) {
            return;
        }

        if(collider.gameObject.layer == 9) {
            return;
        }

        if(!FakeBullet) {
            if (collider.gameObject.tag == "Damagable") {
                collider.gameObject.GetComponent<Damagable>().Damage(damage, 0.1f, true);
            }
        }
    }
}
