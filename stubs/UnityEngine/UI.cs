// Stand-in for the Unity engine's UI and event system: the members that the scripts read or set.
// Nothing is drawn; the start prints the texts that are on screen.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Transform rectTransform => transform;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Transform rectTransform => transform;
    }

    public class Button : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();

        /// <summary>
        /// The start taps only the board, never through the UI.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
