/// <summary>
/// A landing platform in level pixels: from xpos to xpos + size at height ypos
/// </summary>
public class LandingPlatform
{
    public long xpos;
    public long ypos;
    public long size;
}
