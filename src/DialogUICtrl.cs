/*
 * Confirm/cancel dialog window that WindowManager knows as "DialogUI"; OnCreate reads an object
 * array and wires the buttons. The array holds the tip text at [0], the confirm Action at [1], the
 * cancel Action at [2], the confirm label at [3], the cancel label at [4], and an optional bool at
 * [5] that shows the close button. At least five elements are needed because [1] to [4] are
 * indexed directly. Every button closes the window through CloseWindow.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogUICtrl : UIBase
{
    public Transform close;
    public Transform ent;
    public Text tipText;
    public Text ConfirmName;
    public Text CancelName;
    public Button LeftButton;
    public Button RightButton;
    public Button CloseBtn;

    public void CloseWindow()
    {
        WindowManager.Instance.CloseWindow("DialogUI");
    }

    protected override void OnCreate(object param1 = null)
    {
        if (param1 == null)
        {
            // A null parameter leaves the prefab's default text and button states.
            return;
        }

        object[] msg = (object[])param1;
        if (msg[0] != null)
        {
            tipText.text = msg[0].ToString();
        }

        // With neither callback the dialog becomes a single-button notice whose right button only
        // closes; the early return skips label, width and close-button setup.
        if (msg[1] == null && msg[2] == null)
        {
            close.gameObject.SetActive(false);
            ent.gameObject.SetActive(true);
            RightButton.onClick.AddListener(() =>
            {
                CloseWindow();
            });
            return;
        }

        if (msg[1] != null)
        {
            ent.gameObject.SetActive(true);
            RightButton.onClick.AddListener(() =>
            {
                // The cast runs at click time, so a non-Action in [1] throws only when the button
                // is pressed; the window is closed before the callback runs.
                System.Action confirmCall = (System.Action)msg[1];
                CloseWindow();
                confirmCall();
            });
        }
        else
        {
            // Without a confirm callback the ent object is hidden.
            ent.gameObject.SetActive(false);
        }


        if (msg[2] != null)
        {
            close.gameObject.SetActive(true);
            LeftButton.onClick.AddListener(() =>
            {
                System.Action cancelCall = (System.Action)msg[2];
                CloseWindow();
                cancelCall();
            });
        }
        else
        {
            close.gameObject.SetActive(false);
        }

        if (msg[3] != null)
        {
            ConfirmName.text = (string)msg[3];

            // Width is at least 350 and grows to fit the text plus 70 of padding, e.g.
            // preferredWidth 320 gives 390; height is kept.
            float scw = 350;
            if (scw < ConfirmName.preferredWidth + 70)
            {
                scw = ConfirmName.preferredWidth + 70;
            }

            RightButton.GetComponent<RectTransform>().sizeDelta = new Vector2(scw, RightButton.GetComponent<RectTransform>().sizeDelta.y);
        }

        if (msg[4] != null)
        {
            CancelName.text = (string)msg[4];

            float scw = 350;
            if (scw < CancelName.preferredWidth + 70)
            {
                scw = CancelName.preferredWidth + 70;
            }

            LeftButton.GetComponent<RectTransform>().sizeDelta = new Vector2(scw, LeftButton.GetComponent<RectTransform>().sizeDelta.y);
        }

        CloseBtn.onClick.AddListener(() =>
        {
            CloseWindow();
        });
        // The length check lets callers pass a five-element array, in which case the close button
        // stays hidden.
        CloseBtn.gameObject.SetActive(msg.Length > 5 && msg[5] != null && (bool)msg[5]);
    }

    protected override void OnShow(object param1)
    {
    }
}
