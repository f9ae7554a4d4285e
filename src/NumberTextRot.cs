/*
 * Animates a row of digit Text objects. Each place has a shown Text and a replacement Text; the
 * replacement rests one text height below. SetNumber writes the new digits into the replacements.
 * For each place whose digit changed, it slides the shown Text up and the replacement into place.
 * ExchangeNumber counts tween completions, and after the last one it swaps the two lists' entries
 * for every slot that moved. The two lists must have the same length and be ordered from the
 * highest place.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NumberTextRot : MonoBehaviour
{

    [SerializeField]
    [Tooltip("按最高位起始顺序设置每位数字Text（显示组）")]
    List<Text> _numbers;
    [SerializeField]
    [Tooltip("按最高位起始顺序设置每位数字Text（替换组）")]
    List<Text> _unactiveNumbers;

    public float duration
    {
       get { return _duration; }
       set { _duration = value; }
    }
    [SerializeField]
    private float _duration = 1.5f;
    private float MoveY_Pos;

    private float _curNumber;
    private float _fromNumber;
    private float _toNumber;
    int playIndex;
    int CurCountNum;
    void Awake()
    {

        if (_numbers.Count == 0 || _unactiveNumbers.Count == 0)
        {
            Debug.LogError("[JumpingNumberTextComponent] 还未设置Text组件!");
            return;
        }
        // Slide distance equals one text height, taken from the first shown digit.
        MoveY_Pos = _numbers[0].rectTransform.sizeDelta.y;

    }
  
    public void SetNumber(float v) {
        char[] charArr=null;

        // Keeps at most the first six characters of the number's text, i.e. the highest places; a
        // '.' or '-' also takes a slot.
        if (v.ToString().Count() >= 6)
        {
            charArr = v.ToString().ToCharArray(0, 6);
        }
        else
        {
             charArr = v.ToString().ToCharArray(0, v.ToString().Count());
        }
       
        // After reversing, the last slot (lowest place) gets the last kept character and unused
        // high slots get "0". For example, 42 in three slots gives "0", "4", "2".
        System.Array.Reverse(charArr);
       string  reverValue = new string(charArr);
        for (int i = 0; i < _unactiveNumbers.Count; i++)
        {
            if (i < reverValue.Count())
            {
                _unactiveNumbers[_unactiveNumbers.Count - 1 - i].text = reverValue[i] + "";
            }
            else
            {
                _unactiveNumbers[_unactiveNumbers.Count - 1 - i].text = "0";
            }
        }
      
        for (int i = 0; i < _numbers.Count; i++)
        {
            // Only changed places animate, and each adds to playIndex so ExchangeNumber knows how
            // many completions to wait for.
            if (_numbers[i].text != _unactiveNumbers[i].text)
            {
                playIndex ++;
                _numbers[i].transform.DOLocalMoveY(MoveY_Pos, _duration);
              _unactiveNumbers[i].transform.DOLocalMoveY(0, _duration).onComplete= ()=> {
                  ExchangeNumber();
              };
            }
            
        }
       
    }
   /// <summary>
   /// playIndex and CurCountNum keep growing across calls, so the swap runs only once every tween
   /// started so far has finished.
   /// </summary>
   void ExchangeNumber()
    {

        CurCountNum++;
        if (playIndex != CurCountNum)
        {
            return;
        }
        Debuger.Log("播放完毕");
        for (int i = 0; i < _numbers.Count; i++)
        {
            // A shown Text above zero is one that slid out; it becomes the replacement and is
            // parked one height below.
            if (_numbers[i].transform.localPosition.y > 0)
            {
              
                Text temp = _numbers[i];
                _numbers[i] = _unactiveNumbers[i];
                _unactiveNumbers[i] = temp;
                _unactiveNumbers[i].transform.localPosition = new Vector3(
                    _unactiveNumbers[i].transform.localPosition.x,
                   -MoveY_Pos,
                   _unactiveNumbers[i].transform.localPosition.z

                    );

            }
        }
    }
}
