/*
 * Builds the scene objects for a level from parsed level data held by the global model, then
 * answers position questions about that level. On Start it either returns to the Menu scene or
 * walks the data. It stores both team start points and the level size, configures the water quad,
 * and dispatches each object entry by its type string. It then pairs the recorded race gate
 * endpoints by number into gate objects. Every level-to-world conversion relies on levelWidth and
 * levelHeight, so RespawnPlayer and IsAtLandingPlatform give meaningful positions only after
 * CreateLevelObjects has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    public GameObject playerPrefabTeam0White;
    public GameObject playerPrefabTeam1Blue;

    /// <summary>
    /// Team start points in level coordinates, read from the first two "players" entries.
    /// </summary>
    private long p1x;
    private long p1y;
    private long p2x;
    private long p2y;

    /// <summary>
    /// Level size in level units; it stays zero until CreateLevelObjects sets it, which makes
    /// conversions before then centre on nothing.
    /// </summary>
    private int levelWidth;
    private int levelHeight;

    public GameObject fixedCannonPrefab;
    public GameObject raceGatePrefab;
    public GameObject waterQuad;
    public GameObject magnetArea;
    public GameObject powerupPrefab;
    public GameObject targetingCannonPrefab;

    /// <summary>
    /// Holds one entry per gate endpoint until CreateLevelObjects pairs them by number.
    /// </summary>
    List<RaceGate> allRaceGates = new List<RaceGate>();
    /// <summary>
    /// Platforms are kept only as level-coordinate data for IsAtLandingPlatform; no game object is
    /// spawned for them.
    /// </summary>
    List<LandingPlatform> landingPlatforms = new List<LandingPlatform>();
    /// <summary>
    /// Indexed by team member, so a member index of five or more throws IndexOutOfRangeException.
    /// </summary>
    int[] startingOffsets = new int[] { 0, 10, -10, 20, -20 };

    public static LevelManager instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // The last LevelManager to wake becomes the shared instance.
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (GlobalModel.getInstance().currentGame == null ||
            GlobalModel.getInstance().currentGame.loadedLevel == null)
        {
            Debug.LogWarning("No level loaded -- going to menu system!");
            SceneManager.LoadScene("Menu");
        }
        else
        {
            CreateLevelObjects();
        }
    }

    Vector2 GetStartingPosition(PlayerInfo playerInfo)
    {
        Vector2 result;
        // Any team other than 0 uses the second start point, with the offset subtracted so the two
        // teams fan out mirrored. Level y grows downward, so subtracting 4 starts a player 4 units
        // higher. With a 400x300 level, p1x 50, p1y 200 and team member 2 (offset -10), this gives
        // level (40, 196) and world (-160, -46).
        if (playerInfo.team == 0)
        {
            result = ConvertGF2PositionToGF20World(p1x + startingOffsets[playerInfo.teamMember], p1y - 4);
        }
        else
        {
            result = ConvertGF2PositionToGF20World(p2x - startingOffsets[playerInfo.teamMember], p2y - 4);
        }

        Debug.Log("Starting position result for team " + playerInfo.team + " is: " + result);

        return result;
    }

    public void RespawnPlayer(PlayerInfo playerInfo, PlayerControls controls)
    {
        // Create the player instance
        GameObject playerObject;
        Vector2 startingPosition = GetStartingPosition(playerInfo);
        GameObject chosenPrefab = playerPrefabTeam0White; 
        // Only team 1 gets the blue prefab; every other team value keeps the white one.
        if (playerInfo.team == 1)
        {
            chosenPrefab = playerPrefabTeam1Blue;
        }

        if (GlobalModel.getInstance().currentGame.networked)
        {
            // Network.Instantiate also creates the player on the connected peers, in the in-game
            // network group.
            playerObject = Network.Instantiate(chosenPrefab, startingPosition, Quaternion.identity, GameConstants.NETWORK_GROUP_INGAME) as GameObject;
        }
        else
        {
            playerObject = GameObject.Instantiate(chosenPrefab, startingPosition, Quaternion.identity);
        }


        // Set up controls and visibility
        PlayerController pc = playerObject.GetComponent<PlayerController>();
        // Controls and player info are set before the object is activated.
        pc.playerControls = controls;
        pc.SetPlayerInfo(playerInfo);
        playerObject.SetActive(true);
    }

    /// <summary>
    /// Converts each platform's left end and its right end (xpos + size) to world space. A position
    /// matches when it lies within 10 world units vertically and strictly between the two ends. For
    /// example, a platform at (100, 250) with size 30 in a 400x300 level spans x -100 to -70 at y
    /// -100, so (-85, -95) matches. With no platforms this returns false.
    /// </summary>
    public bool IsAtLandingPlatform(Vector2 worldPosition)
    {
        foreach (LandingPlatform plat in landingPlatforms)
        {
            Vector2 leftPlatPos = ConvertGF2PositionToGF20World(plat.xpos, plat.ypos);
            Vector2 rightPlatPos = ConvertGF2PositionToGF20World(plat.xpos + plat.size, plat.ypos);

            if (Mathf.Abs(worldPosition.y - leftPlatPos.y) < 10 &&
                worldPosition.x > leftPlatPos.x &&
                worldPosition.x < rightPlatPos.x)
            {
                return true;
            }
        }
        return false;
    }

    void CreateLevelObjects()
    {
        Debug.Log("CreateLevelObjects random=" + Random.value);

        LevelAssetModel model = GlobalModel.getInstance().currentGame.loadedLevel;

        // Must be set before any conversion below, including the water levels.
        levelWidth = model.levelWidth;
        levelHeight = model.levelHeight;

        // Player positions
        var playerList = model.levelData["players"] as List<object>;

        var p1 = playerList[0] as Dictionary<string, object>;
        // The casts assume the JSON numbers were parsed as long; a value stored as another type
        // throws InvalidCastException.
        p1x = (long)p1["x"];
        p1y = (long)p1["y"];

        var p2 = playerList[1] as Dictionary<string, object>;
        p2x = (long)p2["x"];
        p2y = (long)p2["y"];

        Debug.Log("Player 1 starting position is: " + p1x + ", " + p1y);
        Debug.Log("Player 2 starting position is: " + p2x + ", " + p2y);


        // Water (bottom level) positions
        var water = model.levelData["water"] as Dictionary<string, object>;
        // Only the world y is kept, so the x passed in does not matter.
        float waterYStart = ConvertGF2PositionToGF20World(0, (long)water["start"]).y;
        float waterYEnd = ConvertGF2PositionToGF20World(0, (long)water["end"]).y;

        float waterLevelSpeed = MiniJsonHelper.ReadObjectToFloat(water["speed"]);

        // Configures the existing water quad rather than spawning a new one.
        WaterLevelBehaviour wlb = waterQuad.GetComponent<WaterLevelBehaviour>();
        wlb.waterLevelStart = waterYStart;
        wlb.waterLevelEnd = waterYEnd;
        wlb.waterLevelSpeed = waterLevelSpeed;

        // Cannons, movement areas, raceGates
        var levelObjectList = model.levelData["objects"] as List<object>;
        // Entries with an unrecognised type are skipped silently; an entry with no "type" key
        // throws KeyNotFoundException.
        foreach (var item in levelObjectList)
        {
            var lvlObjDict = item as Dictionary<string, object>;
            if (lvlObjDict["type"].Equals("FixedCannon"))
            {
                CreateFixedCannon(lvlObjDict);
            }
            else if (lvlObjDict["type"].Equals("LandingPlatform"))
            {
                CreateLandingPlatform(lvlObjDict);
            }
            else if (lvlObjDict["type"].Equals("Magnet"))
            {
                CreateMagnetArea(lvlObjDict);
            }
            else if (lvlObjDict["type"].Equals("TargetingCannon"))
            {
                CreateTargetingCannon(lvlObjDict);
            }
            else if (lvlObjDict["type"].Equals("RaceGate"))
            {
                // Gates are only recorded here, because a gate needs both endpoints before it can
                // be built.
                CreateRaceGateListEntry(lvlObjDict);
            }
            else if (lvlObjDict["type"].Equals("PowerPod"))
            {
                CreatePowerup(lvlObjDict);
            }
        }

        // Create race gates based on list.
        int highestRaceGateCount = 0;
        // Only numbers 1 to 9 are checked, and a number builds a gate only if it has exactly two
        // entries. highestRaceGateCount records the highest number paired rather than how many
        // gates exist: with pairs for 1 and 3 but not 2, it ends at 3.
        for (int i = 1; i <= 9; i++)
        {
            List<RaceGate> pairList = allRaceGates.FindAll(rg => rg.nr == i);
            if (pairList.Count == 2)
            {
                highestRaceGateCount = i;
                Vector2 first = ConvertGF2PositionToGF20World(pairList[0].xpos, pairList[0].ypos);
                Vector2 second = ConvertGF2PositionToGF20World(pairList[1].xpos, pairList[1].ypos);
                CreateRaceGate(first, second, i);
                Debug.Log("Created race gate # " + i);
            }
            else
            {
                Debug.Log("No race gate (or not 2) for # " + i);
            }
        }

        // PixelLevel.instance must already exist when this runs.
        PixelLevel.instance.raceGateCount = highestRaceGateCount;
    }

    void CreateRaceGateListEntry(Dictionary<string, object> lvlObjDict)
    {
        long x0 = (long)lvlObjDict["x"];
        long y0 = (long)lvlObjDict["y"];
        long nr = (long)lvlObjDict["nr"];

        RaceGate rg = new RaceGate();
        rg.nr = nr;
        rg.xpos = x0;
        rg.ypos = y0;

        allRaceGates.Add(rg);
    }

    void CreateRaceGate(Vector2 gateApos, Vector2 gateBpos, int raceGateNumber)
    {
        // The gate sits at the midpoint of its endpoints. Its length is the larger of the x and y
        // separations, not their straight-line distance, and its thickness is 16. It is rotated to
        // the angle from B to A. For A (0,0) and B (30,40), this gives centre (15,20), length 40
        // and angle about -126.9 degrees.
        GameObject obj = GameObject.Instantiate(
                raceGatePrefab, (gateApos + gateBpos) / 2, Quaternion.identity);
        Vector3 size = new Vector3(Mathf.Max(Mathf.Abs(gateApos.y - gateBpos.y), Mathf.Abs(gateApos.x - gateBpos.x)),
                        16, 1);
        obj.transform.localScale = size;
        obj.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(gateApos.y - gateBpos.y, gateApos.x - gateBpos.x));

        RaceGateBehaviour gb = obj.GetComponent<RaceGateBehaviour>();
        gb.raceGateNumber = raceGateNumber;
    }

    void CreatePowerup(Dictionary<string, object> lvlObjDict)
    {
        long x0 = (long)lvlObjDict["x"];
        long y0 = (long)lvlObjDict["y"];
        long bonus = (long)lvlObjDict["bonus"];

        GameObject powerupObj = null;
        // In a networked game only the server spawns the powerup, and Network.Instantiate
        // replicates it; other peers leave powerupObj null and skip the setup below.
        if (!GlobalModel.getInstance().currentGame.networked)
        {
            // Adding -3 to the level y places the powerup 3 units above its listed point.
            powerupObj = GameObject.Instantiate(powerupPrefab, ConvertGF2PositionToGF20World(x0, y0 + -3), Quaternion.identity);
            Debug.Log("Creating LOCAL powerup");
        }
        else if (GlobalModel.getInstance().currentGame.server)
        {
            Debug.Log("Going to create NETWORKED powerup, random=" + Random.value);
            powerupObj = Network.Instantiate(powerupPrefab, ConvertGF2PositionToGF20World(x0, y0 + -3), Quaternion.identity, GameConstants.NETWORK_GROUP_INGAME) as GameObject;
            powerupObj.SetActive(true);
            Debug.Log("Creating NETWORKED powerup with network view ID " + powerupObj.GetComponent<NetworkView>().viewID + " random=" + Random.value);
        }

        if (powerupObj != null)
        {
            PowerupBehaviour pb = powerupObj.GetComponent<PowerupBehaviour>();
            // The bonus number is passed through unchanged as the powerup type.
            pb.powerupType = (int)bonus;
            Debug.Log("Created powerup " + x0 + " " + y0 + " " + bonus);
        }
    }

    void CreateLandingPlatform(Dictionary<string, object> lvlObjDict)
    {
        long x0 = (long)lvlObjDict["x"];
        long y0 = (long)lvlObjDict["y"];
        long size = (long)lvlObjDict["size"];

        LandingPlatform plat = new LandingPlatform();
        plat.size = size;
        plat.xpos = x0;
        plat.ypos = y0;
        landingPlatforms.Add(plat);

        Debug.Log("Created platform " + x0 + " " + y0 + " " + size);
    }

    /// <summary>
    /// Spawns the cannon locally, or on the server only when networked, as powerups do. The ground
    /// removal at the end runs on every peer whether or not a cannon object was made here.
    /// </summary>
    void CreateTargetingCannon(Dictionary<string, object> lvlObjDict)
    {
        long x0 = (long)lvlObjDict["x"];
        long y0 = (long)lvlObjDict["y"];
        string target = (string)lvlObjDict["target"];
        Vector2 cannonPosition = ConvertGF2PositionToGF20World(x0, y0);

        GameObject cannonObj = null;
        if (!GlobalModel.getInstance().currentGame.networked)
        {
            cannonObj = GameObject.Instantiate(targetingCannonPrefab, cannonPosition,
                                            Quaternion.identity);
        }
        else if (GlobalModel.getInstance().currentGame.server)
        {
            cannonObj = Network.Instantiate(targetingCannonPrefab, cannonPosition,
                                Quaternion.identity, GameConstants.NETWORK_GROUP_INGAME) as GameObject;
        }

        if (cannonObj != null)
        {
            TargetingCannonBehaviour cb = cannonObj.GetComponent<TargetingCannonBehaviour>();
            // "player1" maps to 1, "player2" to 2 and "both" to -1; any other string logs a
            // warning and keeps 0.
            int playerNumberToTarget = 0;
            if (target.Equals("player1"))
            {
                playerNumberToTarget = 1;
            }
            else if (target.Equals("player2"))
            {
                playerNumberToTarget = 2;
            }
            else if (target.Equals("both"))
            {
                playerNumberToTarget = -1;
            }
            else
            {
                Debug.LogWarning("Did not understand targeting cannon type!");
            }

            cb.playerNumberToTarget = playerNumberToTarget;

            Debug.Log("Created targeting cannon " + x0 + " " + y0 + " " + playerNumberToTarget);
        }

        // Remove ground around targeting cannon
        PixelLevel.instance.RemoveAllInArea((int) x0 + 2, (int) y0, 11, 10);
    }

    void CreateMagnetArea(Dictionary<string, object> lvlObjDict)
    {
        // Only the sign of xdir is used, and ydir is just logged. A positive xdir turns the area
        // 180 degrees; otherwise it keeps the prefab's orientation.
        long xdir = (long)lvlObjDict["xdir"];
        long ydir = (long)lvlObjDict["ydir"];
        Vector2 pos = ConvertGF2PositionToGF20World((long)lvlObjDict["x"], (long)lvlObjDict["y"]);

        GameObject gravityArea = GameObject.Instantiate(magnetArea, pos, Quaternion.identity);
        if (xdir > 0)
        {
            gravityArea.transform.rotation = Quaternion.Euler(0, 0, 180);
        }

        Debug.Log("Created magnet " + xdir + " " + ydir + pos);
    }

    void CreateFixedCannon(Dictionary<string, object> lvlObjDict)
    {
        long xdir = (long)lvlObjDict["xdir"];
        long ydir = (long)lvlObjDict["ydir"];
        Vector2 pos = ConvertGF2PositionToGF20World((long)lvlObjDict["x"], (long)lvlObjDict["y"]);

        GameObject obj = GameObject.Instantiate(
                fixedCannonPrefab, pos, Quaternion.identity);

        FixedCannonBehaviour cannonBehaviour = obj.GetComponent<FixedCannonBehaviour>();
        cannonBehaviour.xdir = (int)xdir;
        // ydir is negated because level y grows downward while world y grows upward.
        cannonBehaviour.ydir = -(int)ydir;

        Debug.Log("Created cannon " + xdir + " " + ydir);
    }

    /// <summary>
    /// Moves the origin to the level centre and flips y. width / 2 uses integer division, so a
    /// width of 401 gives 200. In a 400x300 level, (0,0) maps to (-200, 150).
    /// </summary>
    public Vector2 ConvertGF2PositionToGF20World(long x, long y)
    {
        return new Vector2(x - levelWidth / 2, levelHeight / 2 - y);
    }
}
