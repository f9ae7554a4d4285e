// Stand-in for Unity's UI module types in UnityEngine (Canvas, CanvasGroup, RectTransformUtility), written from this project's callers.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>The camera GraphicRaycaster hands to hit tests; null means screen space overlay.</summary>
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>Without a camera the screen point is a world point; with one it goes through cam.ScreenToWorldPoint.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            return rect.rect.Contains(rect.InverseTransformPoint(world));
        }
    }
}
