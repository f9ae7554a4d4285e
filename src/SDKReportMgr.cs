/*
 * Forwards registration and purchase reports to Java methods on SDKMgr's activity for the single
 * reporting SDK chosen in the rptmode inspector field. Every public method returns early unless
 * rptmode matches its mode, so with RptMode.无 nothing is sent. A toutiao purchase takes two calls:
 * SettoutiaoPaydata stores the order fields in TouTiaoPoyData, then TouTiaoSetPurchase sends them
 * along with the result. Every send needs SDKMgr.InitSdkMgr to have set _mActivity first.
 */
using UnityEngine;

public class SDKReportMgr : MonoBehaviour
{

    private static SDKReportMgr _instance;
    public static SDKReportMgr Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Holds the last order set by SettoutiaoPaydata; each call overwrites it, and a purchase
    /// reported without a prior set sends null strings and zeros.
    /// </summary>
    public toutiaoPaydata TouTiaoPoyData = new toutiaoPaydata();

    private string CurRptMode;
    
    [Header("选择接入的SDK上报接口")]
    public RptMode rptmode;

    public enum RptMode
    {
        无 = 0,
        今日头条上报 = 1,
        应用宝上报 = 2,
    }

    private void Awake()
    {
        // Set in Awake; an instance that awakes later replaces it.
        _instance = this;
    }

    /// <summary>
    /// 上报字节跳动创建角色和注册事件
    /// </summary>
    /// <param name="method"></param>
    /// <param name="is_success"></param>
    public void TouTiaoSetRegister(string method, bool is_success)
    {
        if (this.rptmode != RptMode.今日头条上报)
        {
            return;
        }

        // Sends the method name and success flag to setRegister.
        SDKMgr.Instance._mActivity.Call("setRegister", method, is_success);
    }

    /// <summary>
    /// 今日头条上报充值数据
    /// </summary>
    /// <param name="content_type"></param>
    /// <param name="content_name"></param>
    /// <param name="content_id"></param>
    /// <param name="content_num"></param>
    /// <param name="payment_channel"></param>
    /// <param name="currency"></param>
    /// <param name="currency_amount"></param>
    public void SettoutiaoPaydata(string content_type, string content_name, string content_id, int content_num, string payment_channel, string currency, int currency_amount)
    {
        if (this.rptmode != RptMode.今日头条上报)
        {
            return;
        }

        TouTiaoPoyData.content_type = content_type;
        TouTiaoPoyData.content_name = content_name;
        TouTiaoPoyData.content_id = content_id;
        TouTiaoPoyData.content_num = content_num;
        TouTiaoPoyData.payment_channel = payment_channel;
        TouTiaoPoyData.currency = currency;
        TouTiaoPoyData.currency_amount = currency_amount;
    }
    /// <summary>
    /// 今日头条上报充值
    /// </summary>
    /// <param name="is_success"></param>
    public void TouTiaoSetPurchase(bool is_success)
    {
        if (this.rptmode != RptMode.今日头条上报)
        {
            return;
        }

        if (TouTiaoPoyData != null)
        {
            // The argument order puts is_success before currency_amount: content_type,
            // content_name, content_id, content_num, payment_channel, currency, is_success,
            // currency_amount.
            SDKMgr.Instance._mActivity.Call("setPurchase", TouTiaoPoyData.content_type, TouTiaoPoyData.content_name, TouTiaoPoyData.content_id,
            TouTiaoPoyData.content_num, TouTiaoPoyData.payment_channel, TouTiaoPoyData.currency, is_success, TouTiaoPoyData.currency_amount);
        }
    }

    /// <summary>
    /// 应用宝上报充值
    /// </summary>
    /// <param name="num"></param>
    /// <param name="payname"></param>
    public void YYBPutPURCHASE(int num, string payname)
    {
        if (this.rptmode != RptMode.应用宝上报)
        {
            return;
        }

        // PutPURCHASE receives the number first, then the name.
        SDKMgr.Instance._mActivity.Call("PutPURCHASE", num, payname);

    }
    
    /// <summary>
    /// 应用宝上报注册
    /// </summary>
    public void YYBPutREGISTER()
    {
        if (this.rptmode != RptMode.应用宝上报)
        {
            return;
        }

        SDKMgr.Instance._mActivity.Call("PutREGISTER");

    }
}

/// <summary>
/// Plain holder for the toutiao purchase fields, filled by SettoutiaoPaydata and read by
/// TouTiaoSetPurchase.
/// </summary>
public class toutiaoPaydata
{
    public string content_type;
    public string content_name;
    public string content_id;
    public int content_num;
    public string payment_channel;
    public string currency;
    public int currency_amount;
}
