// Stand-in for the game engine's (UnityEngine) UI parts: UnityEngine.Events, UnityEngine.UI and
// UnityEngine.EventSystems. The host clicks a Button by invoking onClick and sends pointer events by
// calling the IPointer... handlers, as the input module would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        /// <summary>
        /// The event system argument is ignored here, while Unity's constructor keeps it in the
        /// event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// Never null in this stub, while in Unity it is null until an EventSystem is enabled.
        /// </summary>
        public static EventSystem current { get; set; } = new EventSystem();

        /// <summary>The active images whose rect, centred on their position in screen pixels, holds the point.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Results stay in object order, while Unity sorts them by depth.
            foreach (UI.Image image in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<UI.Image>()))
            {
                if (!image.enabled || !(image.transform is RectTransform rt)) continue;
                Rect r = rt.rect;
                r.x += rt.position.x;
                r.y += rt.position.y;
                if (r.Contains(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = image.gameObject });
            }
        }
    }
}
