using System.Collections.Generic;

/// <summary>
/// What changed for each creature when a round ended, for the round-end animations.
/// </summary>
public class RoundEndStateData
{
    public List<RoundEndStateCreatureItem> Items = new List<RoundEndStateCreatureItem>();
}
