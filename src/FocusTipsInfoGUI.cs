/// <summary>
/// 聚焦提示：屏幕中央的醒目提示，到时关闭后调用回调（例如货币不足时提示后打开商城）。
/// 行为与小提示相同，使用自己的界面编号与布局。
/// </summary>
public class FocusTipsInfoGUI : TipsInfoGUI
{
    public FocusTipsInfoGUI(float time, string content, bool focus, CloseEvent close)
        : base(time, content, focus, close)
    {
        // The window id and layout name are replaced after the base constructor runs; all other
        // behaviour comes from TipsInfoGUI.
        iGuiId = GUIDef.GUI_FocusTipsInfoGUI;
        strResName = "FocusTipsInfoGUI";
    }
}
