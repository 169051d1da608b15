/*
 * Holds shared tuning values, tags, weapon indices and server resource paths as compile-time
 * constants, and derives version details from a bundled build resource. Awake and every static
 * getter call the same lazy initializer, so the version fields are filled whether or not an
 * instance of the component exists in the scene. The build text is expected as slash-separated
 * fields. The initializer splits it into version, build date and commit, then cuts the last dotted
 * part off the version to get the API version.
 */
using UnityEngine;

public class GameConstants : MonoBehaviour {
    /// <summary>
    /// Acts as the initializer's guard, where null means not yet read. When the resource is absent
    /// it stays null, so each later getter reads the resource again and resets the fallback values.
    /// </summary>
    private static string buildString = null;
    static string version;
    static string apiVersion;
    static string buildDate;
    static string buildCommit;

    public const int GF2_LEVEL_DEFAULT_XSIZE = 336;
    public const int GF2_LEVEL_DEFAULT_YSIZE = 1008;

    public const string TAG_PLAYER = "GF2Player";

    // Gameplay and related:
    public const float BOUNCE_FACTOR_ON_LEVEL_LIMIT = 13f;
    public const float REPULSE_FACTOR_INDESTRUCTIBLE_TO_PLAYER = 13f;
    /// <summary>
    /// This pair sits 15 degrees either side of 0/360; the mobile pair below widens that to 20.
    /// </summary>
    public const float LANDING_ANGLE_LIMIT1 = 345f;
    public const float LANDING_ANGLE_LIMIT2 = 15f;
    public const float LANDING_ANGLE_LIMIT1_MOBILE = 340f;
    public const float LANDING_ANGLE_LIMIT2_MOBILE = 20f;
    public const float MAX_VELOCITY_TO_LAND = 15f;
    public const float LANDING_BOUNCE_FACTOR = 0.4f;
    public const float LANDING_SPEED_EPSILON = 0.001f;
    public const float CAMERA_SLUGGINESS_FACTOR = 0.98f;
    public const float SLOWDOWN_FACTOR_ON_DESTRUCTIBLE_COLLISION = 0.9f;
    public const float SLOWDOWN_FACTOR_ON_INDESTRUCTIBLE_COLLISION = 0.5f;
    public const float PIXEL_SHARD_SIZE = 3f;
    public const float PIXEL_SHARD_PROBABILITY = 0.07f;
    public const float SHOCKWAVE_IMPACT_STRENGTH = 30000;
    public const float SHOCKWAVE_ROTATIONAL_STRENGTH = 100000;
    public const float SHOCKWAVE_MIN_DISTANCE_TO_CHECK_LINE_OF_SIGHT = 50;
    public const float SHOCKWAVE_MAX_DISTANCE_TO_CHECK_LINE_OF_SIGHT = 300;

    // Player statistics:
    public const float PLAYER_HEALTH = 5f;
    public const float PLAYER_RESPAWN_DELAY = 2f;
    public const float PLAYER_DAMAGE_FROM_LEVEL = 0.3f;
    public const float PLAYER_MAX_FUEL = 10000f;
    public const float PLAYER_MAX_PRIMARY_AMMO = 200;
    public const float PLAYER_MAX_SECONDARY_AMMO = 20;
    public const int TARGETING_CANNON_MAX_DISTANCE = 300;
    public const int PLAYER_INITIAL_LIVES = 7;

    // Weapons (note - used as index into arrays - must be sequential starting from 0)
    public const int WEAPON_MISSILE = 0;
    public const int WEAPON_BOMB = 1;
    public const int WEAPON_MINE = 2;
    public const int WEAPON_BACKWARDCANNON = 3;
    public const int WEAPON_CIRCLESHOT = 4;
    public const int WEAPON_COUNT = 5;

    // Network groups:
    public const int NETWORK_GROUP_INGAME = 0;
    public const int NETWORK_GROUP_MENU = 1;

    // Sound system:
    public const float DURATION_OF_WATER_SPLASH_SOUND = 1f;

    // Multiplayer:
    public const float GAME_LIST_REFRESH_INTERVAL = 3f;

    // URLs and strings:
    public const string GF2_CONSTANT = "YOUR_SHARED_CONSTANT";
    public const string GF2_ACCOUNT_HTTPS_BASE_URL = "https://account.sample-host.example";
    /// <summary>
    /// Each resource path is a constant expression, joined at compile time from the base value
    /// above.
    /// </summary>
    public const string GAME_RESOURCE_RANDOM_SLOGANS = GF2_ACCOUNT_HTTPS_BASE_URL + "/game/randomslogan.json";
    /// <summary>
    /// The literal VERSION token in this path and in the level menu path stays as plain text;
    /// nothing in this class replaces it.
    /// </summary>
    public const string GAME_RESOURCE_MESSAGE_OF_THE_DAY = GF2_ACCOUNT_HTTPS_BASE_URL + "/game/messageoftheday-VERSION.json";
    public const string GAME_RESOURCE_LATEST_VERSION = GF2_ACCOUNT_HTTPS_BASE_URL + "/version.json";
    public const string GAME_RESOURCE_LEVELS_BASE_URL = GF2_ACCOUNT_HTTPS_BASE_URL + "/leveldata/";
    public const string GAME_RESOURCE_RACE_RECORDS_BASE_URL = GF2_ACCOUNT_HTTPS_BASE_URL + "/api/racerecords/";
    public const string GAME_RESOURCE_RACE_RECORD_PATHS_BASE_URL = GF2_ACCOUNT_HTTPS_BASE_URL + "/api/racepaths/";
    public const string GF2_LEVEL_MENU_JSON = GF2_ACCOUNT_HTTPS_BASE_URL + "/leveldata/levelmenu-VERSION.json";

    public void Awake() {
        InitVersionNumberIfRequired();
    }

    private static void InitVersionNumberIfRequired()
    {
        if (buildString == null)
        {
            buildString = ReadBuildString();

            // A missing resource, or text without any slash, gets placeholder values instead of
            // being split.
            if (buildString == null || !buildString.Contains("/"))
            {
                version = "error";
                apiVersion = "error";
                buildDate = "now";
                buildCommit = "development";
            }
            else
            {
                // Field order is version, build date, commit: "1.4.2/D/C" gives version "1.4.2",
                // date "D" and commit "C".
                string[] split = buildString.Split(new char[] { '/' });
                version = split[0];
                buildDate = split[1];
                buildCommit = split[2];

                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // In the editor the marker is appended before the API version is derived. The
                    // API version is unaffected because the cut falls at the last dot.
                    version += "-dev";
                }

                // Keeps everything before the last dot, so "1.4.2" and "1.4.2-dev" both give
                // "1.4".
                apiVersion = version.Substring(0, version.LastIndexOf('.'));
            }
        }
    }

    public static string GetVersionNumber() {
        InitVersionNumberIfRequired();
        return version;
    }

    public static string GetApiVersionNumber() {
        InitVersionNumberIfRequired();

        // The stored API version has no editor marker, so it is added here; in the editor "1.4" is
        // returned as "1.4-dev".
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return apiVersion + "-dev";
        }
        return apiVersion;
    }

    public static string GetBuildDate() {
        InitVersionNumberIfRequired();
        return buildDate;
    }

    public static string GetBuildCommit() {
        InitVersionNumberIfRequired();
        return buildCommit;
    }

    private static string ReadBuildString()
    {
        // Loads the text asset named buildversion from a Resources folder. The cast yields null if
        // the asset is missing or of another type, and surrounding whitespace such as a trailing
        // newline is trimmed.
        TextAsset buildString = Resources.Load("buildversion") as TextAsset;
        return buildString != null ? buildString.text.Trim() : null;
    }
}
