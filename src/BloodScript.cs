using UnityEngine;

public class BloodScript : MonoBehaviour {
    void Start() {
        Destroy(gameObject, 60);
    }
    private float elapsedTime;
    void FixedUpdate() {
        elapsedTime += Time.deltaTime;
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - (elapsedTime / 60));
    }
}
