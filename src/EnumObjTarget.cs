/// <summary>
/// 子弹作用对象：无、敌方、友方（含自己）、自己、除自己外所有人
/// </summary>
public enum EnumObjTarget {
	None,
	Enemy,
	Friend,
	Self,
	All
}
