// Stand-in for Unity's uGUI controls (Button, Slider, ScrollRect, InputField, Dropdown, CanvasScaler), written from this project's callers.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A click invokes onClick while active and interactable; press and release are hooks for subclasses.</summary>
    public class Button : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
        public bool interactable { get; set; } = true;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) onClick.Invoke();
        }
    }

    /// <summary>value stays clamped to [minValue, maxValue], also when the bounds change.</summary>
    public class Slider : UIBehaviour
    {
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }

    /// <summary>A drag moves content by the pointer's travel since the drag began.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        [System.NonSerialized] Vector2 pointerStart, contentStart;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            pointerStart = eventData.position;
            contentStart = content.anchoredPosition;
        }
        public virtual void OnDrag(PointerEventData eventData) => content.anchoredPosition = contentStart + (eventData.position - pointerStart);
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : UIBehaviour
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    /// <summary>Setting a different value raises onValueChanged with it.</summary>
    public class Dropdown : UIBehaviour
    {
        int m_Value;
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();
        public int value
        {
            get => m_Value;
            set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
