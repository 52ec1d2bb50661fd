/// <summary>
/// 礼包弹框的一个条件：类型 + 参数（配置串 "type#p1,p2"）
/// </summary>
public class GiftCondition
{
    public GiftTip.ECondition Type;
    public string[] parms;
}
