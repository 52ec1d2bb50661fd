/// <summary>
/// 属性作用方式（时装属性串 "attr,value,affectType" 的第三项，从 0 起）
/// </summary>
public enum EAttrAffectType
{
    /// <summary> 累加 </summary>
    EAdd = 0,
    /// <summary> 同类中以穿戴中的时装的值为准 </summary>
    ESet = 1,
}
