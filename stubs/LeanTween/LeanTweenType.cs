// Stand-in for LeanTween's LeanTweenType: the ease curves the game names in setEase.
public enum LeanTweenType
{
    easeInOutSine,
    easeOutCirc
}
