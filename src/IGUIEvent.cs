/// <summary>
/// 弹出框的确定、取消处理
/// </summary>
public interface IGUIEvent
{
    void ProcessOK();
    void ProcessCancel();
}
