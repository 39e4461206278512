/// <summary>
/// Keeps the character inventory's scroll position and selection between openings:
/// SaveScrollPosition stores both, OnOpen passes them to the view and resets them to -1, and the
/// view's selection callback records a new selection and drops the stored position.
/// </summary>
public class ControllerCharacterInventory : PopupController
{
    public ViewCharacterInventory CharacterInventoryView => view.As<ViewCharacterInventory>();

    private int _lastSelection;
    private bool useLastPosition;
    private double _lastPosition = -1;

    public override void OnOpen(PopupController previous = null, int layer = 0)
    {
        base.OnOpen(previous, layer);
        // useLastPosition is never cleared, so once a position is saved every later opening passes
        // _lastPosition, which is -1 unless saved again.
        view.As<ViewCharacterInventory>().Initialize(useLastPosition ? _lastPosition : -1, _lastSelection,OnSelectionChanged);
        _lastPosition = -1;
        _lastSelection = -1;
    }
    public override void OnFocus()
    {
        base.OnFocus();
    }

    public void SaveScrollPosition(double lastPosition, int lastSelection)
    {
        useLastPosition = true;
        _lastPosition = lastPosition;
        _lastSelection = lastSelection;
    }

    private void OnSelectionChanged(int selection)
    {
        _lastSelection = selection;
        _lastPosition = -1;
    }

}
