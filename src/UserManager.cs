/// <summary>
/// Exposes one shared instance, created once, that holds the main user.
/// </summary>
public class UserManager
{
    public GfUser mainUser;

    private UserManager()
    {
    }

    public static UserManager Instance { get { return instance; } }

    public static UserManager instance = new UserManager();

}
