// Stand-in for the Taptic plugin's ImpactFeedback strengths.
namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light
    }
}
