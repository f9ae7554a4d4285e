using System;
using UnityEngine;

/// <summary>
/// Sound effects: clips are loaded through ResMgr and played on this object's AudioSource.
/// </summary>
public class SoundMgr : MonoBehaviour
{
    public static SoundMgr Instance { get; private set; }

    AudioSource source;

    void Awake()
    {
        Instance = this;
        source = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// callback runs once the clip has started; oneShot plays it over what is playing.
    /// </summary>
    public void PlayAudioClipAsync(string name, bool loop = false, Action callback = null, bool oneShot = false)
    {
        ResMgr.Instance.Load(name, obj =>
        {
            AudioClip clip = obj as AudioClip;
            if (clip == null) return;
            if (oneShot)
            {
                source.PlayOneShot(clip);
            }
            else
            {
                source.clip = clip;
                source.loop = loop;
                source.Play();
            }
            callback?.Invoke();
        }, typeof(AudioClip));
    }

    public void Release()
    {
        source.Stop();
        source.clip = null;
    }
}
