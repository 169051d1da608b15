/// <summary>
/// Holds a single levelLoaded flag, false until some code sets it.
/// </summary>
public class ClientModel {
    public bool levelLoaded = false;
}
