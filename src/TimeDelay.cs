using UnityEngine;

/// <summary>
/// Added by initialize; nothing calls its members.
/// </summary>
public class TimeDelay : MonoBehaviour
{
}
