/*
 * Shows a user's profile and remembers that user, so the view is filled again each time the popup
 * regains focus.
 */
using UnityEngine;

public class ControllerProfile : PopupController
{
    private UserMetadata _meta;

    public void Initialize(UserMetadata meta)
    {
        _meta = meta;
        (view as ViewProfile).Initialize(meta);
    }

    public override void OnFocus()
    {
        base.OnFocus();
        if(_meta!=null)
        {
            Initialize(_meta);
        }
    }
}
