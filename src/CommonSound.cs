using UnityEngine;

/// <summary>
/// Shared UI sound asset names; the asset paths are relative to the game's sound folder.
/// </summary>
public static class CommonSound
{
    // 按键
    public const string UI_BUTTON = "ui/anjian";   //mp3
    // 进入战斗
    public const string UI_ENTER = "ui/sg_yx_jinru";     //mp3
    // 点击成功
    public const string UI_SUCCESSED0 = "ui/shengjichenggong2";     //mp3

    // 点击失败
    public const string UI_FAILED0 = "ui/sg_yx_shibai";    //mp3

    //Message
    public const string UI_MESSAGE = "ui/sg_yx_xinxi";    //mp3
    // 攻城获取金币
    public const string UI_GET_GOLD = "ui/huodejinbi5"; //mp3
    // 骰子
    public const string UI_SHAIZI = "ui/sg_yx_shaizi";  //mp3
    // 通过副本
    public const string UI_CLEARANCE = "ui/tongguan";  //mp3
    /// <summary>
    /// 登录界面背景音乐
    /// </summary>
    public const string UI_LOGIN_MUSIC = "yy-zhujiemian1";

    public const string UI_ROLE_MUSIC = "ui/sg_yy_denglujiemian";   //角色头像音乐

    /// <summary>
    /// Only these seven sound names are in the list; the clearance, login and role music are not.
    /// </summary>
    public static string[] UISounds = new string[] { 
        UI_BUTTON, UI_ENTER,
        UI_SUCCESSED0, UI_FAILED0, 
        UI_MESSAGE, UI_GET_GOLD, UI_SHAIZI
    };
}
