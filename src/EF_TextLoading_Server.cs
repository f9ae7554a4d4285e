/*
 * Shows a "searching for server" label in the first child Text. Once per second it appends a dot,
 * from one dot up to six, then wraps back to one.
 */
using UnityEngine;
using UnityEngine.UI;

public class EF_TextLoading_Server : MonoBehaviour
{
    /// <summary>
    /// 挂载此脚本的物体需要挂载canvers 并添加UI下come的Text组件
    /// </summary>
    public Text loadingText;
    private float Timer;

    void Awake()
    {
        loadingText = this.gameObject.GetComponentInChildren<Text>();
        loadingText.text = "寻找服务器中";
        InvokeRepeating("TextChange", 0, 1);
    }

    void TextChange()
    {
        // At six dots the text resets to the base string, and the line below then gives it one
        // dot.
        if (loadingText.text == "寻找服务器中......")
        {
            loadingText.text = "寻找服务器中";
        }
        loadingText.text += ".";
    }

    public void DestroyIt()
    {
        Destroy(this.gameObject);
    }
}
