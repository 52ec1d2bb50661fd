/// <summary>
/// 引导文字颜色（CommonText.textColors 的下标）
/// </summary>
public enum ETempForegroundColor
{
    yellow = 5,
}
