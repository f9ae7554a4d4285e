/*
 * Each frame, cuts text longer than namelenth to that many characters plus "...".
 */
using UnityEngine;
using UnityEngine.UI;

public class Textlenthlimit : MonoBehaviour
{
    public int namelenth;
    public Text TextCom;
    void Update()
    {

        Setnamelength(namelenth);
    }

    /// <summary>
    /// Setname长度
    /// </summary>
    /// <param name="i">需要显示的长度</param>
    public void Setnamelength(int i)
    {
        if (TextCom.text.Length > i)
        {
            string str = TextCom.text;
            // Writes to this object's Text, which may differ from TextCom.
            this.gameObject.GetComponent<Text>().text = str.Substring(0, i) + "...";
        }
    }
}
