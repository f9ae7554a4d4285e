/*
 * Holds static helpers used across the UI. They parse vectors, format byte sizes and large counts
 * as short strings, and produce Unix timestamps and dates. They also check numeric input, strip
 * surrogate characters and build QR-code and image sprites. The time helpers count from the 1970
 * epoch. Sprite helpers create a new Texture2D on each call and then ask Resources to unload
 * unused assets.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text.RegularExpressions;
using System.Text;

public class NumUtil
{

    /// <summary>
    /// Expects the "(x, y, z)" form that Vector3.ToString writes; fewer than three comma parts
    /// throw, and float.Parse follows the current culture.
    /// </summary>
    public static Vector3 Vector3Parse(string name)
    {
        name = name.Replace("(", "");
        name = name.Replace(")", "");
        string[] tempName = name.Split(',');
        return new Vector3(float.Parse(tempName[0]), float.Parse(tempName[1]), float.Parse(tempName[2]));
    }

    /// <summary>
    /// Returns milliseconds elapsed since the UTC epoch in dt, prefixed with "time=".
    /// </summary>
    public static string GT()
    {
        TimeSpan cha = DateTime.UtcNow - dt;
        return "time=" + cha.TotalMilliseconds;
    }

    /// <summary>
    /// Values under 1024 always read "1k". Otherwise the value is divided until it drops below 1024
    /// and gets that unit, so 1536 becomes 1.5 and reads "1.50k".
    /// </summary>
    public static string GetFormatFileSize(long val)
    {
        double value = val;

        if (value < 1024)
        {
            return "1k";
        }

        string[] unitArr = new string[] { "k", "M", "G" };

        for (int i = 0; i < unitArr.Length; ++i)
        {
            double temp = value / 1024;

            if (temp < 1024)
            {
                // Truncates to two decimals instead of rounding, so 1.999 shows as "1.99".
                temp = ((int)(temp * 100)) / 100.0f;
                return temp.ToString("#0.00") + unitArr[i];
            }

            value = value / 1024;
        }

        // Reached only at 1024 G or more; the value is then already in G, so it prints as, for
        // example, "2048.00G".
        value = ((int)(value * 100)) / 100.0f;
        return value.ToString("#0.00") + unitArr[2];
    }

    /// <summary>
    /// Integer division only: 56789 gives "5万", and 123456789 gives 1 and one tenths digit, 2, so
    /// "1.2亿".
    /// </summary>
    public static string NumberSimplify(long num)
    {
        if (num < tenthousand)
        {
            return num.ToString();
        }

        if (num < billion)
        {
            return (num / tenthousand) + "万";
        }

        return (num / billion) + "." + ((num % billion) / billiontenpercent) + "亿";
    }

    /// <summary>
    /// From 10000 to 999999 it shows thousands with two digits: 12345 gives 12 and (345 / 10) = 34,
    /// so "12.34k".
    /// </summary>
    public static string NumberShorty(int num)
    {

        if (num < tenthousand)
        {

            return num.ToString();

        }

        if (num < million)
        {

            return (num / thousand) + "." + ((num % thousand) / (thousand / 100)).ToString("00") + "k";

        }

        return (num / million) + "." + ((num % million) / (million / 100)).ToString("00") + "m";

    }

    /// <summary>
    /// True gives whole seconds since the UTC epoch and false gives milliseconds; Convert.ToInt64
    /// rounds to the nearest value.
    /// </summary>
    public static long GetTimeStamp(bool bflag = true)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);
        return ret;
    }

    /// <summary>
    /// Takes milliseconds since the epoch and returns month, day, hour and minute in the local time
    /// zone.
    /// </summary>
    public static string GetDateTime(long timeStamp)
    {
        timeStamp = timeStamp * 10000;   //datetime的ticks比gettimestamp多四个零，所以乘以一万
        DateTime dateTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
        TimeSpan toNow = new TimeSpan(timeStamp);
        dateTime.Add(toNow);
        return dateTime.Add(toNow).ToString("MM月dd日HH时mm分");
    }

    public static bool ContainsEmoji(string str)
    {
        // A null input makes both sides "", so it returns false; any surrogate code unit makes
        // them differ.
        return FilterEmoji(str) != (str ?? "");
    }

    /// <summary>
    /// 验证是否为数字
    /// </summary>
    /// <param name="strNumber">待验证的字符串</param>
    public static bool IsNumber(string strNumber)
    {
        // Input is rejected if it has any character besides digits, '.' and '-', or two dots, or
        // two minus signs. It must then match the real or integer pattern, so "-1.5" passes and ""
        // fails.
        Regex notNumberRegex = new Regex(@"[^0-9.-]");
        Regex twoDot = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
        Regex twoMin = new Regex(@"[0-9]*[-][0-9]*[-][0-9]*");
        string realNum = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
        string intNum = @"^([-]|[0-9])[0-9]*$";
        Regex numberRegex = new Regex("(" + realNum + ")|(" + intNum + ")");
        if (notNumberRegex.IsMatch(strNumber) || twoDot.IsMatch(strNumber) || twoMin.IsMatch(strNumber) || !numberRegex.IsMatch(strNumber))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 过滤表情
    /// </summary>
    public static string FilterEmoji(string s)
    {
        // Removes every UTF-16 surrogate code unit, which covers all characters outside the Basic
        // Multilingual Plane; null and empty give "".
        if (!string.IsNullOrEmpty(s))
        {
            return Regex.Replace(s, @"\p{Cs}", "");
        }
        return "";
    }

    public static byte[] EncodingUTF8(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            return System.Text.UTF8Encoding.UTF8.GetBytes(str);
        }
        Debug.Log("空字符串");
        return null;
    }

    /// <summary>
    /// Counts bytes in the platform default encoding, then subtracts 26 for each '/' in the text.
    /// </summary>
    public static int GetLableLength(string text)
    {
        byte[] byteArray = Encoding.Default.GetBytes(text);
        string[] strArray = text.Split('/');
        int slashCount = 0;

        if (strArray.Length > 1)
            slashCount = strArray.Length - 1;

        return byteArray.Length - (26 * slashCount);
    }

    public static int GetUTF8Length(string text)
    {
        // Returns string.Length, which is the number of UTF-16 chars.
        return text.Length;
    }

    public static Sprite GetQrCodeSprite(string imgStr)
    {
        Texture2D temtext = GetQrCodeTexture(imgStr);

        // Uses the whole texture with a centered pivot.
        return Sprite.Create(temtext, new Rect(0, 0, temtext.width, temtext.height), new Vector2(0.5f, 0.5f));
    }
    public static Sprite GetSpriteByBytes(byte[] bytes)
    {

        Texture2D temtext = new Texture2D(400, 400);
        // LoadImage resizes the texture to the decoded image, so the 400 by 400 start size has no
        // effect on the rect below.
        temtext.LoadImage(bytes);
       Sprite spr = Sprite.Create(temtext, new Rect(0, 0, temtext.width, temtext.height), new Vector2(0.5f, 0.5f));
        Resources.UnloadUnusedAssets();
        return spr;
    }

    public static Texture2D GetQrCodeTexture(string imgStr)
    {
        Encoding urlUnicodeEncoding = Encoding.GetEncoding("ISO-8859-1");
        Encoding unicodeEncoding = Encoding.UTF8;
        // Reads the UTF-8 bytes back as ISO-8859-1, so each byte becomes one char before the text
        // is encoded.
        String content = (urlUnicodeEncoding.GetString(unicodeEncoding.GetBytes(imgStr)));
        var bw = new ZXing.BarcodeWriter();
        bw.Format = ZXing.BarcodeFormat.QR_CODE;

#pragma warning disable
        bw.Options = new ZXing.QrCode.QrCodeEncodingOptions()
        {
            Width = 256,
            Height = 256
        };
#pragma warning restore
        // The writer returns Color32 pixels for the 256 by 256 options, and the texture size must
        // match for SetPixels32; Apply then uploads the pixels.
        var color32 = bw.Write(content);
        Texture2D encoded = new Texture2D(256, 256);
        encoded.SetPixels32(color32);
        encoded.Apply();
        Resources.UnloadUnusedAssets();
        return encoded;
    }

    /// <summary>
    /// Epoch origin used by GT.
    /// </summary>
    public static DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);

    public static int tenthousand = 10000;

    public static int billion = 100000000;
    public static int billiontenpercent = 10000000;


    public static int thousand = 1000;

    public static int million = 1000000;
}
