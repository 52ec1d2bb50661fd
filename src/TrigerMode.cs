/// <summary>
/// 动作触发方式：自动接续或点击触发
/// </summary>
public enum TrigerMode {
	None,
	Click
}
