/*
 * Turns the string in InputNum into TextMeshPro sprite tags, so each character draws as a sprite
 * from NumAsser. UpdateNumber rebuilds the text only when InputNum differs from the last value
 * handled. Each character either goes through a NumberPreList mapping or uses itself as the sprite
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 请在TMP内添加3个图片处理后的数字图片，
/// </summary>
[ExecuteInEditMode]
public class TextEffNumber: MonoBehaviour
{
    [Header("设置修改渲染文本")]
    public TextMeshProUGUI TextMesh;
    [Header("设置修改渲染图集")]
    public TMP_SpriteAsset NumAsser;
    [Header("设置文本内容")]
    public string InputNum;
    private string TempNum;
    private string OutNum;
    [System.Serializable]
    public struct NumberPre
    {
        //当前字符
        public string defaultNumIndex;
        //渲染后字符
        public string changeNumIndex;
    }
    //特殊渲染0-9数字
    [SerializeField]
    public NumberPre[] NumberPreList = new NumberPre[0];
    // Update is called once per frame
    public void Update()
    {
        UpdateNumber();
        // The sprite asset is assigned only if the text has none yet, so an asset that is already
        // set is kept.
        if (NumAsser != null && TextMesh.spriteAsset == null)
        {
            TextMesh.spriteAsset = NumAsser;
            Debuger.Log("添加字体成功！");
        }
    }
    /// <summary>
    /// 检查是否需要切割替换字符
    /// </summary>
    /// <param name="charitem"></param>
    /// <returns></returns>
    public bool IsChangeNum(char charitem) {
        foreach (var item in NumberPreList)
        {
            if (charitem.ToString() == item.changeNumIndex) {
                // Appends to OutNum as a side effect, and the first matching entry wins; an entry
                // with changeNumIndex "+" and defaultNumIndex "10" turns "+" into <sprite=10>.
                OutNum += "<sprite=" + item.defaultNumIndex + ">";
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 检查是否变化
    /// </summary>
    public void UpdateNumber() {
        if (InputNum == TempNum)
        {
            return;
        }
        TempNum = InputNum;
        char[] charItems = InputNum.ToCharArray();
        OutNum = "";
        foreach (var charitem in charItems)
        {
            if (!IsChangeNum(charitem))
            {
                // Unmapped characters name the sprite directly, so "12" becomes
                // <sprite=1><sprite=2>.
                OutNum += "<sprite=" + charitem.ToString() + ">";
            }
        }
        TextMesh.text = OutNum;
        Debug.Log(OutNum);
    }
}
