/*
 * Projectile with the same layer and Floor filters as the others. On a Damagable hit it deals
 * damage and attaches a poisonEffect carrying specialDamage. It destroys itself on any contact
 * that is not filtered out.
 */
using UnityEngine;

public class ThrowingDagger : MonoBehaviour
{
    public float damage = 20f;
    public bool FakeBullet;
    public float specialDamage;
    public GameObject poisonEffect;

    private void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.layer == 6 || collider.gameObject.layer == 11) {
            return;
        }
        if (collider.gameObject.layer == 8) {
            return;
        }

        if (collider.gameObject.layer == 9) {
            return;
        }

        if (collider.gameObject.tag == "Floor") {
            return;
        }

        if (!FakeBullet) {
            if (collider.gameObject.tag == "Damagable") {
                collider.gameObject.GetComponent<Damagable>().Damage(damage, 1f, true);
                // The effect is parented to the target because PoisonEffect damages its
                // transform.parent.
                GameObject effect = Instantiate(poisonEffect, collider.gameObject.transform.position, collider.gameObject.transform.rotation, collider.gameObject.transform);
                effect.GetComponent<PoisonEffect>().damage = specialDamage;
            }
        }

        Destroy(gameObject);
    }
}
