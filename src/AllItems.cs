/*
 * Data classes for skills, skill cooldown icons, store goods and time-limited gifts. SkillItem
 * copies display fields from the base skill that Control.skillManager returns. SkillMark runs a
 * cooldown sweep followed by a highlight flash on two materials, and its Update advances them each
 * frame. StoreData parses goods strings into Goods arrays; Check then prices the chosen quantity
 * against the player's currency and rebuilds the text that DrawGoods shows. DoBuy gates the
 * purchase, and HandleGetGoods turns the goods into props and a summary text.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 技能信息项
/// </summary>
public class SkillItem
{
    public int						iBaseSkillID;											// 技能基础ID 
    public int						iTargetSkill;											// 对应技能ID
    public int						iType;													// 对应技能类型
    public int						iCurrLevel;												// 技能等级 = 0 等级为0表示未获得过这个技能，需要显示升级，表示这个技能强化信息。 
    public Texture2D				texPicture;												// 技能图标
    public string                   strIcon;                                                // 头像文件
    public string					strDes;													// 技能描述
    public string					strName;												// 技能名称
    public string					strNextDes;												// 下一级的描述
    public string					strGet = string.Empty;									// 获得方式的文字
    public int						iNexNeedGold;											// 学习/升级消耗铜钱的数量 这个数据也会在UpNeed中有		
    public int	                    iPosition;												// 投放位置 (用于技能重铸,从技能列表拖动到指定槽中)
    public bool                     isNormalSkill;                                          // 是否是普通技能，也就是在技能表编辑器中填写的那些技能。部分类型的技能显示会需要用得到。
    public int	                    iState;													// 状态: 0：普通 1：灰色 (用于技能重铸,从技能列表拖动到指定槽中)
    public const int                ETALENT_NOT_ACTIVATION = 0;                             // 状态: 未激活（未获得）
    public float                    fProgress;                                              // 冷却状态 1.0:完成 0.0:开始
    public float                    fColdTime;                                              // 冷却时间 单位：秒
    public Texture					grayTexPicture;											// 技能灰化图标				
    public bool						existLevelUpData;										// 该等级是否有升级信息
    public bool                     canLevelUp;                                             // 该等级是否有升级信息，并且表示角色当前等级满足该技能升级要求


	public UpNeed toGetNeed;                                                                // 技能获得条件
	public UpNeed levelUpNeed;                                                              // 技能升级条件

    /// <summary>
    /// If the skill manager has no base skill for the id, only iBaseSkillID is set, and the level
    /// and display fields stay at their defaults.
    /// </summary>
    public SkillItem(int skillId, int level = 0)
    {
        iBaseSkillID = skillId;
        BaseSkill bs = Control.skillManager.GetBaseSkill(iBaseSkillID);
        if (bs == null)
            return;
        fColdTime = bs.fColdTime;
        strName = bs.strName;
        strIcon = bs.strIcon;
        strDes = bs.strDes;
        iCurrLevel = level;
    }
}

/// <summary>
/// "前后端交互"、"基础技能共有的相关属性" 
/// 技能基础信息:用于跟服务器交互信息,以及技能相关数据由技能表(SkillBase)填充
/// </summary>
public class BaseSkill
{
    public int     iSkillId;		/// 基础技能编号
    public string  strName;		/// 名称
    public string  strIcon;			/// 图标
    public string  strDes;			/// 当前级技能描述
    public float   fColdTime;		/// 冷却时间
}

/// <summary>
/// 技能强化信息类 
/// </summary>
public class SkillStrenData
{
    //基础技能ID
    public int iSkillId;

    /// 级别
    public UpNeed levelUpNeed;
    public int iLevel;
    public string strDes;
    public string strNeed;
}

/// <summary>
/// Two-phase icon effect. While cooling, coldMaterial's _Progress rises from 0 to 1. At 1 the
/// highlight material takes over and its _LightPos sweeps from 0 to 1 in a fifth of a second.
/// </summary>
public class SkillMark
{
    public float fDuration;
    public float fColdDownProgress;
    float fHighLightProgress;
    bool isColdDown;
    bool isHighLight;

    Material coldMaterial;
    Material highLightMaterial;

    /// <summary>
    /// Both materials share the optional icon texture. The final SetColdTime call starts a cooldown
    /// when duration is positive; otherwise it leaves the mask full at 1 with no flash.
    /// </summary>
    public SkillMark(float duration, Texture2D tex = null)
    {
        coldMaterial = new Material(Shader.Find("TalraLia/UI Effect/CircleMask"));
        coldMaterial.SetFloat("_Progress", 1.0f);

        highLightMaterial = new Material(Shader.Find("TalraLia/UI Effect/HighLight"));
        highLightMaterial.SetFloat("_LightWidth", 0.3f);
        highLightMaterial.SetFloat("_LightPower", 2.5f);
        highLightMaterial.SetFloat("_LightAngel", 0.2f);

        if (tex != null)
        {
            coldMaterial.SetTexture("_MainTex", tex);
            highLightMaterial.SetTexture("_MainTex", tex);
        }

        SetColdTime(duration);
    }

    /// <summary>
    /// Only one material is shown at a time: the highlight while the flash runs, otherwise the
    /// cooldown mask.
    /// </summary>
    public Material MarkMaterial
    {
        get
        {
            if (isHighLight) return highLightMaterial;
            return coldMaterial;
        }
    }

    /// <summary>
    /// True during a timed cooldown and also while EnforceCold holds the skill locked.
    /// </summary>
    public bool ColdDown
    {
        get { return enforceCold || isColdDown; }
    }

    public void SetMode(float mode = 0)
    {
        if (coldMaterial != null)
            coldMaterial.SetFloat("_Mode", mode);
    }

    public void SetMarkColor(Color color)
    {
        if (coldMaterial != null)
            coldMaterial.SetColor("_Color", color);
    }

    /// <summary>
    /// Must be called once per frame. Example: a 2 s duration at 60 fps adds about 0.0167 s per
    /// frame, so progress reaches 1 after about 120 frames; the flash then advances by 5 ×
    /// deltaTime and ends after 0.2 s.
    /// </summary>
    public void Update()
    {
        if (isColdDown == true)
        {
            fColdDownProgress += Time.deltaTime;
            float progress = fColdDownProgress / fDuration;
            coldMaterial.SetFloat("_Progress", progress);
            if (progress >= 1.0f)
            {
                isColdDown = false;
                // When forced cold, the end of the timer resets the mask to 0 instead of flashing.
                // The icon stays fully covered until EnforceCold(false).
                if (enforceCold)
                {
                    coldMaterial.SetFloat("_Progress", 0.0f);
                }
                else
                {
                    isHighLight = true;
                    fHighLightProgress = 0.0f;
                }
            }
        }
        else if (isHighLight == true)
        {
            fHighLightProgress += Time.deltaTime * 5.0f;
            highLightMaterial.SetFloat("_LightPos", fHighLightProgress);
            if (fHighLightProgress >= 1.0f)
            {
                isHighLight = false;
            }
        }
    }
    /// <summary>
    /// Set only through EnforceCold. It keeps ColdDown true after the timer has ended.
    /// </summary>
    bool enforceCold;
    /// <summary>
    /// A repeated call with the same value does nothing. Turning it on blanks the mask unless a
    /// timer is running. Turning it off while idle fills the mask and plays the flash. A running
    /// timer is left alone in both cases, and Update settles it when it ends.
    /// </summary>
    public void EnforceCold(bool ok)
    {
        if (enforceCold == ok)
            return;
        enforceCold = ok;

        if (enforceCold)
        {
            if (!isColdDown)
                coldMaterial.SetFloat("_Progress", 0.0f);
        }
        else
        {
            if (!isColdDown)
            {
                coldMaterial.SetFloat("_Progress", 1.0f);
                isHighLight = true;
                fHighLightProgress = 0.0f;
            }
        }
    }
    /// <summary>
    /// A positive duration restarts the timer from 0. Zero or a negative value ends any running
    /// timer at once, flashing only if one was running, and leaves the mask full.
    /// </summary>
    public void SetColdTime(float duration)
    {
        fDuration = duration;
        if (fDuration > 0)
        {
            isColdDown = true;
            fColdDownProgress = 0.0f;
            coldMaterial.SetFloat("_Progress", fColdDownProgress);
        }
        else
        {
            if (isColdDown)
            {
                isColdDown = false;
                isHighLight = true;
                fHighLightProgress = 0.0f;
            }
            fColdDownProgress = 1.0f;
            coldMaterial.SetFloat("_Progress", fColdDownProgress);
        }
    }

    public void SetProgress(float progress)
    {
        coldMaterial.SetFloat("_Progress", progress);
    }
}

/// <summary>
/// 商店数据
/// </summary>
public class StoreData
{
    protected int      RandomIntValue;
    protected int      RandomFloatValue;
    public string strOpenGUIName;

    public StoreData()
    {
        // Unity's integer Random.Range excludes the upper bound, so the offsets fall in 1 to
        // int.MaxValue-1 and 1 to 9999.
        RandomIntValue = UnityEngine.Random.Range(1, int.MaxValue);
        RandomFloatValue = UnityEngine.Random.Range(1, 10000);
        // The prices are assigned through their properties after the offset is chosen, so each
        // stored field starts out equal to the offset.
        OriginalPrice = 0.0f;
        FinalPrice = 0.0f;
        PrefPrice = 0.0f;
    }
    public int           iGuid;															// 商品编号
    public string        strName;														// 商品名称
    public string		 strIcon;														// 商品图标
    public string		 strBigIcon;													// 商品大图
    public Texture2D     texPhoto;														// 商品展示图片
    public Texture2D     bigTexPhoto;													// 商品大图(背景图片)
    public EStoreType    bigType;														// 商品大类
    public byte          bSmallType;													// 商品小类(子类) 2:商铺商品 3:VIP商铺 5:时装 6:武学
    public byte		     bQuality;														// 商品品质
    public Goods[]	     goods;															// 商品道具
    public Goods[]		 tryGoods;														// 商品试用道具
    public Goods[]		 extraGoods;													// 商品额外道具
    public int			 iGoodsCount;													// 商品道具总数
    public int			 iExtraGoodsCount;												// 商品额外道具总数
    public byte		     bConsumeType;													// 商品售价货币类型
    float                fOriginalPrice;
    /// <summary>
    /// Each price property stores the value shifted by RandomFloatValue and subtracts it again on
    /// read. Example: with offset 500, setting 30 stores 530 and reading gives 30.
    /// </summary>
    public float OriginalPrice
    {
        get { return fOriginalPrice - RandomFloatValue; }
        set { fOriginalPrice = value + RandomFloatValue; }
    }
    float                fPrefPrice;
    public float PrefPrice
    {
        get { return fPrefPrice - RandomFloatValue; }
        set { fPrefPrice = value + RandomFloatValue; }
    }
    float                fFinalPrice;
    public float FinalPrice
    {
        get { return fFinalPrice - RandomFloatValue; }
        set { fFinalPrice = value + RandomFloatValue; }
    }
    public string		 strFinalPrice;													// 计算结果商品最后售价总额 
    public int			 iMaxBuyTime;													// 商品最大购买次数
    public int			 iHadBuyTime;													// 商品已购买次数
    public string		 strDes;														// 商品基本描述文本
    public string		 strGoods;														// 商品基本描述文本
    public string		 strExtraGoods;													// 商品额外描述文本
    public string		 strFinalGoods;													// 最后获得的道具
    public int			 iMoneyColor;													// 货币颜色
    public bool			 canBuy;														// 检测物品是否可以购买
    /// <summary>
    /// Read and written through ToBuyCount, which keeps it at 1 or more and reprices the item.
    /// </summary>
    private int			 iToBuyCount	= 1;											// 购买数量
    public int			 iCurrStack = 1;												// 当前购买数量  商铺代金券的叠加数量
    
    public void Reset()
    {
        // Goes through the ToBuyCount setter, so Check runs again with quantity 1.
        ToBuyCount = 1; 
    }

    /// <summary>
    /// 初始化商品对象内的道具列表
    /// </summary>
    public void InitGoods(string good,bool extra = false)
    {
        // Null input returns early and leaves the existing arrays and counts as they were.
        if (good == null)
            return;

        // Entries are separated by '|' and each is propId[,count[,limit]]. Example:
        // "1001,5|2,100,3" gives prop 1001 ×5 with limit -1, and prop 2 ×100 with limit 3.
        string[] goodsStringArray = good.Split('|');
        if (goodsStringArray == null || goodsStringArray.Length < 1)
            return;

        List<Goods> tempList = new List<Goods>();
        string temp = string.Empty;

        foreach (string item in goodsStringArray)
        {
            // An entry that fails to parse, or whose id is 0 or less, is dropped without affecting
            // the other entries.
            try
            {
                string[] goodItem = item.Split(new char[] { ',' });
                Goods tempGood = new Goods();
                tempGood.iPropId = int.Parse(goodItem[0]);
                if (tempGood.iPropId <= 0)
                    continue;
                tempGood.NeedCount = 1;
                tempGood.iLimitTime = -1;
                if (goodItem.Length > 1)
                {
                    tempGood.NeedCount = int.Parse(goodItem[1]);
                }
                if (goodItem.Length > 2)
                {
                    tempGood.iLimitTime = int.Parse(goodItem[2]);
                }
                // Fills the remaining Goods fields from the prop table by reference, before the
                // entry is added to the list.
                PropsManager.GetPropBaseInfo(ref tempGood);
                tempList.Add(tempGood);
            }
            catch (System.Exception exp)
            {

            }
        }

        // The extra flag chooses which array and count are replaced. The matching text field is
        // set to the empty temp here and is rebuilt by Check.
        if(extra)
        {
            iExtraGoodsCount = 0;
            extraGoods = tempList.ToArray();
            strExtraGoods = temp;
            if (extraGoods != null)
                iExtraGoodsCount = extraGoods.Length;
        }
        else
        {
            iGoodsCount = 0;
            goods = tempList.ToArray();
            strGoods = temp;
            if (goods != null)
                iGoodsCount = goods.Length;
        } 
    }

    /// <summary>
    /// 初始化商品对象内的试用道具列表
    /// </summary>
    public void InitTryGoods(string good)
    {
        if (good == null)
            return;

        // Same parsing as InitGoods but without the limit field, and only tryGoods is replaced.
        string[] tryGoodsStringArray = good.Split('|');
        if (tryGoodsStringArray == null || tryGoodsStringArray.Length < 1)
            return;

        List<Goods> tempList = new List<Goods>();
        string temp = string.Empty;

        foreach (string item in tryGoodsStringArray)
        {
            try
            {
                string[] goodItem = item.Split(new char[] { ',' });
                Goods tempGood = new Goods();
                tempGood.iPropId = int.Parse(goodItem[0]);
                if (tempGood.iPropId <= 0)
                    continue;
                tempGood.NeedCount = 1;
                if (goodItem.Length > 1)
                {
                    tempGood.NeedCount = int.Parse(goodItem[1]);
                }
                PropsManager.GetPropBaseInfo(ref tempGood);
                tempList.Add(tempGood);
                if (temp != string.Empty)
                    temp += "\n";
                // Display rule used throughout this class: ids below 10 show "name X count", ids
                // 10 to 999 show the name only, and ids 1000 and up show "count个name".
                if (tempGood.iPropId < 10)
                {
                    temp += string.Format("{0}X{1}", tempGood.strName, tempGood.NeedCount); 
                }
                else if (tempGood.iPropId < 1000)  
                {
                    temp += string.Format("{0}", tempGood.strName);
                }
                else
                {
                    temp += string.Format("{0}个{1}", tempGood.NeedCount, tempGood.strName);
                }
            }
            catch (System.Exception exp)
            {

            }
        }

        tryGoods = tempList.ToArray();
    }

    /// <summary>
    /// 检测修改商品数量是否合法
    /// </summary>
    public int ToBuyCount
    {
        get
        {
            return iToBuyCount;
        }
        set
        {
            // Values below 1 become 1, so 0 or -3 both store 1. Every set calls Check, so the
            // price, affordability and text follow the new quantity.
            iToBuyCount = value;
            if (iToBuyCount < 1)
                iToBuyCount = 1;
            Check();
        }
    }

    /// <summary>
    /// 检测该商品信息
    /// </summary>
    public void Check()
    {
        // Example: PrefPrice 20 and quantity 3 give FinalPrice 60. With bConsumeType 0 the text
        // becomes "¥60.00"; other types use the plain float string.
        FinalPrice = PrefPrice * iToBuyCount;
        strFinalPrice = FinalPrice.ToString();
        if (bConsumeType == 0)
        {
            strFinalPrice = string.Format("¥{0:f2}", FinalPrice);
        }

        // Type 0 can always be bought. Types 1, 2, 4 and 5 compare FinalPrice with the matching
        // balance on PlayerManager.currRecord and set colour 7 when it is short. Any other type
        // leaves canBuy false and iMoneyColor unchanged.
        canBuy = false;
        switch (bConsumeType)
        {
            case 0:
                iMoneyColor = 0;
                canBuy = true;
                break;
            case 1:
                if (PlayerManager.currRecord.Ingot >= FinalPrice)
                {
                    iMoneyColor = 0;
                    canBuy = true;
                }
                else
                {
                    iMoneyColor = 7;
                    canBuy = false;
                }
                break;
            case 2:
                if (PlayerManager.currRecord.Coins >= FinalPrice)
                {
                    iMoneyColor = 0;
                    canBuy = true;
                }
                else
                {
                    iMoneyColor = 7;
                    canBuy = false;
                }
                break;
            case 4:
                if (PlayerManager.currRecord.BossMoney >= FinalPrice)
                {
                    iMoneyColor = 0;
                    canBuy = true;
                }
                else
                {
                    iMoneyColor = 7;
                    canBuy = false;
                }
                break;
            case 5:
                if (PlayerManager.currRecord.AthleticsMoney >= FinalPrice)
                {
                    iMoneyColor = 0;
                    canBuy = true;
                }
                else
                {
                    iMoneyColor = 7;
                    canBuy = false;
                }
                break;
        }

        // Counts shown are NeedCount times the quantity, so NeedCount 5 bought 3 times shows 15.
        strGoods = string.Empty; strExtraGoods = string.Empty;
        if(goods != null)
        {
            for (int i = 0; i < goods.Length; ++i)
            {
                if (strGoods != string.Empty)
                    strGoods += "\n";
                if (goods[i].iPropId < 10)
                {
                    strGoods += string.Format("{0}X{1}", goods[i].strName, goods[i].NeedCount * iToBuyCount); 
                }
                else if (goods[i].iPropId < 1000)
                {
                    strGoods += string.Format("{0}", goods[i].strName);
                }
                else
                {
                    strGoods += string.Format("{0}个{1}", goods[i].NeedCount * iToBuyCount, goods[i].strName);
                }
            }
        }

        if (extraGoods != null)
        {
            for (int i = 0; i < extraGoods.Length; ++i)
            {
                // An extra with a limit appears only when its purchase number falls inside this
                // buy. With iHadBuyTime 2 and quantity 3 the buy covers purchases 3 to 5, so a
                // limit of 4 is shown and a limit of 6 is not.
                if (extraGoods[i].iLimitTime != -1 && (extraGoods[i].iLimitTime < iHadBuyTime + 1 || extraGoods[i].iLimitTime > (iHadBuyTime + iToBuyCount)))
                    continue;

                if (strExtraGoods != string.Empty)
                    strExtraGoods += "\n";
                if (extraGoods[i].iPropId <10)
                {
                    strExtraGoods += string.Format("{0}X{1}", extraGoods[i].strName, extraGoods[i].NeedCount * iToBuyCount); 
                }
                else if (extraGoods[i].iPropId < 1000)  
                {
                    strExtraGoods += string.Format("{0}", extraGoods[i].strName);
                }
                else
                {
                    strExtraGoods += string.Format("{0}个{1}", extraGoods[i].NeedCount * iToBuyCount, extraGoods[i].strName);
                }
            }
        }
    }

    /// <summary>
    /// 绘制物品列表
    /// </summary>
    public void DrawGoods(Rect area, Rect line, Rect flag, Texture2D extraFlag)
    {
        // Centres the normal and extra lines vertically in area. Example: area height 200, line
        // height 20 and 3+2 entries start 50 below area.y. The extra block sits just under the
        // normal block, and extraFlag is drawn left of the extra block's first line when there are
        // extras.
        int allGoods = iGoodsCount + iExtraGoodsCount;
        Rect expRect = new Rect(area.x, area.y + ((area.height - allGoods * line.height) * 0.5f), line.width, line.height * iGoodsCount);
        GUI.Label(expRect, strGoods, CommonText.str20leftStyles[8]);
        expRect.y += expRect.height;
        expRect.height = line.height * iExtraGoodsCount;
        GUI.Label(expRect, strExtraGoods, CommonText.str20leftStyles[8]);

        flag.y = expRect.y + ((line.height - flag.height) * 0.5f);
        flag.x = expRect.x - flag.width;
        if (iExtraGoodsCount > 0)
            GUI.DrawTexture(flag, extraFlag);
    }

    /// <summary>
    /// 展示购买获得的道具
    /// 根据一定规则处理获得的最后道具效果
    /// * 元宝购买生成一个 Stack实际为ToBuyCount 的物品
    /// * 铜钱购买生成一个 Stack实际为1 的物品
    /// * 三倍铜钱购买生成一个 Stack实际为3 的物品
    /// * 其他则生成对应ToBuyCount数目的物品
    /// </summary>
    public void HandleGetGoods()
    {
        Props tempProp = null;
        Props[] extraProps = null;
        strFinalGoods = string.Empty;
        if (goods != null)
        {
            for (int i = 0; i < goods.Length; ++i)
            {
                extraProps = null;
                // Goods.HandleGetGoods returns the main prop and may fill extraProps. When it
                // does, the summary lists the extras instead of the main prop.
                tempProp = goods[i].HandleGetGoods(ref extraProps, ToBuyCount);
                // Buying prop id 2 with currency type 1 reports one EBuyCoins daily-mission step
                // per matching goods entry, whatever the quantity.
                if (goods[i].iPropId == 2 && bConsumeType == 1)
                {
                    RewardManager.CheckDayMiisionCondition(DayMissionType.EBuyCoins, 1);
                }
                CreateFinialStrGet(tempProp, extraProps);
            }
        }
        if (extraGoods != null)
        {
            for (int i = 0; i < extraGoods.Length; ++i)
            {
                // Uses the same purchase-number window as Check, so extras follow the same rule as
                // the text shown before buying.
                if (extraGoods[i].iLimitTime != -1 && (extraGoods[i].iLimitTime < iHadBuyTime + 1 || extraGoods[i].iLimitTime > (iHadBuyTime + iToBuyCount)))
                    continue;

                extraProps = null;
                tempProp = extraGoods[i].HandleGetGoods(ref extraProps, ToBuyCount);
                CreateFinialStrGet(tempProp, extraProps);
            }
        }
    }

    /// <summary>
    /// Appends one line per extra prop, or a single line for prop when extra is null. It uses
    /// iCurrStack as the count and the same id ranges as the goods text.
    /// </summary>
    void CreateFinialStrGet(Props prop, Props[] extra)
    {
        if (extra != null)
        {
            for (int i = 0; i < extra.Length; ++i)
            {
                if (strFinalGoods != string.Empty)
                    strFinalGoods += "\n";
                if (extra[i].iTempleteId < 10)
                {
                    strFinalGoods += string.Format("{0}X{1}", extra[i].strName, extra[i].iCurrStack); 
                }
                else if (extra[i].iTempleteId < 1000)
                {
                    strFinalGoods += string.Format("{0}", extra[i].strName);
                }
                else
                {
                    strFinalGoods += string.Format("{0}个{1}", extra[i].iCurrStack, extra[i].strName);
                }
            }
        }
        else
        {
            if (strFinalGoods != string.Empty)
                strFinalGoods += "\n";
            if (prop.iTempleteId < 10)
            {
                strFinalGoods += string.Format("{0}X{1}", prop.strName, prop.iCurrStack); 
            }
            else if (prop.iTempleteId < 1000)
            {
                strFinalGoods += string.Format("{0}", prop.strName);
            }
            else
            {
                strFinalGoods += string.Format("{0}个{1}", prop.iCurrStack, prop.strName);
            }
        }
    }

    /// <summary>
    /// 商品试用
    /// </summary>
    public void HandleTryUse()
    {
        if (tryGoods == null || tryGoods.Length < 1)
            return;

        // upgrade is passed by reference to every try goods entry. If any entry sets it, the
        // dungeon is reset once with FashionManagr.HandleTryUseFashion as the callback.
        bool upgrade = false;
        for (int i = 0; i < tryGoods.Length; ++i)
        {
            tryGoods[i].HandleTryGoods(ref upgrade);
        }
        if (upgrade)
        {
            Control.sceneManager.ResetFuben(FashionManagr.HandleTryUseFashion);
        }
    }

    /// <summary>
    /// 购买
    /// </summary>
    public void DoBuy(string gui_name, StoreManager.FinishBuy finishBuy = null)
    {
        // An item that cannot be afforded shows a short tip whose callback, OpenGUI, sends the
        // player to the matching store tab.
        if (!canBuy)
        {
            Control.guiManager.OpenGUI(new FocusTipsInfoGUI(0.5f, string.Format("需求{0}不足,自动前往购买!", ConsumeName(bConsumeType)), false, OpenGUI));
            return;
        }

        // iMaxBuyTime -1 means no limit. Otherwise the whole quantity must fit: with max 5 and 3
        // already bought, buying 3 is refused.
        if (iHadBuyTime + iToBuyCount > iMaxBuyTime && iMaxBuyTime != -1)
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "已达购买上限!", false, null));
            return;
        }

        // The GUI name is kept on the object and reported with the item name.
        // StoreManager.StartBuyStore then takes over with the quantity and callback.
        strOpenGUIName = gui_name;
        Dictionary<string, object> dic = new Dictionary<string, object>(); 
        dic["StartBuy"] = strOpenGUIName;
        Statistics.OnEvent(strName, dic);
        StoreManager.StartBuyStore(this, iToBuyCount, finishBuy);
    }

    string ConsumeName(int type)
    {
        switch(type)
        {
            case 1:
                return "元宝";
            case 2:
                return "铜钱";
            case 4:
                return "世界BOSS币";
            case 5:
                return "竞技币";
        }
        // Types with no case here give an empty name.
        return string.Empty;
    }

    /// <summary>
    /// Only types 1 and 2 have a store tab. An open StoreGUI is focused and switched to that tab,
    /// otherwise a new one opens on it. Any other type does nothing.
    /// </summary>
    void OpenGUI()
    { 
        StoreGUI gui = (StoreGUI)Control.guiManager.FindGUI((int)RmxyGUIList.StoreGUI);
        switch (bConsumeType)
        {
            case 1:
                if (gui == null)
                    Control.guiManager.OpenGUI(new StoreGUI(EStoreType.EIngot));
                else
                {
                    gui.SetFoucs(true);
                    gui.SetShowTab(EStoreType.EIngot);
                }
                break;
            case 2:
                if (gui == null)
                    Control.guiManager.OpenGUI(new StoreGUI(EStoreType.ECoins));
                else
                {
                    gui.SetFoucs(true);
                    gui.SetShowTab(EStoreType.ECoins);
                }
                break;
            case 5:
                break;
            case 4:
                break;
        }
    }
}

/// <summary>
/// 已经完成的商店购买
/// </summary>
public class HadStore
{
    public int iStoreId;
    public int iBuyTime;
}

/// <summary>
/// 限时礼包数据
/// </summary>
public class TimeLimitGift
{
    public int            iGiftId;
    public int            iStoreId;
    public StoreData      storeData;
    public string         strNormalIcon;
    public string         strActiveIcon;
    public Texture2D      normalIcon;
    public Texture2D      activeIcon;
    public GUIStyle       style;
    public Rect           rect;

    public void LoadIcon()
    {
        // Loads the two button icons at 140×64 into a new GUIStyle, plus the store's big picture
        // at 670×456.
        normalIcon = Resource.GetIcon(strNormalIcon, 140, 64);
        activeIcon = Resource.GetIcon(strActiveIcon, 140, 64);
        style = new GUIStyle();
        style.normal.background = normalIcon;
        style.active.background = activeIcon;
        if (storeData != null)
        {
            storeData.bigTexPhoto = Resource.GetIcon(storeData.strBigIcon, 670, 456);
        }
    }

    public void FreeIcon()
    {
        // Releases the same icon names that LoadIcon loaded and drops the style.
        Resource.FreeIcon(strNormalIcon);
        Resource.FreeIcon(strActiveIcon);
        if (storeData != null)
        {
            Resource.FreeIcon(storeData.strBigIcon);
        }
        style = null;
    }

}

/// <summary>
/// 商品展示信息
/// </summary>
public class StoreShow
{
    public EStoreType Type;
    public const byte BIG_OUTLINE = 1;
    public const byte SMALL_OUTLINE = 2;
    public byte bOutlineType;
    public const byte NAME_POS_TOP = 1;
    public const byte NAME_POS_BUTTON = 0;
    public byte bNamePos;
}

/// <summary>
/// 字符串类(用于多语言读取)
/// </summary>
public class StringHolder : ScriptableObject
{
    /// <summary>
    /// As a ScriptableObject, this can be saved as an asset that holds the string list.
    /// </summary>
    public string[] content;
}
