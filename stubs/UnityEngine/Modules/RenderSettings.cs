// Stand-in for Unity's UnityEngine.RenderSettings: keeps the scene's ambient colours.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
    }
}
