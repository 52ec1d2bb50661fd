/// <summary>
/// 模型显示方式
/// </summary>
public enum ViewMode
{
    /// <summary> 用单独的相机渲染到贴图，再在界面上画出 </summary>
    RenderBufferMode,
}
