using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A loaded level: its index entry, its level data (the level JSON), its textures and its race records.
/// </summary>
public class LevelAssetModel
{
	public Level info;
	public Dictionary<string, object> levelData;
	public int levelWidth;
	public int levelHeight;
	public int levelTextureWidth;
	public int levelTextureHeight;
	public Texture2D destructibleTexture;
	public Texture2D indestructibleTexture;
	public Texture2D blinkingTexture;
	public Texture2D levelTexture;
	public Texture2D overlayTexture;
	public Texture2D underlayTexture;
	public List<RaceResult> raceRecords;
	public bool racePathQueried;

	public LevelAssetModel(Level info)
	{
		this.info = info;
	}

	public string GetLevelAuthor()
	{
		return levelData["author"] as string;
	}

	/// <summary>
	/// Dogfight can be played on every level, Race only on a level with race gates.
	/// </summary>
	public bool SupportsGameMode(GameMode gameMode)
	{
		if (gameMode == GameMode.Dogfight)
		{
			return true;
		}
		if (gameMode == GameMode.Race)
		{
			foreach (object item in levelData["objects"] as List<object>)
			{
				if ((item as Dictionary<string, object>)["type"].Equals("RaceGate"))
				{
					return true;
				}
			}
		}
		return false;
	}

	public GameMode DefaultGameMode()
	{
		return SupportsGameMode(GameMode.Race) ? GameMode.Race : GameMode.Dogfight;
	}
}
