/// <summary>
/// 发射形状
/// </summary>
public enum EmitShape {
	Square,
	Circular
}
