/// <summary>
/// The camera a floating resource's screen position is taken from.
/// </summary>
public enum JobTargetCamera
{
    UI,
    Gameplay,
    Main
}
