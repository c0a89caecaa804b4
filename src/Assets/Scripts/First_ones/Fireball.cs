/*
 * Projectile that ignores all contacts while charging. On its first hit with a collider that is
 * not filtered out, it deals full damage to a Damagable target. It then adds quarter-damage splash
 * within radius 2 and destroys itself.
 */
using UnityEngine;

public class Fireball : MonoBehaviour
{
    public float damage = 20f;
    public bool FakeBullet;
    public bool charging = true;

    private void OnTriggerEnter2D(Collider2D collider) {
        // While charging, every contact is skipped, so the fireball survives touching things and
        // is not destroyed.
        if(charging) {
            return;
        }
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

        if(!FakeBullet) {
            if (collider.gameObject.tag == "Damagable") {
                collider.gameObject.GetComponent<Damagable>().Damage(damage, 0.4f, true);

                RaycastHit2D[] hits;
                // A cast with a zero direction acts as an overlap test around the fireball. The
                // directly hit target can also be caught, e.g. taking 20 + 5.
                hits = Physics2D.CircleCastAll(origin : gameObject.transform.position, radius : 2f, direction : Vector2.zero);
                for(int i = 0; i < hits.Length; i++) {
                    // Skips the object whose transform is this fireball's parent.
                    if(hits[i].collider.gameObject.tag == "Damagable" && hits[i].collider.gameObject.transform != transform.parent) {
                        hits[i].collider.GetComponent<Damagable>().Damage(damage/4, 0.3f, true);
                    }
                }
            }
        }

        Destroy(gameObject);
    }
}
