/// <summary>
/// One end of a race gate as the level lists it; two with the same number make a gate
/// </summary>
public class RaceGate
{
    public long nr;
    public long xpos;
    public long ypos;
}
