using UnityEngine;

/// <summary>
/// 摄像机泛光特效
/// </summary>
public class FastBloom : MonoBehaviour
{
}
