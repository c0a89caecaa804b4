/*
 * Melee hitbox whose collider is enabled only while active. It damages each Damagable at most once
 * per activation. Hits count only on the copy whose grandparent's PlayerLogic is owned locally, so
 * a swing is not applied by every client.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwordScript : MonoBehaviour
{
    public float damage = 34;
    public bool active;
    public bool isDagger;
    List<GameObject> hits;

    // Start is called before the first frame update
    void Start() {
        hits = new List<GameObject>();
    }

    // Update is called once per frame
    void Update() {
        
        if(!active) {
            // Clearing the list while inactive lets the next swing hit the same targets again.
            hits.Clear();
            gameObject.GetComponent<Collider2D>().enabled = false;
            return;
        }
        gameObject.GetComponent<Collider2D>().enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        if(collider.gameObject.tag == "Damagable" && active && transform.parent.transform.parent.GetComponent<PlayerLogic>().IsOwner) {
            if(hits.Contains(collider.gameObject)) {
                return;
            }
            // For daggers, an angle above 130° between the target's up axis and the direction from
            // the target to the wielder counts as a strike from behind. That strike deals 5×
            // damage (34 → 170).
            if(Vector2.Angle(collider.gameObject.transform.up, (transform.parent.transform.position - collider.gameObject.transform.position)) > 130 && isDagger) {
                collider.gameObject.GetComponent<Damagable>().Damage(damage * 5, 0.5f, true);
            }
            else { 
                collider.gameObject.GetComponent<Damagable>().Damage(damage, 0.3f, true);
            }
            hits.Add(collider.gameObject);
        }
    }
}
