/*
 * Holds one fashion item's state and turns table-driven attribute data into display text and
 * upgrade readiness. CalcCurrAttr looks up the current and next level and star rows from
 * FashionManagr, merges their stats into the current lists, records the next costs and limits, and
 * fills the two display dictionaries. CheckNeed then asks each UpNeed and FashionUpLimit to
 * refresh against the player's props. UpNeed, FashionUpLimit and FashionAttr parse '|'-separated,
 * ','-separated config strings. Goods wraps a prop id with masked counts and forwards use, gain
 * and purchase actions to PropsManager and the GUI manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

public class Fashion
{
    public EFashionType Type;
    public string strName;
    public string strModel;
    public string strIcon;
    public Texture2D icon;
    /// <summary>
    /// Owned flag. CalcCurrAttr shows upgrade gains only when it is set. CheckNeed counts the get
    /// cost only when it is clear, and the level and star costs only when it is set.
    /// </summary>
    public bool hadGet;
    public bool onStatus;
    public byte bQuality;

    /// <summary>
    /// Taken from the current star row's iAffectLevel in CalcCurrAttr, and left unchanged when that
    /// row is missing.
    /// </summary>
    public int iStarLimitLevel;
    public int iLevel;
    public int iStar;

    /// <summary>
    /// Maps a display label ("name:") to a formatted value, rebuilt by CalcCurrAttr; values may
    /// carry colour tags for gains.
    /// </summary>
    public Dictionary<string, string> strNextLevelAttr = new Dictionary<string, string>();
    public Dictionary<string, string> strNextStarAttr = new Dictionary<string, string>();
    /// <summary>
    /// Summed per attribute type from the current star row and then the current level row, so each
    /// type appears once.
    /// </summary>
    public List<AffectAttr> currAffectAttr = new List<AffectAttr>();
    public List<AffectAttr> currRealAffectAttr = new List<AffectAttr>();//当前的真实属性加成
    public string strDes;

    public UpNeed toGetNeed;
    public UpNeed buyNeed;
    public UpNeed levelUpNeed;
    public UpNeed starUpNeed;
    public FashionUpLimit levelUpLimit;
    public FashionUpLimit starUpLimit;
    /// <summary>
    /// Set when a next level row exists; when false, levelUpNeed is null.
    /// </summary>
    public bool existLevelUpData;
    public bool existStarUpData;

    /// <summary>
    /// Written only by CheckNeed, and only when the matching need exists, so otherwise they keep
    /// their earlier values.
    /// </summary>
    public bool canLevelUp;
    public bool canStarUp;
    public bool canGet;
    public bool canBuy;

    public string strGet;

    /// <summary>
    /// Filled by InitEqualGoods with at most one entry.
    /// </summary>
    public Goods[] equalGoods;

    /// <summary>
    /// Rebuilds the derived fields from FashionManagr rows for the current type, quality, level and
    /// star. Call it again after any of these change, then call CheckNeed to refresh the flags.
    /// Star stats are merged before level stats, so currAffectAttr lists the star row's types
    /// first.
    /// </summary>
    public void CalcCurrAttr()
    {
        strNextLevelAttr.Clear();
        strNextStarAttr.Clear();

        FashionAttr currLevelAttr = FashionManagr.GetFashionLevelAttr(Type, bQuality, iLevel);
        FashionAttr nextLevelAttr = FashionManagr.GetFashionLevelAttr(Type, bQuality, iLevel + 1);
        FashionAttr currStarAttr = FashionManagr.GetFashionStarAttr(Type, bQuality, iStar);
        FashionAttr nextStarAttr = FashionManagr.GetFashionStarAttr(Type, bQuality, iStar + 1);

        // Gain per attribute type between the current and next rows, already formatted as display
        // text; CalcAttrShow consumes it.
        Dictionary<ComponentEngine.EnumAttrType, string> additionalAttr_level = new Dictionary<ComponentEngine.EnumAttrType, string>();
        Dictionary<ComponentEngine.EnumAttrType, string> additionalAttr_star = new Dictionary<ComponentEngine.EnumAttrType, string>();

        // Cleared before merging because AddCurrAffectAttr adds into existing entries; without
        // this, values would grow on every call.
        currAffectAttr.Clear();
        currRealAffectAttr.Clear();

        // A missing row (null) simply contributes no stats.
        if (currStarAttr != null)
        {
            foreach (AffectAttr attr in currStarAttr.affectAttr)
            {
                AddCurrAffectAttr(attr, ref currAffectAttr);
            }
            foreach (AffectAttr attr in currStarAttr.realAffectAttr)
            {
                AddCurrAffectAttr(attr, ref currRealAffectAttr);
            }

            iStarLimitLevel = currStarAttr.iAffectLevel;
        }
        if (currLevelAttr != null)
        {
            foreach (AffectAttr attr in currLevelAttr.affectAttr)
            {
                AddCurrAffectAttr(attr, ref currAffectAttr);
            }
            foreach (AffectAttr attr in currLevelAttr.realAffectAttr)
            {
                AddCurrAffectAttr(attr, ref currRealAffectAttr);
            }
        }

        if (nextLevelAttr != null)
        {
            existLevelUpData = true;
            levelUpLimit = nextLevelAttr.upLimit;
            levelUpNeed = nextLevelAttr.upNeed;
            // levelUpNeed is the next row's own UpNeed object, so this writes the target level
            // onto that row's cost.
            levelUpNeed.iLevel = nextLevelAttr.iLevel;

            // Both gain calculations dereference the current row, so a next row is expected only
            // where a current row exists.
            CalcUpAttrAdded(ref additionalAttr_level, currLevelAttr.affectAttr, nextLevelAttr.affectAttr);
        }
        else
        {
            // With no next row, the null need makes LoadIcon and CheckNeed skip the level cost;
            // levelUpLimit keeps its previous value.
            levelUpNeed = null;
            existLevelUpData = false;
        }
        if (nextStarAttr != null)
        {
            existStarUpData = true;
            starUpLimit = nextStarAttr.upLimit;
            starUpNeed = nextStarAttr.upNeed;
            starUpNeed.iLevel = nextStarAttr.iLevel;

            CalcUpAttrAdded(ref additionalAttr_star, currStarAttr.affectAttr, nextStarAttr.affectAttr);
        }
        else
        {
            starUpNeed = null;
            existStarUpData = false;
        }

        // Unowned items pass null, so both dictionaries list only current stats without gains.
        // CalcAttrShow removes matched types from the dictionary it receives.
        CalcAttrShow(hadGet ? additionalAttr_level : null, ref strNextLevelAttr);
        CalcAttrShow(hadGet ? additionalAttr_star : null, ref strNextStarAttr);
    }

    /// <summary>
    /// Turns the raw per-type gains from CalcAttrAdded into display strings with
    /// AffectValueToString and adds them to string_added; a null or empty result adds nothing. Add
    /// throws if string_added already holds a type, so it must start empty, as the fresh
    /// dictionaries in CalcCurrAttr do.
    /// </summary>
    private static void CalcUpAttrAdded(ref Dictionary<ComponentEngine.EnumAttrType, string> string_added, AffectAttr[] currAttr, AffectAttr[] nextAttr)
    {
        Dictionary<ComponentEngine.EnumAttrType, int> additionalAttr = CalcAttrAdded(currAttr, nextAttr);
        if (additionalAttr != null && additionalAttr.Count > 0)
        {
            foreach (KeyValuePair<ComponentEngine.EnumAttrType, int> pair in additionalAttr)
            {
                string_added.Add(pair.Key, AffectAttr.AffectValueToString(pair.Key, pair.Value));
            }
        }
    }

    /// <summary>
    /// Computes, per attribute type, the next row's value minus the current row's. Each current
    /// entry claims the first unclaimed next entry of its type. Unmatched current entries count as
    /// negative gains and unclaimed next entries as positive ones. Example: current [Attack 10,
    /// Defense 5] and next [Attack 15, MaxHp 20] give Attack +5, Defense -5, MaxHp +20. With
    /// duplicates, current [Attack 10, Attack 3] and next [Attack 15] give Attack 5 + (-3) = 2.
    /// </summary>
    private static Dictionary<ComponentEngine.EnumAttrType, int> CalcAttrAdded(AffectAttr[] currAttr, AffectAttr[] nextAttr)
    {
        Dictionary<ComponentEngine.EnumAttrType, int> additionalAttr = new Dictionary<ComponentEngine.EnumAttrType, int>();
        // With no next stats there is no gain to show, so null is returned rather than an empty
        // dictionary; the caller checks for both.
        if (nextAttr == null ||nextAttr.Length<=0)
        {
            return null;
        }
        // No current stats: every next stat is a pure gain, summed per type.
        if (currAttr == null)
        {
            if (nextAttr != null)
            {
                foreach (AffectAttr attr in nextAttr)
                {
                    if (additionalAttr.ContainsKey(attr.eAttrType))
                    {
                        int value = additionalAttr[attr.eAttrType];
                        value += attr.AffectValue;
                        additionalAttr[attr.eAttrType] = value;
                    }
                    else
                    {
                        additionalAttr.Add(attr.eAttrType, attr.AffectValue);
                    }
                }
                return additionalAttr;
            }
        }
        else
        {
            bool findSameAttr = false;
            // Indices of next entries already matched, so each next entry pairs with at most one
            // current entry.
            List<int> findedAttrIndex = new List<int>();
            for (int i = 0; i < currAttr.Length; i++)
            {
                findSameAttr = false;
                for (int j = 0; j < nextAttr.Length; j++)
                {
                    if (findedAttrIndex.Contains(j))
                    {
                        continue;
                    }
                    if (currAttr[i].eAttrType == nextAttr[j].eAttrType)
                    {
                        if (additionalAttr.ContainsKey(currAttr[i].eAttrType))
                        {
                            int value = additionalAttr[currAttr[i].eAttrType];
                            value += nextAttr[j].AffectValue - currAttr[i].AffectValue;
                            additionalAttr[currAttr[i].eAttrType] = value;
                        }
                        else
                        {
                            additionalAttr.Add(currAttr[i].eAttrType, nextAttr[j].AffectValue - currAttr[i].AffectValue);
                        }
                        findSameAttr = true;
                        findedAttrIndex.Add(j);
                        // The current entry takes the first unclaimed next entry of its type.
                        break;
                    }
                }

                if (!findSameAttr)
                {
                    // A current stat that found no match counts as removed and gives a negative
                    // gain, added to what its type already has.
                    int removed;
                    additionalAttr.TryGetValue(currAttr[i].eAttrType, out removed);
                    additionalAttr[currAttr[i].eAttrType] = removed - currAttr[i].AffectValue;
                }
            }
            // Next entries that were never claimed are stats that appear only at the next step, so
            // they are added at full value.
            for (int i = 0; i < nextAttr.Length; i++)
            {
                if (findedAttrIndex.Contains(i))
                {
                    continue;
                }

                if (additionalAttr.ContainsKey(nextAttr[i].eAttrType))
                {
                    int value = additionalAttr[nextAttr[i].eAttrType];
                    value += nextAttr[i].AffectValue;
                    additionalAttr[nextAttr[i].eAttrType] = value;
                }
                else
                {
                    additionalAttr.Add(nextAttr[i].eAttrType, nextAttr[i].AffectValue);
                }
            }
        }
        return additionalAttr;
    }

    /// <summary>
    /// Fills attrShows with one entry per current stat, keyed by display name plus a colon. Stats
    /// whose type is in added get an orange "+gain" suffix and are removed from added. Types left
    /// over exist only at the next step and are shown as 0 with a yellow gain. Dictionary.Add
    /// requires each display name to be distinct within one call.
    /// </summary>
    private void CalcAttrShow(Dictionary<ComponentEngine.EnumAttrType, string> added, ref Dictionary<string, string> attrShows)
    {
        // With no current stats nothing is shown, even when gains exist.
        if (currAffectAttr == null || currAffectAttr.Count < 1)
        {
            return;
        }

        if (added == null || added.Count < 1)
        {
            //show attr
            for (int index = 0; index < currAffectAttr.Count; index++)
            {
                string attrName = GetAttrName(currAffectAttr[index].eAttrType);

                attrShows.Add(string.Format("{0}:", attrName), string.Format("{0}", currAffectAttr[index].strAffectValue));
            }
            return;
        }
        //show attr
        for (int index = 0; index < currAffectAttr.Count; index++)
        {
            ComponentEngine.EnumAttrType type = currAffectAttr[index].eAttrType;
            string attrName = GetAttrName(type);
            
            if (added.ContainsKey(type))
            {
                attrShows.Add(string.Format("{0}:", attrName), string.Format("{0}<color=orange>+{1}</color>", currAffectAttr[index].strAffectValue, added[type]));

                added.Remove(type);
            }
            else
            {
                attrShows.Add(string.Format("{0}:", attrName), string.Format("{0}", currAffectAttr[index].strAffectValue));
            }
        }
        // Example: the current list has only Attack 10, and added holds Attack "5" and Dodge "2%".
        // Attack shows "10" plus orange "+5", and Dodge is left here to show as "0" plus yellow
        // "+2%".
        if (added.Count > 0)
        {
            foreach (KeyValuePair<ComponentEngine.EnumAttrType, string> pair in added)
            {
                string attrName = GetAttrName(pair.Key);
                attrShows.Add(string.Format("{0}:", attrName), string.Format("0<color=yellow>+{0}</color>", pair.Value));
            }
        }
    }

    /// <summary>
    /// Maps an attribute type to its Chinese display label. The current and maximum variants of HP
    /// and of energy share one label, and unlisted types give an empty string.
    /// </summary>
    public static string GetAttrName(ComponentEngine.EnumAttrType type)
    {
        switch (type)
        {
            case ComponentEngine.EnumAttrType.iCurrHp:
                return "生命";
            case ComponentEngine.EnumAttrType.iCurEnergy:
                return "能量";
            case ComponentEngine.EnumAttrType.iMaxEnergy:
                return "能量";
            case ComponentEngine.EnumAttrType.iMaxHp:
                return "生命";
            case ComponentEngine.EnumAttrType.iAttack:
                return "攻击";
            case ComponentEngine.EnumAttrType.iDefense:
                return "防御";
            case ComponentEngine.EnumAttrType.iPoFang:
                return "破防";
            case ComponentEngine.EnumAttrType.iCrit:
                return "暴击率";
            case ComponentEngine.EnumAttrType.iTenacity:
                return "韧性";
            case ComponentEngine.EnumAttrType.iHit:
                return "命中";
            case ComponentEngine.EnumAttrType.iDodge:
                return "闪避";
            case ComponentEngine.EnumAttrType.fRecoveryHp:
                return "生命恢复";
            case ComponentEngine.EnumAttrType.fRecEnergy:
                return "能量恢复";
            case ComponentEngine.EnumAttrType.fAttackRecEnergy:
                return "攻击聚能";
            case ComponentEngine.EnumAttrType.fMoveSpeed:
                return "移动速度";
            case ComponentEngine.EnumAttrType.fAttackInterval:
                return "攻击频率";
            case ComponentEngine.EnumAttrType.fAttackRecHp:
                return "攻击吸血";
            case ComponentEngine.EnumAttrType.fCritHurtRate:
                return "暴击伤害";
            case ComponentEngine.EnumAttrType.fHarmAddRate:
                return "伤害加成";
            case ComponentEngine.EnumAttrType.fHarmRedRate:
                return "伤害减免";
            case ComponentEngine.EnumAttrType.fReduceSkillCold:
                return "技能冷却减";
            case ComponentEngine.EnumAttrType.fZeroSkillCold:
                return "技能无冷却率";
            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Adds attr's value to the list entry of the same type, or appends a copy when there is none.
    /// Copying leaves the config row's AffectAttr objects unchanged when later values are summed
    /// into the list entry. The += goes through the AffectValue setter, so strAffectValue is
    /// refreshed to the new sum.
    /// </summary>
    private void AddCurrAffectAttr(AffectAttr attr, ref List<AffectAttr> attrList)
    {
        foreach (var att in attrList)
        {
            if (att.eAttrType == attr.eAttrType)
            {
                att.AffectValue += attr.AffectValue;
                return;
            }
        }
        AffectAttr newAttr = new AffectAttr();
        newAttr.eAffectType = attr.eAffectType;
        // The type must be set before AffectValue, because the setter formats strAffectValue by
        // type.
        newAttr.eAttrType = attr.eAttrType;
        newAttr.strAffectAttr = attr.strAffectAttr;
        newAttr.AffectValue = attr.AffectValue;
        attrList.Add(newAttr);
    }

    /// <summary>
    /// Loads the item icon at 60x60, or releases it when free is set, then does the same for each
    /// cost that exists. Freeing releases through Resource only when an icon was loaded, and it
    /// does not clear the icon field.
    /// </summary>
    public void LoadIcon(bool free = false)
    {
        if (free)
        {
            if (icon != null)
            {
                Resource.FreeIcon(strIcon);
            }
        }
        else
        {
            icon = Resource.GetIcon(strIcon, 60, 60);
        }

        if (toGetNeed != null)
        {
            toGetNeed.LoadIcon(free);
        }
        if(buyNeed !=null)
        {
            buyNeed.LoadIcon(free);
        }
        if (levelUpNeed != null)
        {
            levelUpNeed.LoadIcon(free);
        }
        if (starUpNeed != null)
        {
            starUpNeed.LoadIcon(free);
        }
    }

    /// <summary>
    /// Refreshes each cost and returns how many actions are possible now, from 0 to 3. Getting
    /// counts only while unowned, and levelling and starring only while owned; buying never counts.
    /// Costs that don't count are still checked so their count text stays current. The two limits
    /// are refreshed but affect neither the count nor the flags.
    /// </summary>
    public int CheckNeed()
    {
        int canBeautifyCount = 0;

        if (toGetNeed != null)
        {
            if (!hadGet)
            {
                canGet = toGetNeed.Check();
                canBeautifyCount += (canGet ? 1 : 0);
            }
            else
            {
                toGetNeed.Check();
            }
        }
        if (buyNeed != null)
        {
            canBuy = buyNeed.Check();
        }
        if (levelUpNeed != null)
        {
            if (hadGet)
            {
                canLevelUp = levelUpNeed.Check();
                canBeautifyCount += (canLevelUp ? 1 : 0);
            }
            else
            {
                levelUpNeed.Check();
            }
        }
        if (starUpNeed != null)
        {
            if (hadGet)
            {
                canStarUp = starUpNeed.Check();
                canBeautifyCount += (canStarUp ? 1 : 0);
            }
            else
            {
                starUpNeed.Check();
            }
        }

        if (starUpLimit != null)
        {
            starUpLimit.Check();
        }
        if (levelUpLimit != null)
        {
            levelUpLimit.Check();
        }

        return canBeautifyCount;
    }

    /// <summary>
    /// Parses a "propId,count|propId,count" string into equalGoods; null or "-1" leaves equalGoods
    /// unchanged. Entries with a non-positive id or unparsable numbers are skipped. The loop stops
    /// at the first valid entry, so equalGoods holds at most one good, or none. A missing count
    /// leaves NeedCount at 0. Example: "0,5|1001,3|1002,1" yields one good with id 1001 and count
    /// 3.
    /// </summary>
    public void InitEqualGoods(string str_good)
    {
        if (str_good == null || str_good == "-1")
        {
            return;
        }
        string[] goods = str_good.Split('|');
        if (goods == null || goods.Length < 1)
        {
            return;
        }
        List<Goods> list = new List<Goods>();
        for (int index = 0; index < goods.Length; index++)
        {
            string[] good = goods[index].Split(',');
            if (good == null || good.Length < 1)
            {
                continue;
            }
            try
            {
                int iProId = int.Parse(good[0]);
                if (iProId <= 0)
                {
                    continue;
                }

                Goods newGood = new Goods();

                newGood.iPropId = iProId;
                if (newGood.iPropId <= 0)
                {
                    continue;
                }

                if (good.Length > 1)
                {
                    newGood.NeedCount = int.Parse(good[1]);
                }

                // Fills in the name, icon name and other base data for the id through the ref
                // parameter.
                PropsManager.GetPropBaseInfo(ref newGood);

                list.Add(newGood);
                break;
            }
            catch (Exception)
            {
            }
        }

        equalGoods = list.ToArray();
        list.Clear();
        list = null;
    }

    /// <summary>
    /// Grants every equal good through Goods.HandleGetGoods and returns what was received, or null
    /// when there are no equal goods. When a grant reports extra rewards, those replace its
    /// returned prop in the list; otherwise the returned prop is kept.
    /// </summary>
    public Props[] HandleGetEqualGoods()
    {
        if (equalGoods == null || equalGoods.Length < 1)
        {
            return null;
        }
        Props[] extra = null;//额外奖励,如:金币,元宝,绑定元宝

        List<Props> gotList = new List<Props>();
        for (int index = 0; index < equalGoods.Length; index++)
        {
            // Reset for each good so that extras from one grant are not applied to the next.
            extra = null;
            gotList.Add(equalGoods[index].HandleGetGoods(ref extra));
            if (extra != null && extra.Length > 0)
            {
                gotList.RemoveAt(gotList.Count - 1);
                for (int i = 0; i < extra.Length; i++)
                {
                    gotList.Add(extra[i]);
                }
            }
        }
        return gotList.ToArray();
    }
}

/// <summary>
/// One cost: a single Goods requirement plus a target level. When goods is null, Check returns
/// false and LoadIcon and HandleUseGoods do nothing.
/// </summary>
public class UpNeed
{
    public int iLevel;
    public Goods goods;

    public bool isSystemOpen;

    public void LoadIcon(bool free = false)
    {
        if (goods == null)
        {
            return;
        }
        goods.LoadIcon(free);
    }

    public bool Check()
    {
        if (goods == null)
        {
            return false;
        }

        return goods.Check();
    }

    public void HandleUseGoods()
    {
        if (goods == null)
        {
            return;
        }
        PropsManager.HandleUseProps(goods.iPropId, goods.NeedCount);
    }

    /// <summary>
    /// Reads the first valid "propId,count" entry of a '|'-separated list into goods, using the
    /// same rules as Fashion.InitEqualGoods. goods is replaced before the count is parsed. A bad
    /// count therefore leaves a Goods with that id and NeedCount 0, and the loop moves on to the
    /// next entry, which may replace it.
    /// </summary>
    public void InitGoods(string str_good)
    {
        if (str_good == null || str_good == "-1")
        {
            return;
        }
        string[] goods = str_good.Split('|');
        if (goods == null || goods.Length < 1)
        {
            return;
        }
        for (int index = 0; index < goods.Length; index++)
        {
            string[] good = goods[index].Split(',');
            if (good == null || good.Length < 1)
            {
                continue;
            }
            try
            {
                int iProId = int.Parse(good[0]);
                if (iProId <= 0)
                {
                    continue;
                }

                this.goods = new Goods();

                this.goods.iPropId = iProId;

                if (good.Length > 1)
                {
                    this.goods.NeedCount = int.Parse(good[1]);
                }

                PropsManager.GetPropBaseInfo(ref this.goods);
                break;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Dereferences goods without checking it, so InitGoods must have found an entry first.
    /// </summary>
    public void HandleToGetGoods(int gui_id)
    {
        PropsManager.HandleToGetProps(goods.iPropId, gui_id);
    }
}

/// <summary>
/// Prerequisite fashion states for an upgrade, parsed from config and re-evaluated by Check.
/// </summary>
public class FashionUpLimit
{
    /// <summary>
    /// 限制条件是否满足
    /// </summary>
    public bool isMeetConditions;
    /// <summary>
    /// Filled by FashionManagr.IsHadFashion during Check, and empty when all conditions hold.
    /// </summary>
    public string strNotMeetConditions;
    /// <summary>
    /// 必须达到的时装状态
    /// </summary>
    public FashionState[] fashionState;

    /// <summary>
    /// Parses "type,quality,star,level" entries separated by '|'; entries with fewer than four
    /// fields are skipped. The number parsing has no try, so a malformed value throws out of this
    /// method and leaves fashionState unset. Null, empty or "-1" leaves no conditions.
    /// </summary>
    public void InitConditions(string str_condition)
    {
        if (str_condition == null || str_condition == string.Empty || str_condition == "-1")
        {
            return;
        }
        string[] conditions = str_condition.Split('|');
        if (conditions == null || conditions.Length < 1)
        {
            return;
        }
        List<FashionState> list = new List<FashionState>();
        foreach (string condition in conditions)
        {
            string[] attr_condition = condition.Split(',');
            if (attr_condition == null || attr_condition.Length < 4)
            {
                continue;
            }

            FashionState fashion_state = new FashionState();
            fashion_state.Type = (EFashionType)int.Parse(attr_condition[0]);
            fashion_state.bQuality = byte.Parse(attr_condition[1]);
            fashion_state.iStar = int.Parse(attr_condition[2]);
            fashion_state.iLevel = int.Parse(attr_condition[3]);

            list.Add(fashion_state);
        }
        fashionState = list.ToArray();
    }

    /// <summary>
    /// Sets isMeetConditions to true when there are no conditions. Otherwise it is true only if
    /// IsHadFashion appended nothing to strNotMeetConditions for any state. With no conditions,
    /// strNotMeetConditions keeps its earlier text.
    /// </summary>
    public void Check()
    {
        if (fashionState == null || fashionState.Length < 1)
        {
            isMeetConditions = true;
            return;
        }

        strNotMeetConditions = string.Empty;
        for (int i = 0; i < fashionState.Length; i++)
        {
            FashionManagr.IsHadFashion(ref strNotMeetConditions, fashionState[i].Type, fashionState[i].bQuality, fashionState[i].iStar, fashionState[i].iLevel);
        }
        isMeetConditions = strNotMeetConditions == string.Empty;
    }
}

public class FashionState
{
    public EFashionType Type;
    public byte bQuality;
    public int iLevel;
    public int iStar;
}

/// <summary>
/// A prop requirement or reward: an id, display data and masked counts, checked against the
/// player's holdings.
/// </summary>
public class Goods
{
    public int iPropId;
    public string strName;
    public string strIcon;
    private int iNeedCount;

    private int iHadCount;
    public Texture2D icon;
    public short bQuality;
    public string strCount;
    public string strDes;

    public bool isOrigionSystemOpen;

    public int iLimitTime;//持续时间，0表示无限
    /// <summary>
    /// RandomIntValue must be picked before NeedCount and HadCount are set, because the setters XOR
    /// with it. Example: with the key still 0, setting NeedCount = 0 stores 0, and a later read
    /// with key R would return R instead of 0. Random.Range with int bounds excludes the maximum,
    /// so the key lies between 1 and Int32.MaxValue - 1.
    /// </summary>
    public Goods()
    {
        RandomIntValue = UnityEngine.Random.Range(1, Int32.MaxValue);
        NeedCount = 0;
        HadCount = 0;
    }
    protected int RandomIntValue;
    /// <summary>
    /// The backing fields hold the value XOR RandomIntValue, never the plain count, and reads XOR
    /// again to recover it. Example with key 6: setting 5 stores 3, and reading gives 3 ^ 6 = 5.
    /// </summary>
    public int NeedCount
    {
        get { return iNeedCount ^ RandomIntValue; }
        set { iNeedCount = value ^ RandomIntValue; }
    }
    public int HadCount
    {
        get { return iHadCount ^ RandomIntValue; }
        set { iHadCount = value ^ RandomIntValue; }
    }

    /// <summary>
    /// Ids from 11 to 999 return false without updating the counts. Otherwise HadCount is refreshed
    /// from PropsManager. strCount then shows "had/need" for ids above 1000 and only the need for
    /// the rest, green when HadCount &gt;= NeedCount and red otherwise. Example: id 2001 with 3
    /// held and 5 needed gives a red "3/5" and false.
    /// </summary>
    public bool Check()
    {
        if (iPropId > 10 && iPropId < 1000)
        {
            return false;
        }
        HadCount = PropsManager.GetPropsCount(iPropId);
        bool isEnough = HadCount >= NeedCount;

        if (iPropId > 1000)
        {//物品当前拥有个数/需求个数
            strCount = string.Format("<color={0}>{1}</color>/{2}", isEnough ? "green" : "red", HadCount, NeedCount);
        }
        else
        {//货币只显示需求数量
            strCount = string.Format("<color={0}>{1}</color>", isEnough ? "green" : "red", NeedCount);
        }
        return isEnough;
    }
    /// <summary>
    /// Ids below 10, negatives included, use a built-in economy icon indexed by the absolute id and
    /// clamped to the table; other ids load the 60x60 icon by name. Freeing skips negative ids,
    /// releases only a loaded icon, and does not clear the field.
    /// </summary>
    public void LoadIcon(bool free = false)
    {
        if (free)
        {
            if (iPropId < 0)
            {//负数,经济icon
                return;
            }

            if (icon != null)
            {
                Resource.FreeIcon(strIcon);
            }
        }
        else
        {
            if (iPropId < 10)
            {
                int id = Mathf.Abs(iPropId);
                id = Mathf.Clamp(id, 0, CommonTexture2.EconomicIcon.Length - 1);
                icon = CommonTexture2.EconomicIcon[id];
            }
            else
            {
                icon = Resource.GetIcon(strIcon, 60, 60);
            }
        }
    }
    /// <summary>
    /// Grants NeedCount times count of this prop; PropsManager may fill extra with rewards that
    /// replace it.
    /// </summary>
    public Props HandleGetGoods(ref Props[] extra,int count = 1,bool showTips = false)
    {
        return PropsManager.HandleGetProps(ref extra, iPropId,NeedCount*count,showTips);
    }

    public void HandleTryGoods(ref bool use_fashion)
    {
        PropsManager.HandlTryUseProps(iPropId, ref use_fashion);
    }

    /// <summary>
    /// Ids below 6 show a short focused tip whose callback, OpenGUI, takes the player to the store.
    /// Other ids only show a two-second "not enough" tip with the item name.
    /// </summary>
    public void GotoBuy()
    {
        if(iPropId<6)
        {
            Control.guiManager.OpenGUI(new FocusTipsInfoGUI(0.5f,string.Format("需求{0}不足,自动前往购买!",ConsumeName(iPropId)),false, OpenGUI));
        }
        else
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f,string.Format("需求{0}不足!",strName), false,null));
        }
    }

    /// <summary>
    /// Picks the currency label from the iPropId field; unlisted ids give an empty string.
    /// </summary>
    string ConsumeName(int type)
    {
        switch(iPropId)
        {
            case 1:
                return "元宝";
            case 2:
                return "铜钱";
            case 4:
                return "世界BOSS币";
            case 5:
                return "竞技币";
            default:
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// For ids 1 and 2, opens the store on the matching tab, or switches the tab if a store is
    /// already open; ids 4 and 5 do nothing here.
    /// </summary>
    void OpenGUI()
    {
        StoreGUI store = (StoreGUI)Control.guiManager.FindGUI(GUIDef.GUI_StoreGUI);
        switch (iPropId)
        {
            case 1:
                if(store ==null)
                {
                    Control.guiManager.OpenGUI(new StoreGUI(EStoreType.EIngot));
                }
                else
                {
                    store.SetShowTab(EStoreType.EIngot);
                }
                break;
            case 2:
                if (store == null)
                {
                    Control.guiManager.OpenGUI(new StoreGUI(EStoreType.ECoins));
                }
                else
                {
                    store.SetShowTab(EStoreType.ECoins);
                }
                break;
            case 5:
                break;
            case 4:
                break;
        }
    }
}

public class AffectAttr
{
    public ComponentEngine.EnumAttrType eAttrType;
    public EAttrAffectType eAffectType;
    public string strAffectAttr;
    private int iAffectValue;
    public string strAffectValue;

    /// <summary>
    /// Setting the value also rebuilds strAffectValue from eAttrType, so the type must be set
    /// first; changing the type later does not refresh the text.
    /// </summary>
    public int AffectValue
    {
        get { return iAffectValue; }
        set
        {
            iAffectValue = value;
            strAffectValue = AffectValueToString(eAttrType, iAffectValue);
        }
    }

    /// <summary>
    /// Formats a raw stat for display. Percent types show value x 0.1 rounded to a whole percent,
    /// e.g. 123 gives "12%". Move speed shows value x 0.001, e.g. 1500 gives "1.5". All other types
    /// show the plain integer.
    /// </summary>
    public static string AffectValueToString(ComponentEngine.EnumAttrType type, int value)
    {
        switch (type)
        {
            case ComponentEngine.EnumAttrType.iDefense:
            case ComponentEngine.EnumAttrType.iCrit:
            case ComponentEngine.EnumAttrType.iHit:
            case ComponentEngine.EnumAttrType.iDodge:
            case ComponentEngine.EnumAttrType.fRecoveryHp:
            case ComponentEngine.EnumAttrType.fCritHurtRate:
            case ComponentEngine.EnumAttrType.fHarmAddRate:
            case ComponentEngine.EnumAttrType.fHarmRedRate:
            case ComponentEngine.EnumAttrType.fReduceSkillCold:
            case ComponentEngine.EnumAttrType.fZeroSkillCold:
                {
                    return string.Format("{0:f0}%", value * 0.1f);
                }
            case ComponentEngine.EnumAttrType.fMoveSpeed:
                {
                    return (value*0.001f).ToString();
                }
            default:
                return value.ToString();
        }
    }
}

/// <summary>
/// 时装属性,（注意所有等级:首次获得时装默认0级,0星）
/// </summary>
public class FashionAttr : System.IComparable
{
    /// <summary>
    /// 时装品质
    /// </summary>
    public byte bQuality;
    /// <summary>
    /// 时装等级
    /// </summary>
    public int iLevel;
    /// <summary>
    /// 加升能等级
    /// </summary>
    public int iAffectLevel;
    /// <summary>
    /// 升下一等级(星)需要的等级(星)
    /// </summary>
    public int iNeedLevel;
    /// <summary>
    /// 对应等级/星的属性
    /// </summary>
    public AffectAttr[] affectAttr;
    /// <summary>
    /// 加增实战属性
    /// </summary>
    public AffectAttr[] realAffectAttr;
    /// <summary>
    /// 需要升级材料
    /// </summary>
    public UpNeed upNeed;
    /// <summary>
    /// 时装升级限制条件
    /// </summary>
    public FashionUpLimit upLimit;

    /// <summary>
    /// Parses "attrType,value,affectType" triples separated by '|', into realAffectAttr when
    /// realAttr is set and into affectAttr otherwise. Entries with fewer than three fields or bad
    /// numbers are skipped. A null string leaves both arrays unchanged.
    /// </summary>
    public void InitAffectAttr(string str_attr, bool realAttr)
    {
        if (str_attr == null)
        {
            return;
        }
        string[] attrs = str_attr.Split('|');
        if (attrs == null || attrs.Length < 1)
        {
            return;
        }
        List<AffectAttr> list = new List<AffectAttr>();
        for (int index = 0; index < attrs.Length; index++)
        {
            string[] attr = attrs[index].Split(',');
            if (attr == null || attr.Length < 3)
            {
                continue;
            }
            try
            {
                AffectAttr addAttr = new AffectAttr();
                // The type is set before the value so the setter formats strAffectValue for the
                // right type.
                addAttr.eAttrType = (ComponentEngine.EnumAttrType)int.Parse(attr[0]);
                addAttr.AffectValue = int.Parse(attr[1]);
                addAttr.eAffectType = (EAttrAffectType)int.Parse(attr[2]);
                
                addAttr.strAffectAttr = Fashion.GetAttrName(addAttr.eAttrType);

                list.Add(addAttr);
            }
            catch (Exception)
            {
            }
        }

        if (realAttr)
        {
            realAffectAttr = list.ToArray();
        }
        else
        {
            affectAttr = list.ToArray();
        }

        list.Clear();
    }

    /// <summary>
    /// Sorts higher quality first and, within one quality, higher level first; e.g. (quality 2,
    /// level 1) sorts before (quality 1, level 5). Objects that are not FashionAttr compare as
    /// equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is FashionAttr)
        {
            FashionAttr another = (FashionAttr)obj;
            if (bQuality == another.bQuality)
            {
                return another.iLevel.CompareTo(iLevel);
            }
            return another.bQuality.CompareTo(bQuality);
        }
        return 0;
    }
}
