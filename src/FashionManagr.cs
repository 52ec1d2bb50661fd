/*
 * Keeps the player's fashion items of the cloth, head and weapon types in static state. It fills
 * them from three binary tables (base info, star data, level data), restores ownership, level,
 * star and worn state from a '|'-separated PlayerPrefs record, and writes that record back. After
 * any change it recomputes per-type attribute totals and an overall total, each in two parallel
 * sets (affect and "real" affect). LoadDataFromDat must run before every other member, since it
 * creates the dictionaries the rest index into. Trial fashions are queued with SetTryUseFashion
 * and applied, then cleared, by HandleTryUseFashion.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ComponentEngine;

/// <summary>
/// Every member is static, so all callers share one set of fashion data. The dictionary fields stay
/// null until LoadDataFromDat runs, and most methods index them without a null check.
/// </summary>
public class FashionManagr
{
    //本页面的设置
    /// <summary>
    /// 按类型保存时装的属性
    /// </summary>
    static Dictionary<EFashionType, List<Fashion>> myFashionsData;
    /// <summary>
    /// 按类型保存时装的属性
    /// </summary>
    static Dictionary<EFashionType, AffectAttr[]> myFashionsAffectAttr;
    /// <summary>
    /// 按类型保存时装的真实属性
    /// </summary>
    static Dictionary<EFashionType, AffectAttr[]> myFashionsRealAffectAttr;
    /// <summary>
    /// 总的属性
    /// </summary>
    public static List<AffectAttr> sumAttrList;
    /// <summary>
    /// The "real" counterpart of sumAttrList, rebuilt from myFashionsRealAffectAttr in
    /// SumAllFashionSumAttr.
    /// </summary>
    public static List<AffectAttr> sumRealAttrList;
    /// <summary>
    /// 按类型保存时装升级时需要的数据
    /// </summary>
    static Dictionary<EFashionType, Dictionary<byte, List<FashionAttr>>> fashionLevelDatas;
    /// <summary>
    /// 按类型保存时装升星时需要的数据
    /// </summary>
    static Dictionary<EFashionType, Dictionary<byte, List<FashionAttr>>> fashionStarsDatas;

    static int INIT_LEVEL_OR_STAR = 1; //时装初始化等级或星级
    /// <summary>
    /// 试用时装的状态
    /// </summary>
    static List<FashionState> tryUseFashions = new List<FashionState>();
    /// <summary>
    /// 检查是否需要更换时装
    /// </summary>
    /// <param name="gui_id"></param>
    /// <param name="Type"></param>
    public static void CheckFashionNeed(EFashionType Type, int gui_id)
    {
        // Adds up the CheckNeed counts of every fashion of the type, owned or not; for example
        // counts 0, 2 and 0 give 2.
        int canBeautifyCount = 0;
        // The indexer throws if the type was never added. After LoadDataFromDat the three built-in
        // types are always present.
        List<Fashion> myFashion = myFashionsData[Type];

        for (int i = 0; i < myFashion.Count; i++)
        {
            canBeautifyCount += myFashion[i].CheckNeed();
        }
        // The GUI entry is flagged whenever at least one fashion reports a need, and cleared when
        // the sum is zero.
        MainGUI.ModifySystemState(gui_id, canBeautifyCount > 0);
    }
    /// <summary>
    /// 检查所有时装是否需要更换
    /// </summary>
    public static void CheckAllFashionNeed()
    {
        //衣服
        CheckFashionNeed(EFashionType.ECloth, (int)GUIID.ZHUANGBEI_YIFU);
        //武器
        CheckFashionNeed(EFashionType.EWeapon, (int)GUIID.ZHUANGBEI_WUQI);
        //头饰
        CheckFashionNeed(EFashionType.EHead, (int)GUIID.ZHUANGBEI_TOUSHI);
    }

    /// <summary>
    ///获取时装状态
    /// </summary>
    /// <param name="Type"></param>
    /// <param name="bQuality"></param>
    /// <returns></returns>
    public static bool IsDressFashion(EFashionType Type, byte bQuality)
    {
        // Reports whether the first fashion of the given quality in this type is currently worn.
        // It returns false for an unknown type or quality.
        if (myFashionsData.ContainsKey(Type))
        {
            List<Fashion> attrList = myFashionsData[Type];
            foreach (Fashion attr in attrList)
            {
                if (attr.bQuality == bQuality)
                {
                    if (attr.onStatus)
                    {
                        return true;
                    }
                    // Only the first entry with a matching quality is examined; later duplicates
                    // of the same quality are never checked.
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 检查是否拥有时装
    /// </summary>
    /// <param name="Type"></param>
    /// <param name="bQuality"></param>
    /// <param name="star"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static bool IsHadFashion(EFashionType Type, byte bQuality, int star = -1, int level = -1)
    {
        // An argument of -1 for star or level means "don't check it". Otherwise the owned fashion
        // must have at least that value: level 5 against iLevel 3 fails, level 3 against iLevel 3
        // passes.
        if (myFashionsData.ContainsKey(Type))
        {
            List<Fashion> attrList = myFashionsData[Type];
            foreach (Fashion attr in attrList)
            {
                if (attr.bQuality == bQuality)
                {
                    if (attr.hadGet)
                    {
                        if (level != -1)
                        {
                            if (level > attr.iLevel)
                            {
                                return false;
                            }
                        }
                        if (star != -1)
                        {
                            if (star > attr.iStar)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    // A matching fashion that is not owned ends the search with false.
                    break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Has the same result as the overload above, but also appends red rich-text lines to info that
    /// describe each unmet requirement. The caller can pass the same info string through several
    /// calls to collect all messages. If no fashion of that quality exists, nothing is appended and
    /// the result is false.
    /// </summary>
    public static bool IsHadFashion(ref string info, EFashionType Type, byte bQuality, int star = -1, int level = -1)
    {
        if (myFashionsData.ContainsKey(Type))
        {
            List<Fashion> attrList = myFashionsData[Type];
            foreach (Fashion attr in attrList)
            {
                if (attr.bQuality == bQuality)
                {
                    if (attr.hadGet)
                    {
                        // Collects this fashion's unmet level and star messages before touching
                        // info, so info only grows when something is actually missing.
                        string s = string.Empty;
                        if (level != -1)
                        {
                            if (level > attr.iLevel)
                            {
                                s = string.Format("{0} 等级达到<color=red> {1} </color>星", attr.strName, level);
                            }
                        }
                        if (star != -1)
                        {
                            if (star > attr.iStar)
                            {
                                // The newline goes only between the level and star messages, never
                                // before the first one.
                                if (s != string.Empty)
                                {
                                    s += "\n";
                                }
                                s += string.Format("{0} 星等达到<color=red> {1} </color>星", attr.strName, star);
                            }
                        }
                        if (s != string.Empty)
                        {
                            // Separates this call's text from whatever earlier calls already put
                            // in info.
                            if (info != string.Empty)
                            {
                                info += "\n";
                            }
                            info += s;
                            return false;
                        }
                        return true;
                    }
                    // For a fashion that is not owned, every requirement that was given (not -1)
                    // is reported, whatever the fashion's current level or star.
                    if (level != -1)
                    {
                        if (info != string.Empty)
                        {
                            info += "\n";
                        }
                        info += string.Format("{0} 等级达到<color=red> {1} </color>", attr.strName, level);
                    }
                    if (star != -1)
                    {
                        if (info != string.Empty)
                        {
                            info += "\n";
                        }
                        info += string.Format("{0} 星等达到<color=red> {1} </color>星", attr.strName, star);
                    }
                    return false;
                }
            }
        }
        return false;
    }

    public static void LoadDataFromDat()
    {
        // Pre-creates entries for the three built-in types, so later indexers on them never throw
        // even when a table file is missing or empty.
        myFashionsData = new Dictionary<EFashionType, List<Fashion>>();
        myFashionsData.Add(EFashionType.ECloth, new List<Fashion>());
        myFashionsData.Add(EFashionType.EHead, new List<Fashion>());
        myFashionsData.Add(EFashionType.EWeapon, new List<Fashion>());

        myFashionsAffectAttr = new Dictionary<EFashionType, AffectAttr[]>();
        // Empty arrays rather than null, so the summing code and GetFashionAffectAttr can iterate
        // before any totals are computed.
        myFashionsAffectAttr.Add(EFashionType.ECloth, new AffectAttr[0]);
        myFashionsAffectAttr.Add(EFashionType.EHead, new AffectAttr[0]);
        myFashionsAffectAttr.Add(EFashionType.EWeapon, new AffectAttr[0]);

        myFashionsRealAffectAttr = new Dictionary<EFashionType, AffectAttr[]>();
        myFashionsRealAffectAttr.Add(EFashionType.ECloth, new AffectAttr[0]);
        myFashionsRealAffectAttr.Add(EFashionType.EHead, new AffectAttr[0]);
        myFashionsRealAffectAttr.Add(EFashionType.EWeapon, new AffectAttr[0]);

        sumAttrList = new List<AffectAttr>();
        sumRealAttrList = new List<AffectAttr>();

        // The base table comes first because it creates the Fashion objects. The star and level
        // tables fill their own lookup dictionaries, and each loader builds a fresh dictionary, so
        // calling this again replaces all earlier data.
        LoadFashinBaseInfo();
        LoadStarData();
        LoadLevelData();

        // Current attributes are computed only after all three tables are read. This pass uses
        // table levels and stars; the saved record is applied later, by InitFashionAttr().
        List<Fashion> attrList = myFashionsData[EFashionType.ECloth];
        InitFashionAttr(ref attrList);
        attrList = myFashionsData[EFashionType.EHead];
        InitFashionAttr(ref attrList);
        attrList = myFashionsData[EFashionType.EWeapon];
        InitFashionAttr(ref attrList);

        CalcAllFashionSumAttr();
    }

    /// <summary>
    /// 初始化时装属性
    /// </summary>
	public static void InitFashionAttr()
	{
        // Requires LoadDataFromDat first. Saved levels, stars, worn state and ownership are
        // applied before each fashion recomputes its current attributes, and then the per-type and
        // overall totals are rebuilt from the new values.
        LoadFashionRecord();
		List<Fashion> attrList = myFashionsData[EFashionType.ECloth];
		InitFashionAttr(ref attrList);
		attrList = myFashionsData[EFashionType.EHead];
		InitFashionAttr(ref attrList);
		attrList = myFashionsData[EFashionType.EWeapon];
		InitFashionAttr(ref attrList);
        CalcAllFashionSumAttr();
	}
	
    /// <summary>
    /// 初始化类型属性
    /// </summary>
	static void InitFashionAttr(ref List<Fashion> fashionList)
	{
	    // A null list is skipped, so a missing type leaves nothing to recompute.
	    if (fashionList == null)
        {
            return;
        }

        for (int i = 0; i < fashionList.Count; i++)
		{
            // Each fashion computes its own currAffectAttr and currRealAffectAttr, which the sum
            // methods read later.
            fashionList[i].CalcCurrAttr();
		}
	}
	
	/// <summary>
    /// 保存时装状态，以便重启游戏时使用
    /// </summary>
    public static void SaveFashionState()
	{
        // Does nothing before LoadDataFromDat, since the data dictionary is still null then.
        if(myFashionsData != null)
        {
            string strSaveFashionState = string.Empty;
            foreach (KeyValuePair<EFashionType, List<Fashion>> itrFashionType in myFashionsData)
            {
                List<Fashion> listFashion = itrFashionType.Value;
                if(null == listFashion)
                    continue;

                foreach (Fashion itrFashion in listFashion)
                {
                    // Only owned fashions are written, so a fashion that was never obtained reads
                    // back in its table state.
                    if (null == itrFashion || !itrFashion.hadGet)
                        continue;

                    if (strSaveFashionState != string.Empty)
                        strSaveFashionState += "|";

                    // Each record holds type, quality, level, star and worn flag. For example,
                    // type value 1, quality 2, level 3, star 1, worn gives "1,2,3,1,1".
                    // LoadFashionRecord parses exactly this field order.
                    strSaveFashionState += string.Format("{0},{1},{2},{3},{4}",
                        (int)itrFashion.Type, itrFashion.bQuality, itrFashion.iLevel, itrFashion.iStar, itrFashion.onStatus ? 1 : 0);
                }
            }
            // If nothing is owned, an empty string is stored, and LoadFashionRecord then restores
            // nothing.
            PlayerPrefs.SetString(RecordId.FASHION_STATE, strSaveFashionState);
        }
	}
	
	/// <summary>
    /// 设置试用时装
    /// </summary>
    /// <param name="type"></param>
    /// <param name="quality"></param>
    /// <param name="level"></param>
    /// <param name="star"></param>
    public static void SetTryUseFashion(EFashionType type, byte quality, int level = 1, int star = 1)
    {
        // Only queues the trial. Neither attributes nor model change until HandleTryUseFashion
        // runs.
        FashionState fs = new FashionState();
        fs.Type = type;
        fs.bQuality = quality;
        fs.iLevel = level;
        fs.iStar = star;
        tryUseFashions.Add(fs);
    }
    /// <summary>
    /// 处理试用时装
    /// </summary>
    public static void HandleTryUseFashion()
    {
        // Builds new CharacterElement objects from the player's current elements. Trial models
        // then change this copy, and PlayerManager.player.elements keeps the owned look.
        Dictionary<string, CharacterElement> characterElement = new Dictionary<string, CharacterElement>();
        foreach (KeyValuePair<string, CharacterElement> elementPair in PlayerManager.player.elements)
        {
            characterElement.Add(elementPair.Key, new CharacterElement(elementPair.Value.strCategory, elementPair.Value.strMaterialName, elementPair.Value.strAssetBundleName));
        }
        string model = string.Empty;
        foreach (FashionState fs in tryUseFashions)
        {
            // Each queued trial applies its attribute change at once and returns the model of the
            // configured fashion with that quality. The result is empty when that quality isn't in
            // the data, and then no element is changed.
            model = HandleTryUseFashion(fs.Type, fs.bQuality, fs.iLevel, fs.iStar);
            if (model != string.Empty)
            {
                CharacterDownloader.ModifyCharacterElement(ref characterElement, model, string.Empty);
            }
        }

        // The rebuilt elements are applied to the player object only when a player state exists.
        // The queue is cleared either way, so each trial is handled once.
        if (PlayerManager.playerState != null)
        {
            CharacterDownloader.ChangeCharacterElement(PlayerManager.playerState, PlayerManager.playerGameObject, characterElement, "all");
        }
        tryUseFashions.Clear();
    }

    /// <summary>
    /// 处理试用时装
    /// </summary>
    /// <param name="type"></param>
    /// <param name="quality"></param>
    /// <param name="level"></param>
    /// <param name="star"></param>
    public static string HandleTryUseFashion(EFashionType type, byte quality, int level = 1, int star = 1)
    {
        // Throws if the type is missing from the data. The first worn fashion of this type
        // supplies the attributes the trial is compared against.
        List<Fashion> attrList = myFashionsData[type];
        // 获取当前使用时装的属性
        List<AffectAttr> currAttr = null;
        List<AffectAttr> currRealAttr = null;
        for (int i = 0; i < attrList.Count; i++)
        {
            if (attrList[i].onStatus)
            {
                currAttr = attrList[i].currAffectAttr;
                currRealAttr = attrList[i].currRealAffectAttr;
                break;
            }
        }

        // A temporary Fashion that is never added to myFashionsData. It carries only type,
        // quality, level and star, enough for CalcCurrAttr to produce trial attributes without
        // touching owned state.
        Fashion fashion = new Fashion();
        fashion.Type = type;
        fashion.bQuality = quality;
        fashion.iLevel = level;
        fashion.iStar = star;
        fashion.CalcCurrAttr();

        // 属性叠加
        Dictionary<EnumAttrType, int> attr = CalcAttrAdded(currAttr != null ? currAttr.ToArray() : null, fashion.currAffectAttr.ToArray());
        // When nothing of this type is worn, currRealAttr is null and CalcAttrAdded returns the
        // trial's full values instead of a difference.
        Dictionary<EnumAttrType, int> realAttr = CalcAttrAdded(currRealAttr != null ? currRealAttr.ToArray() : null, fashion.currRealAffectAttr.ToArray());
        //修改即时属性
        if (realAttr != null)
        {
            if (PlayerManager.playerState != null)
            {
                foreach (KeyValuePair<EnumAttrType, int> itrAttr in realAttr)
                {
                    // Each entry is the change from the worn fashion to the trial one, passed
                    // straight to the combat attributes.
                    PlayerManager.playerState.CombatPart.ChangeAttribute(itrAttr.Key, itrAttr.Value);
                }
            }
        }
        // The model is looked up from the loaded data, because the temporary Fashion was never
        // given a strModel.
        return GetFashionModel(fashion.Type, fashion.bQuality);
    }

    /// <summary>
    /// Returns the model of the first fashion with this quality, or an empty string if the type or
    /// quality is absent.
    /// </summary>
    private static string GetFashionModel(EFashionType type, byte quality)
    {
        if (myFashionsData.ContainsKey(type))
        {
            List<Fashion> attrs = myFashionsData[type];
            foreach (Fashion attr in attrs)
            {
                if (attr.bQuality == quality)
                {
                    return attr.strModel;
                }
            }
        }
        return string.Empty;
    }
    
	/// <summary>
    /// 属性叠加
    /// </summary>
    /// <param name="currAttr"></param>
    /// <param name="nextAttr"></param>
    /// <returns></returns>
    static Dictionary<EnumAttrType, int> CalcAttrAdded(AffectAttr[] currAttr, AffectAttr[] nextAttr)
    {
        // Works out, per attribute type, the change from the currAttr set to the nextAttr set. It
        // returns null when nextAttr is null or empty, even if currAttr has values.
        Dictionary<EnumAttrType, int> attr = new Dictionary<EnumAttrType, int>();

        if ((nextAttr == null) || (nextAttr.Length <= 0))
        {
            return null;
        }
        
        // With nothing current, the result is just nextAttr summed by attribute type. For example,
        // Atk 5 and Atk 3 give Atk 8.
        if (currAttr == null)
        {
            if (nextAttr != null)
            {
                foreach(AffectAttr affectAttr in nextAttr)
                {
                    if (attr.ContainsKey(affectAttr.eAttrType))
                    {
                        int value = attr[affectAttr.eAttrType];
                        value += affectAttr.AffectValue;
                        attr[affectAttr.eAttrType] = value;
                    }
                    else
                    {
                        attr.Add(affectAttr.eAttrType, affectAttr.AffectValue);
                    }
                }
                return attr;
            }
        }
        else
        {
            bool isReplced = false;
            // Holds the indices of nextAttr entries already paired. This way each next entry
            // matches at most one current entry, and the second loop adds only the ones left over.
            List<int> indexs = new List<int>();
            
            for (int i = 0; i < currAttr.Length; i++)
            {
                isReplced = false;
                for (int j = 0; j < nextAttr.Length; j++)
                {
                    if (indexs.Contains(j))
                    {
                        continue;
                    }
                    if (currAttr[i].eAttrType == nextAttr[j].eAttrType)
                    {
                        if (attr.ContainsKey(currAttr[i].eAttrType))
                        {
                            int value = attr[currAttr[i].eAttrType];
                            // The current entry's affect type decides the change. For EAdd the
                            // next value is added whole; for other types the change is next minus
                            // current. For example, current Atk 10 (non-add) against next Atk 15
                            // gives +5.
                            if (currAttr[i].eAffectType == EAttrAffectType.EAdd)
                            {
                                value += nextAttr[j].AffectValue;
                            }
                            else
                            {
                                value += (nextAttr[j].AffectValue - currAttr[i].AffectValue);
                            }
                            attr[currAttr[i].eAttrType] = value;
                        }
                        else
                        {
                            if (currAttr[i].eAffectType == EAttrAffectType.EAdd)
                            {
                                attr.Add(currAttr[i].eAttrType, nextAttr[j].AffectValue);
                            }
                            else
                            {
                                attr.Add(currAttr[i].eAttrType, (nextAttr[j].AffectValue - currAttr[i].AffectValue));
                            }
                        }
                        isReplced = true;
                        indexs.Add(j);
                        break;
                    }
                }
                // A current attribute with no partner in nextAttr is taken away. TryGetValue
                // leaves removed at 0 when the key is absent, so current Hp 20 alone becomes Hp
                // -20.
                if (!isReplced)
                {
                    int removed;
                    attr.TryGetValue(currAttr[i].eAttrType, out removed);
                    attr[currAttr[i].eAttrType] = removed - currAttr[i].AffectValue;
                }
            }

            // Next entries that were never paired are new to the set. EAdd entries add to any
            // change already recorded for that type, other types overwrite it, and types not yet
            // seen are inserted with their value.
            for (int i = 0; i < nextAttr.Length; i++)
            {
                if (indexs.Contains(i))
                {
                    continue;
                }
                if (attr.ContainsKey(nextAttr[i].eAttrType))
                {
                    int value = attr[nextAttr[i].eAttrType];
                    if (nextAttr[i].eAffectType == EAttrAffectType.EAdd)
                    {
                        value += nextAttr[i].AffectValue;
                    }
                    else
                    {
                        value = nextAttr[i].AffectValue;
                    }
                    attr[nextAttr[i].eAttrType] = value;
                }
                else
                {
                    attr.Add(nextAttr[i].eAttrType, nextAttr[i].AffectValue);
                }
            }
        }
        // Worked case: current [Hp Add 20, Def non-add 5] against next [Def non-add 8] gives Hp
        // -20 and Def +3.
        return attr;
    }

    /// <summary>
    /// 处理获取时装
    /// </summary>
    /// <param name="fashion"></param>
    public static void HandleGetFashion(ref Fashion fashion)
    {
        // Ownership is set before the achievement checks and the recomputation, so the new fashion
        // counts toward the type's totals.
        fashion.hadGet = true;
        RewardManager.CheckAchieveMiisionCondition(AchievementType.EEquipmentCount, 1f, 0);
        RewardManager.CheckAchieveMiisionCondition(AchievementType.EEquipmentStar, 1f, fashion.iStar);
        RewardManager.CheckAchieveMiisionCondition(AchievementType.EEquipmentLevel, 1f, fashion.iLevel);
        // Besides the shared count, star and level checks, each built-in type reports its own
        // count achievement. Other types report none.
        switch (fashion.Type)
        {
            case EFashionType.ECloth:
                RewardManager.CheckAchieveMiisionCondition(AchievementType.EClothCount, 1f, 0);
                break;
            case EFashionType.EHead:
                RewardManager.CheckAchieveMiisionCondition(AchievementType.EHeadCount, 1f, 0);
                break;
            case EFashionType.EWeapon:
                RewardManager.CheckAchieveMiisionCondition(AchievementType.EWeaponCount, 1f, 0);
                break;
        }

        // Order matters here: the fashion's attributes first, then its type's totals, which read
        // them, then the overall totals, which read the type arrays.
        fashion.CalcCurrAttr();
        CalcSingleFashionSumAttr(fashion.Type);
        SumAllFashionSumAttr();
    }

    /// <summary>
    /// 领取时装
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="quality">品质</param>
    /// <param name="status">更换状态(默认不更换)</param>
    /// <param name="level">时装等级</param>
    /// <param name="star">时装星级</param>
    /// <returns>返回处理后的等价物品</returns>
    public static Props[] HandleGetFashion(EFashionType type, byte quality, bool status = false, int level = 1, int star = 1)
    {
        // Returns null only for an unknown type. Otherwise it returns an empty array unless the
        // fashion was already owned. Nothing is saved here; SaveFashionState has to be called
        // separately.
        if (!myFashionsData.ContainsKey(type))
        {
            return null;
        }
        Props[] props = new Props[0];
        List<Fashion> attrs = myFashionsData[type];
        Fashion needHandleGetFashion = null;
        for (int i = 0; i < attrs.Count; i++)
        {
            if (attrs[i].bQuality == quality)
            {
                // A duplicate keeps its level, star and worn state and yields whatever
                // HandleGetEqualGoods gives instead.
                if (attrs[i].hadGet)
                {
                    props = attrs[i].HandleGetEqualGoods();
                }
                else
                {
                    // A new fashion takes the given level, star and worn flag before
                    // HandleGetFashion(ref) computes its attributes.
                    needHandleGetFashion = attrs[i];
                    attrs[i].iLevel = level;
                    attrs[i].iStar = star;
                    attrs[i].onStatus = status;
                }
                // Runs for both branches. A worn fashion, whether newly worn or a worn duplicate,
                // has its model written into the player's own elements.
                if (attrs[i].onStatus)
                {
                    CharacterDownloader.ModifyCharacterElement(ref PlayerManager.player.elements, attrs[i].strModel, string.Empty);
                }
                break;
            }
        }
        // Called after the loop so only the single matched fashion is processed. If no fashion has
        // that quality, nothing changes and an empty array is returned.
        if (needHandleGetFashion != null)
        {
            HandleGetFashion(ref needHandleGetFashion);
        }
        return props;
    }

    /// <summary>
    /// 获取时装的属性
    /// </summary>
    /// <param name="Type"></param>
    /// <returns></returns>
    public static List<Fashion> GetFashionAttr(EFashionType Type)
    {
        // Returns the live list itself, so changes made by a caller change the shared fashion
        // state.
        if (myFashionsData.ContainsKey(Type))
        {
            return myFashionsData[Type];
        }
        return null;
    }

    /// <summary>
    /// 获取时装总的增加的属性
    /// </summary>
    /// <param name="Type"></param>
    public static AffectAttr[] GetFashionAffectAttr(EFashionType Type)
    {
        // Returns the per-type array from the last CalcSingleFashionSumAttr for this type. The key
        // check is made on myFashionsData, not on the array dictionary.
        if (myFashionsData.ContainsKey(Type))
        {
            return myFashionsAffectAttr[Type];
        }
        return null;
    }

    /// <summary>
    /// 读取时装记录信息
    /// </summary>
    private static void LoadFashionRecord()
    {
        // Nothing is restored unless Control reports an existing record. Fashions missing from the
        // record keep the state they already had.
        if (!Control.isHadRecord)
            return;

        string strFashionState = PlayerPrefs.GetString(RecordId.FASHION_STATE);
        if (null == strFashionState || strFashionState == string.Empty)
            return;

        string[] fashionStates = strFashionState.Split('|');
        if (null == fashionStates || fashionStates.Length < 1)
            return;

        foreach (string states in fashionStates)
        {
            if (null == states)
                continue;
            // Records with fewer than three fields are skipped here.
            string[] state = states.Split(',');
            if (null == state || state.Length < 3)
                continue;

            // Any parse failure, including a record with fewer than the five fields read below, is
            // swallowed. Only that record is skipped and the rest still load.
            try
            {
                EFashionType eType = (EFashionType)(int.Parse(state[0]));
                byte btQuality = byte.Parse(state[1]);
                int iLevel = int.Parse(state[2]);
                int iStar = int.Parse(state[3]);
                bool bStatus = int.Parse(state[4]) == 1 ? true : false;
                // A record whose type or quality is not in the loaded data is ignored.
                if (myFashionsData.ContainsKey(eType))
                {
                    List<Fashion> attrs = myFashionsData[eType];
                    for (int i = 0; i < attrs.Count; i++)
                    {
                        if (attrs[i].bQuality == btQuality)
                        {
                            attrs[i].hadGet = true;
                            attrs[i].iLevel = iLevel;
                            attrs[i].iStar = iStar;
                            attrs[i].onStatus = bStatus;
                            // Worn fashions write their model into the player's elements while
                            // loading, so the restored look matches the record.
                            if (attrs[i].onStatus)
                            {
                                CharacterDownloader.ModifyCharacterElement(ref PlayerManager.player.elements, attrs[i].strModel, string.Empty);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// 加载时装的基本信息
    /// </summary>
    static void LoadFashinBaseInfo()
    {
        // If the file is missing, no fashions are loaded and the three type lists stay empty.
        FileIO fileIO = new FileIO("ti_shizhuang.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                // The record count comes first, followed by that many records whose fields must be
                // read in exactly this order to match the file layout.
                int iSize = fileIO.GetShort();
                Debuger.Log("ti_shizhuang = " + iSize);

                for (int i = 0; i < iSize; ++i)
                {
                    Fashion attr = new Fashion();
                    attr.Type = (EFashionType)fileIO.GetByte();

                    attr.bQuality = fileIO.GetByte();
                    attr.strName = fileIO.GetString();
                    // Icon and model are stored as integer ids and turned into names through
                    // Resource.GetResName.
                    attr.strIcon = Resource.GetResName(fileIO.GetInt());
                    attr.strModel = Resource.GetResName(fileIO.GetInt());
                    attr.iLevel = fileIO.GetShort();
                    attr.iStar = fileIO.GetByte();
                    attr.toGetNeed = new UpNeed();
                    attr.toGetNeed.iLevel = fileIO.GetInt();
                    attr.toGetNeed.InitGoods(fileIO.GetString());
                    attr.buyNeed = new UpNeed();
                    attr.buyNeed.InitGoods(fileIO.GetString());
                    attr.InitEqualGoods(fileIO.GetString());
                    attr.strGet = fileIO.GetString();
                    attr.strDes = fileIO.GetString();
                    // Types other than the three pre-created ones are added here. They get no
                    // entry in the attribute dictionaries until CalcSingleFashionSumAttr is run
                    // for them.
                    if (!myFashionsData.ContainsKey(attr.Type))
                    {
                        myFashionsData.Add(attr.Type, new List<Fashion>());
                    }
                    myFashionsData[attr.Type].Add(attr);
                }
            }
            catch (Exception e)
            {
                // A read error stops the remaining records, but the ones read so far stay in the
                // lists. The file is still closed afterwards.
                Debuger.LogError(e.ToString());
            }
            fileIO.Close();
        }
    }

    /// <summary>
    /// 加载时装升级基础数据
    /// </summary>
    static void LoadLevelData()
    {
        // Entries are grouped first by type and then by quality, with one FashionAttr per level in
        // each list. GetFashionLevelAttr searches those lists.
        fashionLevelDatas = new Dictionary<EFashionType, Dictionary<byte, List<FashionAttr>>>();

        FileIO fileIO = new FileIO("ti_shizhuang_dengji.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int iSize = fileIO.GetShort();
                Debuger.Log("ti_shizhuang_dengji = " + iSize);

                for (int i = 0; i < iSize; ++i)
                {
                    EFashionType eType = (EFashionType)fileIO.GetByte();

                    FashionAttr attr = new FashionAttr();
                    attr.bQuality = fileIO.GetByte();
                    attr.iLevel = fileIO.GetShort();
                    attr.iNeedLevel = fileIO.GetInt();

                    attr.upNeed = new UpNeed();
                    attr.upNeed.InitGoods(fileIO.GetString());
                    attr.upLimit = new FashionUpLimit();
                    attr.upLimit.InitConditions(fileIO.GetString());
                    // Each record holds two attribute strings, read in this order; the second is
                    // passed with true.
                    attr.InitAffectAttr(fileIO.GetString(), false);
                    attr.InitAffectAttr(fileIO.GetString(), true);

                    if (!fashionLevelDatas.ContainsKey(eType))
                    {
                        fashionLevelDatas.Add(eType, new Dictionary<byte, List<FashionAttr>>());
                    }
                    if (!fashionLevelDatas[eType].ContainsKey(attr.bQuality))
                    {
                        fashionLevelDatas[eType].Add(attr.bQuality, new List<FashionAttr>());
                    }
                    fashionLevelDatas[eType][attr.bQuality].Add(attr);
                }
            }
            catch (Exception e)
            {
                Debuger.LogError(e.ToString());
            }
            fileIO.Close();
        }
    }

    /// <summary>
    /// 加载时装升星基础数据
    /// </summary>
    static void LoadStarData()
    {
        // Uses the same layout as the level table, but the star is read as a byte into iLevel, and
        // an extra short fills iAffectLevel. GetFashionStarAttr matches against that iLevel.
        fashionStarsDatas = new Dictionary<EFashionType, Dictionary<byte, List<FashionAttr>>>();

        FileIO fileIO = new FileIO("ti_shizhuang_xingdeng.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int iSize = fileIO.GetShort();
                Debuger.Log("ti_shizhuang_xingdeng = " + iSize);

                for (int i = 0; i < iSize; ++i)
                {
                    FashionAttr attr = new FashionAttr();
                    EFashionType eType = (EFashionType)fileIO.GetByte();

                    attr.bQuality = fileIO.GetByte();
                    attr.iLevel = fileIO.GetByte();
                    attr.iNeedLevel = fileIO.GetInt();
                    attr.iAffectLevel = fileIO.GetShort();

                    attr.upNeed = new UpNeed();
                    attr.upNeed.InitGoods(fileIO.GetString());
                    attr.upLimit = new FashionUpLimit();
                    attr.upLimit.InitConditions(fileIO.GetString());
                    attr.InitAffectAttr(fileIO.GetString(), false);
                    attr.InitAffectAttr(fileIO.GetString(), true);

                    if (!fashionStarsDatas.ContainsKey(eType))
                    {
                        fashionStarsDatas.Add(eType, new Dictionary<byte, List<FashionAttr>>());
                    }
                    if (!fashionStarsDatas[eType].ContainsKey(attr.bQuality))
                    {
                        fashionStarsDatas[eType].Add(attr.bQuality, new List<FashionAttr>());
                    }
                    fashionStarsDatas[eType][attr.bQuality].Add(attr);
                }
            }
            catch (Exception e)
            {
                Debuger.LogError(e.ToString());
            }
            fileIO.Close();
        }
    }

    /// <summary>
    /// 获取时装的升级属性
    /// </summary>
    /// <param name="Type"></param>
    /// <param name="Quality">品质</param>
    /// <param name="Level">等级</param>
    /// <returns></returns>
    public static FashionAttr GetFashionLevelAttr(EFashionType Type, byte Quality, int Level)
    {
        // Requires LoadDataFromDat, since the dictionary is null before it. The search is linear
        // for the entry whose iLevel equals Level, and returns null if the type, quality or level
        // is absent.
        if (fashionLevelDatas.ContainsKey(Type))
        {
            Dictionary<byte, List<FashionAttr>> attrs = fashionLevelDatas[Type];
            if (attrs.ContainsKey(Quality))
            {
                List<FashionAttr> attrList = attrs[Quality];
                for (int i = 0; i < attrList.Count; i++)
                {
                    if (attrList[i].iLevel == Level)
                    {
                        return attrList[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取时装的升星属性
    /// </summary>
    /// <param name="Type"></param>
    /// <param name="Quality">品质</param>
    /// <param name="Level">星级</param>
    /// <returns></returns>
    public static FashionAttr GetFashionStarAttr(EFashionType Type, byte Quality, int Level)
    {
        // Like GetFashionLevelAttr but over the star table, where iLevel holds the star.
        if (fashionStarsDatas.ContainsKey(Type))
        {
            Dictionary<byte, List<FashionAttr>> attrs = fashionStarsDatas[Type];
            if (attrs.ContainsKey(Quality))
            {
                List<FashionAttr> attrList = attrs[Quality];
                for (int i = 0; i < attrList.Count; i++)
                {
                    if (attrList[i].iLevel == Level)
                    {
                        return attrList[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 计算增加的萌值
    /// </summary>
    public static void CalcAllFashionSumAttr()
    {
        // The per-type arrays must be rebuilt before SumAllFashionSumAttr, which only reads them.
        CalcSingleFashionSumAttr(EFashionType.ECloth);
        CalcSingleFashionSumAttr(EFashionType.EWeapon);
        CalcSingleFashionSumAttr(EFashionType.EHead);
        SumAllFashionSumAttr();
    }

    /// <summary>
    ///时装属性相加
    /// </summary>
    public static void SumAllFashionSumAttr()
    {
        // Rebuilds both totals from scratch by merging the three per-type arrays. Mode 2 always
        // adds, so head Atk 10 and cloth Atk 5 give Atk 15 even for ESet entries.
        sumAttrList.Clear();
        AffectAttr[] attrs = myFashionsAffectAttr[EFashionType.EHead];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumAttrList,false);
        }
        attrs = myFashionsAffectAttr[EFashionType.ECloth];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumAttrList,false);
        }
        attrs = myFashionsAffectAttr[EFashionType.EWeapon];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumAttrList,false);
        }

        sumRealAttrList.Clear();
        attrs = myFashionsRealAffectAttr[EFashionType.EHead];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumRealAttrList,false);
        }
        attrs = myFashionsRealAffectAttr[EFashionType.ECloth];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumRealAttrList,false);
        }
        attrs = myFashionsRealAffectAttr[EFashionType.EWeapon];
        foreach (AffectAttr attr in attrs)
        {
            AddCurrAffectAttr(2, attr, ref sumRealAttrList,false);
        }
    }

    /// <summary>
    /// 计算单个时装属性总和
    /// </summary>
    /// <param name="Type">类型</param>
    public static void CalcSingleFashionSumAttr(EFashionType Type)
    {
        // Only owned fashions count. EAdd values from all of them add up, but an ESet value
        // overwrites an earlier one only if its fashion is worn. For example, unworn Speed 3 then
        // worn Speed 5 gives 5, while worn 5 then unworn 3 keeps 5.
        List<AffectAttr> attrList = new List<AffectAttr>();
        List<AffectAttr> realAttrList = new List<AffectAttr>();

        List<Fashion> myFashion = myFashionsData[Type];
        for (int i = 0; i < myFashion.Count; i++)
        {
            if (myFashion[i].hadGet)
            {
                for (int j = 0; j < myFashion[i].currAffectAttr.Count; j++)
                {
                    AddCurrAffectAttr(1, myFashion[i].currAffectAttr[j], ref attrList, myFashion[i].onStatus);
                }
                for (int k = 0; k < myFashion[i].currRealAffectAttr.Count; k++)
                {
                    AddCurrAffectAttr(1, myFashion[i].currRealAffectAttr[k], ref realAttrList, myFashion[i].onStatus);
                }
            }
        }

        // Replaces the arrays instead of changing them, so an array a caller got earlier from
        // GetFashionAffectAttr keeps its old values.
        myFashionsAffectAttr[Type] = attrList.ToArray();
        myFashionsRealAffectAttr[Type] = realAttrList.ToArray();
    }
	
	/// <summary>
    /// 叠加当前属性
    /// </summary>
    /// <param name="type">1 表示单类相加，2 表示总值相加</param>
    /// <param name="attr"></param>
    /// <param name="attrList"></param>
    static void AddCurrAffectAttr(byte type, AffectAttr attr, ref List<AffectAttr> attrList,bool status)
    {
        // Matching is by attribute type only, and the first entry found keeps its own affect type.
        // Existing list entries are changed in place.
        foreach (AffectAttr myAttr in attrList)
        {
            if (myAttr.eAttrType == attr.eAttrType)
            {
                // In mode 1, an ESet value from an unworn fashion leaves the existing total
                // untouched, while one from a worn fashion replaces it. Every other case adds.
                if (type == 1 && attr.eAffectType == EAttrAffectType.ESet)
                {
                    if (status)
                    {
                        myAttr.AffectValue = attr.AffectValue;
                    }
                }
                else
                {
                    myAttr.AffectValue += attr.AffectValue;
                }
                return;
            }
        }

        // The first occurrence of an attribute type is stored as a new copy with ":" appended to
        // its label, so later additions change the copy and never the source attribute.
        AffectAttr newAttr = new AffectAttr();
        newAttr.eAffectType = attr.eAffectType;
        newAttr.eAttrType = attr.eAttrType;
        newAttr.strAffectAttr = string.Format("{0}:", attr.strAffectAttr);
        newAttr.AffectValue = attr.AffectValue;
        attrList.Add(newAttr);
    }
}
