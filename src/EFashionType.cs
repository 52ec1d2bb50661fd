/// <summary>
/// 时装类型（数值从 0 起：时装表的类型字节、时装存档 fashion_state、引导/礼包条件里的类型号都用此值）
/// </summary>
public enum EFashionType
{
    /// <summary> 衣服 </summary>
    ECloth = 0,
    /// <summary> 头饰 </summary>
    EHead = 1,
    /// <summary> 武器 </summary>
    EWeapon = 2,
}
