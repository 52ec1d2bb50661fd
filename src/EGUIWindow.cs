/// <summary>
/// 显示模型的界面ID（与 GUIDef 相同）
/// </summary>
public enum EGUIWindow
{
    /// <summary>
    /// Each member reuses its GUIDef id, so a window id casts straight to this enum. Note that
    /// FashionGUI maps to the head fashion window.
    /// </summary>
    MainGUI = GUIDef.GUI_MainGUI,
    ActivityMainGUI = GUIDef.GUI_ActivityMainGUI,
    SkillGUI = GUIDef.GUI_SkillGUI,
    FashionGUI_Cloth = GUIDef.GUI_FashionClothGUI,
    FashionGUI_Weapon = GUIDef.GUI_FashionWeaponGUI,
    FashionGUI = GUIDef.GUI_FashionHeadGUI,
    PetGUI = GUIDef.GUI_PetGUI,
    PetViewGUI = GUIDef.GUI_PetViewGUI,
}
