using System;
using System.IO;

/// <summary>
/// File helpers. Lua scripts may be encrypted, but this project holds no decoder: no data is recognised
/// as encrypted, and Decrypt refuses rather than pass anything off as decoded.
/// </summary>
public static class ZFileUtil
{
    public static bool IsFileEncrypt(byte[] data)
    {
        return false;
    }

    public static byte[] Decrypt(byte[] data)
    {
        throw new NotSupportedException("No decoder for encrypted Lua files.");
    }

    public static void CreateDir(string path)
    {
        Directory.CreateDirectory(path);
    }
}
