/// <summary>
/// 界面接口：由 GUIManager 打开、关闭、每帧驱动和绘制
/// </summary>
public interface IGUI
{
    /// <summary> 建立界面数据、读取界面资源 </summary>
    void Init();
    void Open();
    /// <summary> 释放资源，之后 GetGUIData 返回 null </summary>
    void Close();
    /// <summary> 每帧逻辑 </summary>
    void Action();
    /// <summary> 每次 OnGUI 绘制 </summary>
    void Draw();
    void GUIEvent(int eventType);
    /// <summary> 是否为最上层界面（只有最上层界面响应事件） </summary>
    void SetFoucs(bool ok);
    GuiData GetGUIData();
    /// <summary> 把界面用到的 GUIResource 加入 GUIManager.guiResources </summary>
    void SetGUIResourceList();
}
