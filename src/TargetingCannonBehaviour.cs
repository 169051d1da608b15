using UnityEngine;

/// <summary>
/// A cannon that turns towards the nearest ship it may target within reach and in line of sight, and fires at it.
/// Its aim is kept as a sprite animation number, which NetworkSynchCustomDataTargetingCannon sends to the clients.
/// </summary>
public class TargetingCannonBehaviour : MonoBehaviour
{
    // 1 or 2: that player, -1: both, 0: none
    public int playerNumberToTarget;
    public float fireRate = 1f;
    public float shotSpeed = 100f;

    // Sprite animation frames, one per aiming direction
    private const int AIM_DIRECTIONS = 16;

    private int spriteAnimationNumber;
    private float fireNextShotAt;

    void Start()
    {
        fireNextShotAt = Time.time + fireRate;
    }

    void FixedUpdate()
    {
        if (GlobalModel.getInstance().currentGame.server)
        {
            GameObject target = FindTarget();
            if (target != null)
            {
                Vector2 toTarget = target.transform.position - transform.position;
                float angleInDegrees = Mathf.Atan2(-toTarget.x, toTarget.y) * Mathf.Rad2Deg;
                SetSpriteAnimationNumber((Mathf.RoundToInt(angleInDegrees * AIM_DIRECTIONS / 360) + AIM_DIRECTIONS) % AIM_DIRECTIONS);

                if (Time.time > fireNextShotAt)
                {
                    fireNextShotAt = Time.time + fireRate;
                    ShotManager.instance.ShootFrom(ShotType.TargetingCannonShot, transform.position, angleInDegrees, shotSpeed, Vector2.zero, gameObject);
                }
            }
        }
    }

    GameObject FindTarget()
    {
        GameObject nearest = null;
        float nearestDistance = GameConstants.TARGETING_CANNON_MAX_DISTANCE;
        foreach (GameObject ship in GameObject.FindGameObjectsWithTag(GameConstants.TAG_PLAYER))
        {
            PlayerController player = ship.GetComponent<PlayerController>();
            if (player == null || player.GetPlayerInfo() == null)
            {
                continue;
            }
            int playerNumber = player.GetPlayerInfo().team + 1;
            float distance = (ship.transform.position - transform.position).magnitude;
            if ((playerNumberToTarget == -1 || playerNumberToTarget == playerNumber) &&
                distance < nearestDistance &&
                EngineUtil.CheckLineOfSight(transform.position, ship.transform.position, (int)distance))
            {
                nearest = ship;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    public int GetSpriteAnimationNumber()
    {
        return spriteAnimationNumber;
    }

    public void SetSpriteAnimationNumber(int number)
    {
        spriteAnimationNumber = number;
    }
}
