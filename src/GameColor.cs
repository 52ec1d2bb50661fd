/// <summary>
/// 文字颜色下标（CommonText.textColors）
/// </summary>
public static class GameColor
{
    public const int GREEN = 1;
}
