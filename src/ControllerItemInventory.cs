/// <summary>
/// Passes a saved scroll position to the item inventory view when it opens: SaveScrollPosition
/// stores it, and OnOpen hands it over and then resets it to -1, so a saved position is applied
/// only once.
/// </summary>
public class ControllerItemInventory : PopupController
{
    public ViewItemInventory ItemInventoryView => view.As<ViewItemInventory>();

    private bool useLastPosition;
    private double _lastPosition = -1;

    public override void OnOpen(PopupController previous = null, int layer = 0)
    {
        base.OnOpen(previous, layer);
        ItemInventoryView.Initialize(useLastPosition ? _lastPosition : -1);
        _lastPosition = -1;
    }

    public override void OnFocus()
    {
        base.OnFocus();
    }

    public void SaveScrollPosition(double lastPosition)
    {
        useLastPosition = true;
        _lastPosition = lastPosition;
    }
}
