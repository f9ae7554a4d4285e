/*
 * Forwards EventSystem pointer press and release on this object to one stored UnityAction each, so
 * code outside the component can react without its own handler class.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class LuaEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler//两个监听事件  IPointerDownHandler是按下时触发
{
    [HideInInspector]
    public UnityAction DownCallback;
    [HideInInspector]
    public UnityAction UpCallback;

    /// <summary>
    /// Replaces any earlier callback instead of adding to it; a null argument keeps the current
    /// one.
    /// </summary>
    public void AddDownAddListener(UnityAction downlistener)
    {
        if (downlistener != null)
        {
            DownCallback = downlistener;
        }
    }

    public void AddUpAddListener(UnityAction uplistener)
    {
        if (uplistener != null)
        {
            UpCallback = uplistener;
        }
    }

    //接口里的函数，触发时会自动执行
    public void OnPointerDown(PointerEventData eventData)
    {
        if (DownCallback != null)
        {
            DownCallback();
        }
    }

    //接口里的函数，触发时会自动执行
    public void OnPointerUp(PointerEventData eventData)
    {
        if (UpCallback != null)
        {
            UpCallback();
        }
    }
}
