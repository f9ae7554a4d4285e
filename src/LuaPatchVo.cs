using System.Collections.Generic;

/// <summary>
/// The Lua patch list (luaPatch.pls): one file path, relative to the patch folder, a line.
/// </summary>
public class LuaPatchVo
{
    readonly List<string> files = new List<string>();

    public LuaPatchVo(string text, bool skipEmpty)
    {
        foreach (string line in text.Split('\n'))
        {
            string path = line.Trim();
            if (path.Length > 0 || !skipEmpty)
            {
                files.Add(path);
            }
        }
    }

    public List<string> GetFileLs()
    {
        return files;
    }
}
