/// <summary>
/// Two flags of a network session: isServer, and announced, which starts false.
/// </summary>
public class NetworkSession {
    public bool isServer;
    public bool announced = false;
}
