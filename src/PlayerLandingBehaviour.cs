/*
 * Each physics step decides whether the ship rests on the ground. It is landed only if it is not
 * underwater, its rotation is inside the upright window, it is not rising faster than the landing
 * epsilon, both sensor objects hit level pixels and its total speed is under the landing limit. A
 * landed ship has its velocity zeroed, its rotation eased toward upright and its gravity switched
 * off. A fast ship touching down with both sensors bounces instead. The touchdown sound plays only
 * on the step the ship becomes landed, and isLanded is rebuilt every step.
 */
using UnityEngine;

public class PlayerLandingBehaviour : MonoBehaviour
{
    public GameObject leftLandingSensor;
    public GameObject rightLandingSensor;
    private bool isLanded = false;
    private static readonly float TOUCHDOWN_SOUND_MIN_TIME_IN_BETWEEN = 2;
    public AudioClip soundOnPlayerLandingTouchdown;
    private static readonly float VOLUME_FOR_TOUCHDOWN = 0.07f;
    /// <summary>
    /// Sentinel for "no snapshot"; for a ship at z 0 it lies 100 units away, so the 3-unit movement
    /// test for the sound passes.
    /// </summary>
    private static readonly Vector3 NO_POSITION_SNAPSHOT = new Vector3(0.0f, 0.0f, -100.0f);
    private static readonly float MOVEMENT_THRESHOLD_FOR_NEW_TOUCHDOWN_SOUND = 3.0f;
    /// <summary>
    /// Earliest Time.time at which another touchdown sound may play.
    /// </summary>
    private float nextLandingSoundAt;
    /// <summary>
    /// Position where the ship was last landed or underwater; it is reset to the sentinel once the
    /// ship moves more than 3 units from it.
    /// </summary>
    private Vector3 positionSnapshot = NO_POSITION_SNAPSHOT;

    // Use this for initialization
    void Awake()
    {
        // The first sound can come no sooner than half a second after Awake, so a ship that starts
        // on the ground stays quiet.
        nextLandingSoundAt = Time.time + 0.5f;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // The previous result is kept for the transition check further down; every early exit
        // leaves isLanded false.
        bool wasLanded = isLanded;
        isLanded = false;
        bool isUnderWater = false;
        PlayerController playerController = GetComponent<PlayerController>();
        isUnderWater = playerController.IsUnderwater();
        if (isUnderWater)
        {
            // If the player is underwater, no more logic needed here
            positionSnapshot = transform.position;
            return;
        }
        
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
        // Rotation is normalized before it is compared with the angle limits.
        EngineUtil.NormalizeRotation(rigidBody);

        // The ship counts as near upright when its rotation is above the first limit or below the
        // second.
        float degreesCounterClockwise = PlatformUtil.IsMobile() ? GameConstants.LANDING_ANGLE_LIMIT1_MOBILE : GameConstants.LANDING_ANGLE_LIMIT1;
        float degreesClockwise = PlatformUtil.IsMobile() ? GameConstants.LANDING_ANGLE_LIMIT2_MOBILE : GameConstants.LANDING_ANGLE_LIMIT2;

        //
        // If the ship is close to upright, we may be landing
        //
        if ((rigidBody.rotation > degreesCounterClockwise) || (rigidBody.rotation < degreesClockwise))
        {
            //
            // If velocity.y <= 0, we are on the way towards ground, currently landing, else skip.
            //
            if (rigidBody.velocity.y <= GameConstants.LANDING_SPEED_EPSILON)
            {
                // Any collision type other than NO_COLLISION counts as ground under a sensor.
                bool leftSensorCollides = PixelLevel.instance.CheckCollision(leftLandingSensor.transform.position.x, leftLandingSensor.transform.position.y, false) != CollisionType.NO_COLLISION;
                bool rightSensorCollides = PixelLevel.instance.CheckCollision(rightLandingSensor.transform.position.x, rightLandingSensor.transform.position.y, false) != CollisionType.NO_COLLISION;

                // Both sensors must hit, so resting on one side only never counts as landed.
                if (leftSensorCollides && rightSensorCollides)
                {
                    // If speed is low, consider this a landing!
                    if (rigidBody.velocity.magnitude < GameConstants.MAX_VELOCITY_TO_LAND)
                    {
                        isLanded = true;
                        rigidBody.velocity = Vector2.zero;
                        EngineUtil.NormalizeRotation(rigidBody);
                        // Each landed step pulls rotation 5% toward 359.9, the fixed point of
                        // 17.995 + 0.95r; for example, 350 becomes 350.495.
                        if (rigidBody.rotation > degreesCounterClockwise)
                        {
                            rigidBody.rotation = 17.995f + 0.95f * rigidBody.rotation;
                        }
                        else if (rigidBody.rotation < degreesClockwise)
                        {
                            // Pulls rotation 5% toward 0; for example, 10 becomes 9.5.
                            rigidBody.rotation =               0.95f * rigidBody.rotation;
                        }

                        // This runs on every landed step at a platform, not only at touchdown.
                        bool isAtLandingPlatform = LevelManager.instance.IsAtLandingPlatform(rigidBody.position);
                        if (isAtLandingPlatform && playerController != null)
                        {
                            playerController.ReceiveLandingBonus();
                        }
                    }
                    else
                    {
                        // If speed is above threshold, bounce off the ground
                        rigidBody.velocity = new Vector2(GameConstants.LANDING_BOUNCE_FACTOR * rigidBody.velocity.x, -GameConstants.LANDING_BOUNCE_FACTOR * rigidBody.velocity.y);
                        // Vertical velocity changes sign, so a downward ship moves upward, and
                        // rotation snaps to 0.
                        rigidBody.rotation = 0.0f;
                    }
                }
            }
        }
        // The sound is considered only on the step where the state changes from airborne to
        // landed.
        if (!wasLanded && isLanded)
        {
            if ((positionSnapshot - transform.position).magnitude > MOVEMENT_THRESHOLD_FOR_NEW_TOUCHDOWN_SOUND &&
                Time.time > nextLandingSoundAt)
            {
                SoundUtil.PlayClipAt(soundOnPlayerLandingTouchdown, transform.position, VOLUME_FOR_TOUCHDOWN);
                // The 2-second gap holds even if the ship bounces between landed and airborne.
                nextLandingSoundAt = Time.time + TOUCHDOWN_SOUND_MIN_TIME_IN_BETWEEN;
            }
        }
        //
        // Turn off gravity when landed
        //
        if (isLanded)
        {
            // With zero velocity and no gravity, the ship stays where it landed.
            GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            positionSnapshot = transform.position;
        }
        else
        {
            // Once the ship drifts more than 3 units from the snapshot, the next touchdown may
            // play the sound again.
            GetComponent<Rigidbody2D>().gravityScale = 1.0f;
            if ((positionSnapshot - transform.position).magnitude > MOVEMENT_THRESHOLD_FOR_NEW_TOUCHDOWN_SOUND)
            {
                // Enough have changed that we now allow a new touchdown to go off
                positionSnapshot = NO_POSITION_SNAPSHOT;
            }
        }
    }

    /// <summary>
    /// Returns the result of the most recent FixedUpdate, not a live check.
    /// </summary>
    public bool IsLanded()
    {
        return isLanded;
    }
}
