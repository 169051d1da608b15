/// <summary>
/// A level id and name as listed in the level index.
/// </summary>
public class LevelEntry
{
	public string id;
	public string name;

	public LevelEntry(string id, string name)
	{
		this.id = id;
		this.name = name;
	}
}
