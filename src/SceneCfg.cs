using System.Collections.Generic;

/// <summary>
/// SceneConfig.json: resource rows and the scene groups that name them by key.
/// </summary>
[System.Serializable]
public class SceneCfg
{
    public List<GroupInfoData> resources = new List<GroupInfoData>();
    public List<SceneGroupCfg> groups = new List<SceneGroupCfg>();
}
