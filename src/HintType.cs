/// <summary>
/// 界面提示框的样式
/// </summary>
public enum HintType
{
    ENormal,
}
