/*
 * Filters canvas raycasts so that clicks inside the RectTransform given to SetTargetImage pass
 * through to the UI below. Clicks outside that rectangle hit this element normally, and with no
 * target set, every click hits it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 事件穿透
/// </summary>
public class EventPenetrate : MonoBehaviour, ICanvasRaycastFilter
{
    GameObject target;//相关事件穿透图片
    public void SetTargetImage(GameObject tg)
    {
        target = tg;
    }
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        //如果拖曳图片为空，点击事件正常传递
        if (target == null)
        {
            return true;
        }
        //当鼠标点击事件的坐标不在相关事件穿透图片的范围内时，事件继续传递给下层事件
        return !RectTransformUtility.RectangleContainsScreenPoint(target.GetComponent<RectTransform>(), sp, eventCamera);
    }
}
