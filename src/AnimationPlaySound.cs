/*
 * Component whose PlayerSound method asks SoundMgr to play, asynchronously, the clip named by the
 * serialized SoundName field.
 */
using UnityEngine;

public class AnimationPlaySound : MonoBehaviour {

    public string SoundName;

    public void PlayerSound()
    {
        SoundMgr.Instance.PlayAudioClipAsync(SoundName);
    }
}
