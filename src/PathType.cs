/// <summary>
/// 子弹路径：直线、追踪、跟随施法者、样条、静止
/// </summary>
public enum PathType {
	Line,
	AutoTrack,
	MasterBased,
	Spline,
	Static
}
