/// <summary>
/// 24号字的颜色（CommonText.textColors 的下标）
/// </summary>
public enum Font24Style
{
    ENormal = 0,
}
