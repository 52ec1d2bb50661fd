/// <summary>
/// 界面ID（与 GUIDef 相同）
/// </summary>
public static class GUIType
{
    /// <summary>
    /// These hold the same values as GUIDef, so they can be passed to GUIManager.FindGUI(int) or
    /// CloseGUI(int).
    /// </summary>
    public const int MAIN = GUIDef.GUI_MainGUI;
    public const int SHOW_INFO = GUIDef.GUI_ShowInfoGUI;
    public const int SETUP = GUIDef.GUI_SetupGUI;
    public const int SHOW_DES = GUIDef.GUI_ShowDesGUI;
    public const int SKILL = GUIDef.GUI_SkillGUI;
    public const int PLAYERATTR = GUIDef.GUI_PlayerAttrGUI;
    /// <summary> 角色死亡时弹出的复活框 </summary>
    public const int ALERT = GUIDef.GUI_ReliveGUI;
    public const int PET = GUIDef.GUI_PetGUI;
}
