/// <summary>
/// 引导界面 GuideGUI 的区域下标
/// </summary>
public enum ERect
{
    rect2 = 2,      //手指图标
    rect87 = 87,    //关闭按钮
}
