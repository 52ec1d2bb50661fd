/// <summary>
/// 头顶飘字的类型：战斗数字不参与排开，普通提示按顺序向上排开
/// </summary>
public enum EMsgType
{
    ECombat,
    ENormal,
}
