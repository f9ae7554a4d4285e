/*
 * Shows a loading bar as a child of this object and drives its slider and percentage label.
 * LoadStart fetches the bar prefab through ResMgr once, then on later calls only reactivates it.
 * Until the load callback runs, the slider and label are unset, so SetLoadingProgress does nothing
 * while SetMaxProgress keeps the value to apply later. LoadEnd hides the bar and DestroyLoader
 * removes it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneAsyncLoader : MonoBehaviour
{
    private Slider sliderProcess;
    private Text txtProcess;
    GameObject LoadingSlider;
    Tweener mTweener;
    private float loadingProgress;
    private bool CloudState = false;
    private long maxProgress = 1;

    void Awake()
    {

    }

    /// <summary>
    /// Kept until the bar has loaded, so a max set before then still applies.
    /// </summary>
    public void SetMaxProgress(long max)
    {
        maxProgress = max;
        if (sliderProcess != null)
        {
            sliderProcess.maxValue = max;
        }
    }

    /// <summary>
    /// Moves the bar to progress out of the slider maximum: at once when duration is zero,
    /// otherwise through a DOTween tween from the current value. For example, progress 3 with
    /// maximum 4 shows 75.00%.
    /// </summary>
    public void SetLoadingProgress(long progress, NumShowStype style = NumShowStype.PRECENT, float duration = 0, string postFix = "")
    {
        if (txtProcess == null)
            return;

        if (mTweener != null)
        {
            // Kill(true) completes the running tween before killing it, so a new call starts from
            // that tween's end value rather than part-way.
            mTweener.Kill(true);
        }

        sliderProcess.DOKill(true);

        if (duration != 0)
        {
            float beginFloat = sliderProcess.value;
            mTweener = DOTween.To((val) =>
            {
                string txt = (progress / sliderProcess.maxValue * 100).ToString("F2") + "%";
                sliderProcess.value = val;
                txtProcess.text = txt;
            }, beginFloat, progress, duration);
            return;
        }
        else
        {
            string txt = (progress / sliderProcess.maxValue * 100).ToString("F2") + "%";
            loadingProgress = progress / (float)sliderProcess.maxValue;
            sliderProcess.value = progress;
            txtProcess.text = txt;
        }
    }

    public void LoadStart()
    {
        if (LoadingSlider == null)
        {
            ResMgr.Instance.Load("LoadingSlider", (obj) =>
            {
                LoadingSlider = GameObject.Instantiate(obj as GameObject);
                LoadingSlider.transform.SetParent(this.transform);
                LoadingSlider.transform.localPosition = Vector3.zero;
                LoadingSlider.transform.localScale = Vector3.one;
                // With a zero sizeDelta the rect's size equals the span between its anchors.
                LoadingSlider.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                LoadingSlider.transform.GetComponent<RectTransform>().localPosition = Vector2.zero;
                sliderProcess = LoadingSlider.transform.Find("Slider").GetComponent<Slider>();
                txtProcess = LoadingSlider.transform.Find("Process").GetComponent<Text>();
                sliderProcess.maxValue = maxProgress;
                LoadingSlider.SetActive(true);
            }, null, true, false);
            return;
        }
        LoadingSlider.SetActive(true);

    }

    public void LoadEnd()
    {
        if (LoadingSlider != null)
        {
            LoadingSlider.SetActive(false);
        }
    }

    public void DestroyLoader()
    {
        // Unity's overloaded null check treats a destroyed object as null, so a later LoadStart
        // instantiates a fresh bar.
        if (LoadingSlider != null)
        {
            GameObject.Destroy(LoadingSlider);
        }
    }

}
