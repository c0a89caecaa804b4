/*
 * Projectile trigger that ignores layers 6, 8, 9 and 11 and Floor-tagged objects. It damages
 * Damagable-tagged targets unless FakeBullet is set, then destroys itself 0.01 s later.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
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

        if(collider.gameObject.tag == "Floor") {
            return;
        }

        // A fake bullet still hits and disappears, but deals no damage.
        if(!FakeBullet) {
            if (collider.gameObject.tag == "Damagable") {
                collider.gameObject.GetComponent<Damagable>().Damage(damage, 0.1f, true);
            }
        }

        Destroy(gameObject, 0.01f);
    }
}
