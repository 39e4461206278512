/*
 * Holds the shared UI that persists across scenes: system messages, popups, floating resources,
 * the version label and the tooltips. Awake keeps the first instance alive with DontDestroyOnLoad
 * and destroys any later copy, so Instance stays on the first one. Start collects the UITooltip
 * components under the object, including inactive ones, and CloseAllTooltips walks them.
 * CloseLastTooltip works only on the last child of TooltipParent. Both methods hide the tooltip
 * close button once that last child is inactive.
 */
using TMPro;
using UnityEngine;

public class UICommon : UIManager
{
    public static UICommon Instance { get; set; }

    /// <summary>
    /// field: SerializeField exposes each auto-property's backing field to the inspector while the
    /// setter stays private.
    /// </summary>
    [field: SerializeField]
    public SystemMessages SystemMessages
    {
        get; private set;
    }

    [field: SerializeField]
    public UIButton TooltipCloseButton
    {
        get; private set;
    }

    [field: SerializeField]
    public Popups Popups
    {
        get; private set;
    }

    [field: SerializeField]
    public Transform TooltipParent
    {
        get; private set;
    }

    [field: SerializeField]
    public UIFloatingResources FloatingResources
    {
        get; private set;
    }

    [field: SerializeField]
    public TMP_Text VersionText
    {
        get; private set;
    }

    public UITooltip[] Tooltips
	{
        get; private set;
	}

    void Awake()
    {
        if (Instance == null)
        { 
            Instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void RefreshVersionText(string user, int major, int minor, int revision, int package, string extra)
	{
        VersionText.SetText($"Torvono-verse v{major}.{minor}.{revision}.{package}{extra} {(string.IsNullOrEmpty(user) ? "" : "Wallet: ")}{user}");
    }

	protected override void Start()
    {
        base.Start();

		// Collected once in Start with inactive children included, so tooltips created later are
		// not in this array.
		Tooltips = GetComponentsInChildren<UITooltip>(true);
    }

	public void CloseAllTooltips()
	{
		foreach (var tooltip in Tooltips)
		{
			if (tooltip.gameObject.activeSelf)
			{
				tooltip.gameObject.SetActive(false);
				tooltip.OnClose();
			}
		}
        CloseToolTipCloseButton();
    }

    public void CloseLastTooltip()
    {
        UITooltip tooltip = TooltipParent.GetChild(TooltipParent.childCount - 1).GetComponent<UITooltip>();

        if (tooltip.gameObject.activeSelf)
        {
            tooltip.gameObject.SetActive(false);
            // The closed tooltip moves to sibling index 1, so another child becomes the last one
            // and is what the next CloseLastTooltip call checks.
            tooltip.transform.SetSiblingIndex(1);
            tooltip.OnClose();
        }
        CloseToolTipCloseButton();
    }

    /// <summary>
    /// Only the last child of TooltipParent is checked, so other open children do not keep the
    /// button visible.
    /// </summary>
    public void CloseToolTipCloseButton()
	{
        // When last child is closed
        if (!TooltipParent.GetChild(TooltipParent.childCount - 1).gameObject.activeSelf)
        {
            TooltipCloseButton.gameObject.SetActive(false);
        }
    }
}
