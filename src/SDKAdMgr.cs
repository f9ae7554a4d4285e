using UnityEngine;

/// <summary>
/// Added by SDKMgr; nothing calls its members.
/// </summary>
public class SDKAdMgr : MonoBehaviour
{
}
