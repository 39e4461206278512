/*
 * Popup that starts a multiplayer match: PlayMultiplayer spends energy, saves the data, asks the
 * connection for a match and closes.
 */
using TMPro;

public class ViewMultiplayer : PopupView
{
    public TMP_Text dungeonName;

    public override void OnOpen()
    {
        base.OnOpen();

        dungeonName.SetText("Multiplayer");
    }

    public void PlayMultiplayer()
    {
        GameManager.Data.player.UseEnergy();
        SaveManager.Save(GameManager.Data);
        GameManager.Connection.FindMatchMultiplayer();
        Back();
    }
}
