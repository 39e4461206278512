// Stand-in for Unity's UnityEngine.Cursor: no pointer is drawn; the last cursor set is kept for the host to read.
namespace UnityEngine
{
    public static class Cursor
    {
        public static Texture2D CurrentTexture { get; private set; }
        public static Vector2 CurrentHotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }
}
