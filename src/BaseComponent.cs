using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: Instance is the last one awoken, or a new one on its own object kept
/// across scenes when there is none (or it was destroyed).
/// </summary>
public class BaseComponent<T> : MonoBehaviour where T : BaseComponent<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
