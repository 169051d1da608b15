/*
 * Runs one player's ship. Awake scales the maxima from the game settings, and each FixedUpdate of
 * a local, living ship reads axis, gyro and touch input to rotate, thrust, fire and cycle weapons,
 * then tests hull points against PixelLevel and bounces the ship. Shield, fuel and ammunition are
 * floats shared by firing, landing refills, powerups, damage and network serialization, and the
 * Get...Percent methods read them as fractions of their maxima. SetPlayerInfo must be called
 * before the ship steers, takes damage or counts gates, because each of these returns early on a
 * null playerInfo. Race gates advance the PlayerInfo counters and report completed races to
 * PlayerManager.
 */
using UnityEngine;

/// <summary>
/// The player's ship: controls, shield, fuel, ammunition, weapons, ground collisions and race gates
/// </summary>
public class PlayerController : MonoBehaviour
{
    public PlayerControls playerControls;

    private PlayerInfo playerInfo;

    private float shield;
    private float maxShield;
    private float fuel;
    private float maxFuel;
    private float ammoPrimary;
    private float maxAmmoPrimary;
    private float ammoSecondary;
    private float maxAmmoSecondary;
    private int weaponChoice;
    private long allowedWeapons;
    private float reloadTimeFactor;

    private float nextPrimaryShotAt;
    private float nextSecondaryShotAt;
    private bool weaponCycleHeld;
    private bool touchingGround;
    private bool destroyed;

    private static readonly float THRUST_FORCE = 30f;
    /// <summary>
    /// In FixedUpdate Time.deltaTime is the fixed step, so with a 0.02 s step thrusting costs 1
    /// fuel per step.
    /// </summary>
    private static readonly float FUEL_USED_PER_SECOND = 50f;
    private static readonly float PRIMARY_SHOT_SPEED = 200f;
    private static readonly float MISSILE_SPEED = 120f;
    private static readonly float PRIMARY_RELOAD_TIME = 0.15f;
    private static readonly float SECONDARY_RELOAD_TIME = 0.5f;
    private static readonly float SHOT_DISTANCE_FROM_SHIP = 8f;
    private static readonly float HULL_RADIUS = 3.5f;
    private static readonly int HULL_POINTS = 6;
    private static readonly int CIRCLE_SHOT_COUNT = 8;
    private static readonly int RACE_LAP_COUNT = 3;

    //
    // Part of the maximum shield, fuel and ammunition refilled per second on a landing platform
    //
    private static readonly float LANDING_REFILL_PER_SECOND = 0.5f;

    //
    // Bits of GameSettingsModel.allowedWeapons, indexed by GameConstants.WEAPON_*
    //
    private static readonly long[] weaponBits = new long[] { GameSettingsModel.MISSILE, GameSettingsModel.BOMB, 0x4, 0x8, 0x10 };

    void Awake()
    {
        //
        // Shield, fuel and ammunition as the game settings' percentages of the maximum values
        //
        GameSettingsModel settings = GlobalModel.getInstance().currentGame.gameSettings;
        // A setting of 50 gives half of GameConstants.PLAYER_HEALTH; the fuel and ammunition
        // maxima scale the same way.
        maxShield = GameConstants.PLAYER_HEALTH * (float)settings.health / 100f;
        maxFuel = GameConstants.PLAYER_MAX_FUEL * (float)settings.fuel / 100f;
        maxAmmoPrimary = GameConstants.PLAYER_MAX_PRIMARY_AMMO * (float)settings.primaryAmmo / 100f;
        maxAmmoSecondary = GameConstants.PLAYER_MAX_SECONDARY_AMMO * (float)settings.secondaryAmmo / 100f;
        // Reload times are divided by the speed percentage: a reloadSpeed of 200 gives a factor of
        // 0.5, so the primary reload drops from 0.15 s to 0.075 s.
        reloadTimeFactor = 100f / (float)settings.reloadSpeed;
        allowedWeapons = settings.allowedWeapons;

        shield = maxShield;
        fuel = maxFuel;
        ammoPrimary = maxAmmoPrimary;
        ammoSecondary = maxAmmoSecondary;

        // Starting at the last index makes CycleWeapon try index 0 first, so the ship starts with
        // the lowest allowed weapon; with none allowed weaponChoice stays at the last index and
        // FireSecondary refuses to fire.
        weaponChoice = GameConstants.WEAPON_COUNT - 1;
        CycleWeapon();
    }

    public void SetPlayerInfo(PlayerInfo playerInfo)
    {
        this.playerInfo = playerInfo;
    }

    public PlayerInfo GetPlayerInfo()
    {
        return playerInfo;
    }

    void FixedUpdate()
    {
        //
        // Only the local players' ships are steered here, until their race is completed
        //
        if (playerInfo == null || !playerInfo.local || playerInfo.raceCompleted || destroyed)
        {
            return;
        }
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();

        // The input, between about -1 and 1 plus any touch buttons, is negated so that a positive
        // axis turns clockwise.
        rigidBody.angularVelocity = -GetRotationInput() * RotationalSpeed.GetRotationalSpeed() * Time.deltaTime;

        if ((Input.GetAxis(playerControls.thrustControl) > 0.5f || Touched(TouchControls.thrust)) && fuel > 0)
        {
            // Thrust never drives fuel below zero: with 0.4 fuel left and a step cost of 1, only
            // 0.4 is used and counted in both stats.
            float fuelUsed = Mathf.Min(fuel, FUEL_USED_PER_SECOND * Time.deltaTime);
            fuel -= fuelUsed;
            playerInfo.stats.fuel += fuelUsed;
            GlobalModel.getInstance().currentGame.stats.fuel += fuelUsed;
            rigidBody.AddForce(MathUtil.UnitVectorInDirection(rigidBody.rotation) * THRUST_FORCE);
        }

        //
        // Up fires the primary weapon, down the chosen secondary weapon
        //
        float shooting = Input.GetAxis(playerControls.axisForShooting);
        // The else makes primary fire win when both are pressed, so one step fires at most one of
        // the two weapons.
        if (shooting > 0.5f || Touched(TouchControls.fire))
        {
            FirePrimary(rigidBody);
        }
        else if (shooting < -0.5f || Touched(TouchControls.fireSecondary))
        {
            FireSecondary(rigidBody);
        }

        bool weaponCyclePressed = Input.GetAxis(playerControls.weaponCycle) > 0.5f || Touched(TouchControls.weaponCycle);
        // Cycling happens only on the step the control goes down; holding it does not cycle again
        // until it is released.
        if (weaponCyclePressed && !weaponCycleHeld)
        {
            CycleWeapon();
        }
        weaponCycleHeld = weaponCyclePressed;

        CheckLevelCollision(rigidBody);

        if (GlobalModel.getInstance().currentGame.gameSettings.gameMode == GameMode.Race)
        {
            // Recorded for the race path
            AnalyticsReporter.AddPlayerPosition(playerInfo.userId, rigidBody.position.x, rigidBody.position.y, rigidBody.rotation, Time.time);
        }
    }

    float GetRotationInput()
    {
        float rotation = Input.GetAxis(playerControls.axisForRotation);
        if (GyroControls.IsEnabled())
        {
            // The device's tilt steers
            rotation = Input.gyro.gravity.x;
        }
        // Touch buttons add to the axis or gyro value, so both can be used together.
        if (Touched(TouchControls.rotateLeft))
        {
            rotation -= 1;
        }
        if (Touched(TouchControls.rotateRight))
        {
            rotation += 1;
        }
        return rotation;
    }

    //
    // The on-screen controls count only with touch controls
    //
    bool Touched(Touchable control)
    {
        return PlatformUtil.HasTouchControls() && control.touched;
    }

    void FirePrimary(Rigidbody2D rigidBody)
    {
        // Ammunition is a float that refills gradually, so a shot needs a whole unit: 0.6 left
        // cannot fire.
        if (Time.time >= nextPrimaryShotAt && ammoPrimary >= 1)
        {
            nextPrimaryShotAt = Time.time + PRIMARY_RELOAD_TIME * reloadTimeFactor;
            ammoPrimary--;
            CountShot(ShotType.Shot);
            Shoot(ShotType.Shot, rigidBody.rotation, PRIMARY_SHOT_SPEED, rigidBody.velocity);
        }
    }

    void FireSecondary(Rigidbody2D rigidBody)
    {
        // A refused shot leaves the reload timer and ammunition untouched.
        if (Time.time < nextSecondaryShotAt || ammoSecondary < 1 || !IsWeaponAllowed(weaponChoice))
        {
            return;
        }
        nextSecondaryShotAt = Time.time + SECONDARY_RELOAD_TIME * reloadTimeFactor;
        ammoSecondary--;
        float heading = rigidBody.rotation;
        switch (weaponChoice)
        {
            case GameConstants.WEAPON_MISSILE:
                CountShot(ShotType.Missile);
                Shoot(ShotType.Missile, heading, MISSILE_SPEED, rigidBody.velocity);
                break;
            case GameConstants.WEAPON_BOMB:
                CountShot(ShotType.Bomb);
                // Bombs and mines leave backwards with no speed of their own; a bomb keeps the
                // ship's velocity, while a mine gets zero velocity.
                Shoot(ShotType.Bomb, heading + 180, 0, rigidBody.velocity);
                break;
            case GameConstants.WEAPON_MINE:
                CountShot(ShotType.Mine);
                Shoot(ShotType.Mine, heading + 180, 0, Vector2.zero);
                break;
            case GameConstants.WEAPON_BACKWARDCANNON:
                CountShot(ShotType.Shot);
                Shoot(ShotType.Shot, heading + 180, PRIMARY_SHOT_SPEED, rigidBody.velocity);
                break;
            case GameConstants.WEAPON_CIRCLESHOT:
                // The volley counts as one shot in the stats; its shots leave at 0, 45, 90 and so
                // on up to 315 degrees from the heading.
                CountShot(ShotType.CircleShot);
                for (int i = 0; i < CIRCLE_SHOT_COUNT; i++)
                {
                    Shoot(ShotType.CircleShot, heading + i * 360f / CIRCLE_SHOT_COUNT, PRIMARY_SHOT_SPEED, rigidBody.velocity);
                }
                break;
        }
    }

    void Shoot(ShotType type, float angleInDegrees, float speed, Vector2 velocity)
    {
        // The shot appears 8 units out along its own direction, beyond the 3.5 unit hull radius.
        Vector3 position = transform.position + MathUtil.UnitVector3InDirection(angleInDegrees) * SHOT_DISTANCE_FROM_SHIP;
        ShotManager.instance.ShootFrom(type, position, angleInDegrees, speed, velocity, gameObject);
    }

    void CountShot(ShotType type)
    {
        playerInfo.stats.AddShot(type);
        GlobalModel.getInstance().currentGame.stats.AddShot(type);
    }

    void CycleWeapon()
    {
        for (int i = 1; i <= GameConstants.WEAPON_COUNT; i++)
        {
            // Tries the next indices in wrap-around order; the last try, i equal to WEAPON_COUNT,
            // is the current weapon, so the choice stays when it is the only one allowed.
            int weapon = (weaponChoice + i) % GameConstants.WEAPON_COUNT;
            if (IsWeaponAllowed(weapon))
            {
                weaponChoice = weapon;
                return;
            }
        }
    }

    bool IsWeaponAllowed(int weapon)
    {
        return (allowedWeapons & weaponBits[weapon]) != 0;
    }

    void CheckLevelCollision(Rigidbody2D rigidBody)
    {
        //
        // Points around the hull: the level limit bounces the ship back into the level, ground hurts it and
        // bounces it off, slowed down, and indestructible ground also repulses it
        //
        Vector2 position = rigidBody.position;
        Vector2 awayFromGround = Vector2.zero;
        CollisionType worstCollision = CollisionType.NO_COLLISION;
        // Six points, at 0, 60 and up to 300 degrees, each HULL_RADIUS from the ship's position.
        for (int i = 0; i < HULL_POINTS; i++)
        {
            Vector2 direction = MathUtil.UnitVectorInDirection(i * 360f / HULL_POINTS);
            CollisionType collision = PixelLevel.instance.CheckCollision(position.x + direction.x * HULL_RADIUS, position.y + direction.y * HULL_RADIUS, false);
            if (collision != CollisionType.NO_COLLISION)
            {
                // Each hit direction points into the obstacle, so subtracting them sums towards
                // free space; hits on opposite sides cancel, and a zero sum normalizes to zero,
                // which leaves only the slowdown.
                awayFromGround -= direction;
                // The hit with the highest CollisionType value chooses the response below.
                if (collision > worstCollision)
                {
                    worstCollision = collision;
                }
            }
        }

        bool wasTouchingGround = touchingGround;
        // The level limit does not count as ground, so touching it never causes level damage.
        touchingGround = worstCollision == CollisionType.DESTRUCTIBLE || worstCollision == CollisionType.INDESTRUCTIBLE;
        if (worstCollision == CollisionType.NO_COLLISION)
        {
            return;
        }

        Vector2 normal = awayFromGround.normalized;
        Vector2 velocity = rigidBody.velocity;
        float towardsGround = Vector2.Dot(velocity, normal);
        // Only motion into the obstacle is mirrored: velocity (0, -10) against normal (0, 1) gives
        // a dot of -10 and becomes (0, 10).
        if (towardsGround < 0)
        {
            velocity -= 2 * towardsGround * normal;
        }

        if (worstCollision == CollisionType.LEVEL_LIMIT)
        {
            // At the level limit the reflected velocity is dropped and replaced by a fixed push
            // along the normal.
            velocity = normal * GameConstants.BOUNCE_FACTOR_ON_LEVEL_LIMIT;
        }
        else if (worstCollision == CollisionType.INDESTRUCTIBLE)
        {
            velocity = velocity * GameConstants.SLOWDOWN_FACTOR_ON_INDESTRUCTIBLE_COLLISION + normal * GameConstants.REPULSE_FACTOR_INDESTRUCTIBLE_TO_PLAYER;
        }
        else
        {
            velocity = velocity * GameConstants.SLOWDOWN_FACTOR_ON_DESTRUCTIBLE_COLLISION;
        }
        rigidBody.velocity = velocity;

        // Damage comes only on the first step of contact, not on every step the ship stays on
        // ground.
        if (touchingGround && !wasTouchingGround)
        {
            TakeDamage(GameConstants.PLAYER_DAMAGE_FROM_LEVEL);
        }
    }

    public void TakeDamage(float amount)
    {
        // Only local ships lose shield here; remote ships get their values through
        // SerializeProperties.
        if (playerInfo == null || !playerInfo.local || destroyed)
        {
            return;
        }
        shield -= amount;
        playerInfo.stats.damageTaken += amount;
        GlobalModel.getInstance().currentGame.stats.damageTaken += amount;

        if (shield <= 0)
        {
            //
            // No shield left: the ship is destroyed, PlayerManager revives it or ends the game
            //
            shield = 0;
            // Setting destroyed before PlayerDied makes later damage calls and FixedUpdate return
            // at once.
            destroyed = true;
            Debug.Log("Player " + playerInfo.userId + " was destroyed");
            PlayerManager.instance.PlayerDied(playerInfo);
            if (GlobalModel.getInstance().currentGame.networked)
            {
                // Network.Destroy removes the ship on the other peers too.
                Network.Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public bool IsUnderwater()
    {
        return WaterLevelBehaviour.IsPointUnderwater(transform.position);
    }

    public void ReceiveLandingBonus()
    {
        // With a 0.02 s deltaTime each call adds 1 percent of each maximum, so an empty ship is
        // full after 100 calls; every value stays capped at its maximum.
        float part = LANDING_REFILL_PER_SECOND * Time.deltaTime;
        shield = Mathf.Min(maxShield, shield + maxShield * part);
        fuel = Mathf.Min(maxFuel, fuel + maxFuel * part);
        ammoPrimary = Mathf.Min(maxAmmoPrimary, ammoPrimary + maxAmmoPrimary * part);
        ammoSecondary = Mathf.Min(maxAmmoSecondary, ammoSecondary + maxAmmoSecondary * part);
    }

    //
    // Powerup types: 1 shield, 2 fuel, 3 primary ammunition, 4 secondary ammunition, 5 an extra life
    //
    public void GetPowerup(int powerupType)
    {
        // Other values change nothing.
        switch (powerupType)
        {
            case 1:
                shield = maxShield;
                break;
            case 2:
                fuel = maxFuel;
                break;
            case 3:
                ammoPrimary = maxAmmoPrimary;
                break;
            case 4:
                ammoSecondary = maxAmmoSecondary;
                break;
            case 5:
                if (playerInfo != null)
                {
                    // The extra life is credited to the player's team.
                    PlayerManager.instance.PlayerGotExtraLife(playerInfo.team);
                }
                break;
        }
    }

    /// <summary>
    /// Counts a race gate if it is the next one; the last gate completes a lap, the third lap the race
    /// </summary>
    public bool PassedRaceGate(int raceGateNumber)
    {
        if (GlobalModel.getInstance().currentGame.gameSettings.gameMode != GameMode.Race ||
            playerInfo == null ||
            playerInfo.raceCompleted ||
            raceGateNumber != playerInfo.nextRaceGateNumber)
        {
            return false;
        }

        // Gates count from 1 to raceGateCount: with 4 gates, gates 1 to 3 advance the counter and
        // gate 4 closes the lap, records its time and expects gate 1 again.
        if (raceGateNumber < PixelLevel.instance.raceGateCount)
        {
            playerInfo.nextRaceGateNumber++;
            return true;
        }

        playerInfo.raceLapTimes.Add(Time.time - playerInfo.currentRaceLapStarted);
        playerInfo.currentRaceLapStarted = Time.time;
        playerInfo.nextRaceGateNumber = 1;
        // The race result is reported when the third lap time is recorded.
        if (playerInfo.raceLapTimes.Count == RACE_LAP_COUNT)
        {
            PlayerManager.instance.RaceCompleted(playerInfo, playerInfo.CalculateRaceResult());
        }
        return true;
    }

    //
    // What NetworkSynch2DBehaviour does not see of the ship
    //
    public void SerializeProperties(ref BitStream stream)
    {
        // BitStream.Serialize reads or writes depending on the stream's direction, so the same
        // fields must appear in the same order on both ends.
        stream.Serialize(ref shield);
        stream.Serialize(ref fuel);
        stream.Serialize(ref ammoPrimary);
        stream.Serialize(ref ammoSecondary);
        stream.Serialize(ref weaponChoice);
    }

    public float GetShieldPercent()
    {
        // Shield never exceeds maxShield and is floored at 0, so this gives 0 to 1; the other
        // percentages also stay at or below 1 because every refill is capped.
        return shield / maxShield;
    }

    public float GetFuelPercent()
    {
        return fuel / maxFuel;
    }

    public float GetAmmoPrimaryPercent()
    {
        return ammoPrimary / maxAmmoPrimary;
    }

    public float GetAmmoSecondaryPercent()
    {
        return ammoSecondary / maxAmmoSecondary;
    }

    /// <summary>
    /// An index of GameConstants.WEAPON_*, always one for which IsWeaponAllowed held when it was
    /// chosen unless no weapon is allowed.
    /// </summary>
    public int GetWeaponChoice()
    {
        return weaponChoice;
    }
}
