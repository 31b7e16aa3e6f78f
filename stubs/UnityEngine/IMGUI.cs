// Stand-in for Unity's immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin): nothing is
// drawn; a label's height is its line count times the line height.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public float lineHeight = 16f;
        public float CalcHeight(GUIContent content, float width)
        {
            return lineHeight * (content.text ?? "").Split('\n').Length;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        public static void Label(Rect position, string text) { }
    }
}
