/*
 * Makes a nested scroll view pass its drag begin, move and end events to an outer ScrollRect too,
 * so a drag scrolls both the inner and outer views together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DoubleScrollRect : ScrollRect
{
    public ScrollRect parentScroll;

    protected override void Start()
    {
        base.Start();
        // Runs after base.Start and replaces any value set in the Inspector; this expects the
        // outer ScrollRect exactly four parents up.
        parentScroll = transform.parent.parent.parent.parent.GetComponent<ScrollRect>();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        parentScroll.OnBeginDrag(eventData);

    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        parentScroll.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        parentScroll.OnEndDrag(eventData);
    }
}
