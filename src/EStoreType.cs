/// <summary>
/// 商城分页（数值即 ti_shangcheng_wupin.dat 的大类字节，与 StoreManager.TAB_LIBAO..TAB_SUIPIAN 一致；
/// ti_shangcheng_peizhi.dat 中存的是此值加 1）
/// </summary>
public enum EStoreType
{
    /// <summary> 礼包 </summary>
    EGift = 0,
    /// <summary> 元宝 </summary>
    EIngot = 1,
    /// <summary> 铜钱 </summary>
    ECoins = 2,
    /// <summary> 碎片 </summary>
    EDebris = 3,
}
