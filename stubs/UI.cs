// Stand-ins for Unity's UI components: plain state that the scripts set and the host draws.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class GridLayoutGroup : Component
    {
        public int constraintCount;
        public Vector2 cellSize;
        public Vector2 spacing;
    }
}
