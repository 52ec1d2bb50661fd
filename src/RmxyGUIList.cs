/// <summary>
/// 界面ID（与 GUIDef 相同）
/// </summary>
public enum RmxyGUIList
{
    StoreGUI = GUIDef.GUI_StoreGUI,
}
