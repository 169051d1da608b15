/// <summary>
/// A level of the level index: its id, name, world type and the addresses of its files.
/// </summary>
public class Level
{
	/// <summary>
	/// Key of the level: MenuModel.IsSelectedLevelLoaded compares it with the loaded level's
	/// info.levelId, and NetworkService sends it alone to name the level to the other players.
	/// </summary>
	public string levelId;
	public string name;
	public LevelWorldType worldType;
	public string thumbnailUrl;
	public string destructibleUrl;
	public string indestructibleUrl;
	public string blinkingUrl;
	public string levelUrl;
	public string levelImageUrl;
	public string underlayUrl;
	public string overlayUrl;

	/// <summary>
	/// Stores each argument as given, with no check, so an address passed as null stays null.
	/// </summary>
	public Level(string levelId, string name, LevelWorldType worldType, string thumbnailUrl, string destructibleUrl, string indestructibleUrl,
	             string blinkingUrl, string levelUrl, string levelImageUrl, string underlayUrl, string overlayUrl)
	{
		this.levelId = levelId;
		this.name = name;
		this.worldType = worldType;
		this.thumbnailUrl = thumbnailUrl;
		this.destructibleUrl = destructibleUrl;
		this.indestructibleUrl = indestructibleUrl;
		this.blinkingUrl = blinkingUrl;
		this.levelUrl = levelUrl;
		this.levelImageUrl = levelImageUrl;
		this.underlayUrl = underlayUrl;
		this.overlayUrl = overlayUrl;
	}
}
