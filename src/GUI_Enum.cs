/// <summary>
/// 界面ID（与 GUIDef 相同）
/// </summary>
public enum GUI_Enum
{
    WaitGUI = GUIDef.GUI_WaitForReqGUI,
    AwardGUI = GUIDef.GUI_AwardGUI,
}
