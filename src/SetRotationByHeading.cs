using UnityEngine;

/// <summary>
/// Rotates by the heading of the parent rigid body, for pickup effects etc., so that the arrows always point in movement direction
/// </summary>
public class SetRotationByHeading : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
    {
        Rigidbody2D rigidBody = GetComponentInParent<Rigidbody2D>();
        // A resting body gives Atan2(0, 0) = 0, so the rotation is 90. Moving straight down (0,
        // -1) gives -90 + 90 = 0.
        if (rigidBody != null)
        {
            // Always show direction of movement, independent of how the actual physics object rotates!
            transform.rotation = Quaternion.Euler(0, 0, 90.0f + Mathf.Rad2Deg * Mathf.Atan2(rigidBody.velocity.y, rigidBody.velocity.x));
        }
	}
}
