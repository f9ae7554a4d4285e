/*
 * Answers whether a screen point lands on UI by raycasting a PointerEventData through Unity's
 * EventSystem. The overloads differ only in where the point comes from (the mouse, a touch id or a
 * given position) and in which raycasters are asked. Each call builds its own event data and
 * result list, so no state is kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickIsOverUI : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public static ClickIsOverUI Instance = new ClickIsOverUI();

    public bool IsPointerOverUIObject()
    {
        // With no active EventSystem there is nothing to raycast against, so the mouse check
        // reports no UI.
        if (UnityEngine.EventSystems.EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any hit counts, and RaycastAll asks every registered raycaster, so a physics raycaster
        // hit also returns true.
        return results.Count > 0;
    }

    /// <summary>
    /// 手机版检测点击的是否是UI
    /// </summary>
    /// <param name="fingerID"></param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(int fingerID)
    {
        // Relies on the EventSystem's own record for that pointer id, such as a touch's fingerId.
        return EventSystem.current.IsPointerOverGameObject(fingerID);
    }

    /// <summary>
    /// 检查屏幕坐标下是否有UI
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }


    public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;

        // Only this canvas's GraphicRaycaster is asked, so hits on other canvases are ignored; the
        // canvas is expected to carry one.
        GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();

        uiRaycaster.Raycast(eventData, results);
        return results.Count > 0;
    }
}
