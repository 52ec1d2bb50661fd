/*
 * Builds the store catalog from binary tables, restores from PlayerPrefs how often each item was
 * bought, and runs purchases. LoadAllStoreDataFromDat reads the saved counts first, then the item
 * table grouped by type, then the display table. It then builds the tab list and finally loads the
 * time-limited gifts, which look items up by id and so need the catalog in place. The other
 * methods work on these static collections and assume that load has run. StartBuyStore either
 * hands a consume type 0 item to DeviceInterface.Pay or deducts in-game currency and completes at
 * once. FinishBuyStore grants goods, raises the buy count, runs the stored callback once and drops
 * sold-out time-limited gifts. SaveHadStore writes the counts back.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public class StoreManager
{
    public const int START_SKILL_INDEX = 1;
    public const int MAX_SKILL_COUNT = 2;
    public const int MAX_BATTLE_PET = 3;
    public const int SLIDE_ATTR_COUNT = 4;

    public const byte TAB_LIBAO = 0;
    public const byte TAB_YUANBAO = 1;
    public const byte TAB_TONGQIAN = 2;
    public const byte TAB_SUIPIAN = 3;
    /// <summary>
    /// Id of the item kept as vipStoreData; it has to be set before LoadAllStoreDataFromDat runs to
    /// take effect.
    /// </summary>
    public static int VIP_GIFT;
    public static StoreData vipStoreData;
    /// <summary>
    /// Items grouped by the bigType read from the item table, in file order within each list.
    /// </summary>
    static Dictionary<EStoreType, List<StoreData>> allStoreData;
    /// <summary>
    /// Outline type and name position per store type from ti_shangcheng_peizhi.dat; a later row for
    /// the same type replaces an earlier one.
    /// </summary>
    static Dictionary<EStoreType, StoreShow> storeShowInfo;
    public static List<TimeLimitGift> timeLimitGift;
    /// <summary>
    /// Types that have at least one item, in the fixed order gift, ingot, coins, debris.
    /// </summary>
    static List<EStoreType> showTabs;
    public static List<EStoreType> ShowTabs
    {
        get { return showTabs; }
    }
    /// <summary>
    /// Set when a consume type 0 purchase starts, and read again by FinishBuyStore for the
    /// completed-payment statistic.
    /// </summary>
    public static string CurrOrderId;
    /// <summary>
    /// Callback for the purchase in progress; FinishBuyStore calls it once and then clears it.
    /// </summary>
    public static FinishBuy succeededBuy;
    /// <summary>
    /// Id of the item last handed to DeviceInterface.Pay.
    /// </summary>
    public static int CurrBuyStoreId;

    public delegate void FinishBuy(StoreData store);


    public static void GetShowInfo(EStoreType type, ref byte outlineType, ref byte nameflag)
    {
        // When the type has no row, the ref arguments stay as the caller passed them, so callers
        // should pass defaults.
        if (storeShowInfo.ContainsKey(type))
        {
            outlineType = storeShowInfo[type].bOutlineType;
            nameflag = storeShowInfo[type].bNamePos;
        }
    }

    /// <summary>
    /// 获取对应Id商品已购买次数.
    /// </summary>
    /// <returns>对应Id商品已购买次数.</returns>
    /// <param name="id">对应Id.</param>
    public static int GetStoreCurrBuyTime(int id)
    {
        // Scans all groups in turn; the first item with this id wins, and an unknown id reads as 0
        // purchases.
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            foreach (StoreData data in kv.Value)
            {
                if (data.iGuid == id)
                {
                    return data.iHadBuyTime;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// 获取对应Id商品.
    /// </summary>
    /// <returns>对应Id商品.</returns>
    /// <param name="id">对应的ID.</param>
    public static StoreData GetStoreById(int id)
    {
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            foreach (StoreData data in kv.Value)
            {
                if (data.iGuid == id)
                {
                    return data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取对应类型商品列表
    /// </summary>
    /// <returns>对应类型商品列表.</returns>
    /// <param name="type">对应类型.</param>
    public static List<StoreData> GetStoreListByType(EStoreType type)
    {
        // Returns null, not an empty list, for a type with no items.
        if (allStoreData.ContainsKey(type))
        {
            return allStoreData[type];
        }
        return null;
    }

    /// <summary>
    /// 保存已经购买的商品信息. 120, s|57,2|43,169
    /// <para>商品ID,购买次数|商品ID,购买次数...</para>
    /// </summary>
    public static void SaveHadStore()
    {
        // Nothing is written when the catalog is empty or not loaded, so the previous saved string
        // stays.
        if (allStoreData == null || allStoreData.Count < 1)
        {
            return;
        }
        string sResult = string.Empty;
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            foreach (StoreData data in kv.Value)
            {
                // Only bought items are saved. Items 12 bought once and 30 bought four times give
                // "12,1|30,4", and if nothing was bought an empty string is stored.
                if (data.iHadBuyTime > 0)
                {
                    if (sResult != string.Empty)
                    {
                        sResult += "|";
                    }
                    sResult += string.Format("{0},{1}", data.iGuid, data.iHadBuyTime);
                }
            }
        }
        // LoadAllStoreDataFromDat reads this key back to restore the counts.
        PlayerPrefs.SetString(RecordId.STORE_STATE, sResult);
    }

    public static void LoadAllStoreDataFromDat()
    {
        // 防止切换账号购买状态是上个账号的状态，
        // 当切换账号时调用StoreManager.Reset()、StoreManager.LoadAllStoreDataFromDat()重新加载
        List<HadStore> hadStores = new List<HadStore>();
        if (Control.isHadRecord)   // 有保存记录时读取商品信息
        {
            string sStoreInfo = PlayerPrefs.GetString(RecordId.STORE_STATE);
            if (sStoreInfo != null)
            {
                // An empty saved string splits into one empty entry, which the length check below
                // drops.
                string[] sAllData = sStoreInfo.Split('|');
                if (sAllData != null || sAllData.Length >= 1)
                {
                    foreach (string sData in sAllData)
                    {
                        if (sData == null)
                        {
                            continue;
                        }
                        string[] sStore = sData.Split(',');
                        // An entry needs at least an id and a count; extra comma parts are
                        // ignored.
                        if (sStore == null || sStore.Length < 2)
                        {
                            continue;
                        }
                        // A part that is not an integer makes int.Parse throw, and that entry is
                        // skipped without a log.
                        try
                        {
                            HadStore store = new HadStore();
                            store.iStoreId = int.Parse(sStore[0]);
                            store.iBuyTime = int.Parse(sStore[1]);
                            hadStores.Add(store);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        FileIO fileIO = new FileIO("ti_shangcheng_wupin.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int iCount = fileIO.GetShort();
                // Both collections are created anew on each load, so a reload does not add tabs or
                // items twice.
                showTabs = new List<EStoreType>();
                allStoreData = new Dictionary<EStoreType, List<StoreData>>();
                Debuger.Log("ti_shangcheng_wupin = " + iCount);
                for (int i = 0; i < iCount; i++)
                {
                    StoreData storeData = new StoreData();
                    storeData.iGuid = fileIO.GetInt();
                    storeData.strName = fileIO.GetString();
                    storeData.strIcon = Resource.GetResName(fileIO.GetInt());
                    storeData.strBigIcon = Resource.GetResName(fileIO.GetInt());
                    // Every read advances the same reader, so these reads must follow the file's
                    // column layout in this order.
                    storeData.bigType = (EStoreType)fileIO.GetByte();
                    storeData.bSmallType = fileIO.GetByte();
                    storeData.bQuality = fileIO.GetByte();
                    storeData.iCurrStack = fileIO.GetInt();
                    storeData.InitGoods(fileIO.GetString());
                    storeData.InitGoods(fileIO.GetString(), true);
                    storeData.InitTryGoods(fileIO.GetString());  // 用于二次购买数量填充
                    storeData.bConsumeType = fileIO.GetByte();
                    storeData.OriginalPrice = fileIO.GetFloat();
                    storeData.PrefPrice = fileIO.GetFloat();
                    // -1 in this column means no buy limit, and the checks in LoadTimeLimitData
                    // and FinishBuyStore treat it that way.
                    storeData.iMaxBuyTime = (int)fileIO.GetShort();
                    storeData.strDes = fileIO.GetString();
                    if (storeData.iGuid == VIP_GIFT)
                    {
                        vipStoreData = storeData;
                    }
                    // 有保存商品数据时，遍历Stores，找出是否有保存过
                    for (int n = 0; n < hadStores.Count; n++)
                    {
                        // The first saved entry with this item's id supplies its count; an item
                        // with no saved entry keeps its default.
                        if (hadStores[n].iStoreId == storeData.iGuid)
                        {
                            storeData.iHadBuyTime = hadStores[n].iBuyTime;
                            break;
                        }
                    }
                    // A group is created on first use, so only types that appear in the file get a
                    // list.
                    if (!allStoreData.ContainsKey(storeData.bigType))
                    {
                        allStoreData.Add(storeData.bigType, new List<StoreData>());
                    }
                    allStoreData[storeData.bigType].Add(storeData);
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();

            // The display table is read only when the item table exists, since this whole block
            // sits inside that check.
            fileIO = new FileIO("ti_shangcheng_peizhi.dat", true);
            if (fileIO.CheckFile())
            {
                try
                {
                    int iCount = fileIO.GetShort();
                    storeShowInfo = new Dictionary<EStoreType, StoreShow>();
                    Debuger.Log("ti_shangcheng_peizhi = " + iCount);
                    for (int i = 0; i < iCount; i++)
                    {
                        StoreShow showInfo = new StoreShow();
                        // The file stores the type one higher than the enum, so byte 1 becomes
                        // enum value 0.
                        showInfo.Type = (EStoreType)(fileIO.GetByte() - 1);
                        showInfo.bOutlineType = fileIO.GetByte();
                        showInfo.bNamePos = fileIO.GetByte();
                        if (!storeShowInfo.ContainsKey(showInfo.Type))
                        {
                            storeShowInfo.Add(showInfo.Type, showInfo);
                        }
                        // Because this assignment follows the add, the last row for a type wins.
                        storeShowInfo[showInfo.Type] = showInfo;
                    }
                }
                catch (Exception e)
                {
                    Debuger.Log(e.ToString());
                }
            }
            fileIO.Close();

            // Tab order is fixed here, not taken from the file, and a type with no items gets no
            // tab.
            if (allStoreData.ContainsKey(EStoreType.EGift))
            {
                showTabs.Add(EStoreType.EGift);
            }
            if (allStoreData.ContainsKey(EStoreType.EIngot))
            {
                showTabs.Add(EStoreType.EIngot);
            }
            if (allStoreData.ContainsKey(EStoreType.ECoins))
            {
                showTabs.Add(EStoreType.ECoins);
            }
            if (allStoreData.ContainsKey(EStoreType.EDebris))
            {
                showTabs.Add(EStoreType.EDebris);
            }
        }

        // The time-limit gifts load after the catalog because each gift resolves its item through
        // GetStoreById.
        hadStores.Clear();
        LoadTimeLimitData();
    }

    private static void LoadTimeLimitData()
    {
        FileIO fileIO = new FileIO("ti_xianshi_libao.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int iCount = fileIO.GetShort();
                timeLimitGift = new List<TimeLimitGift>();
                Debuger.Log("ti_xianshi_libao = " + iCount);
                for (int i = 0; i < iCount; i++)
                {
                    TimeLimitGift gift = new TimeLimitGift();
                    gift.iGiftId = fileIO.GetInt();
                    gift.iStoreId = fileIO.GetInt();
                    gift.strNormalIcon = fileIO.GetString();
                    gift.strActiveIcon = fileIO.GetString();
                    // Gifts whose item id is not in the catalog are dropped.
                    gift.storeData = GetStoreById(gift.iStoreId);
                    if (gift.storeData != null)
                    {
                        // 超过次数，移除
                        if (gift.storeData.iMaxBuyTime != -1 && gift.storeData.iHadBuyTime >= gift.storeData.iMaxBuyTime)
                        {
                            // A limited item already bought up to its limit is left out; for
                            // example, limit 1 with 1 purchase is skipped.
                            continue;
                        }
                        timeLimitGift.Add(gift);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
        }
        fileIO.Close();
    }

    public static void FreeIcons()
    {
        // Like LoadIcons and Reset, this expects the catalog to have been loaded, and an empty
        // catalog returns at once.
        if (allStoreData.Count <= 0)
        {
            return;
        }
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            foreach (StoreData data in kv.Value)
            {
                // Only items whose texture was fetched release their icon name.
                if (data.texPhoto != null)
                {
                    Resource.FreeIcon(data.strIcon);
                }
            }
        }
    }

    public static void LoadIcons()
    {
        if (allStoreData.Count <= 0)
        {
            return;
        }
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            // Each item's icon is fetched at 60 by 60, for every item in every group.
            foreach (StoreData data in kv.Value)
            {
                // 商店数据一般不再关闭游戏前释放
                data.texPhoto = Resource.GetIcon(data.strIcon, 60, 60);
            }
        }
    }

    /// <summary>
    /// 重置商店中商品数据
    /// </summary>
    public static void Reset()
    {
        if (allStoreData.Count <= 0)
        {
            return;
        }
        foreach (KeyValuePair<EStoreType, List<StoreData>> kv in allStoreData)
        {
            foreach (StoreData data in kv.Value)
            {
                // Each item clears its own state through StoreData.Reset; the grouped lists
                // themselves are not changed.
                data.Reset();
            }
        }
    }

    /// <summary>
    /// 开始购买商品.
    /// </summary>
    /// <param name="store">购买商品.</param>
    /// <param name="succed">购买成功回调</param>
    public static void StartBuyStore(StoreData store, int number = 1, FinishBuy succed = null)
    {
        // A null item does nothing and leaves any earlier callback in place.
        if (store == null)
        {
            return;
        }
        // 上一次未完成购买的回调不再保留
        succeededBuy = succed;
        // Consume type 0 is paid through DeviceInterface.Pay and completes later; any other type
        // is deducted through PropsManager and completes right here.
        if (store.bConsumeType == 0)
        {
            // A waiting screen opens before the payment call.
            Control.guiManager.OpenGUI(new WaitForReqGUI(1));
            // The price is sent in hundredths, so a FinalPrice of 6 is sent as 600.
            DeviceInterface.Pay(store.iGuid, (int)(store.FinalPrice * 100), store.strName, store.strDes);
            // A fresh order id is made for each payment, after Pay is called, and FinishBuyStore
            // uses it for the completed-payment statistic.
            CurrOrderId = System.Guid.NewGuid().ToString();
            CurrBuyStoreId = store.iGuid;
            Statistics.OnPay(false, CurrOrderId, store.strName, store.FinalPrice, 1, "SMS");
        }
        else
        {
            // The consume type and the price cut to an int go to PropsManager.HandleUseProps
            // before the goods are granted.
            PropsManager.HandleUseProps(store.bConsumeType, (int)store.FinalPrice);

            // 本地直接购买成功.
            FinishBuyStore(store, number);
        }
    }

    /// <summary>
    /// 购买失败.
    /// </summary>
    /// <param name="store">失败道具。</param>
    public static void FailedBuyStore(StoreData store)
    {
        // Records a failure event under the item name, with the item's strOpenGUIName as the
        // value.
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData["FailedBuy"] = store.strOpenGUIName;
        Statistics.OnEvent(store.strName, eventData);
    }


    /// <summary>
    /// 购买完成.
    /// </summary>
    /// <param name="store">购买完成商品.</param>
    public static void FinishBuyStore(StoreData store, int number = 1)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData["FinishBuy"] = store.strOpenGUIName;
        Statistics.OnEvent(store.strName, eventData);
        // Goods are granted first, then the count grows by number, so buying 3 adds 3.
        store.HandleGetGoods();
        store.iHadBuyTime += number;

        // 充值数量统计
        if (store.bConsumeType == 0)
        {
            // Only consume type 0 purchases count toward the recharge achievement and the
            // completed-payment statistic, which uses CurrOrderId from StartBuyStore.
            RewardManager.CheckAchieveMiisionCondition(AchievementType.ERMB, store.FinalPrice, 0);
            Statistics.OnPay(true, CurrOrderId, store.strName, store.FinalPrice, 1, "SMS");
        }
        // The dialog lists the item's strFinalGoods.
        Control.guiManager.OpenGUI(new ShowDesGUI("恭喜,获得物品", string.Format("{0}", store.strFinalGoods)));
        if (succeededBuy != null)
        {
            succeededBuy(store);
            // The callback is cleared after the call, so a later purchase without its own callback
            // does not run this one again.
            succeededBuy = null;
        }
        Statistics.OnReward(1, store.strName);
        Control.netManager.SendLog(NetManager.LogType.EPay, 1, store.bConsumeType, store.FinalPrice, store.strName);
        // Once a limited item reaches its limit, the first time-limit gift for it is removed,
        // matching the filter in LoadTimeLimitData.
        if (store.iMaxBuyTime != -1 && store.iHadBuyTime >= store.iMaxBuyTime && timeLimitGift != null)
        {
            for (int i = 0; i < timeLimitGift.Count; i++)
            {
                if (timeLimitGift[i].iStoreId == store.iGuid)
                {
                    timeLimitGift.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
