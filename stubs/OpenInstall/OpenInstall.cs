// Stand-in for the OpenInstall Unity SDK (io.openinstall.unity, install attribution), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace io.openinstall.unity
{
    public class OpenInstallData
    {
        public string channelCode = "";
        public string bindData = "";
    }

    public class OpenInstall : MonoBehaviour
    {
        // Install data the host or a test gives; null answers as empty data.
        public static OpenInstallData InstallData;
        // Reports sent: "register", "effect_test=1".
        public static readonly List<string> Reports = new List<string>();

        Action<OpenInstallData> wakeupHandler;

        public static void Reset()
        {
            InstallData = null;
            Reports.Clear();
        }

        public void RegisterWakeupHandler(Action<OpenInstallData> handler)
        {
            wakeupHandler = handler;
        }

        // The app is woken by a link (host/test side).
        public void Wakeup(OpenInstallData data)
        {
            wakeupHandler?.Invoke(data);
        }

        public void GetInstall(int timeout, Action<OpenInstallData> callback)
        {
            callback(InstallData ?? new OpenInstallData());
        }

        public void ReportRegister()
        {
            Reports.Add("register");
        }

        public void ReportEffectPoint(string pointId, long pointValue)
        {
            Reports.Add(pointId + "=" + pointValue);
        }
    }
}
