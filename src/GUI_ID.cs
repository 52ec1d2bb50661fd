/// <summary>
/// 界面ID（与 GUIDef 相同）
/// </summary>
public enum GUI_ID
{
    GUI_FUBENCHOICE = GUIDef.GUI_ChooseFubenGUI,
}
