/*
 * Converts angles in degrees to direction vectors and rotates vectors about the z axis.
 */
using UnityEngine;

public class MathUtil : MonoBehaviour {

    public static Vector2 UnitVectorInDirection(float angleInDegrees) {
        float angleInRadians = Mathf.Deg2Rad * angleInDegrees;
        // Angle 0 points up (0,1) and grows counterclockwise, so 90 gives (-1,0).
        return new Vector2(-Mathf.Sin(angleInRadians), Mathf.Cos(angleInRadians));
    }

    public static Vector3 UnitVector3InDirection(float angleInDegrees)
    {
        float angleInRadians = Mathf.Deg2Rad * angleInDegrees;
        return new Vector3(-Mathf.Sin(angleInRadians), Mathf.Cos(angleInRadians), 0);
    }

    public static Vector2 RotateVector(Vector2 vector, float angleInDegrees) {
        return Quaternion.AngleAxis (angleInDegrees, Vector3.forward) * vector;
    }
	
}
