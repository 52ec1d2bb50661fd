/// <summary>
/// 引导界面 GuideGUI 的图片下标
/// </summary>
public enum ETempImage
{
    guide_hand_icon = 2,            //手指
    common_round_hightlight = 3,    //点击处高亮圈
    common_text_bg = 4,             //提示文字底图
}
