/*
 * Effect attached as a child of a target. Each physics step it damages the parent's Damagable at
 * damage per second, then removes itself once duration has elapsed, about 20 total by default.
 */
using UnityEngine;

public class PoisonEffect : MonoBehaviour
{
    public float damage = 20f;
    public float duration = 1f;
    float durationTimer;


    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
        durationTimer += Time.deltaTime;
        transform.parent.GetComponent<Damagable>().Damage(damage * Time.deltaTime, 0f, false);
        if(durationTimer >= duration) {
            Destroy(gameObject);
        }
    }
}
