/*
 * Popup controller that forwards character info setup to its view, casting the view to
 * ViewCharacterInfo on each access.
 */
using System;

public class ControllerCharacterInfo : PopupController
{
    public ViewCharacterInfo CharacterInfoView => view.As<ViewCharacterInfo>();

    public void Initialize(CreatureMetadata meta, UICharacter.OpenType openType = UICharacter.OpenType.ViewWithOptions, UserMetadata user = null, bool switchable = false, Action<int> selectionChanged = null)
    {
        CharacterInfoView.Initialize(meta,openType,user,switchable,selectionChanged);
    }

}
