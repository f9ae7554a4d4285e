/*
 * Extends the Unity Button with a press-shrink tween, a click sound and a timed click lock.
 * Pointer down plays the sound and scales the transform by ScaleSize. Pointer up tweens it back to
 * the stored originalScale. With protect_Click on, a click sets actDiscard and ClickRunTime, and
 * Update counts that down each frame. While the lock is on, every pointer handler returns at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ZButton : Button
{
    [Header("[点击缩放]")]
    [Tooltip("是否开启点击缩放")]
    /// <summary>
    /// 是否开启点击缩放
    /// </summary>
    public bool ClickScale = true;
    [Tooltip("动作完成的缩放")]
    /// <summary>
    /// 动作完成的缩放
    /// </summary>
    public Vector3 ScaleSize = new Vector3(0.8f, 0.8f, 0.8f);
    [Tooltip("缩放时间")]
    /// <summary>
    /// 缩放时间
    /// </summary>
    public float ScaleTime = 0.1f;

    [Header("[双击保护]")]
    [Tooltip("是否开启双击保护")]
    /// <summary>
    /// 是否开启点击保护
    /// </summary>
    public bool protect_Click = false;
    [Tooltip("是否处于点击保护中")]
    /// <summary>
    /// 是否处于点击保护中
    /// </summary>
    public bool actDiscard = false;
    [Tooltip("点击保护的时间")]
    /// <summary>
    /// 点击保护的时间
    /// </summary>
    public float protectTime = 0.2f;

    [Header("[点击音效]")]
    [Tooltip("开启点击音效")]
    /// <summary>
    /// 开启点击音效
    /// </summary>
    public bool isClickSound = true;
    [Tooltip("点击音效的路径")]
    /// <summary>
    /// 点击音效的名称
    /// </summary>
    public string clickSoundName = "19-click";

    [Tooltip("用来记录剩余时间")]
    /// <summary>
    /// 用来记录剩余时间
    /// </summary>
    public float ClickRunTime = 0f;

    [Tooltip("用来记录缩放前大小")]
    /// <summary>
    /// 用来记录缩放前大小
    /// </summary>
    public Vector3 originalScale = new Vector3();

    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (actDiscard)
        {
            return;
        }
        base.OnPointerUp(eventData);
        if (transform != null)
        {
            if (ClickScale && interactable)
            {
                // Goes back to the scale saved in OnActionClick; on completion, any remaining
                // tweens on the transform are killed.
                transform.DOScale(originalScale, ScaleTime).onComplete = delegate () {
                    DOTween.Kill(transform);
                };
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (actDiscard)
        {
            return;
        }
        base.OnPointerDown(eventData);
        OnActionClick();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (actDiscard)
        {
            return;
        }
        base.OnPointerClick(eventData);
        // The base click has already fired, so the first click gets through and later ones within
        // protectTime are dropped.
        if (protect_Click && interactable)
        {
            actDiscard = true;
            ClickRunTime = protectTime;
        }
    }

    private void LongPressConsistant()
    {
        if (actDiscard)
        {
            // At 60 fps with protectTime 0.2, it takes about 12 frames to reach zero, and the lock
            // clears on the frame after that.
            if (ClickRunTime > 0)
            {
                ClickRunTime -= Time.deltaTime;
            }
            else
            {
                actDiscard = false;
            }
        }
    }

    private void OnActionClick()
    {
        if (isClickSound && interactable)
        {
            SoundMgr.Instance.PlayAudioClipAsync(clickSoundName, false, null, true);
        }
        if (ClickScale && interactable)
        {
            // A press during a running tween, such as the restore after a quick release, skips the
            // shrink and keeps the earlier originalScale.
            if (DOTween.IsTweening(transform))
            {
                return;
            }
            transform.DOKill();
            originalScale = transform.localScale;
            // With localScale (1,1,1) and ScaleSize (0.8,0.8,0.8), this tweens to (0.8,0.8,0.8)
            // over ScaleTime seconds.
            transform.DOScale(new Vector3(originalScale.x * ScaleSize.x, originalScale.y * ScaleSize.y, originalScale.z * ScaleSize.z), ScaleTime);
        }
    }

    private void Update()
    {
        LongPressConsistant();
    }
}
