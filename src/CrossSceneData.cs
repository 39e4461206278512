using Torvono.Stage;

/// <summary>
/// Hands data from the lobby to the combat scene and back, and keeps what the server sent while
/// no scene could take it yet.
/// </summary>
public static class CrossSceneData
{
    public static ContractInitData CombatInitData;
    public static ContractGameFinish CombatFinishData;
    public static CombatData ReplayData;

    public static ProfileContract profileContract;
    public static SaveData tempSaveData;
    public static LobbyContract lobbyContract;
    public static ChatMessagesContract chatMesssages;
}
