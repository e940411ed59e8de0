// Stand-in for the Unity engine's UI, events and event-system modules (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems): the types the game's scripts name.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public interface ICancelHandler
    {
    }
}
