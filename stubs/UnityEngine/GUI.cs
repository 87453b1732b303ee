// Stands in for UnityEngine's immediate-mode GUI as the start screen uses it: GUI.Label writes the
// content's text to the console when it changes; nothing is drawn.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "";

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle { }

    public static class GUI
    {
        static string lastLabel;

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            if (content == null || content.text == lastLabel) return;
            lastLabel = content.text;
            Debug.Log(content.text);
        }
    }
}
