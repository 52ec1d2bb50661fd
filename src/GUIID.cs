/// <summary>
/// 装备（时装）界面ID（与 GUIDef 相同）
/// </summary>
public enum GUIID
{
    ZHUANGBEI_YIFU = GUIDef.GUI_FashionClothGUI,     //衣服
    ZHUANGBEI_WUQI = GUIDef.GUI_FashionWeaponGUI,    //武器
    ZHUANGBEI_TOUSHI = GUIDef.GUI_FashionHeadGUI,    //头饰
}
