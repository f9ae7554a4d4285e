/*
 * Runs HTTP GET, POST and file downloads as coroutines started through CoroutineManager, and
 * passes the finished request object to a callback. The public methods cast Lua tables to
 * LuaDictTable and pick the matching private coroutine overload. The coroutines build a
 * UnityWebRequest or WWW, wait for it, then call back. The resumable download uses a synchronous
 * HttpWebRequest that writes to a ".tmp" file, continues it through a Range header and reports an
 * int status. GetDictByLuaTable and GetDictByLuaDictTable recurse into nested tables so LitJson
 * can turn them into JSON bodies.
 */
using System.IO;
using System.Net;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using LuaInterface;
using Object = UnityEngine.Object;

/// <summary>
/// 网络请求工具类。用于处理get请求和post请求
/// </summary>
public class HttpUtil
{
    /// <summary>
    /// 一个get请求
    /// </summary>
    /// <param name="url">请求地址</param>
    /// <param name="timeout">超时时间设置[0为永不超时]</param>
    /// <param name="callBack">回调方法。回调中可以取出data对象，data对象是一个UnityWebRequest进行强制类型转换，使用如下：UnityWebRequest data = (UnityWebRequest)req</param>
    public static void Get(string url, Action<object> callBack, int timeout=0)
    {
        // A timeout of 0 picks the IGet overload that never sets timeout, so
        // UnityWebRequest.timeout keeps its default of 0, meaning no limit.
        if (timeout==0)
        {
            CoroutineManager.StartCoroutine(IGet(url, callBack));
        }
        else
        {
            CoroutineManager.StartCoroutine(IGet(url, callBack, timeout));
        }
        
    }

    /// <summary>
    /// 一个post请求
    /// </summary>
    /// <param name="url">请求地址</param>
    /// <param name="callBack">回调方法。回调中可以取出data对象，data对象是一个UnityWebRequest进行强制类型转换，使用如下：UnityWebRequest data = (UnityWebRequest)req</param>
    /// <param name="data">请求携带数据，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable table = LuaManager.luaEnv.NewTable();
    /// table.Set("测试c#逆变k1", "C#逆变k1");
    /// </param>
    public static void Post(string url, Action<object> callBack, object data)
    {
        // data must be a LuaTable; any other type throws InvalidCastException here, before any
        // coroutine starts.
        LuaTable paramTable = (LuaTable) data;
        LuaDictTable paramDict = paramTable.ToDictTable();
        CoroutineManager.StartCoroutine(IPost(url, callBack,paramDict));
    }
    /// <summary>
    /// Same as the plain Post, but the timeout in seconds is passed on to UnityWebRequest.timeout.
    /// </summary>
    public static void Post(string url, Action<object> callBack, object data,int timeout)
    {
        LuaTable paramTable = (LuaTable) data;
        LuaDictTable paramDict = paramTable.ToDictTable();
        CoroutineManager.StartCoroutine(IPost(url, callBack, paramDict,timeout));
    }
    /// <summary>
    /// With headers but no timeout, the data is sent as a JSON body through the legacy WWW class,
    /// so the callback receives a WWW, not a UnityWebRequest.
    /// </summary>
    public static void Post(string url, Action<object> callBack, object data, object headers)
    {
        LuaTable paramTable = (LuaTable)data;
        LuaTable headerTable = (LuaTable) headers;
        LuaDictTable paramDict = paramTable.ToDictTable();
        LuaDictTable headerDict = headerTable.ToDictTable();
        CoroutineManager.StartCoroutine(IPost(url, callBack, paramDict, headerDict));
    }
    /// <summary>
    /// With headers and a timeout, the data is sent as a raw JSON body through UnityWebRequest, so
    /// the callback receives a UnityWebRequest.
    /// </summary>
    public static void Post(string url, Action<object> callBack, object data, object headers,int timeout)
    {
        LuaTable paramTable = (LuaTable)data;
        LuaTable headerTable = (LuaTable)headers;
        LuaDictTable paramDict = paramTable.ToDictTable();
        LuaDictTable headerDict = headerTable.ToDictTable();
        CoroutineManager.StartCoroutine(IPost(url, callBack, paramDict, headerDict, timeout));
    }
    /// <summary>
    /// 一个下载文件请求
    /// </summary>
    /// <param name="url">文件下载地址</param>
    /// <param name="destFile">文件下载到本地的地址</param>
    /// <param name="callBack">下载完成之后的回调</param>
    /// <param name="progressCallBack">进度更新回调，接收浮点数参数，范围0-1.0代表0%-100%，回调里给的是下载进度</param>
    /// <param name="progressCbTime">下载进度回调的频率,单位：秒</param>
    public static void DownFile(string url, string destFile, Action<object> callBack, Action<float> progressCallBack,float progressCbTime=0.5f)
    {
        // The whole file is buffered in memory and written in one call after the request finishes,
        // so nothing is resumed if it is interrupted.
        CoroutineManager.StartCoroutine(IDownFile(url, destFile, callBack, progressCallBack,progressCbTime));
    }
    /// <summary>
    /// 支持断点续传的文件下载
    /// </summary>
    /// <param name="url">文件下载地址</param>
    /// <param name="destFile">文件下载到本地的地址</param>
    /// <param name="callBack">下载完成之后的回调,回调函数要么不设置随便是什么,要么设置为能存当前返回值(0、-1、-2)的int类型的变量</param>
    /// <param name="progressCallBack">进度更新回调，接收浮点数参数，范围0-1.0代表0%-100%，回调里给的是下载进度</param>
    /// <param name="progressCbTime">下载进度回调的频率,单位：秒</param>
    public static void DownFileResumeFromBreakPoint(string url, string destFile, Action<int> callBack, Action<float> progressCallBack, float progressCbTime = 0.5f)
    {
        // Unlike DownFile, the callback gets an int status: 0 on success, -1 if reading fails
        // mid-transfer, and -2 if no response is obtained.
        CoroutineManager.StartCoroutine(IDownFileResumeFromBreakPoint(url, destFile, callBack, progressCallBack, progressCbTime));
    }

    /// <summary>
    /// 一个下载文件协程
    /// </summary>
    /// <param name="url">文件下载地址</param>
    /// <param name="destFile">文件下载到本地的地址</param>
    /// <param name="callBack">下载完成之后的回调</param>
    /// <param name="progressCallBack">进度更新回调，接收浮点数参数，范围0-1.0代表0%-100%，回调里给的是下载进度</param>
    /// <param name="progressCbTime">下载进度回调的频率,单位：秒</param>
    /// <returns></returns>
    private static IEnumerator IDownFile(string url, string destFile, Action<object> callBack,Action<float> progressCallBack,float progressCbTime=0.5f)
    {
        // The request is not yielded on; the loop below polls isDone so progress can be reported
        // every progressCbTime seconds.
        UnityWebRequest www = UnityWebRequest.Get(url);
        www.SendWebRequest();
        while (!www.isDone)
        {
            if(null!= progressCallBack)
                progressCallBack(www.downloadProgress);
            // Completion is only noticed at the next poll, so the callback can run up to
            // progressCbTime after the transfer ends.
            yield return new WaitForSeconds(progressCbTime);
        }
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            ZFileUtil.CreateDir(Path.GetDirectoryName(destFile));
            File.WriteAllBytes(destFile, www.downloadHandler.data);
        }
        // callBack is called without a null check, so a callback must be passed.
        callBack(www);
    }

    /// <summary>
    /// 一个支持断点续传文件下载协程
    /// </summary>
    /// <param name="url">文件下载地址</param>
    /// <param name="destFile">文件下载到本地的地址</param>
    /// <param name="callBack">下载完成之后的回调,回调函数要么不设置随便是什么,要么设置为能存当前返回值(0、-1、-2)的int类型的变量</param>
    /// <param name="progressCallBack">进度更新回调，接收浮点数参数，范围0-1.0代表0%-100%，回调里给的是下载进度</param>
    /// <param name="progressCbTime">下载进度回调的频率,单位：秒</param>
    /// <returns></returns>
    private static IEnumerator IDownFileResumeFromBreakPoint(string url, string destFile, Action<int> callBack, Action<float> progressCallBack, float progressCbTime = 0.5f)
    {
       ZFileUtil.CreateDir(Path.GetDirectoryName(destFile));
        HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
        req.Method = "GET";
        // HttpWebRequest.Timeout is in milliseconds, so this is 5 seconds, unlike the seconds used
        // by the UnityWebRequest overloads.
        req.Timeout = 5000;
        // Data collects in destFile plus ".tmp", and destFile is replaced only after a complete
        // download, so an interrupted run leaves the .tmp for the next call to resume.
        string tmpFileName = destFile + ".tmp";
        FileStream fs;
        HttpWebResponse resp;
        // An existing .tmp means an earlier attempt stopped partway: writing continues at its end,
        // and AddRange asks only for the rest, e.g. 3000 bytes on disk sends "Range: bytes=3000-".
        if (File.Exists(tmpFileName))
        {
                fs = File.OpenWrite(tmpFileName);
                fs.Seek(fs.Length, SeekOrigin.Begin);
                req.AddRange((int)fs.Length);
            
        }
        else
        {
            // With no partial file a fresh .tmp is created and the request asks for the whole
            // file.
            fs = new FileStream(tmpFileName, FileMode.Create, FileAccess.Write);
        }
        
        try
        {
            // GetResponse is synchronous, so the frame waits here until the headers arrive or the
            // 5 second timeout passes.
            resp = (HttpWebResponse)req.GetResponse();
        }
        catch (Exception)
        {
            // On failure the .tmp is closed but kept for a later resume, the caller gets -2, and
            // the exception is rethrown out of the coroutine.
            fs.Close();
            fs.Dispose();
            callBack(-2);
            throw;
        }
        // A server that ignores the range sends the whole file, so the partial copy is dropped.
        if (resp.StatusCode != HttpStatusCode.PartialContent)
            fs.SetLength(0);
        Stream stream = resp.GetResponseStream();
        // Each loop iteration reads at most 4 * 1024 * 1024 = 4194304 bytes.
        int bufSize = 1024 * 1024 * 4;
        byte[] buffer = new byte[bufSize];
        // With a partial response ContentLength covers only the remaining bytes, so the bytes
        // already on disk are added: 3000 on disk plus 7000 sent gives 10000. After SetLength(0),
        // fs.Length is 0 and totalLen is just ContentLength.
        long totalLen = resp.ContentLength + fs.Length;
        bool failed = false;
        // The loop stops once the file reaches the expected total (without a content length, -1,
        // once the stream ends), or when the stream can no longer be read.
        while (resp.ContentLength < 0 || fs.Length < totalLen)
        {
            try
            {
                // A stream that cannot be read ends the loop, and the code below then moves the
                // .tmp into place and reports 0.
                if (stream.CanRead)
                {
                    int len = stream.Read(buffer, 0, buffer.Length);
                    // The stream ended: done when no length was given, else cut short.
                    if (len == 0 && resp.ContentLength < 0)
                        break;
                    if (len == 0)
                        throw new EndOfStreamException();
                    fs.Write(buffer, 0, len);
                    // Progress is the share of the full file on disk, e.g. 3000 earlier bytes plus
                    // 4000 new out of 10000 gives 0.7.
                    float pValue = fs.Length * 1.0f / totalLen;
                    if(null!= progressCallBack)
                        progressCallBack(pValue);
                }
                else
                {
                    break;
                }
            }
            catch (Exception)
            {
                // Any read or write error closes the response, stream and file, keeps the .tmp for
                // a later resume, and reports -1; the failed flag then ends the coroutine after
                // the catch.
                resp.Close();
                stream.Close();
                fs.Close();
                fs.Dispose();
                callBack(-1);
                failed = true;
            }
            if (failed)
                yield break;
            // Each iteration does one Read and then waits, so with the defaults the transfer is
            // capped near 4 MB per 0.5 s, about 8 MB per second.
            yield return new WaitForSeconds(progressCbTime);
        }
        resp.Close();
        stream.Close();
        fs.Close();
        fs.Dispose();
        // Any existing destFile is deleted first because File.Move throws when the target already
        // exists.
        if (File.Exists(destFile))
        {
            File.Delete(destFile);
        }
        File.Move(tmpFileName, destFile);
        // 0 is reported only after the .tmp has been renamed to destFile.
        callBack(0);
    }

    /// <summary>
    /// 一个单参数get请求协程
    /// </summary>
    /// <param name="url">请求的url</param>
    /// <param name="callBack">回调方法</param>
    /// <returns></returns>
    private static IEnumerator IGet(string url, Action<object> callBack)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        // Yielding on SendWebRequest resumes the coroutine when the request finishes, so the
        // callback sees a completed request, including one that failed.
        yield return www.SendWebRequest();

        callBack(www);
    }

    /// <summary>
    /// 一个带超时设置的get请求协程
    /// </summary>
    /// <param name="url">请求的url</param>
    /// <param name="callBack">回调方法</param>
    /// <param name="timeout">超时时间的设置，超时单位为：秒</param>
    /// <returns></returns>
    private static IEnumerator IGet(string url, Action<object> callBack,int timeout)
    {
        UnityWebRequest getData = UnityWebRequest.Get(url);
        // UnityWebRequest.timeout is in seconds; once it is exceeded the request ends with an
        // error and the callback still runs.
        getData.timeout = timeout;
        yield return getData.SendWebRequest();
        callBack(getData);
    }

    /// <summary>
    /// 一个带两个参数的post请求协程
    /// </summary>
    /// <param name="url">请求的地址</param>
    /// <param name="callBack">回调方法</param>
    /// <param name="data">请求携带数据，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable table = LuaManager.luaEnv.NewTable();
    /// table.Set("测试c#逆变k1", "C#逆变k1");</param>
    /// <returns></returns>
    private static IEnumerator IPost(string url, Action<object> callBack, LuaDictTable data)
    {
        // Each entry becomes a form field whose key and value are their ToString text, so nested
        // tables are not expanded; null data sends an empty form.
        WWWForm postData = new WWWForm();
        if (null != data)
        {
            IDictionaryEnumerator ide = data.GetEnumerator();
            while (ide.MoveNext())
            {
                postData.AddField(ide.Key.ToString(), ide.Value.ToString());
            }
        }
        
        UnityWebRequest www = UnityWebRequest.Post(url, postData);
        yield return  www.SendWebRequest();//必须由返回值协程保证协程代码执行完毕之后才能才会继续执行其后的代码。
        callBack(www);
    }

    /// <summary>
    /// 一个带三个参数的post请求协程
    /// </summary>
    /// <param name="url">请求的地址</param>
    /// <param name="callBack">回调方法</param>
    /// <param name="data">请求携带数据，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable table = LuaManager.luaEnv.NewTable();
    /// table.Set("测试c#逆变k1", "C#逆变k1");</param>
    /// <param name="TimeOut">超时时间的设置，超时单位为：秒</param>
    /// <returns></returns>
    private static IEnumerator IPost(string url, Action<object> callBack, LuaDictTable data, int TimeOut)
    {
        WWWForm postData = new WWWForm();
        if (null != data)
        {
            IDictionaryEnumerator ide = data.GetEnumerator();
            while (ide.MoveNext())
            {
                postData.AddField(ide.Key.ToString(), ide.Value.ToString());
            }
        }

        UnityWebRequest www = UnityWebRequest.Post(url, postData);
        // The timeout is set before sending; a later change would have no effect on this request.
        www.timeout = TimeOut;
        yield return www.SendWebRequest();//必须由返回值协程保证协程代码执行完毕之后才能才会继续执行其后的代码。
        callBack(www);
    }

    /// <summary>
    /// 一个带三个参数的post请求协程
    /// </summary>
    /// <param name="url">请求的地址</param>
    /// <param name="callBack">回调方法</param>
    /// <param name="data">请求携带数据，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable table = LuaManager.luaEnv.NewTable();
    /// table.Set("测试c#逆变k1", "C#逆变k1");</param>
    /// <param name="headers">自定义的请求头，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable header = LuaManager.luaEnv.NewTable();
    /// header.Set("Content-Type", "application/json");</param>
    /// <returns></returns>
    private static IEnumerator IPost(string url, Action<object> callBack, LuaDictTable data, LuaDictTable headers)
    {
        WWWForm postData = new WWWForm();
        if (null != data)
        {
            IDictionaryEnumerator ide = data.GetEnumerator();
            while (ide.MoveNext())
            {
                postData.AddField(ide.Key.ToString(), ide.Value.ToString());
            }
        }

        // The body is the data table turned into a dictionary by GetDictByLuaDictTable and
        // serialized by LitJson, with nested tables becoming nested objects.
        string jsonData = JsonMapper.ToJson(GetDictByLuaDictTable(data));
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        // headers is enumerated without a null check, so a headers table must be given; each entry
        // is copied as strings for the WWW constructor.
        IDictionaryEnumerator ide1 = headers.GetEnumerator();
        while (ide1.MoveNext())
        {
            paramDict.Add(ide1.Key.ToString(), ide1.Value.ToString());
        }
        
        // 创建一个新的WWW对象
        WWW www = new WWW(url, Encoding.UTF8.GetBytes(jsonData), paramDict);
        yield return www; //必须由返回值协程保证协程代码执行完毕之后才能才会继续执行其后的代码。
        // The callback here receives a WWW, so callers must cast to WWW instead of
        // UnityWebRequest.
        callBack(www);
    }
    /// <summary>
    /// 一个带三个参数的post请求协程(UnityWebRequest的api)
    /// </summary>
    /// <param name="url">请求的地址</param>
    /// <param name="callBack">回调方法</param>
    /// <param name="data">请求携带数据，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable table = LuaManager.luaEnv.NewTable();
    /// table.Set("测试c#逆变k1", "C#逆变k1");</param>
    /// <param name="headers">自定义的请求头，使用概念LuaTable类型，使用时可以这样:
    /// LuaTable header = LuaManager.luaEnv.NewTable();
    /// header.Set("Content-Type", "application/json");</param>
    /// <param name="timeout">超时时间的设置，超时单位为：秒</param>
    /// <returns></returns>
    private static IEnumerator IPost(string url, Action<object> callBack, LuaDictTable data, LuaDictTable headers,int timeout)
    {
        // Headers are first copied into a string dictionary; duplicate key text would make Add
        // throw.
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        IDictionaryEnumerator ide1 = headers.GetEnumerator();
        while (ide1.MoveNext())
        {
            paramDict.Add(ide1.Key.ToString(), ide1.Value.ToString());
        }

        string jsonData = JsonMapper.ToJson(GetDictByLuaDictTable(data));
        // The request is built by hand instead of with UnityWebRequest.Post so the body goes as
        // raw UTF-8 JSON bytes, not form-encoded.
        UnityWebRequest www = new UnityWebRequest(url, "POST");
        byte[] jsonToSend = Encoding.UTF8.GetBytes(jsonData);
        www.uploadHandler = new UploadHandlerRaw(jsonToSend);
        // A request made with this constructor has no download handler, so one is attached to keep
        // the response body for the callback.
        www.downloadHandler = new DownloadHandlerBuffer();
        
        if (paramDict.Count > 0)
        {
            foreach (KeyValuePair<string, string> kvp in paramDict)
            {
                www.SetRequestHeader(kvp.Key, kvp.Value);
            }
        }
        www.timeout = timeout;
        yield return www.SendWebRequest();
        callBack(www);
    }
    
    /// <summary>
    /// luainterface lua原生Table类型转化为Dictionary类型
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public static object GetDictByLuaTable(LuaTable table)
    {
        // Converts to a LuaDictTable first; GetDictByLuaDictTable calls back here for nested
        // tables, which makes the conversion recursive.
        return GetDictByLuaDictTable(table.ToDictTable());
    }
    /// <summary>
    /// luainterface LuaDictTable类型转化为Dictionary类型
    /// </summary>
    /// <param name="dictTable"></param>
    /// <returns></returns>
    public static object GetDictByLuaDictTable(LuaDictTable dictTable)
    {
        Dictionary<string,object> result = new Dictionary<string, object>();
        IDictionaryEnumerator ide = dictTable.GetEnumerator();
        while (ide.MoveNext())
        {
            // The exact type check expands only LuaTable values, each into a nested
            // Dictionary<string, object>.
            if (ide.Value.GetType().Equals(typeof(LuaTable)))
            {
                result.Add(ide.Key.ToString() , GetDictByLuaTable((LuaTable)ide.Value));
            }else if (ide.Value.GetType().Equals(typeof(double)))
            {
                double dValue = (double) ide.Value;
                // Lua numbers arrive as double. Whole values such as 3.0 (30 % 10 == 0) are stored
                // as long so the JSON shows 3, while 2.5 (25 % 10 == 5) stays a double.
                if (dValue * 10 % 10 == 0)
                {
                    result.Add(ide.Key.ToString() , (long)dValue);
                }
                else
                {
                    result.Add(ide.Key.ToString() , dValue);
                }
            }
            else
            {
                // Strings, booleans and any other values are stored unchanged.
                result.Add(ide.Key.ToString() , ide.Value);
            }
        }
        // Keys are stored as their ToString text, so the result always serializes as a JSON
        // object.
        return result;
    }
}
