/*
 * Pushes each rigidbody inside the trigger sideways, with force fading linearly with distance.
 */
using UnityEngine;

public class MagnetBehaviour : MonoBehaviour {
    public float strength = 100;
    public float range = 100;

    public void OnTriggerStay2D(Collider2D other)
    {
        Rigidbody2D rb2d = other.gameObject.GetComponentInParent<Rigidbody2D>();
        if (rb2d != null)
        {
            float distance = (gameObject.transform.position - other.transform.position).magnitude;
            // Lerp clamps at range: strength 100, range 100, distance 25 gives 75; beyond 100
            // gives 0.
            float pulseamount = Mathf.Lerp(strength, 0, distance / range);

            // A z rotation above 90 pushes toward +x, otherwise toward -x.
            int x = gameObject.transform.localEulerAngles.z > 90 ? 1 : -1;
            rb2d.AddForce(new Vector2(x * pulseamount, 0));

        }
    }
}
