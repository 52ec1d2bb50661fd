/*
 * Keeps shared UI textures loaded once and shared among screens through a per-group user count: a
 * full-screen background and three texture arrays. A call with true fetches a group's textures
 * through Resource.GetIcon only when its count is 0, then increments the count. A call with false
 * decrements the count; when it drops below 1, the count is reset to 0, every name is handed to
 * Resource.FreeIcon and the reference is nulled. Each true call needs one matching false call,
 * otherwise a group stays held or is released while another screen still reads it. Load applies
 * the same flag to all four groups at once.
 */
using UnityEngine;

public class CommonIcon
{
    public static Texture2D FullScreenBGTexture;
    /// <summary>
    /// Number of current users of FullScreenBGTexture; each of the other groups has its own counter
    /// of this kind below.
    /// </summary>
    public static int fullScreenBGTextureCount = 0;

    public static Texture2D[] ProfessionIcon;
    public static int professionIconCount = 0;

    public static Texture2D[] ProfessionBigPic;
    public static int professionBigPicCount = 0;

    public static Texture2D[] EconomicIcon; // 各种Icon {XP，灵气，贡献，体力，铜钱，钻石}
    public static int economicIconCount = 0;

    #region Icons 公共图片资源
    /// <summary>
    /// The background is a single texture reference but follows the same count-and-release pattern
    /// as the arrays.
    /// </summary>
    public static void LoadFullScreenBGTexture(bool load)
    {
        if (load)
        {
            // Only the first user fetches the texture; later users just raise the count and share
            // the same reference.
            if (fullScreenBGTextureCount == 0)
            {
                FullScreenBGTexture = Resource.GetIcon("UI_FullScreenBG", 1, 1, false,false);
            }
            fullScreenBGTextureCount++;
        }
        else
        {
            fullScreenBGTextureCount--;
            // An unload with the count already at 0 still falls into this branch, so the count is
            // clamped back to 0 rather than left negative.
            if (fullScreenBGTextureCount < 1)
            {
                fullScreenBGTextureCount = 0;
                Resource.FreeIcon("UI_FullScreenBG");
                FullScreenBGTexture = null;
            }
        }
    }
    #endregion
    #region Icons 职业
    /// <summary>
    /// 加载职业icons
    /// </summary>
    /// <param name="load"></param>
    public static void LoadProfessionIcon(bool load)
    {
        if (load)
        {
            // The array is rebuilt only when no screen holds the group, so screens already using
            // ProfessionIcon keep the same array.
            if (professionIconCount == 0)
            {
                ProfessionIcon = new Texture2D[9];
                ProfessionIcon[0] = Resource.GetIcon("_icon", 1, 1,false,false);
                ProfessionIcon[1] = Resource.GetIcon("Icon_yx_qishi", 1, 1, false, false);
                ProfessionIcon[2] = Resource.GetIcon("Icon_yx_zhanshi", 1, 1, false, false);
                ProfessionIcon[3] = Resource.GetIcon("Icon_yx_fashi", 1, 1, false, false);
                ProfessionIcon[4] = Resource.GetIcon("Icon_yx_mushi", 1, 1, false, false);
                ProfessionIcon[5] = Resource.GetIcon("Icon_yx_lieren", 1, 1, false, false);
                ProfessionIcon[6] = Resource.GetIcon("Icon_yx_cike", 1, 1, false, false);
            }
            professionIconCount++;
        }
        else
        {
            professionIconCount--;
            // Releases the same seven names requested above, so the release list has to change in
            // step with the load list.
            if (professionIconCount < 1)
            {
                professionIconCount = 0;
                Resource.FreeIcon("_icon");
                Resource.FreeIcon("Icon_yx_qishi");
                Resource.FreeIcon("Icon_yx_zhanshi");
                Resource.FreeIcon("Icon_yx_fashi");
                Resource.FreeIcon("Icon_yx_mushi");
                Resource.FreeIcon("Icon_yx_lieren");
                Resource.FreeIcon("Icon_yx_cike");
                ProfessionIcon = null;
            }
        }
    }

    /// <summary>
    /// 加载职业弓图
    /// </summary>
    /// <param name="load"></param>
    public static void LoadProfessionBigPic(bool load)
    {
        if (load)
        {
            // Same counting scheme as LoadProfessionIcon, applied to the large pictures; this
            // group and the icon group are counted separately even though both request "_icon".
            if (professionBigPicCount == 0)
            {
                ProfessionBigPic = new Texture2D[9];
                ProfessionBigPic[0] = Resource.GetIcon("_icon", 1, 1, false, false);
                ProfessionBigPic[1] = Resource.GetIcon("yx_qishi_big", 1, 1, false, false);
                ProfessionBigPic[2] = Resource.GetIcon("yx_zhanshi_big", 1, 1, false, false);
                ProfessionBigPic[3] = Resource.GetIcon("yx_fashi_big", 1, 1, false, false);
                ProfessionBigPic[4] = Resource.GetIcon("yx_mushi_big", 1, 1, false, false);
                ProfessionBigPic[5] = Resource.GetIcon("yx_lieren_big", 1, 1, false, false);
                ProfessionBigPic[6] = Resource.GetIcon("yx_cike_big", 1, 1, false, false);
            }
            professionBigPicCount++;
        }
        else
        {
            professionBigPicCount--;
            if (professionBigPicCount < 1)
            {
                professionBigPicCount = 0;
                Resource.FreeIcon("_icon");
                Resource.FreeIcon("yx_qishi_big");
                Resource.FreeIcon("yx_zhanshi_big");
                Resource.FreeIcon("yx_fashi_big");
                Resource.FreeIcon("yx_mushi_big");
                Resource.FreeIcon("yx_lieren_big");
                Resource.FreeIcon("yx_cike_big");
                ProfessionBigPic = null;
            }
        }
    }
    #endregion
    #region Icons 各种货币
    /// <summary>
    /// 加载各种货币icons
    /// </summary>
    /// <param name="load"></param>
    public static void LoadEconomicIcon(bool load)
    {

        if (load)
        {
            if (economicIconCount == 0)
            {
                EconomicIcon = new Texture2D[14];
                EconomicIcon[0] = Resource.GetIcon("_icon", 1, 1,false,false);
                EconomicIcon[1] = Resource.GetIcon("ui_huobi_exp", 1, 1, false, false);
                EconomicIcon[2] = Resource.GetIcon("ui_huobi_shengwang", 1, 1, false, false);
                EconomicIcon[3] = Resource.GetIcon("ui_huobi_jifen", 1, 1, false, false);
                EconomicIcon[4] = Resource.GetIcon("ui_huobi_gongxian", 1, 1, false, false);
                EconomicIcon[5] = Resource.GetIcon("ui_huobi_rongyu", 1, 1, false, false);
                EconomicIcon[6] = Resource.GetIcon("ui_huobi_lingqi", 1, 1, false, false);
                EconomicIcon[7] = Resource.GetIcon("ui_huobi_jingjiexp", 1, 1, false, false);
                // Slots 8 and 9 take "_icon" as well, so "_icon" is requested three times for this
                // group.
                EconomicIcon[8] = Resource.GetIcon("_icon", 1, 1, false, false);
                EconomicIcon[9] = Resource.GetIcon("_icon", 1, 1, false, false);
                EconomicIcon[10] = Resource.GetIcon("ui_huobi_tili", 1, 1, false, false);
                EconomicIcon[11] = Resource.GetIcon("ui_huobi_zuanshi", 1, 1, false, false);
                EconomicIcon[12] = Resource.GetIcon("ui_huobi_jinbi", 1, 1, false, false);
                EconomicIcon[13] = Resource.GetIcon("ui_huobi_yinbi", 1, 1, false, false);
            }
            economicIconCount++;
        }
        else
        {
            economicIconCount--;
            if (economicIconCount < 1)
            {
                economicIconCount = 0;
                // The release list mirrors the load list, including "_icon" three times, with one
                // FreeIcon for each GetIcon.
                Resource.FreeIcon("_icon");
                Resource.FreeIcon("ui_huobi_exp");
                Resource.FreeIcon("ui_huobi_shengwang");
                Resource.FreeIcon("ui_huobi_jifen");
                Resource.FreeIcon("ui_huobi_gongxian");
                Resource.FreeIcon("ui_huobi_rongyu");
                Resource.FreeIcon("ui_huobi_lingqi");
                Resource.FreeIcon("ui_huobi_jingjiexp");
                Resource.FreeIcon("_icon");
                Resource.FreeIcon("_icon");
                Resource.FreeIcon("ui_huobi_tili");
                Resource.FreeIcon("ui_huobi_zuanshi");
                Resource.FreeIcon("ui_huobi_jinbi");
                Resource.FreeIcon("ui_huobi_yinbi");
                EconomicIcon = null;
            }
        }
    }
    #endregion

    /// <summary>
    /// true loads all groups and adds one user to each; false takes that user away again, freeing a
    /// group when its last user leaves.
    /// </summary>
    public static void Load(bool isLoad)
    {
        // Each group keeps its own counter, so this adds or removes one user per group; a caller
        // that also loaded a single group directly must release that group separately.
        LoadProfessionIcon(isLoad);
        LoadProfessionBigPic(isLoad);
        LoadEconomicIcon(isLoad);

        LoadFullScreenBGTexture(isLoad);
    }
}
