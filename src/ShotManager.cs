/*
 * Shots exist only as entries of a list, with no GameObjects. ShootFrom appends an entry, and each
 * FixedUpdate moves every entry and tests it first against the tagged player ships, then against
 * the PixelLevel terrain. A shot is removed on its first hit. An explosive shot also calls
 * Shockwave on the same ship array when it ends. Other scripts reach the manager through the
 * static instance set in Awake, so Awake must have run before they shoot.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves every shot of the level in each fixed step. A shot ends on the first ship it hits (never its owner),
/// on ground (taking the destructible ground around it) or at the level limit; explosive shots push the ships
/// around them that are in line of sight.
/// </summary>
public class ShotManager : MonoBehaviour
{
    public static ShotManager instance;

    /// <summary>
    /// A ship is hit when its transform position is strictly closer than this, in world units.
    /// </summary>
    public const float SHIP_HIT_RADIUS = 6f;

    /// <summary>
    /// These radii are in level pixels, and RemoveInArea clears a square, so 2 clears at most 5 by
    /// 5 pixels and 6 at most 13 by 13.
    /// </summary>
    private const int CRATER_RADIUS = 2;
    private const int EXPLOSION_CRATER_RADIUS = 6;
    private static readonly Vector2 GRAVITY = new Vector2(0, -9.81f);

    class Shot
    {
        public ShotType type;
        public Vector2 position;
        public Vector2 velocity;
        /// <summary>
        /// When this is null, no ship is spared.
        /// </summary>
        public GameObject owner;
    }

    private List<Shot> shots = new List<Shot>();

    void Awake()
    {
        instance = this;
    }

    public void ShootFrom(ShotType type, Vector3 position, float angleInDegrees, float speed, Vector2 velocity, GameObject owner = null)
    {
        Shot shot = new Shot();
        shot.type = type;
        shot.position = position;
        // The shooter's own velocity is added to the muzzle velocity, which is why the cannon
        // passes Vector2.zero.
        shot.velocity = velocity + MathUtil.UnitVectorInDirection(angleInDegrees) * speed;
        shot.owner = owner;
        shots.Add(shot);
    }

    void FixedUpdate()
    {
        GameObject[] ships = GameObject.FindGameObjectsWithTag(GameConstants.TAG_PLAYER);
        // The loop runs backwards so that RemoveAt(i) leaves the shots still to visit at their
        // indices.
        for (int i = shots.Count - 1; i >= 0; i--)
        {
            Shot shot = shots[i];
            if (shot.type == ShotType.Bomb)
            {
                // In FixedUpdate, Time.deltaTime is the fixed step, so with 0.02 s a bomb gains
                // 0.1962 downward speed per step.
                shot.velocity += GRAVITY * Time.deltaTime;
            }
            shot.position += shot.velocity * Time.deltaTime;

            // Ships are tested before ground, so a shot that reaches a ship inside terrain damages
            // it and digs nothing.
            PlayerController ship = ShipHitBy(shot, ships);
            if (ship != null)
            {
                ship.TakeDamage(Damage(shot.type));
            }
            else if (PixelLevel.instance.CheckCollision(shot.position.x, shot.position.y, false) != CollisionType.NO_COLLISION)
            {
                // Any collision ends the shot, including indestructible ground and the level
                // limit, but only destructible cells are removed. RemoveInArea clamps the square
                // to the level, so at the limit it may remove nothing.
                int removed = PixelLevel.instance.RemoveDestructibleAround(shot.position, IsExplosive(shot.type) ? EXPLOSION_CRATER_RADIUS : CRATER_RADIUS);
                if (removed > 0)
                {
                    Debug.Log(shot.type + " removed " + removed + " ground pixels at " + shot.position);
                }
            }
            else
            {
                // Shots that hit nothing stay in the list, and every path below this point ends
                // the shot.
                continue;
            }

            // Explosives push ships whether they ended on a ship or on ground.
            if (IsExplosive(shot.type))
            {
                Shockwave(shot.position, ships);
            }
            shots.RemoveAt(i);
        }
    }

    PlayerController ShipHitBy(Shot shot, GameObject[] ships)
    {
        foreach (GameObject ship in ships)
        {
            // The first ship in array order within the radius is hit, not the nearest one. The
            // owner and objects without a PlayerController are skipped.
            if (ship != shot.owner && ship.GetComponent<PlayerController>() != null &&
                ((Vector2)ship.transform.position - shot.position).magnitude < SHIP_HIT_RADIUS)
            {
                return ship.GetComponent<PlayerController>();
            }
        }
        return null;
    }

    //
    // Ships near the explosion are pushed away; those further off only if they see it
    //
    void Shockwave(Vector2 center, GameObject[] ships)
    {
        foreach (GameObject ship in ships)
        {
            Vector2 away = (Vector2)ship.transform.position - center;
            float distance = away.magnitude;
            if (distance < GameConstants.SHOCKWAVE_MAX_DISTANCE_TO_CHECK_LINE_OF_SIGHT &&
                (distance < GameConstants.SHOCKWAVE_MIN_DISTANCE_TO_CHECK_LINE_OF_SIGHT ||
                 EngineUtil.CheckLineOfSight(ship.transform.position, center, (int)distance)))
            {
                // The force falls as 1/distance but is capped at the MIN distance, so a closer
                // ship gets STRENGTH / MIN. At distance zero the normalized vector is zero and
                // nothing is pushed.
                ship.GetComponent<Rigidbody2D>().AddForce(away.normalized * GameConstants.SHOCKWAVE_IMPACT_STRENGTH /
                    Mathf.Max(distance, GameConstants.SHOCKWAVE_MIN_DISTANCE_TO_CHECK_LINE_OF_SIGHT));
            }
        }
    }

    //
    // Explosives take half of a full shield, other shots a tenth
    //
    static float Damage(ShotType type)
    {
        return IsExplosive(type) ? GameConstants.PLAYER_HEALTH / 2 : GameConstants.PLAYER_HEALTH / 10;
    }

    static bool IsExplosive(ShotType type)
    {
        // This set decides crater size, damage and whether a shockwave follows.
        return type == ShotType.Bomb || type == ShotType.Missile || type == ShotType.Mine;
    }
}
