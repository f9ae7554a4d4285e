/*
 * Keeps a TextMeshProUGUI's RectTransform sized to its preferred width, height or both, in the
 * editor as well as in play. Awake caches the text and its starting preferred sizes. Update writes
 * sizeDelta only when a preferred size differs from the last one seen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TMP_TextAutoSize : MonoBehaviour
{
    public bool Horizontal;
    public bool Vertical;

    private TextMeshProUGUI TMP_text;
    private float PreWidth;
    private float PreHeight;
    // Use this for initialization
    void Awake()
    {
        if (transform.GetComponent<TextMeshProUGUI>()!=null )
        {
            TMP_text = transform.GetComponent<TextMeshProUGUI>();
            if (Horizontal)
            {
                // Seeding with the current size means the rect is first resized only once the
                // text's preferred width changes.
                PreWidth = transform.GetComponent<TextMeshProUGUI>().preferredWidth;
            }
            if (Vertical)
            {
                PreHeight= transform.GetComponent<TextMeshProUGUI>().preferredHeight;
            }
        }
    }


    // Update is called once per frame
    public void Update()
    {
        if (TMP_text!=null )
        {
            if (Horizontal && PreWidth != TMP_text.preferredWidth)
            {
                PreWidth = TMP_text.preferredWidth;
                RectTransform tmpRect = TMP_text.transform.GetComponent<RectTransform>();            
                // Only the width axis changes; the existing height in sizeDelta is kept.
                tmpRect.sizeDelta = new Vector2(PreWidth, tmpRect.sizeDelta.y);
            }
            if (Vertical && PreHeight != TMP_text.preferredHeight)
            {
                PreHeight = TMP_text.preferredHeight;
                RectTransform tmpRect = TMP_text.transform.GetComponent<RectTransform>();
                tmpRect.sizeDelta = new Vector2(tmpRect.sizeDelta.x, PreHeight);
            }
        }
    }
}
