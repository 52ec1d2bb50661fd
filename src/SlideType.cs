/// <summary>
/// 滑动方向
/// </summary>
public enum SlideType
{
    UpDown,
    LeftRight,
}
