/*
 * Keeps itself alive across scene loads and loads the entrance scene asynchronously with
 * activation held back. A coroutine checks each frame until progress reaches 0.9, where Unity
 * stops while activation is held. LoadEnd then lets the scene activate and enables Opentween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenLoad : MonoBehaviour
{
    public static OpenLoad Instance { get; private set; }
    private AsyncOperation op;
    public Animator Opentween;
    private void Awake()
    {
        Instance = this;
    }
    public void Start()
    {
        DontDestroyOnLoad(this);
        op = SceneManager.LoadSceneAsync(SceneDef.scene_entrance);
        // Setting this false keeps progress at 0.9 until LoadEnd sets it true.
        op.allowSceneActivation = false;
        StartCoroutine(LoadScene());
    }
    public void LoadEnd()
    {
        op.allowSceneActivation = true;
        Opentween.enabled = true;
    }
    public void DisSelf()
    {
        Destroy(this.gameObject);
    }


    IEnumerator LoadScene()
    {
        while (op.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }

        if (op.progress >= 0.9f)
        {
            LoadEnd();
        }
    }
}
