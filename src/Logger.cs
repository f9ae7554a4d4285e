/*
 * Appends each message as a line to logger.data in the Log folder under GameSetting.DataPath.
 * InitStartLog must run first: it deletes the folder left by an earlier run and turns writing on,
 * and until then WriteLog returns without writing.
 */
using System;
using System.IO;
using UnityEngine;

public class Logger
{
    public static void InitStartLog()
    {
		string logDir = GameSetting.DataPath + "Log/";
		if (Directory.Exists (logDir)) 
		{
			Directory.Delete (logDir, true);
		}
		canWrite = true;//初始化可以写日志
	}

    public static void WriteLog(string msg)
    {
        try
        {
			if (!canWrite) {
				return;
			}
			string logDir = GameSetting.DataPath + "Log/";
            if (!Directory.Exists(logDir)) 
            {
                Directory.CreateDirectory(logDir);
            }

            string file = logDir + "logger.data";

			if (File.Exists(file))
			{
				File.AppendAllText(file, msg + "\n");
			}
			else
			{
				File.WriteAllText(file, msg + "\n");
			}
		}
        catch (Exception e)
        {
            // Any IO failure is caught and reported here, so a failed write never reaches the
            // caller.
            Debuger.LogError("不写文件" + e);
        }
    }
	private static bool canWrite;
}
