/// <summary>
/// A world type (name, description, code); the two-letter code starts the id of each level of that world.
/// </summary>
public class LevelWorldType
{
	public string code;

	public LevelWorldType(string name, string description, string code)
	{
		this.code = code;
	}
}
