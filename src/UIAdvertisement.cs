using CString;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ming.Func;
using UnityEngine.Networking;
using Ming.UICommon;
using Ming.UIMrg;
using Ming.Tool;
using Ming.Extend;

/// <summary>
/// Start and Update are empty, so attaching this component adds no behaviour.
/// </summary>
public class UIAdvertisement : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
