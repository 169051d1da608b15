/*
 * Builds a level asset model from level info by fetching its JSON data and its textures in
 * parallel coroutines, then passes the model to the caller's callback. LoadLevel starts
 * LoadLevelAsync, which waits for the level data and for LoadTextures. For levels that support
 * racing, it then starts requests for online race records and the race path but does not wait for
 * them. Callers can therefore receive the model before those requests answer: racePathQueried
 * turns true once the path query has finished either way, and raceRecords is replaced when the
 * records arrive.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;

public class LevelService : MonoBehaviour
{
    /// <summary>
    /// Returns immediately, and the loaded model is delivered only through onComplete, from
    /// coroutines run on this component.
    /// </summary>
    public void LoadLevel(Level info, Action<LevelAssetModel> onComplete)
    {
        LevelAssetModel level = new LevelAssetModel(info);
        StartCoroutine(LoadLevelAsync(level, onComplete));
    }

    IEnumerator LoadLevelAsync(LevelAssetModel level, Action<LevelAssetModel> onComplete)
    {
        // Textures and level JSON start together so their downloads overlap, and the two yields
        // below wait for both before going on.
        Coroutine loadingTexture = StartCoroutine(LoadTextures(level));
        Coroutine loadingLevelData = StartCoroutine(ResourceLoaderUtils.LoadJsonStringFromFileOrByHttp(level.info.levelUrl, delegate (string jsonString)
        {
            level.levelData = Json.Deserialize(jsonString) as Dictionary<string, object>;
        }));

        yield return loadingLevelData;
        yield return loadingTexture;

        if (level.SupportsGameMode(GameMode.Race))
        {
            // Seeds raceRecords from the records RaceRecords holds for this level, so the model
            // has a value before the request below answers; either callback then replaces it and
            // stores the new list through SetLoadedRecords.
            level.raceRecords = RaceRecords.GetLevelRecords(level.info.levelId, GlobalModel.getInstance().menuModel.online);
            StartCoroutine(ResourceLoaderUtils.LoadDictionaryFromJsonUrl(
                                        "https://account.levels.example/api/racerecords/" + level.info.levelId,
                                        delegate (string error)
                                        {
                                            // On a request error the level gets an empty list,
                                            // which is also stored, so later reads see no records
                                            // instead of the seeded value.
                                            level.raceRecords = new List<RaceResult>();
                                            RaceRecords.SetLoadedRecords(level.info.levelId, level.raceRecords);
                                        },
                                        delegate (Dictionary<string, object> records)
                                        {
                                            level.raceRecords = ParseRaceRecords(records);
                                            RaceRecords.SetLoadedRecords(level.info.levelId, level.raceRecords);
                                        }
                                    ));

            StartCoroutine(ResourceLoaderUtils.LoadDictionaryFromJsonUrl(
                                        "https://account.levels.example/api/racepaths/" + level.info.levelId,
                                        delegate (string error)
                                        {
                                            Debug.Log("Load race path for " + level.info.levelId + ": got no race path");
                                            level.racePathQueried = true;
                                        },
                                        delegate (Dictionary<string, object> racepath)
                                        {
                                            // A failure while building the path is logged and
                                            // ignored, so the level still plays without a race
                                            // path, and racePathQueried is set on every outcome.
                                            try
                                            {
                                                RacePath result = RacePath.FromDictionary(racepath);
                                                RaceRecords.SetRacePath(level.info.levelId, result);
                                            }
                                            catch (Exception)
                                            {
                                                Debug.Log("Load race path for " + level.info.levelId + ": exception on decompress (System.IO.Compression issue?) -- ignoring race path");
                                            }
                                            level.racePathQueried = true;
                                        }
                                    ));
        }
        else
        {
            // A level without race mode has no path to query, so the flag is set at once.
            level.racePathQueried = true;
        }

        onComplete(level);
    }

    IEnumerator LoadTextures(LevelAssetModel level)
    {
		// Frees assets that are no longer referenced before the new textures load.
		Resources.UnloadUnusedAssets();

        // The destructible layer's image sets both the level size and the texture size, so a 2048
        // x 1024 image gives levelWidth 2048 and levelHeight 1024.
        Coroutine loadDestructible = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.destructibleUrl, delegate(Texture2D texture)
		{
            level.destructibleTexture = texture;
            Debug.Log("Setting level size to " + texture.width + " x " + texture.height);
            level.levelWidth = texture.width;
            level.levelHeight = texture.height;
            level.levelTextureWidth = texture.width;
            level.levelTextureHeight = texture.height;
        }));

        Coroutine loadIndestructible = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.indestructibleUrl, delegate(Texture2D texture)
		{
            level.indestructibleTexture = texture;
        }));

        Coroutine loadBlink = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.blinkingUrl, delegate(Texture2D texture)
        {
            level.blinkingTexture = texture;
        }));

        Coroutine loadLargeLevelImage = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.levelImageUrl, delegate (Texture2D texture)
        {
            level.levelTexture = texture;
        }));

        // Overlay and underlay are optional: a null URL starts no load and leaves the handle null,
        // and the guarded yields below skip it.
        Coroutine loadOverlay = null;
        if (level.info.overlayUrl != null)
        {
            loadOverlay = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.overlayUrl, delegate (Texture2D texture)
            {
                level.overlayTexture = texture;
            }));
        }

        Coroutine loadUnderlay = null;
        if (level.info.underlayUrl != null)
        {
            loadUnderlay = StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.info.underlayUrl, delegate (Texture2D texture)
            {
                level.underlayTexture = texture;
            }));
        }

        yield return loadDestructible;
        yield return loadIndestructible;
        yield return loadBlink;
        yield return loadLargeLevelImage;
        if (loadOverlay != null) yield return loadOverlay;
        if (loadUnderlay != null) yield return loadUnderlay;
    }

	public List<RaceResult> ParseRaceRecords(Dictionary<string, object> json)
	{
		List<RaceResult> results = new List<RaceResult>();

		foreach (object JSONuserRecordObj in json.Values)
		{
			Dictionary<string, object> JSONuserRecord = (Dictionary<string, object>)JSONuserRecordObj;

			RaceResult result = new RaceResult();
			result.username = JSONuserRecord["username"] as string;
			result.lapTimes = new List<float>();

			float total = 0f;

			foreach(object lap in (JSONuserRecord["laps"] as List<object>))
			{
				float lapTime = (float)Convert.ToDouble(lap);

				result.lapTimes.Add(lapTime);

				total += lapTime;
			}

			result.totalTime = total;

			results.Add(result);
		}

		return results;
	}
}
