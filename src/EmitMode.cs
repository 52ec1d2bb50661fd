/// <summary>
/// 发射模式：随机分布或均匀排开
/// </summary>
public enum EmitMode {
	Random,
	Spread
}
