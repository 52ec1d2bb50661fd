/// <summary>
/// 子弹作用对象的常用值。
/// </summary>
public static class BulletTarget {
	public const EnumObjTarget Enemy = EnumObjTarget.Enemy;
}
