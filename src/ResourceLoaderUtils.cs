/*
 * Loads level data (JSON text, menu indexes and PNG images) by first looking under the "levels"
 * folder of the bundled Resources and falling back to an HTTP download through coroutines that
 * report results through callbacks. Downloaded results are kept in static per-URL caches shared by
 * every caller. The level menu JSON is held in one static string: a reload method must fill it
 * before ListAvailableLevelId, ListAvailableLevels or ListAvailableLevelCategories can parse it.
 * Level records are built from that menu, a fixed table of two-letter world-type prefixes and
 * per-level URLs. It also has helpers that build solid-colour textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

/// <summary>
/// This is a helper class that loads all needed text / images for a particular level, using pre-specified conventions.
/// </summary>
public class ResourceLoaderUtils : MonoBehaviour 
{
	
	/// <summary>
	/// Subfolder of Resources searched before any download; local lookups use
	/// "levels/&lt;name&gt;".
	/// </summary>
	private static string levelResourceFolder = "levels";
	/// <summary>
	/// Pixel arrays of downloaded images, keyed by full URL; only HTTP results are stored here.
	/// </summary>
	private static Dictionary<string, Color[]> alreadyLoadedTextures = new Dictionary<string, Color[]>();
	/// <summary>
	/// JSON text keyed by URL; only successful downloads are stored, never bundled files.
	/// </summary>
	private static Dictionary<string, string> alreadyLoadedJsonFiles = new Dictionary<string, string>();
	/// <summary>
	/// Parsed JSON objects keyed by URL; cleared when leaving offline mode.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> alreadyLoadedJsonDictionaries = new Dictionary<string, Dictionary<string, object>>();
	
	private static bool isOffline = false;
	/// <summary>
	/// Raw menu JSON; null means not loaded, and both reload methods reset it to null first.
	/// </summary>
	private static string levelIndexMenuJson = null;
	
	public static void SetOfflineMode(bool offline)
	{
		// Only the offline-to-online switch clears the parsed-JSON cache, so later requests go to
		// the network; the string and texture caches are kept.
		if (isOffline && !offline)
		{
			alreadyLoadedJsonDictionaries.Clear();
		}
		
		isOffline = offline;
	}
	
	public static IEnumerator LoadDictionaryFromJsonUrl(string url, Action<string> invokeOnError, Action<Dictionary<string, object>> invokeWhenDone)
	{
		// Responses from these two API paths skip the cache lookup but are still written into it
		// below.
		bool noCache = url.Contains("https://account.levels.example/api/racepaths/") || url.Contains("https://account.levels.example/api/racerecords/");
		
		if (alreadyLoadedJsonDictionaries.ContainsKey(url) && !noCache)
		{
			Debug.Log("Fulfilling from json dict memory cache: " + url);
			invokeWhenDone.Invoke(alreadyLoadedJsonDictionaries[url]);
		}
		else
		{
			
			WWW loadedResource = new WWW(url);
			// Suspends the coroutine until the download finishes or fails.
			yield return loadedResource;
							
			if (loadedResource.isDone && loadedResource.error == null) {
				String receivedJson = loadedResource.text;
				// The as-cast yields null when the top-level JSON is not an object, and that null
				// is cached and passed on.
				Dictionary<string, object> receivedJsonDict = Json.Deserialize(receivedJson) as Dictionary<string, object>;
				
				alreadyLoadedJsonDictionaries[url] = receivedJsonDict;
				
				invokeWhenDone.Invoke(receivedJsonDict);
			} else {
				Debug.Log("error: "+loadedResource.error); 
				invokeOnError.Invoke(loadedResource.error);
			}
		}
	}
	
	public static IEnumerator LoadDictionaryFromJsonUrl(string url, Action<Dictionary<string, object>> invokeWhenDone)
	{
		// Wraps the two-callback overload so one callback gets both outcomes: failure gives a new
		// dictionary holding "failed"="true", success adds "loaded"="true" to the parsed
		// dictionary, which is the cached instance, so the marker stays in the cache.
		return LoadDictionaryFromJsonUrl(url, (String error) => {
		Dictionary<string, object> failJsonDict = new Dictionary<string, object>();
		if (!failJsonDict.ContainsKey("failed"))
		{
			failJsonDict.Add("failed", "true");
		}
		invokeWhenDone.Invoke(failJsonDict);
		}, (Dictionary<string, object> jsonData) => {
			if (!jsonData.ContainsKey("loaded"))
			{
				jsonData.Add("loaded", "true");
			}
			invokeWhenDone.Invoke(jsonData);
		});
	}
	
	public static IEnumerator LoadJsonStringFromFileOrByHttp(string url, Action<string> invokeWhenDone) {
		Debug.Log("Loading "+url);
		
		if (alreadyLoadedJsonFiles.ContainsKey(url))
		{
			Debug.Log("Fulfilling from json string memory cache: " + url);
			invokeWhenDone.Invoke(alreadyLoadedJsonFiles[url]);
		}
		else
		{
			string jsonString = null;
			
			// Takes the unescaped last URL segment, so ".../GR01%20A.json" becomes "GR01 A.json"
			// and is looked up as "levels/GR01 A.json".
			string urlFinalPart = WWW.UnEscapeURL(url.Substring(url.LastIndexOf("/")+1));
			
			TextAsset loadedText = Resources.Load(levelResourceFolder+"/"+urlFinalPart) as TextAsset;
			// Bundled text takes precedence over the network; if the download fails, jsonString
			// stays null and the callback still runs with null.
			if (loadedText == null) {
			
				WWW loadedResource = new WWW(url);
				yield return loadedResource;
								
				if (loadedResource.isDone && loadedResource.error == null) {
					jsonString = loadedResource.text;
					alreadyLoadedJsonFiles[url] = jsonString;
				} else {
					Debug.Log("error: "+loadedResource.error); 
					Debug.Log("Failed loading: "+url); 
				}
				
			} else {
				Debug.Log("Successfully loaded local json file: " + urlFinalPart);
				jsonString = loadedText.text;
			}
			
			invokeWhenDone.Invoke(jsonString);
		}
	}
	
	public static IEnumerator LoadTextureCoroutine(string fullUrl, Action<Texture2D> invokeWhenCompleted) {
		// Keeps the part after the last '/', such as "GR01_overlay.png" from a full URL.
		string filenamePartOfUrl = fullUrl.Substring(fullUrl.LastIndexOf('/')+1);
		
		Texture2D texture = LoadTextureFromLocalResources(filenamePartOfUrl);
		if (texture != null) {
			invokeWhenCompleted.Invoke(texture);
		} else {
			// Start a download of the given URL
			WWW loadedResource = new WWW(fullUrl);
		       
			// Wait for download to complete
			yield return loadedResource;
			
			// On a download error the callback is not invoked.
			if (loadedResource.error == null) {
				invokeWhenCompleted.Invoke(loadedResource.texture);
			}
		}
	}
	
	public static Texture2D LoadTextureFromLocalResources(string filenameIn) {
		// Removes every ".png" and unescapes, so "GR01%20B.png" becomes "GR01 B" under the levels
		// folder.
		String filename = WWW.UnEscapeURL(filenameIn.Replace(".png", string.Empty));
		Debug.Log("Looking for local file '"+filename+"'");
		Texture2D loadedTexture = Resources.Load(levelResourceFolder + "/"+ filename) as Texture2D;
		return loadedTexture;
	}
	
	
	
	
	public static Texture2D LoadTextureFromLocalResourcesThumbnails(string levelType, string levelName) {
		// Each '?' becomes '_': type "GR" with name "Hill?" loads "levels/GRHill__thumbnail".
		string filename = levelName.Replace("?", "_");
		Texture2D loadedTexture = Resources.Load(levelResourceFolder + "/" + levelType + filename + "_thumbnail") as Texture2D;
		return loadedTexture;
	}
	
	public static IEnumerator LoadImageFromFileOrByHttp(string levelIdentifier, string levelIdSuffix, string baseurl, Action<Color[]> invokeWhenDone) {
		// Cache key and download URL, for example base "B/", id "GR01", suffix "_overlay" gives
		// "B/GR01_overlay.png".
		String fullUrl = baseurl + levelIdentifier + levelIdSuffix + ".png";
		
		if (alreadyLoadedTextures.ContainsKey(fullUrl))
		{
			invokeWhenDone.Invoke(alreadyLoadedTextures[fullUrl]);
		}
		else
		{
			Texture2D loadedTexture;
			
			// Thumbnails are looked up locally by identifier alone, without the suffix.
			if (levelIdSuffix.Equals("_thumbnail"))
			{
				// Note that thumbnails use a different naming convention, intentionally:
				loadedTexture = Resources.Load(levelResourceFolder + "/"+ levelIdentifier) as Texture2D;
			}
			else
			{
				loadedTexture = Resources.Load(levelResourceFolder + "/"+ levelIdentifier + levelIdSuffix) as Texture2D;
			}
			
			if (loadedTexture == null) {
			
				// Start a download of the given URL
				WWW loadedResource = new WWW(fullUrl);
			       
				// Wait for download to complete
				yield return loadedResource;
				
				// On failure the coroutine ends and invokeWhenDone is never called.
				if (loadedResource.error != null) {
					yield break;
				}
				loadedTexture = loadedResource.texture;
				
				// When the cache holds more than 25 entries it is emptied before adding, so it
				// never exceeds 26 entries.
				if (alreadyLoadedTextures.Count > 25)
				{
					alreadyLoadedTextures.Clear();
				}
				alreadyLoadedTextures[fullUrl] = loadedTexture.GetPixels();
			}
			
			// Callers get pixel data, not the Texture2D, whether the source was local or
			// downloaded.
			invokeWhenDone.Invoke(loadedTexture.GetPixels());
		}
	}
	
	public static void ReloadIndexMenuJsonOffline() {
		if (! isOffline)
		{
			Debug.LogError("Huh!? Use ReloadIndexMenuJsonOnlineCoroutine instead if you are offline!");
		}
		levelIndexMenuJson  = null;
		Debug.Log("Reloading level list: offline mode!");
		// Loads the bundled menu synchronously; IsIndexMenuLoaded is true right after this
		// returns.
		var loadedText = Resources.Load(levelResourceFolder+"/levelmenu-offline.json") as TextAsset;
		
		levelIndexMenuJson = loadedText.text;
	}
	
	/// <summary>
	/// Not an iterator itself: the mode check, the reset to null and the log run when this is
	/// called, before the returned coroutine is started.
	/// </summary>
	public static IEnumerator ReloadIndexMenuJsonOnlineCoroutine() {
		if (isOffline)
		{
			Debug.LogError("Huh!? Use ReloadIndexMenuJsonOffline instead if you are offline!");
		}
		levelIndexMenuJson  = null;
		Debug.Log("Reloading level list: online mode! Time is: "+Time.time);
		
		// VERSION is replaced with the API version, and the bundled levels folder is checked for
		// that file name first. If the download fails the callback stores null, so the menu stays
		// unloaded.
		return ResourceLoaderUtils.LoadJsonStringFromFileOrByHttp("https://account.levelhub.example/leveldata/levelmenu-VERSION.json".Replace("VERSION", GameConstants.GetApiVersionNumber()),
		(string jsonString) => {
			levelIndexMenuJson = jsonString;
		});
	}
	
	/// <summary>
	/// Lets callers poll for completion of the online reload coroutine.
	/// </summary>
	public static bool IsIndexMenuLoaded() {
		return (levelIndexMenuJson != null);
	}
	
	/// <summary>
	/// Expects {"levels": {id: {"name": ...}}} and parses the JSON again on every call; returns
	/// null when no menu is loaded.
	/// </summary>
	public static List<LevelEntry> ListAvailableLevelId() {
		if (levelIndexMenuJson == null) {
			Debug.LogError("levelIndexMenuJson not loaded!");
			return null;
		}
		
		var receivedJsonDict = Json.Deserialize(levelIndexMenuJson) as Dictionary<string, object>;
		
		Dictionary<string, object> levelsDict = receivedJsonDict["levels"] as Dictionary<string, object>;
		List<LevelEntry> levelList = new List<LevelEntry>();
		foreach(string levelId in levelsDict.Keys) {
			Dictionary<string, object> levelSpecificDict = levelsDict[levelId] as Dictionary<string, object>;
			LevelEntry entry = new LevelEntry(levelId, levelSpecificDict["name"] as string);
			levelList.Add(entry);
		}
		return levelList;
	}
	
	/// <summary>
	/// Builds one Level per menu entry, keyed by id.
	/// </summary>
	public static Dictionary<string, Level> ListAvailableLevels() {
		List<LevelEntry> levelIdList = ListAvailableLevelId();
		Dictionary<string, Level> levelDict = new Dictionary<string, Level>();
		
		Dictionary<string, LevelWorldType> availableWorldTypes = ListAvailableWorldTypes();
		
		foreach(LevelEntry entry in levelIdList) {
			// The first two characters of the id pick the world type, e.g. "GR01" gives "GR"
			// (GrassLands); ids shorter than two characters make Substring throw.
			string worldType = entry.id.Substring(0,2);
			string name = entry.name;
			LevelWorldType worldEntry;
			if (availableWorldTypes.ContainsKey(worldType))
			{
				worldEntry = availableWorldTypes[worldType];
			}
			else
			{
				// Unknown prefixes get a world type with empty name fields that keeps the prefix.
				worldEntry = new LevelWorldType(string.Empty, string.Empty, worldType);
			}
			// Each asset URL is the id plus a suffix, the same suffix scheme
			// LoadImageFromFileOrByHttp uses.
			String thumbnailUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_thumbnail.png";
			String destrUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_destructible.png";
			String bgUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_indestructible.png";
			String blinkingBgUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_indestructibleblinking.png";
			String overlayUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_overlay.png";
			String underlayUrl = "https://account.levelhub.example/leveldata/"+entry.id+"_underlay.png";
			String jsonUrl  = "https://account.levelhub.example/leveldata/"+entry.id+".json";
			String pngUrl = "https://account.levelhub.example/leveldata/"+entry.id+".png";
			var level = new Level(entry.id, name, worldEntry, thumbnailUrl, destrUrl, bgUrl, blinkingBgUrl, jsonUrl, pngUrl, underlayUrl, overlayUrl);
			levelDict.Add(entry.id, level);
		}
		
		return levelDict;
	}
	
	/// <summary>
	/// Lists the available level categories for the current build.
	/// </summary>
	/// <returns>The available level categories.</returns>
	public static List<LevelCategory> ListAvailableLevelCategories() {
		// Expects "categories" {key: {"name", "levels": [ids]}} plus a "categoryOrder" array of
		// keys.
		List<LevelCategory> levelCategories = new List<LevelCategory>();
		Dictionary<string, LevelCategory> levelCategoriesDict = new Dictionary<string, LevelCategory>();		
		
		
		if (levelIndexMenuJson == null) {
			Debug.LogError("levelIndexMenuJson not loaded!");
			return null;
		}
		
		var receivedJsonDict = Json.Deserialize(levelIndexMenuJson) as Dictionary<string, object>;
		
		
		Dictionary<string, object> categoriesDict = receivedJsonDict["categories"] as Dictionary<string, object>;
		
		foreach(string categoryKeyId in categoriesDict.Keys) {
			Dictionary<string, object> categorySpecificDict = categoriesDict[categoryKeyId] as Dictionary<string, object>;
			List<object> levelArray = categorySpecificDict["levels"] as List<object>;
			
			List<string> levelStrList = new List<string>();
			foreach(object o in levelArray) {
				levelStrList.Add(o as string);
			}
			
			
			LevelCategory category = new LevelCategory(categoryKeyId, categorySpecificDict["name"] as string, levelStrList);
			
			levelCategoriesDict.Add(categoryKeyId, category);
		}
		
		// Output order follows categoryOrder: categories missing from it are left out, a repeated
		// key appears twice, and a key with no category throws KeyNotFoundException.
		List<object> categoryOrderArray = receivedJsonDict["categoryOrder"] as List<object>;
		foreach(object keyId in categoryOrderArray) {
			levelCategories.Add(levelCategoriesDict[keyId as string]);
		}
		
		return levelCategories;
	}
	
	/// <summary>
	/// Lists the available world types for the current build. 
	/// </summary>
	/// <returns>The available world types.</returns>
	public static Dictionary<string, LevelWorldType> ListAvailableWorldTypes() {
		// Builds a new table on each call; ZI, TU, BU and WB all share the name "Custom".
		Dictionary<string, LevelWorldType> worldTypes = new Dictionary<string, LevelWorldType>();
		
		worldTypes.Add("GR", new LevelWorldType("GrassLands", string.Empty, "GR"));
		
		worldTypes.Add("BO", new LevelWorldType("Boring", string.Empty, "BO"));
		worldTypes.Add("DE", new LevelWorldType("Desert", string.Empty, "DE"));
		worldTypes.Add("LE", new LevelWorldType("Lego", string.Empty, "LE"));
		worldTypes.Add("SL", new LevelWorldType("Slime", string.Empty, "SL"));
		worldTypes.Add("AR", new LevelWorldType("Arctic", string.Empty, "AR"));
		worldTypes.Add("ME", new LevelWorldType("Metallic", string.Empty, "ME"));
		worldTypes.Add("AL", new LevelWorldType("Alien", string.Empty, "AL"));
		worldTypes.Add("SP", new LevelWorldType("Steampunk", string.Empty, "SP"));

		worldTypes.Add("ZI", new LevelWorldType("Custom", string.Empty, "ZI"));
		worldTypes.Add("TU", new LevelWorldType("Custom", string.Empty, "TU"));
		worldTypes.Add("BU", new LevelWorldType("Custom", string.Empty, "BU"));
		worldTypes.Add("WB", new LevelWorldType("Custom", string.Empty, "WB"));

		return worldTypes;
	}
	
	public static Texture2D makeTexture(Color color) {
		// A 1x1 texture that samples as a solid colour; Apply uploads the pixel change.
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		texture.Apply();
		return texture;
	}
	
	public static Texture2D makeTexture(Color color, int width, int height) {
		// Sets each of the width×height pixels one by one before a single Apply.
		Texture2D texture = new Texture2D(width, height);
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				texture.SetPixel(i, j, color);
			}
		}
		texture.Apply();
		return texture;
	}
}
