/// <summary>
/// 道具数量变化时由 GUIManager.SendPropModifyEvent 通知的界面
/// </summary>
public interface IPropModify
{
    void PropModifyEvent();
}
