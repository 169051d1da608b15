/*
 * Server-side turret that fires a shot along a fixed axis every fireRate seconds and destroys
 * itself once the terrain at its position is gone. FindRequiredOffset works out the muzzle
 * position and angle lazily, just before the first shot.
 */
using UnityEngine;

public class FixedCannonBehaviour : MonoBehaviour {

	public GameObject shotPrefab;
	public float fireRate = 1f;
	public float shotSpeed = 10f;
	public int xdir;
	public int ydir;

	private float fireNextShotAt;
	private bool foundRequiredOffset;
	private Vector3 shotPos;
	private float angleInDegrees;
	private bool cannonAlive = true;
	// Use this for initialization
	void Start () {
		fireNextShotAt = Time.time + fireRate;
	}
	
	/// <summary>
	/// Starts 8 units out along the direction and steps inward until terrain is hit, then moves 3
	/// units back out; if terrain is already hit at 8, the shot starts at 11.
	/// </summary>
	void FindRequiredOffset () {
		foundRequiredOffset = true;
		int distance = 8;
		int distance2 = 8;
		while (PixelLevel.instance.CheckCollision(gameObject.transform.position.x + distance * xdir, gameObject.transform.position.y + distance2 * ydir, false) == CollisionType.NO_COLLISION) {
			distance--;
			distance2--;
		}
		distance += 3;
		distance2 += 3;
		shotPos = new Vector3 (gameObject.transform.position.x + distance * xdir, gameObject.transform.position.y + distance2 * ydir, 0.0f );
		// xdir takes precedence over ydir; if both are zero, the object is deactivated, which
		// blocks the shot in FixedUpdate.
		if (xdir < 0) {
			angleInDegrees = 90;
		} else if (xdir > 0) {
			angleInDegrees = 270;
		} else if (ydir < 0) {
			angleInDegrees = 180;
		} else if ( ydir > 0 ) {
			angleInDegrees = 0;
		} else {
			Debug.LogWarning( "Incorrect FixedCannon" );
			gameObject.SetActive( false );
		}
	}
	
	void FixedUpdate () {
		if (cannonAlive && GlobalModel.getInstance ().currentGame.server) {
			if (Time.time > fireNextShotAt) {
				fireNextShotAt = Time.time + fireRate;
				if (!foundRequiredOffset) {
					FindRequiredOffset ();
				}
				if (gameObject.activeSelf) {
					ShotManager.instance.ShootFrom (ShotType.FixedCannonShot, shotPos, angleInDegrees, shotSpeed, Vector2.zero);
				}
			}
			
			// A cannon whose own position no longer hits terrain is removed; cannonAlive stops
			// further work in any steps before Destroy takes effect.
			if (PixelLevel.instance.CheckCollision (transform.position.x, transform.position.y, false) == CollisionType.NO_COLLISION) {
				Debug.Log ("Destroying cannon");
				cannonAlive = false;
				Destroy (gameObject);
			}
		}
	}
}
