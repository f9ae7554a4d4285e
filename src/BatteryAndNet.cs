/*
 * Drives a status display of battery level and network state from Update using two timers. Every
 * 10 seconds it asks an Android Java helper for a '|'-separated battery string. Every 2 seconds it
 * reads Unity's reachability to pick a network icon and a colored latency text. Battery data flows
 * UpdateBattery → OnBatteryDataBack → SetBatteryLevel, with the whole chain inside one try block,
 * while network state flows CheckNet → NetType → ChangePingVal. OnWifiDataBack and SetWifiLevel
 * parse the same first-field format to choose one of three WiFi icons.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 电池和网络状态
/// </summary>
public class BatteryAndNet : MonoBehaviour
{
    /// <summary>
    /// ChangePingVal reads only element 0, for any LAN connection; SetWifiLevel also reads elements
    /// 1 and 2, so it needs at least three sprites.
    /// </summary>
    public Sprite[] WiFiImages;
    /// <summary>
    /// Only element 0 is read, when NetType is 2.
    /// </summary>
    public Sprite[] PhoneNetImages;
    public Sprite NoNetImage;
    public Text PingText;

    public Text batteryAmount;
    public Slider batterySlider;
    public Image NetWorkType;
    public Image battryImage;

	public Text NetWaringTips;
    private string batteryData;
    private string wifiData;
    private int wifiLevel;
    /// <summary>
    /// 0 means no network, 1 local area network and 2 carrier data; CheckNet sets it and
    /// ChangePingVal reads it.
    /// </summary>
    private int NetType;
    private int delayTime;

    /// <summary>
    /// Starts at 100 so the first Update already passes the 10-second threshold and the battery
    /// shows at once instead of after 10 seconds.
    /// </summary>
    private float UpdateTimer = 100f;
    /// <summary>
    /// Starts at its own 2-second threshold so the network icon and text are set on the first
    /// frame.
    /// </summary>
    private float PingUpdateTime = 2f;

    AndroidJavaObject _ajc;

    void Awake()
    {
        // Created once and reused by every UpdateBattery call; the Java class must provide
        // MonitorBatteryState.
        _ajc = new AndroidJavaObject("com.zaldelin.batteryandnet.GetBattery");
    }

    // Update is called once per frame
    void Update()
    {
        //电池信息一周期更新一次
        UpdateTimer += Time.deltaTime;
        if (UpdateTimer >= 10f)
        {
            UpdateBattery();
            //更新后重置
            UpdateTimer = 0f;
        }

        PingUpdateTime += Time.deltaTime;
        if (PingUpdateTime >= 2f)
        {
            CheckNet();
            // delayTime is never assigned, so it stays 0 and the displayed ping is always 20ms.
            ChangePingVal(delayTime);
            // Reset to 0 rather than reduced by 2, so time past the threshold in that frame is
            // dropped.
            PingUpdateTime = 0f;
        }
    }

    void ChangePingVal(int netSpeed)
    {
        Sprite[] useArr = null;
        if (NetType == 1)
        {
            useArr = WiFiImages;
            NetWorkType.sprite = useArr[0];
        }
        else if (NetType == 2)
        {
            useArr = PhoneNetImages;
            NetWorkType.sprite = useArr[0];
        }
        else
        {
            // With no network the method returns before touching NetWaringTips, so the warning
            // keeps whatever visibility it had.
            NetWorkType.sprite = NoNetImage;
            PingText.color = Color.red;
            PingText.text = "无网络";
            return;
        }

        // Integer division buckets the raw value into steps of 50, each shown as a multiple of 20:
        // raw 0 gives 20, raw 120 gives (2+1)*20 = 60, raw 700 gives 15*20 = 300.
        netSpeed = (netSpeed / 50 + 1) * 20;
        // Only a negative raw value gets here: -100 gives (-2+1)*20 = -20, which is replaced by
        // 10.
        if (netSpeed <= 0)
        {
            netSpeed = 10;
        }

        if (netSpeed < 100)
        {
            PingText.color = Color.green;
            NetWaringTips.gameObject.SetActive(false);
        }
        else if (netSpeed >= 100 && netSpeed < 300)
        {
            PingText.color = Color.yellow;
            NetWaringTips.gameObject.SetActive(false);
        }
        else
        {
            // 300 and above is red and shows the warning tips; below 100 (green) and 100 to 299
            // (yellow) hide them.
            PingText.color = Color.red;
            NetWaringTips.gameObject.SetActive(true);
        }

        PingText.text = netSpeed + "ms";
    }

    /// <summary>
    /// 检测网络类型
    /// </summary>
    private void CheckNet()
    {
        // The three checks are independent; because reachability returns exactly one of these
        // three values, exactly one branch assigns NetType per call.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NetType = 0;
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            NetType = 1;
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            NetType = 2;
        }
    }

    /// <summary>
    /// 统计行动电话电量
    /// </summary>
    void UpdateBattery()
    {
        try
        {
            // Any exception from the Java call or from parsing in OnBatteryDataBack is caught
            // below, and the display keeps its previous values.
            batteryData = _ajc.Call<string>("MonitorBatteryState");
            OnBatteryDataBack(batteryData);
        }
        catch (System.Exception e)
        {
            Debug.LogError("电池错误：" + e);
        }

    }
    
    void OnBatteryDataBack(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            // Only the first field is used; int.Parse runs only after NumUtil.IsNumber accepts
            // that field.
            string[] str = data.Split('|');
            if (NumUtil.IsNumber(str[0]))
            {
                SetBatteryLevel(int.Parse(str[0]));
            }
        }
    }

    void SetBatteryLevel(int val)
    {
        // The slider and the text both receive the raw number; the text has no unit.
        batterySlider.value = val;
        batteryAmount.text = val.ToString();
        // 70 and up is green, 30 to 69 yellow, below 30 red.
        if (val >= 70)
        {
            battryImage.color = Color.green;
        }
        else if (val >= 30)
        {
            battryImage.color = Color.yellow;
        }
        else
        {
            battryImage.color = Color.red;
        }
    }

    void OnWifiDataBack(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            string[] str = data.Split('|');
            if (NumUtil.IsNumber(str[0]))
            {
                // This path has its own try because, unlike the battery path, it is not wrapped by
                // UpdateBattery's catch.
                try
                {
                    wifiLevel = int.Parse(str[0]);
                    SetWifiLevel();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("wifidata解析错误" + e);
                }
            }
        }
    }

    void SetWifiLevel()
    {
        // Level 3 or more gets WiFiImages[0], 2 gets [1], and anything lower, including negatives,
        // gets [2].
        if (wifiLevel >= 3)
        {
            NetWorkType.sprite = WiFiImages[0];
        }
        else if (wifiLevel == 2)
        {
            NetWorkType.sprite = WiFiImages[1];
        }
        else
        {
            NetWorkType.sprite = WiFiImages[2];
        }
    }
}
