/// <summary>
/// The input names of one player's controls; the defaults are those of player A
/// </summary>
public class PlayerControls
{
    public string axisForRotation = "HorizontalA";
    public string axisForShooting = "VerticalA";
    public string thrustControl = "ThrustA";
    public string weaponCycle = "CycleA";
}
