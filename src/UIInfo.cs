/// <summary>
/// 界面ID（与 GUIDef 相同）
/// </summary>
public enum UIInfo
{
    /// <summary> 奖励物品的详细信息框 </summary>
    DROP_LIST_GUI = GUIDef.GUI_PropsInfoGUI,
    ACTIVITY_MAIN_GUI = GUIDef.GUI_ActivityMainGUI,
    AWARD_GUI = GUIDef.GUI_AwardGUI,
}
