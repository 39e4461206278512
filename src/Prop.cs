/// <summary>
/// A world prop; its type picks the sound it makes when hit.
/// </summary>
public class Prop
{
    public enum WorldPropType
    {
        barrel,
        box,
        skull,
        stone,
        vase
    }
}
