/// <summary>
/// 界面的位置、大小与状态
/// </summary>
public class GuiData
{
    public int id;
    public bool isShow;
    /// <summary> 是否为最上层界面 </summary>
    public bool isFocus;
    public float x;
    public float y;
    public float width;
    public float height;
    /// <summary> 是否显示金币、元宝栏 </summary>
    public bool isDrawEconomic;
    /// <summary> 全屏界面下仍显示场景 </summary>
    public bool ForceShowScene;
    /// <summary> 只响应的事件，-1 为响应全部 </summary>
    public int filterEvent = -1;
}
