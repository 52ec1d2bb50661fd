/// <summary>
/// 界面事件类型；小于 EVENT_DELAY_LINE 的事件播放按键音效，之上的事件不播放
/// </summary>
public static class GUIEventType
{
    /// <summary>
    /// Values are grouped by tens per screen; any new event must stay below EVENT_DELAY_LINE to
    /// keep the key sound.
    /// </summary>
    public const int CLICK = 1;                 //点击
    public const int CLOSE_GUI = 2;             //关闭界面
    public const int SHOW_INFO_OK = 3;          //提示框确定
    public const int SHOW_INFO_CANCEL = 4;      //提示框取消

    public const int SET_UP_MUISE = 10;         //设置：游戏音乐
    public const int SET_UP_SOUND = 11;         //设置：游戏音效
    public const int SET_UP_EXCHANGE = 12;      //设置：兑换码
    public const int SET_UP_NOTICE = 13;        //设置：游戏公告
    public const int SET_UP_EXIT = 14;          //设置：退出游戏
    public const int SET_UP_STATEMENT = 15;     //设置：免责声明
    public const int MORE_GAME = 16;            //更多游戏

    public const int PAUSE = 20;                //战斗：暂停
    public const int QUIT = 21;                 //战斗：退出
    public const int CONDITION = 22;            //战斗：展开、收起通关条件
    public const int SKILL_ATTACK_PRESSED = 23; //战斗：按下技能
    public const int VIP = 24;                  //战斗：VIP
    public const int OPEN_AUTO = 25;            //战斗：开启自动战斗
    public const int END_AUTO = 26;             //战斗：结束自动战斗
    public const int CHANGE_BATTLE_PET = 27;    //战斗：更换出战宠物

    public const int SKILL_SELECT = 30;         //技能：切换技能
    public const int SKILL_LEVELUP = 31;        //技能：升级
    public const int SKILL_TO_GET = 32;         //技能：前往获取
    public const int SKIL_CLICK_PROPS = 33;     //技能：点击道具

    /// <summary>
    /// Events at 101 or above play no key sound.
    /// </summary>
    public const int EVENT_DELAY_LINE = 101;    //静音事件分界
}
