/// <summary>
/// Defines the integer ids that name each screen and popup, and two lookups keyed by those ids. Ids
/// 0 to 13 cover the main screen and general popups such as question boxes, tips and wait overlays.
/// Feature screens start at 50, and the numbering has gaps. A screen stores its id in GuiData.id
/// and passes it to the GUI manager to open or close itself. GetGuiNameById turns an id into a
/// display name, which is also used as the source label of a purchase.
/// </summary>
public class GUIDef
{
    public const int GUI_MainGUI = 0;   //主界面
    public const int GUI_QuestionGUI = 1; //问答界面，通常是弹出的框，那种最后问，“确定取消”的界面
    public const int GUI_ShowInfoGUI = 2; //系统资讯，通常是弹出的框，由服务器发送过来的  
    public const int GUI_PauseGUI = 3;    //游戏暂停界面
    public const int GUI_TipsInfoGUI = 4;   //小提示，通常是弹出的框，由程序控制  
    public const int GUI_GetPropsTipsGUI = 5;   //获得物品提示  
    public const int GUI_WaitForReqGUI = 6;   //等待服务器响应  
    public const int GUI_PropsInfoGUI = 7;  //物品的详细属性  
    public const int GUI_FullScreenGUI = 8; //全屏窗口  
    public const int GUI_OrigionGUI = 9;    //标准GUI  
    public const int GUI_SetupGUI = 10; //设置界面  
    public const int GUI_ShowDesGUI = 11;  //显示描述  
    public const int GUI_RaiseForceGUI = 12; //提升战力  
    public const int GUI_FocusTipsInfoGUI = 13; //聚焦提示

    /// <summary>
    /// Each value must stay distinct from the others used in the switches below, since a duplicate
    /// case label would not compile.
    /// </summary>
    public const int GUI_FightGUI = 50;     //战斗界面
    public const int GUI_ChooseFubenGUI = 51;  //副本选择界面  
    public const int GUI_FubenInfoGUI = 52;     //副本信息界面
    public const int GUI_CompleteFubenGUI = 53;  //副本完成界面  
    public const int GUI_ActivityMainGUI = 54; //强化总界面  
    public const int GUI_SkillGUI = 55; //技能界面 
    public const int GUI_AwardGUI = 56; //奖励界面
    public const int GUI_StoreGUI = 57; //商城界面  
    public const int GUI_ReliveGUI = 58; //复活界面 
    public const int GUI_DigGUI = 59; //挖宝界面 
    public const int GUI_PlayerAttrGUI = 60; //角色属性界面  
    public const int GUI_FashionClothGUI = 61; //时装界面
    public const int GUI_FashionWeaponGUI = 62; //武器界面
    public const int GUI_FashionHeadGUI = 63; //头饰界面
    public const int GUI_StoryGUI = 71; //剧情界面 
    public const int GUI_OneDigAwardGUI = 76;   //单次挖宝界面  
    public const int GUI_TenDigAwardGUI = 77;   //十次挖宝界面  
    public const int GUI_DigPresentGUI = 78; //十连挖赠送界面 
    public const int GUI_GiftGUI = 81; //礼包界面 
    public const int GUI_AthleticsGUI = 102; //竞技界面
    public const int GUI_WorldBoss = 103; //世界BOSS界面
    public const int GUI_PetGUI = 111; //宠物界面
    public const int GUI_PetViewGUI = 112; //宠物获得界面
    public const int GUI_PetBattleGUI = 113;//宠物布阵界面

    /// <summary>
    /// Only the main screen and ids from 50 upward have a case. So every general popup id from 1 to
    /// 13, and any unknown id, falls to the default and yields string.Empty.
    /// </summary>
    public static string GetGuiNameById(int id)
    {
        switch (id)
        {
            case GUI_MainGUI:
                return "主界面";
            case GUI_FightGUI:
                return "战斗界面";
            case GUI_ChooseFubenGUI:
                return "副本选择界面";
            case GUI_FubenInfoGUI:
                return "副本信息界面";
            case GUI_CompleteFubenGUI:
                return "副本完成界面";
            case GUI_ActivityMainGUI:
                return "强化总界面";
            case GUI_SkillGUI:
                return "技能界面";
            case GUI_AwardGUI:
                return "奖励界面";
            case GUI_StoreGUI:
                return "商城界面";
            case GUI_ReliveGUI:
                return "复活界面";
            case GUI_DigGUI:
                return "挖宝界面";
            case GUI_PlayerAttrGUI:
                return "角色属性界面";
            case GUI_FashionClothGUI:
                return "时装界面";
            case GUI_FashionWeaponGUI:
                return "武器界面";
            case GUI_FashionHeadGUI:
                return "头饰界面";
            case GUI_StoryGUI:
                return "剧情界面";
            case GUI_OneDigAwardGUI:
                return "单次挖宝界面";
            case GUI_TenDigAwardGUI:
                return "十次挖宝界面";
            case GUI_DigPresentGUI:
                return "十连挖赠送界面";
            case GUI_GiftGUI:
                return "礼包界面";
            case GUI_AthleticsGUI:
                return "竞技界面";
            case GUI_WorldBoss:
                return "世界BOSS界面";
            case GUI_PetGUI:
                return "宠物界面";
            case GUI_PetViewGUI:
                return "宠物获得界面";
            case GUI_PetBattleGUI:
                return "宠物布阵界面";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// 系统是否开启
    /// </summary>
    /// <param name="id">GUI Id</param>
    public static bool IsSystemOpen(int id)
    {
        // Works as a deny list: the athletics screen (102) and the world boss screen (103) report
        // closed. Every other id reports open, including ids with no constant here.
        switch (id)
        {
            case GUI_AthleticsGUI:
            case GUI_WorldBoss:
                {
                    return false;
                }
        }
        return true;
    }
}
