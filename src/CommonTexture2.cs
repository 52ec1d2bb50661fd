/*
 * Loads and releases the shared UI textures the game draws from, keeping them in static fields
 * that any screen can read, along with a table that maps screen ids to display names. Load is the
 * entry point: the first Load(true) runs every loader, and the matching last Load(false) runs them
 * again in release mode, so the fields hold live textures in between. Several public loaders also
 * keep their own counters so they can be called directly. LoadVIPIcon is not called by Load, so
 * the VIP arrays exist only after a direct LoadVIPIcon(true). Each texture comes from
 * Resources.Load under a "UI/" path and is released with Resources.UnloadAsset.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonTexture2
{
    /// <summary>
    /// A 1x1 RGBA32 texture without mipmaps, created once when the class is first used and never
    /// unloaded; LoadVIPIcon puts it in every slot of the array that VipIcon returns.
    /// </summary>
    public static Texture2D clear_texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
    public static Texture2D[] PropsColorBGSquare;
    public static Texture2D SelectFrameSquare;
    public static Texture2D SelectRound;
    public static Texture2D SkillBGRound;
    public static Texture2D[] EconomicIcon;
    /// <summary>
    /// Counters like this one count the LoadXxx(true) calls not yet matched by a release: the
    /// textures load only when the counter goes from 0 to 1 and unload only when it drops below 1,
    /// after which it is clamped back to 0.
    /// </summary>
    public static int economicIconCount = 0;
    public static Texture2D GuidArrowFrame;
    public static int guidArrowFrameCount = 0;
    public static Texture2D GuideTagBgTex;
    public static int guidTagBgCount = 0;
    static Dictionary<int, string> GUINames;
	
    public static Texture2D rotateImage1;
    public static Texture2D rotateImage2;
    //战斗信息
    public static Texture2D[] militaryHpTexture;
    
    #region 战斗飘字Texture
    public static Texture2D[] NumberStyleCure; //治疗
    public static Texture2D[] NumberStyleSCritHit; //单体暴击
    public static Texture2D[] NumberStyleSHit; //单体
    public static Texture2D[] NumberStyleFCritHit; //群体暴击
    public static Texture2D[] NumberStyleFHit; //群体
    public static Texture2D[] NumberStyleCritDamage; //暴击
    public static Texture2D[] NumberStyleDamage; //吸收伤害
    public static Texture2D[] NumberStyle5; //坐骑
    #endregion
    //Vip等级图标
    public static int vipIconCount = 0;
    public static int iVipMaxLevel = 20; //最大vip等级
    private static Texture2D[] _vipIcon;
    private static Texture2D[] _vipIcon_fake;
    /// <summary>
    /// Returns the array filled with clear_texture, not the array of icons loaded from
    /// "UI/ui_vipN". It is null until LoadVIPIcon(true) has run.
    /// </summary>
    public static Texture2D[] VipIcon
    {
        get
        {
            return _vipIcon_fake;
        }
    }

    public static Texture2D[] CampIcon;
    public static int campIconGount;

    public static Texture2D TipsInfoBG;
    public static int tipsInfoBGCount = 0;
	
    /// <summary>
    /// Counts outstanding Load(true) calls so that nested users share one set of textures.
    /// </summary>
    public static int loadCount = 0;
    /// <summary>
    /// This is called with true to load every shared UI image and with false to release them. Calls
    /// must be paired: only the first load and the last unload reach the loaders, as several of
    /// them are not reference counted.
    /// </summary>
    public static void Load(bool load)
    {
        // Example: two Load(true) calls raise the count to 1 and then 2, and only the first runs
        // the loaders; the first Load(false) drops it to 1 and returns, and the second drops it to
        // 0 and releases everything.
        if (load ? ++loadCount > 1 : --loadCount > 0)
            return;

        LoadPropsColorBGSquare(load);

        LoadSelectFrameSquare(load);

        LoadSelectRound(load);

        LoadSkillBGRound(load);

        LoadRoateImage(load);

        LoadFightTexture(load);

        LoadCampIcon(load);

        LoadTipsInfoBG(load);

        LoadEconomicIcon(load);

        LoadGUIIcons(load);
        LoadGuidArrowFrame(load);

        LoadGuidTagBgTexture(load);

        LoadDigShowIcon(load);

    }

    public static Texture2D[] DigShowTexs;
    /// <summary>
    /// Not counted, so it relies on Load's counter. A release must follow a load, because the loop
    /// reads DigShowTexs.Length.
    /// </summary>
    public static void LoadDigShowIcon(bool load)
    {
        if (load)
        {
            // Five slots, filled from "UI/ui_wbjm_hulu1" through "UI/ui_wbjm_hulu5". Index i holds
            // the file numbered i + 1.
            CommonTexture2.DigShowTexs = new Texture2D[5];
            CommonTexture2.DigShowTexs[0] = (Texture2D)Resources.Load("UI/ui_wbjm_hulu1", typeof(Texture2D));
            CommonTexture2.DigShowTexs[1] = (Texture2D)Resources.Load("UI/ui_wbjm_hulu2", typeof(Texture2D));
            CommonTexture2.DigShowTexs[2] = (Texture2D)Resources.Load("UI/ui_wbjm_hulu3", typeof(Texture2D));
            CommonTexture2.DigShowTexs[3] = (Texture2D)Resources.Load("UI/ui_wbjm_hulu4", typeof(Texture2D));
            CommonTexture2.DigShowTexs[4] = (Texture2D)Resources.Load("UI/ui_wbjm_hulu5", typeof(Texture2D));
        }
        else
        {
            for (int i = 0; i < CommonTexture2.DigShowTexs.Length; ++i)
            {
                Resources.UnloadAsset(CommonTexture2.DigShowTexs[i]);
            }
            CommonTexture2.DigShowTexs = null;
        }
    }

    /// <summary>
    /// Public and counted on its own, so it can be called outside Load as long as each true is
    /// matched by a false.
    /// </summary>
    public static void LoadGuidArrowFrame(bool load)
    {
        if(load)
        {
            // Only the first holder loads; later holders just raise the count and share the same
            // texture.
            if (guidArrowFrameCount == 0)
            {
                GuidArrowFrame = (Texture2D)Resources.Load("UI/ui_yindao_Frame", typeof(Texture2D));
            }
            guidArrowFrameCount++;
        }
        else
        {
            guidArrowFrameCount--;

            // A release with no holder left, or an extra release, still ends here. The count is
            // reset to 0 and the field is set to null.
            if(guidArrowFrameCount < 1)
            {
                guidArrowFrameCount = 0;
                Resources.UnloadAsset(GuidArrowFrame);
                GuidArrowFrame = null;
            }
        }

    }


    public static void LoadGuidTagBgTexture(bool load)
    {
        if (load)
        {
            if (guidTagBgCount == 0)
            {
                GuideTagBgTex = (Texture2D)Resources.Load("UI/ui_yingdaodikuang", typeof(Texture2D));
            }
            guidTagBgCount++;
        }
        else
        {
            guidTagBgCount--;
            if (guidTagBgCount < 1)
            {
                guidTagBgCount = 0;
                Resources.UnloadAsset(GuideTagBgTex);
                GuideTagBgTex = null;
            }
        }
    }


    /// <summary>
    /// Six icons; slot 0 uses the same "UI/_icon" asset that LoadCampIcon puts in its slot 0.
    /// </summary>
    public static void LoadEconomicIcon(bool load)
    {
        if (load)
        {
            if (economicIconCount == 0)
            {
                EconomicIcon = new Texture2D[6];

                EconomicIcon[0] = (Texture2D)Resources.Load("UI/_icon", typeof(Texture2D));

                EconomicIcon[1] = (Texture2D)Resources.Load("UI/ui_zjm_jinyuanbao", typeof(Texture2D));

                EconomicIcon[2] = (Texture2D)Resources.Load("UI/ui_zjm_tongqian", typeof(Texture2D));

                EconomicIcon[3] = (Texture2D)Resources.Load("UI/ui_zjm_jinyan", typeof(Texture2D));

                EconomicIcon[4] = (Texture2D)Resources.Load("UI/ui_scjm_boss", typeof(Texture2D));

                EconomicIcon[5] = (Texture2D)Resources.Load("UI/ui_scjm_pvp", typeof(Texture2D));

            }
            economicIconCount++;
        }
        else
        {
            economicIconCount--;
            // Releases every slot once the last holder is gone. This needs a matching earlier
            // load, because EconomicIcon is read for its Length.
            if (economicIconCount < 1)
            {
                economicIconCount = 0;

                for (int i = 0; i < EconomicIcon.Length; ++i)
                {
                    Resources.UnloadAsset(EconomicIcon[i]);
                }
                EconomicIcon = null;
            }
        }
    }

    public static void LoadTipsInfoBG(bool load)
    {
        LoadTexture(load, "ui_tishiditu", TipsInfoBG, out TipsInfoBG);
    }

    /// <summary>
    /// Counted like LoadEconomicIcon, with three slots; slot 0 is the shared "UI/_icon" asset.
    /// </summary>
    public static void LoadCampIcon(bool load)
    {
        if (load)
        {
            if (campIconGount == 0)
            {
                CampIcon = new Texture2D[3];

                CampIcon[0] = (Texture2D)Resources.Load("UI/_icon", typeof(Texture2D));

                CampIcon[1] = (Texture2D)Resources.Load("UI/yingtian", typeof(Texture2D));

                CampIcon[2] = (Texture2D)Resources.Load("UI/jitian", typeof(Texture2D));
            }
            campIconGount++;
        }
        else
        {
            campIconGount--;
            if (campIconGount < 1)
            {
                campIconGount = 0;

                for (int i = 0; i < CampIcon.Length; ++i)
                {
                    Resources.UnloadAsset(CampIcon[i]);
                }
                CampIcon = null;
            }
        }
    }

    /// <summary>
    /// Counted loader for the VIP level icons. It is not reached through Load, so callers must pair
    /// its calls themselves.
    /// </summary>
    public static void LoadVIPIcon(bool load)
    {
        if(load)
        {
            if (vipIconCount == 0)
            {
                // One slot per level from 0 to iVipMaxLevel inclusive. With the default of 20 that
                // is 21 slots, loaded from "UI/ui_vip0" to "UI/ui_vip20".
                _vipIcon = new Texture2D[iVipMaxLevel + 1];
                _vipIcon_fake = new Texture2D[iVipMaxLevel + 1];

                for (int i = 0; i < _vipIcon.Length; ++i)
                {
                    _vipIcon[i] = (Texture2D)Resources.Load(string.Format("UI/ui_vip{0}", i), typeof(Texture2D));
                    // Each slot of the array that VipIcon returns is set to clear_texture, not to
                    // the loaded icon.
                    _vipIcon_fake[i] = clear_texture;
                }
            }
            vipIconCount++;
        }
        else
        {
            // Only the loaded icons are unloaded and dropped; _vipIcon_fake keeps its array of
            // clear_texture.
            vipIconCount--;
            if(vipIconCount < 1)
            {
                vipIconCount = 0;

                for (int i = 0; i < _vipIcon.Length; ++i)
                {
                    Resources.UnloadAsset(_vipIcon[i]);
                }
                _vipIcon = null;
            }
        }

    }

    /// <summary>
    /// Fills the digit sprite arrays used for floating numbers and the small health bar images. It
    /// is called only from Load, so it runs once per outer load and once per outer release.
    /// </summary>
    public static void LoadFightTexture(bool load)
    {
        if (load)
        {
            // The arrays differ in size. All of them hold digits 0 to 9; the Cure array has two
            // extra slots (10 and 11) and the three crit arrays have one (10), which are filled
            // after the loop.
            NumberStyleCure = new Texture2D[12];
            NumberStyleSCritHit = new Texture2D[11];
            NumberStyleSHit = new Texture2D[10];
            NumberStyleFCritHit = new Texture2D[11];
            NumberStyleFHit = new Texture2D[10];
            NumberStyleCritDamage = new Texture2D[11];
            NumberStyleDamage = new Texture2D[10];
            NumberStyle5 = new Texture2D[10];

            // Each style is a numbered file series. For example, i = 3 loads
            // "UI/Number/ui_shuzi8_3" into NumberStyleCure[3] and "UI/Number/ui_shuzi1_3" into
            // NumberStyleSCritHit[3].
            for (int i = 0; i < 10; i++)
            {
                NumberStyleCure[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi8_" + i, typeof(Texture2D));
                NumberStyleSCritHit[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi1_" + i, typeof(Texture2D));
                NumberStyleSHit[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi2_" + i, typeof(Texture2D));
                NumberStyleFCritHit[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi3_" + i, typeof(Texture2D));
                NumberStyleFHit[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi4_" + i, typeof(Texture2D));
                NumberStyleCritDamage[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi9_" + i, typeof(Texture2D));
                NumberStyleDamage[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi10_" + i, typeof(Texture2D));
                NumberStyle5[i] = (Texture2D)Resources.Load("UI/Number/ui_shuzi5_" + i, typeof(Texture2D));
            }

            // Slots past 9 exist only in the larger arrays, so they are loaded here by name rather
            // than in the loop.
            NumberStyleCure[10] = (Texture2D)Resources.Load("UI/Number/ui_shuzi8_10", typeof(Texture2D));
            NumberStyleCure[11] = (Texture2D)Resources.Load("UI/Number/ui_shuzi8_11", typeof(Texture2D));

            NumberStyleSCritHit[10] = (Texture2D)Resources.Load("UI/Number/ui_shuzi1_10", typeof(Texture2D));
            NumberStyleFCritHit[10] = (Texture2D)Resources.Load("UI/Number/ui_shuzi3_10", typeof(Texture2D));
            NumberStyleCritDamage[10] = (Texture2D)Resources.Load("UI/Number/ui_shuzi9_10", typeof(Texture2D));

            // Six images for the small health bar and markers, indexed 0 to 5 in the order listed.
            militaryHpTexture = new Texture2D[6];
            militaryHpTexture[0] = (Texture2D)Resources.Load("UI/ui_xiaoxuetiaodikuang", typeof(Texture2D));
            militaryHpTexture[1] = (Texture2D)Resources.Load("UI/ui_xiaoxuetiao_hong", typeof(Texture2D));
            militaryHpTexture[2] = (Texture2D)Resources.Load("UI/ui_xiaoxuetiao_lv", typeof(Texture2D));
            militaryHpTexture[3] = (Texture2D)Resources.Load("UI/ui_guaiwujiantou", typeof(Texture2D));
            militaryHpTexture[4] = (Texture2D)Resources.Load("UI/ui_guaiwubaowujiantou", typeof(Texture2D));
            militaryHpTexture[5] = (Texture2D)Resources.Load("UI/ui_huba", typeof(Texture2D));
        }
        else
        {
            

            // The release path does not call Resources.UnloadAsset. It clears slots 0 and 1, drops
            // the militaryHpTexture array, and leaves the NumberStyle arrays assigned.
            for (int i = 0; i < 2; ++i)
            {
                militaryHpTexture[i] = null;
            }

            militaryHpTexture = null;
        }
    }
	
    #region 装备框颜色各色的正方形图片0忘为白色1绿色2蓝色3紫色4橙色5金色暗色6粉色7红色8黑色

    /// <summary>
    /// Nine frames indexed by quality colour, following the order in the region title. It is not
    /// counted, so it depends on Load's counter, and a release must follow a load.
    /// </summary>
    private static void LoadPropsColorBGSquare(bool load)
    {

        if (load) 
        {
            PropsColorBGSquare = new Texture2D[9];

            PropsColorBGSquare[0] = (Texture2D)Resources.Load("UI/ui_biankuang_bai", typeof(Texture2D));

            PropsColorBGSquare[1] = (Texture2D)Resources.Load("UI/ui_biankuang_lv", typeof(Texture2D));

            PropsColorBGSquare[2] = (Texture2D)Resources.Load("UI/ui_biankuang_lan", typeof(Texture2D));

            PropsColorBGSquare[3] = (Texture2D)Resources.Load("UI/ui_biankuang_zi", typeof(Texture2D));

            PropsColorBGSquare[4] = (Texture2D)Resources.Load("UI/ui_biankuang_cheng", typeof(Texture2D));

            PropsColorBGSquare[5] = (Texture2D)Resources.Load("UI/ui_biankuang_jin", typeof(Texture2D));

            PropsColorBGSquare[6] = (Texture2D)Resources.Load("UI/ui_biankuang_fen", typeof(Texture2D));

            PropsColorBGSquare[7] = (Texture2D)Resources.Load("UI/ui_biankuang_hong", typeof(Texture2D));

            PropsColorBGSquare[8] = (Texture2D)Resources.Load("UI/ui_biankuang_hei", typeof(Texture2D));

        }
        else
        {
            for (int i = 0; i < PropsColorBGSquare.Length; ++i)
            {
                Resources.UnloadAsset(PropsColorBGSquare[i]);
            }
            PropsColorBGSquare = null;
        }
    }
    #endregion

    #region 选中状态图片
    private static void LoadSelectFrameSquare(bool load)
    {
        LoadTexture(load, "xuanzhongzhuangtaifang", SelectFrameSquare, out SelectFrameSquare);
    }

    #endregion

    #region 选中状体 圆形 
    private static void LoadSelectRound(bool load)
    {
        LoadTexture(load, "xuanzhongzhuangtaiyuan", SelectRound, out SelectRound);
    }

    #endregion

    #region 技能框
    private static void LoadSkillBGRound(bool load)
    {
        LoadTexture(load, "hongyaokuang", SkillBGRound,out SkillBGRound);
    }
    #endregion

    private static void LoadRoateImage(bool load)
    {
        LoadTexture(load, "texiao3", rotateImage1, out rotateImage1);
        LoadTexture(load, "texiao4", rotateImage2, out rotateImage2);
    }

    /// <summary>
    /// Loads or unloads one texture at "UI/" + file. Callers pass the same field as tex1 and as
    /// tex2 so that the result is written back to that field.
    /// </summary>
    private static void LoadTexture(bool load, string file, Texture2D tex1, out Texture2D tex2)
    {
        // An out parameter must be assigned on every path, so it is set to null first and
        // overwritten at the end.
        tex2 = null;
        if (load)
        {
            tex1 = (Texture2D)Resources.Load("UI/" + file, typeof(Texture2D));
        }
        else
        {
            Resources.UnloadAsset(tex1);
        }
        // On load the field receives the newly loaded texture. On release it is reassigned the
        // reference that was passed in after that asset is unloaded.
        tex2 = tex1;
    }

    /// <summary>
    /// Builds the table that GetGUIBaseInfo reads. Adding a duplicate id would throw, so each
    /// GUIDef constant must appear only once.
    /// </summary>
    static void LoadGUIIcons(bool load)
    {
        if(load)
        {
            GUINames = new Dictionary<int, string>();
            GUINames.Add(GUIDef.GUI_DigGUI, "挖宝");
            GUINames.Add(GUIDef.GUI_FashionClothGUI, "时装");
            GUINames.Add(GUIDef.GUI_FashionWeaponGUI, "武器");
            GUINames.Add(GUIDef.GUI_FashionHeadGUI, "头饰");
            GUINames.Add(GUIDef.GUI_ChooseFubenGUI, "副本");
            GUINames.Add(GUIDef.GUI_AwardGUI, "奖励");
            GUINames.Add(GUIDef.GUI_PetGUI, "宠物");
            GUINames.Add(GUIDef.GUI_SkillGUI, "技能");
            GUINames.Add(GUIDef.GUI_StoreGUI, "商城");
            GUINames.Add(GUIDef.GUI_AthleticsGUI, "竞技");
            GUINames.Add(GUIDef.GUI_WorldBoss, "世界BOSS");
        }
        else
        {
            // The release empties the dictionary but keeps it, so lookups made after a release
            // find nothing instead of failing.
            GUINames.Clear();
        }
    }

    /// <summary>
    /// Sets origion.strName to the display name registered for origion.iGUI. A null origion, or an
    /// id that is not in the table, leaves it unchanged. The table only exists after
    /// LoadGUIIcons(true) has run through Load.
    /// </summary>
    public static void GetGUIBaseInfo(ref Origion origion)
    {
        if (origion == null)
            return;

        // Checks that the key exists before indexing, so an unknown id does not throw
        // KeyNotFoundException.
        if (GUINames.ContainsKey(origion.iGUI))
            origion.strName = GUINames[origion.iGUI];
    }
}
