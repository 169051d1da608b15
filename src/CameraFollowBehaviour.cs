/*
 * Drives one of possibly several local split-screen cameras: it finds which local player is bound
 * to its cameraNumber, follows that player's ship with velocity lookahead and frame-rate
 * independent smoothing, and draws a life counter and a rotating weapon wheel. Start sets up the
 * viewport and HUD, then hides the camera by shrinking its far clip plane. LateUpdate later finds
 * the ship, reveals the camera, snaps it once and sets initialized, and only after that does OnGUI
 * draw the HUD elements. playerInfo, set in Start, drives the life counter, while playerToFollow,
 * set each LateUpdate, drives following and the weapon wheel.
 */
using UnityEngine;


public class CameraFollowBehaviour : MonoBehaviour {
	/// <summary>
	/// World-space bounds for the camera centre; LateUpdate clamps X to these directly and insets Y
	/// further by half the orthographic size plus 30.
	/// </summary>
	public float cameraMinX;
	public float cameraMaxX;
	public float cameraMinY;
	public float cameraMaxY;
	/// <summary>
	/// Caps the velocity lookahead: horizontal lookahead is limited to half of this value, vertical
	/// lookahead to the full value.
	/// </summary>
	public float cameraMaxLookahead = 400;
	/// <summary>
	/// When set, OnGUI draws nothing.
	/// </summary>
	public bool spy = false;
	public Texture2D lifeIndicator;
	public Texture2D weaponMissile;
	public Texture2D weaponBomb;
	public Texture2D weaponMine;
	public Texture2D weaponBackwardCannon;
	public Texture2D weaponCircleShot;
	public Texture2D weaponSelected;
	public HUD hud;
	
	private PlayerInfo playerInfo;
	private PlayerController playerToFollow;
	private bool initialized;
	private float weaponRotatorAngle = 0.0f;
	/// <summary>
	/// Multiplier applied to every HUD pixel offset and size.
	/// </summary>
	private float guiScale = 2.0f;
	private float shieldPercent = 1f;
	/// <summary>
	/// Current edge length of the shrinking icon for a just-lost life; it goes from 16 toward 0 and
	/// then resets.
	/// </summary>
	private float sizeOfLostLife = 16;
	/// <summary>
	/// Life count recorded when the last loss animation finished; -1 makes the first draw just
	/// record the current count.
	/// </summary>
	private int prevLifeCount = -1;

	/// <summary>
	/// Order of weapon ids around the wheel; slot i sits at angle 2π·i/Length.
	/// </summary>
	private static int[] availableWeapons = new int[]{0,1,2,3,4};

	private static readonly int lifeCounterXPos = 6;
	private static readonly int weaponIndicatorXCenter = 50;
	private static readonly int weaponIndicatorYCenter = 25;

	/// <summary>
	/// Matched against PlayerInfo.localCamera to pick the player this camera serves.
	/// </summary>
	public int cameraNumber = 0;

	void Start () {
		int localPlayerCount = 0;
		// Counts local players and keeps the one bound to this camera; if several match, the last
		// one enumerated wins.
		foreach (PlayerInfo info in GlobalModel.getInstance().currentGame.players.Values) {
            if (info.local)
            {
                localPlayerCount++;
            }
            if (info.local && info.localCamera == cameraNumber)
            {
                playerInfo = info;
            }
		}
        // With one local player only camera 0 stays active and takes the whole screen; with
        // several, each camera keeps its configured viewport.
        if (localPlayerCount == 1)
        {
            if (cameraNumber > 0) {
				Debug.Log ( "Disabling camera #" + cameraNumber );
				base.gameObject.SetActive(false);
			}
			else {
				Debug.Log ( "camera #" + cameraNumber + " for player:" + playerInfo.nickname );
        
				Camera camera = base.gameObject.GetComponent<Camera>();
				camera.rect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
				camera.orthographicSize = 250f;
				InitializeHUD();
			}
		}
		else {
			InitializeHUD();
		}
		// The camera stays hidden until LateUpdate finds its player and calls ShowCamera.
		HideCamera ();
	}

	private void InitializeHUD () {
		// Replaces the prefab reference with a fresh instance, so later calls such as SetPlayer go
		// to the clone.
		hud = Instantiate (hud);
		hud.Initialize ( base.gameObject.GetComponent<Camera>() );
	}
	
	
	void OnGUI () {
		if (!this.spy) {
				if (playerToFollow != null) {
					float speed = 0.05f;
					this.shieldPercent = Mathf.Lerp (this.shieldPercent, playerToFollow.GetShieldPercent (), speed);
				} else {
					this.shieldPercent = 0f;
				}
				if (this.initialized) {
				this.LifeCounterInTopLeftCorner ();
				this.WeaponIndicatorInTopRightCorner ();
				}
		}
	}

	/// <summary>
	/// Adds amount and wraps once past 2π; negative results are not wrapped.
	/// </summary>
	private static float addAngleRadians (float angle, float amount) {
		angle += amount;
		if (angle > 2.0f*Mathf.PI) {
			angle -= 2.0f*Mathf.PI;
		}
		return angle;
	}

	private void WeaponIndicatorInTopRightCorner () {
		// Stays at slot 0's angle when no player is followed or the selected weapon is not in the
		// wheel.
		float angleToSeekTo = 0;
		
		if (playerToFollow != null) {
			int selectedWeapon = playerToFollow.GetWeaponChoice ();
			for (int i = 0; i < availableWeapons.Length; i++) {
				if (availableWeapons [i] == selectedWeapon) {
					// Example: weapon 2 of 5 gives 2π·2/5 ≈ 2.51 rad.
					angleToSeekTo = 2.0f * Mathf.PI * (i / (float)availableWeapons.Length);
				}
			}
		}
		
		float stepSize = Mathf.PI / 60.0f;
		bool drawSelect = false;
		// The wheel only turns forward, π/60 (3 degrees) per call, wrapping past 2π, so reaching a
		// lower target angle goes the long way round.
		if (Mathf.Abs (weaponRotatorAngle - angleToSeekTo) > stepSize) {
				weaponRotatorAngle = addAngleRadians (weaponRotatorAngle, stepSize);
		}
		
		// Snaps onto the target once within one step and marks the selection as reached, so the
		// inner highlight is drawn.
		if (Mathf.Abs (weaponRotatorAngle - angleToSeekTo) < stepSize) {
			weaponRotatorAngle = angleToSeekTo;
			drawSelect = true;
		}
		
		float angleStep = Mathf.PI * 2.0f / availableWeapons.Length;
		Rect rect = base.gameObject.GetComponent<Camera>().pixelRect;
		float centerX = rect.width - weaponIndicatorXCenter * guiScale;
		int radius = 30;
		for (int i=0; i < availableWeapons.Length; i++) {
			// Slot i is at the top of the circle when weaponRotatorAngle equals angleStep·i: sin
			// is 0 and yCoord is 25 − 30 = −5. The horizontal radius is pre-scaled here, while
			// vertical offsets are scaled in the Rect below.
			float xCoord = centerX + guiScale * radius * Mathf.Sin(weaponRotatorAngle - angleStep*i);
			float yCoord = weaponIndicatorYCenter - radius * Mathf.Cos(weaponRotatorAngle - angleStep * i);
			
			Texture2D image = null;
			switch (i) {
			case 1:
				image = weaponBomb;
				break;
			case 2:
				image = weaponMine;
				break;
			case 0:
				image = weaponMissile;
				break;
			case 3:
				image = weaponBackwardCannon;
				break;
			case 4:
				image = weaponCircleShot;
				break;
			default:
					break;
			}
			// Icons are 24 units square and centred on the point; the extra 32 shifts the wheel
			// down, so a top slot's centre lands (32 − 5)·2 = 54 pixels below the viewport top.
			GUI.DrawTexture (new Rect(rect.x + xCoord-12* guiScale, rect.y + (32+yCoord-12)*guiScale, 24*guiScale, 24*guiScale), image);
		}
		
		// draw selected item indicator
		GUI.DrawTexture (new Rect(rect.x + centerX-14*guiScale, rect.y + (32+weaponIndicatorYCenter-radius-14)*guiScale, 28*guiScale, 28*guiScale), weaponSelected);
		if (drawSelect) {
			GUI.DrawTexture (new Rect(rect.x + centerX-12*guiScale, rect.y + (32+weaponIndicatorYCenter-radius-12)*guiScale, 24*guiScale, 24*guiScale), weaponSelected);
		}
	}

	
	private void LifeCounterInTopLeftCorner()
		{
        if (playerInfo != null)
            {
	            Rect r = base.gameObject.GetComponent<Camera>().pixelRect;
	            int lifeCount = PlayerManager.instance.GetLifeCount(playerInfo);
	            // Draws one 16-unit icon per remaining life, 22 units apart, starting 6 units from
	            // the camera's left edge.
	            for (int i = 0; i < lifeCount; ++i)
	            {
	                GUI.DrawTexture(new Rect(r.x + (lifeCounterXPos + i * 22) * guiScale, r.y + (10) * guiScale, 16 * guiScale, 16 * guiScale), lifeIndicator);
	            }
	            // After a loss, an extra icon is drawn in the slot just past the remaining lives,
	            // shrinking by 0.5 per call and staying centred in its 16-unit cell. After 32
	            // calls it reaches 0; the else branch then records the new count and restores the
	            // size.
	            if (prevLifeCount > lifeCount && sizeOfLostLife > 0)
	            {
	                GUI.DrawTexture(new Rect(r.x + (lifeCounterXPos + lifeCount * 22 + (16 - sizeOfLostLife)/2.0f) * guiScale, r.y + (10 + (16 - sizeOfLostLife) / 2.0f) * guiScale, sizeOfLostLife * guiScale, sizeOfLostLife * guiScale), lifeIndicator);
	                sizeOfLostLife -= 0.5f;
	            }
	            else
	            {
	                prevLifeCount = lifeCount;
	                sizeOfLostLife = 16;
	            }
	        }
	    }

	private void PlayerBar(){
		GameObject[] playerObjs = GameObject.FindGameObjectsWithTag("GF2Player");
		foreach (GameObject o in playerObjs) {
			PlayerController p = o.GetComponent<PlayerController>();
			if ( p != null ){
				Vector3 pos = GetComponent<Camera>().WorldToViewportPoint(p.transform.position);
				if ( pos.x > 0.03 && pos.x < 0.97 && pos.y > 0.03 && pos.y < 0.97 ){
					float visibilityMult = Mathf.Min (Mathf.Clamp (0.5f - Mathf.Abs (pos.x - 0.5f), 0, 0.1f), Mathf.Clamp (0.5f - Mathf.Abs (pos.y - 0.5f), 0, 0.1f));
					Vector3 v = GetComponent<Camera>().ViewportToScreenPoint(new Vector3(pos.x, 1.02f-pos.y));
					DrawShipShieldBar( new Rect( v.x - 10, v.y, 20, 1), p.GetShieldPercent(), visibilityMult*10   );
				}
			}
		}
	}


	void DrawShipShieldBar ( Rect rect, float amount, float visibility ) {
				
		GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width+1, rect.height), ResourceLoaderUtils.makeTexture(new Color(0.1f, 0.1f, 0.1f, visibility)) );
		GUI.DrawTexture(new Rect(rect.x, rect.y, Mathf.Round ( ( rect.width+1 ) * amount), rect.height), ResourceLoaderUtils.makeTexture(new Color(0.1f, 0.7f, 0.1f, visibility)) );
	}
	
	void ResetCameraHard () {
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, playerToFollow.transform.position.y, gameObject.transform.position.z);
	}

	private void HideCamera () {
		base.gameObject.GetComponent<Camera>().farClipPlane = 0.5f;
	}
	
	private void ShowCamera () {
		base.gameObject.GetComponent<Camera>().farClipPlane = 300;
	}
	
	
	void LateUpdate () {
		
		GameObject[] playerObjs = GameObject.FindGameObjectsWithTag ("GF2Player");
		foreach (GameObject o in playerObjs) {
			PlayerController p = o.GetComponent<PlayerController>();
			// The last matching tagged ship wins, and the HUD is retargeted to it every frame.
			if ( ( p != null && p.GetPlayerInfo() != null )  && p.GetPlayerInfo().localCamera == cameraNumber ) {
				playerToFollow = p;
				hud.SetPlayer ( p );
			}
		}
		
		
		if ( playerToFollow != null ) {
			ShowCamera();
			// On the first frame with a ship, only the camera's Y snaps to it; X is left to the
			// smoothing.
			if ( !initialized) {
				ResetCameraHard();
				initialized = true;
			}
			
			// local stuff here
			float playerX = playerToFollow.gameObject.transform.position.x;
			// Lookahead: the target leads the ship by its velocity. With the default lookahead of
			// 400, X uses 1× velocity clamped to ±200 and Y uses 2× velocity clamped to ±400.
			playerX += Mathf.Clamp ( playerToFollow.GetComponent<Rigidbody2D>().velocity.x, -cameraMaxLookahead/2, cameraMaxLookahead/2 ); 
			float playerY = playerToFollow.gameObject.transform.position.y;
			playerY += Mathf.Clamp ( playerToFollow.GetComponent<Rigidbody2D>().velocity.y * 2, -cameraMaxLookahead, cameraMaxLookahead ); 
				
			float applySpeed = 1.0f/60.0f;
			
			// Makes the smoothing frame-rate independent: with sluggishness factor f, a 60 fps
			// frame keeps f of the old position and a 30 fps frame keeps f², giving the same decay
			// per second.
			float applyPower = Mathf.Pow ( GameConstants.CAMERA_SLUGGINESS_FACTOR, Time.deltaTime/applySpeed);
			
			// Blends the old position toward the target, then clamps; with orthographic size 250
			// the Y range is cameraMinY + 155 to cameraMaxY − 155.
			gameObject.transform.position = new Vector3 ( Mathf.Clamp(gameObject.transform.position.x * applyPower + (1-applyPower) * playerX, cameraMinX, cameraMaxX),
			                                              Mathf.Clamp(gameObject.transform.position.y * applyPower + (1-applyPower) * playerY, cameraMinY + GetComponent<Camera>().orthographicSize/2 + 30, cameraMaxY - GetComponent<Camera>().orthographicSize/2 - 30),
			                                              gameObject.transform.position.z );
		}
	}

}
