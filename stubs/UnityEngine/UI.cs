// Stand-in for Unity's UI (UnityEngine.UI): Text, Image and InputField as plain data. Not Unity's code.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
