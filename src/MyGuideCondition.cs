/// <summary>
/// 引导的一个条件：类型 + 参数（配置串 "type#p1,p2"）
/// </summary>
public class MyGuideCondition
{
    public MyGuide.ECondition Type;
    public string[] parms;
}
