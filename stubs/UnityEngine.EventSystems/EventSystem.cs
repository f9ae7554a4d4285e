// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, PointerEventData, handlers), written from this project's callers.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        /// <summary>
        /// Results stay in the order the raycasters append them, unsorted; Unity's RaycastAll sorts
        /// them by module priority, sorting layer, sorting order and depth.
        /// </summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>current is the first enabled EventSystem; RaycastAll asks every enabled GraphicRaycaster.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current => systems.Find(s => s.isActiveAndEnabled);

        protected override void OnEnable() => systems.Add(this);
        protected override void OnDisable() => systems.Remove(this);

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in GraphicRaycaster.active.ToArray())
                if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
        }

        /// <summary>The stand-in has one pointer: any pointerId is tested at Input.mousePosition.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            return hits.Count > 0;
        }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is dropped; Unity keeps it on the event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
