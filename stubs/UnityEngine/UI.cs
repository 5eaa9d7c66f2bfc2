// Stand-in for the Unity engine (UnityEngine.UI): the UI components, which keep their values and draw
// nothing.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
    }
}
