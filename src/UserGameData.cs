/*
 * Holds one match participant: its id, side, bot flag and readiness. SetReady only ever sets
 * readiness and never clears it.
 */
using System;
using UnityEngine;

/// <summary>
/// One side's user in a match.
/// </summary>
[Serializable]
public class UserGameData
{
    [SerializeField] private string _id;
    [SerializeField] private bool _isBot;
    [SerializeField] private TeamType _teamType;
    [SerializeField] private bool _isReady;
    /// <summary>
    /// Unlike the fields above, this has no SerializeField, so Unity's serializer skips it and only
    /// the constructor fills it.
    /// </summary>
    private UserMetadata _metadata;

    public string Id => _id;
    public TeamType TeamType => _teamType;
    public UserMetadata Metadata => _metadata;

    public UserGameData(string id, bool isBot, TeamType team, UserMetadata metadata)
    {
        _id = id;
        _isBot = isBot;
        _teamType = team;
        _metadata = metadata;
    }

    public void SetReady()
    {
        _isReady = true;
    }
}
