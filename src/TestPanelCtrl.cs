/*
 * Debug panel that lets a tester pick a server, a package mode and a channel code, then apply them
 * to AppMgr. Awake fills the widgets from the current AppMgr and ChannelInfo settings. The
 * dropdown listeners only record selections, and nothing is written back until the button is
 * pressed, which then calls initIPAdress.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System;
using UnityEngine.SceneManagement;
using LitJson;
using DG.Tweening;
using System.Xml.Serialization;
using UnityEngine.Events;

public class TestPanelCtrl : MonoBehaviour
{
    public static TestPanelCtrl Instance { get; private set; }

    public InputField ChanelInput;
    public Dropdown PackSelet;
    public Dropdown serverSelet;
    public Button clickBtn;
    public GameObject Panel;
    private int TmpPackSelet;
    private int TmpServerSelet;
    private int TmpChanelCode;

    private void Awake()
    {
        Instance = this;
        // Listeners are added before the values are set below, so an assignment that changes a
        // dropdown's value also updates the Tmp fields.
        PackSelet.onValueChanged.AddListener(PackSeletClick);
        serverSelet.onValueChanged.AddListener(serverSeletClick);
        clickBtn.onClick.AddListener(BtnOnClick);
        ChanelInput.text = ChannelInfo.channelCode.ToString();
        // Server dropdown index order: 0 is the development server, 1 the pre-release server, and
        // 2 to 4 the three internal entries. BtnOnClick maps indices back in the same order.
        switch (AppMgr.Instance.iplink)
        {
            case AppMgr.IpAdress.开发服:
                serverSelet.value = 0;
                break;
            case AppMgr.IpAdress.预发布服:
                serverSelet.value = 1;
                break;
            case AppMgr.IpAdress.内网海英:
                serverSelet.value = 2;
                break;
            case AppMgr.IpAdress.内网范颖懋:
                serverSelet.value = 3;
                break;
            case AppMgr.IpAdress.内网唐康雄:
                serverSelet.value = 4;
                break;
        }

        // An empty ApkMode shows as index 0; any other mode shows as index 1.
        if (AppMgr.Instance.ApkMode == "")
        {
            PackSelet.value = 0;
        }
        else
        {
            PackSelet.value = 1;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    void BtnOnClick()
    {
        // A non-numeric channel entry is ignored, and the previous channel code stays.
        if (NumUtil.IsNumber(ChanelInput.text))
        {
            ChannelInfo.channelCode = int.Parse(ChanelInput.text);
        } 
        switch (TmpServerSelet)
        {
            case 0:
                AppMgr.Instance.iplink = AppMgr.IpAdress.开发服;
                break;
            case 1:
                AppMgr.Instance.iplink = AppMgr.IpAdress.预发布服;
                break;
            case 2:
                AppMgr.Instance.iplink = AppMgr.IpAdress.内网海英;
                break;
            case 3:
                AppMgr.Instance.iplink = AppMgr.IpAdress.内网范颖懋;
                break;
            case 4:
                AppMgr.Instance.iplink = AppMgr.IpAdress.内网唐康雄;
                break;
        }
        if (TmpPackSelet == 0)
        {
            AppMgr.Instance.ApkMode = "";
        }
        else
        {
            // Index 1 always writes "HardBox", whatever non-empty mode Awake displayed.
            AppMgr.Instance.ApkMode = "HardBox";
        }       
        // Runs after both iplink and ApkMode have been written.
        AppMgr.Instance.initIPAdress();

    }
    void PackSeletClick(int val)
    {
        TmpPackSelet = val;
    }
    void serverSeletClick(int val)
    {
        TmpServerSelet = val;
    }
   
   
}
