using System.Collections.Generic;

/// <summary>
/// A named category of the level index (one row of the level selector).
/// </summary>
public class LevelCategory
{
	public string name;
	public List<string> includedLevelIds;

	public LevelCategory(string id, string name, List<string> includedLevelIds)
	{
		this.name = name;
		this.includedLevelIds = includedLevelIds;
	}
}
