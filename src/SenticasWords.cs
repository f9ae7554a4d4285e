/*
 * Filters the text of a TMP_InputField when editing ends. Runs of characters outside the allowed
 * set become "?", and then the words in ResMgr.Instance.SentiWords are checked. isShowWindow picks
 * the mode: reject the whole entry with a dialog, or mask each listed word with asterisks. Nothing
 * happens while the word list is null.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SenticasWords : MonoBehaviour
{
    public bool isShowWindow;
    [HideInInspector]
    public string strInput="";
    void Start()
    {
        if (isShowWindow)
        {
            transform.GetComponent<TMP_InputField>().onEndEdit.AddListener(OnValueChanged2);
        }
        else {
            transform.GetComponent<TMP_InputField>().onEndEdit.AddListener(OnValueChanged);
        }
    }

    public void OnValueChanged(string t)
    {
        if (ResMgr.Instance.SentiWords == null)
        {
            return;
        }
        string input = FilterInputEmoji(t);

        transform.GetComponent<TMP_InputField>().text = input;
        // strInput keeps the filtered text before any masking.
        strInput = input;
        foreach (var item in ResMgr.Instance.SentiWords)
        {
            // The empty-string check matters because Contains("") is always true.
            if (input.Contains(item) && !item.Equals(""))
            {
                Debuger.Log("包含敏感词汇:" + item + ",需要进行替换");
                string str = transform.GetComponent<TMP_InputField>().text;
              
               // One asterisk per char, so "abc" becomes "***". Each match is replaced in the
               // field's current text, so masks from earlier words stay.
               int len = item.ToCharArray().Length;
                string laststr = "";
                for (int i = 0; i < len; i++)
                {
                    laststr += "*";
                }
                Debuger.Log(str.Replace(item,laststr));
                str = str.Replace(item, laststr);

                transform.GetComponent<TMP_InputField>().text = str;
            }

        }
    }

    public void OnValueChanged2(string t)
    {
        if (ResMgr.Instance.SentiWords == null)
        {
            return;
        }
        string input = FilterInputEmoji(t);

        transform.GetComponent<TMP_InputField>().text = input;
        foreach (var item in ResMgr.Instance.SentiWords)
        {
            if (input.Contains(item) && !item.Equals(""))
            {
                WindowManager.Instance.ShowDialog("该昵称不符合规范，请重新输入");
                // The first matching word clears the field and shows the dialog once.
                transform.GetComponent<TMP_InputField>().text = "";
                break;
            }

        }
       
    }
    string FilterInputEmoji(string str) {
        Debuger.Log("你输入的字符串是：" + str);
        // Allows Latin-1 (\x00 to \xff), the CJK Unified Ideographs block and the full-width
        // punctuation listed; each run of other characters becomes one "?".
        return Regex.Replace(str, "[^\\x00-\\xff\\u4e00-\\u9fa5\\u3002\\uff1f\\uff01\\uff0c\\u3001\\uff1b\\uff1a\\u201c\\u201d\\u2018\\u2019\\uff08\\uff09\\u300a\\u300b\\u3008\\u3009\\u3010\\u3011\\u300e\\u300f\\u300c\\u300d\\ufe43\\ufe44\\u3014\\u3015\\u2026\\u2014\\uff5e\\ufe4f\\uffe5]+", "?");
    }


}
