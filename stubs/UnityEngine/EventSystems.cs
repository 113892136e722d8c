// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current, pointer events sent to IPointer...Handler components, EventTrigger.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped, and this event data carries no fields. Unity's
        /// event data keeps the event system, and its pointer data holds the position, button and
        /// pressed object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    internal enum PointerAction { Click, Down, Up, Enter, Exit }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        internal static bool pointerOverUI;   // the host's last pointer action was on a UI object

        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() => pointerOverUI;
        /// <summary>
        /// The pointer id is ignored here, so every id gives the host's last pointer state; Unity
        /// checks the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;

        // What the input module does for a pointer on go: the event goes to the nearest object upward
        // from go that has an active handler of that kind, to every such handler on it.
        internal static void HostPointer(GameObject go, PointerAction action)
        {
            if (go == null) return;
            pointerOverUI = action != PointerAction.Exit;
            var data = new PointerEventData(current);
            switch (action)
            {
                case PointerAction.Down: Send<IPointerDownHandler>(go, h => h.OnPointerDown(data)); break;
                case PointerAction.Up: Send<IPointerUpHandler>(go, h => h.OnPointerUp(data)); break;
                case PointerAction.Enter: Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data)); break;
                case PointerAction.Exit: Send<IPointerExitHandler>(go, h => h.OnPointerExit(data)); break;
                case PointerAction.Click:
                    Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                    Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                    Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                    break;
            }
        }

        static void Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.components)
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }
}
