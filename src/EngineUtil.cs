/*
 * Static helpers for terrain line-of-sight sampling and for keeping a 2D body's rotation in
 * degrees within [0, 360).
 */
using UnityEngine;


public class EngineUtil {

	public static bool CheckLineOfSight( Vector3 from, Vector3 to, int nrOfPointsOnLine ) {
		bool los = true;
		// Samples at fractions i/n for i below n, so from is tested and to is not; with n = 4 the
		// points lie at 0, 0.25, 0.5 and 0.75 of the way. If n ≤ 0, the method returns true.
		for ( int i = 0; i < nrOfPointsOnLine && los; ++i ) {
			if( PixelLevel.instance.CheckCollision(Mathf.Lerp(from.x, to.x, 1f*i/nrOfPointsOnLine), Mathf.Lerp(from.y, to.y, 1f*i/nrOfPointsOnLine), false) != CollisionType.NO_COLLISION ) {
				los = false;
			}
		}
		return los;
	}
	
	public static void NormalizeRotation (Rigidbody2D rigidBody2D) {
		while ( rigidBody2D.rotation < 0 ) {
			rigidBody2D.rotation += 360;
		}
		while ( rigidBody2D.rotation >= 360 ) {
			rigidBody2D.rotation -= 360;
		}
	}
}
