/*
 * Fills a fixed row of character slots from a creature list and opens an info popup when a slot
 * reports its id. Switch opens the team inventory only when connected to the public combat server;
 * otherwise it posts a feature disabled system message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITeam : MonoBehaviour
{
    public UICharacterSelect[] characters;
    public CreatureMetadata SelectedCharacter { get; set; }

    /// <summary>
    /// Slot i takes data[i], so data needs at least as many entries as there are slots. Passing
    /// false gives the slots a null callback instead of OnSelect.
    /// </summary>
    public void Init(List<CreatureMetadata> data, bool addInfoListener = true)
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (addInfoListener)
                characters[i].Init(data[i], OnSelect);
            else
                characters[i].Init(data[i], null);
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            characters[i].Refresh();
        }
    }

    /// <summary>
    /// Opens a popup for every slot whose id matches, so duplicate ids open more than one popup.
    /// </summary>
    private void OnSelect(string id)
    {
        foreach (var character in characters)
        {
            if (character.Data.id == id)
            {
                var popup = GameManager.PopupOpen<ControllerCharacterInfo>();
                popup.Initialize(character.Data, UICharacter.OpenType.ViewWithOptions);
            }
        }
    }

    public void Switch()
    {
        if (GameManager.Connection.TargetServer == Torvono.ICombatServer.CombatServerEnum.Public)
        {
            GameManager.PopupOpen<UIControllerTeamInventory>();
        }
        else
        {
            var localization = GameManager.Localization.GetLocalizedValue("feature_disabled");
            GameManager.AddSystemMessage(localization, SystemMessages.MessageType.info);
        }
    }
}
