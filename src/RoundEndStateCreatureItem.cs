/// <summary>
/// One creature's mana gain at round end, an item of RoundEndStateData's list.
/// </summary>
public class RoundEndStateCreatureItem
{
    public string creatureId;
    public int manaGain;
}
