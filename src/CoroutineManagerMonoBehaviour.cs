using UnityEngine;

/// <summary>
/// 携程管理器）
/// </summary>
internal class CoroutineManagerMonoBehaviour : MonoBehaviour
{
}
