// Stand-in for Unity's UI: RectTransform, Image, Text, Button, EventSystem and UnityEvent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Anchors are fractions of the parent's rect, offsets are pixels; the root's parent is the screen.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax = new Vector2(1, 1), offsetMin, offsetMax;
        public Vector2 anchoredPosition
        {
            get { return (offsetMin + offsetMax) / 2; }
            set
            {
                var delta = value - anchoredPosition;
                offsetMin += delta;
                offsetMax += delta;
            }
        }
        /// <summary>
        /// Here the pivot is always the centre, so x and y are minus half the size; Unity places
        /// them by the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                var p = parent as RectTransform;
                Vector2 size = p == null ? new Vector2(Screen.width, Screen.height) : new Vector2(p.rect.width, p.rect.height);
                float w = size.x * (anchorMax.x - anchorMin.x) + offsetMax.x - offsetMin.x;
                float h = size.y * (anchorMax.y - anchorMin.y) + offsetMax.y - offsetMin.y;
                return new Rect(-w / 2, -h / 2, w, h);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (var call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// Listeners added with AddListener are kept on the copy; Unity's Instantiate copies only
        /// persistent listeners.
        /// </summary>
        internal override Component Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new UnityEvent { listeners = onClick.listeners.ToList() };
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; set; }
        internal override void Enabled() { current = this; }
    }
}
