using UnityEngine;

/// <summary>
/// Background music player; Release stops and drops the current clip.
/// </summary>
public class BGMMgr : MonoBehaviour
{
    public static BGMMgr Instance { get; private set; }

    AudioSource source;

    void Awake()
    {
        Instance = this;
        source = gameObject.AddComponent<AudioSource>();
    }

    public void Release()
    {
        source.Stop();
        source.clip = null;
    }
}
