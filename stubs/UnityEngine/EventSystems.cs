// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour base of UI components and EventSystem.current; no pointer is over the UI.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable() { current = this; }
        private void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
