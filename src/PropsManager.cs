/*
 * Keeps the item template catalogue read from a binary data file, plus the player's owned item
 * stacks, in static collections that only the constructor creates, so an instance must be built
 * before any static method runs. LoadPropsFromDat fills the catalogue and then, when a record
 * exists, InitHadProps rebuilds the owned list from a PlayerPrefs string. SaveHadProp writes that
 * list back in the same "id,stack" pairs joined by '|'. Template ids below 1000 are not stacked:
 * ids 1–5 map to player currencies and experience, and other ids run the comma and bar separated
 * event string of their template. Every grant or use ends with a GUI modify event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PropsManager
{
    public static int iMaxPropsId = 10000000;
    /// <summary>
    /// Catalogue keyed by template id; CreateProps clones from it, so it must be filled before
    /// owned items are created.
    /// </summary>
    private static Dictionary<int, Props> allProps;
    private static Dictionary<int, BaseEvent> allMilitaryEvents;
    /// <summary>
    /// Set by InitHadProps so SaveHadProp cannot overwrite the saved string with a list that was
    /// never loaded.
    /// </summary>
    private static bool hadInitSelfProps = false;
    /// <summary>
    /// Owned stacks; HandleGetProps merges into an existing entry with the same template id rather
    /// than adding a second one.
    /// </summary>
    private static List<Props> myProps;

    /// <summary>
    /// Every construction replaces all three static collections, dropping whatever they held.
    /// </summary>
    public PropsManager()
    {
        allProps = new Dictionary<int, Props>();
        allMilitaryEvents = new Dictionary<int, BaseEvent>();
        myProps = new List<Props>();
    }

    //测试代码
    public static void DelSaveData()
    {
        if (myProps == null || myProps.Count < 1)
            return;

        // Clears only the in-memory list; the saved PlayerPrefs string stays until SaveHadProp
        // runs.
        myProps.Clear();
    }

    public static void InitHadProps()
    {
        string savedata = PlayerPrefs.GetString(RecordId.PROPS_STATE);
        // The flag is set before parsing, so saving is allowed even when nothing was stored.
        hadInitSelfProps = true;
        if (savedata == null)
            return;

        string[] thid_all_props = savedata.Split('|');
        if (thid_all_props == null || thid_all_props.Length <= 0)
            return;

        foreach (string props_data in thid_all_props)
        {
            if (props_data == null)
                continue;

            // Example: "1001,5|1002,3" gives two entries, template 1001 with stack 5 and 1002 with
            // stack 3; fields after the second are ignored.
            string[] prop_data = props_data.Split(',');
            if (prop_data == null || prop_data.Length < 2)
                continue;

            // A non-numeric field makes Parse throw, and the catch drops only that entry while the
            // loop goes on.
            try
            {
                int iTempleteId = Int32.Parse(prop_data[0]);
                int iCurrStack = Int32.Parse(prop_data[1]);
                // Stacks come from CreateProps, so names and icons are filled only for ids already
                // in the catalogue.
                myProps.Add(CreateProps(iTempleteId, iCurrStack));
            }
            catch (Exception )
            {
            }
        }
    }

    public static void SaveHadProp()
    {
        if (!hadInitSelfProps)
            return;

        string allprosp = string.Empty;
        for (int i = 0; i < myProps.Count; i++)
        {
            if (myProps[i] == null)
                continue;

            // The separator goes only between entries, so two stacks give "1001,5|1002,3", the
            // format InitHadProps splits.
            if (allprosp != string.Empty)
                allprosp += "|";

            allprosp += string.Format("{0},{1}", myProps[i].iTempleteId, myProps[i].iCurrStack);
        }

        PlayerPrefs.SetString(RecordId.PROPS_STATE, allprosp);
    }
    
    public static int GetPropsCount(int templete)
    {
        // Ids 1–5 read live values from the player; other ids below 1000 fall through to the list
        // search.
        if (templete > 0 && templete < 1000)
        {
            switch (templete)
            {
                case 1:
                    return PlayerManager.currRecord.Ingot;
                case 2:
                    return PlayerManager.currRecord.Coins;
                case 3:
                    return PlayerManager.player.CurExperience;
                case 4:
                    return PlayerManager.currRecord.BossMoney;
                case 5:
                    return PlayerManager.currRecord.AthleticsMoney;
            }
        }
        
        
        // Returns the stack of the first matching entry, or 0 when the template is not owned.
        int count = 0;
        foreach (Props prop in myProps)
        {
            if (prop.iTempleteId == templete)
            {
                count = prop.iCurrStack;
                break;
            }
        }
        return count;
    }

    public void LoadPropsFromDat()
    {
        allProps.Clear();
        FileIO file = new FileIO("ti_wupin.dat", true);
        if (file.CheckFile())
        {
            try
            {
                // Records are read field by field in a fixed order after a short count, so adding
                // or moving a read shifts every later field.
                int count = file.GetShort();
                Debuger.Log("ti_wupin = " + count);
                for (int i = 0; i < count; i++)
                {
                    Props data = new Props();
                    data.iTempleteId = file.GetInt();
                    data.strName = file.GetString();
                    data.strIcon = Resource.GetResName(file.GetInt()); 
                    data.strModel = Resource.GetResName(file.GetInt());
                    data.iBigType = file.GetByte();
                    data.iQuality = file.GetByte();
                    data.iLevel = file.GetShort();
                    data.iMaxStack = file.GetInt();
                    // Read only to advance past this field; the value is not stored.
                    int coolTime = file.GetInt();
                    data.strEvent = file.GetString();
                    data.InitOrigon(file.GetString());

                    data.strDes = file.GetString();
                    // The first record for an id wins and later duplicates are discarded.
                    if (!allProps.ContainsKey(data.iTempleteId))
                        allProps.Add(data.iTempleteId, data);
                }
            }
            catch (Exception ex)
            {
                // A read error stops the loop but keeps the records already added, and the file is
                // still closed below.
                Debuger.Log(ex.ToString());
            }
            file.Close();
        }

        //初始化军阶事件
        allMilitaryEvents.Clear();

        // Owned items are restored only after the catalogue is loaded, so their clones carry
        // template data.
        if (Control.isHadRecord)
            InitHadProps();
    }

    /// <summary>
    /// Known ids give a clone of the template with the given stack; unknown ids give a bare Props
    /// holding only id and stack.
    /// </summary>
    public static Props CreateProps(int templeId, int num = 1)
    {
        Props newProps = null;
        if (allProps.ContainsKey(templeId))
        {
            newProps = Props.Clone(allProps[templeId]);
            if (newProps != null)
                newProps.iCurrStack = num;
        }
        else
        {
            newProps = new Props();
            newProps.iTempleteId = templeId;
            newProps.iCurrStack = num;
        }

        return newProps;
    }

    public static void GetPropBaseInfo(ref Goods goods)
    {
        if (goods == null)
            return;

        // An unknown id leaves goods unchanged.
        if (allProps.ContainsKey(goods.iPropId))
        {
            Props prop = allProps[goods.iPropId];
            goods.strName = prop.strName;
            goods.strIcon = prop.strIcon;
            goods.bQuality = prop.iQuality;
            goods.strDes = prop.strDes;
            goods.isOrigionSystemOpen = prop.isOrigionSystemOpen;
        }
    }

    
    
    
    public static Origion[] GetPropOrigion(int templete)
    {
        if(allProps.ContainsKey(templete))
        {
            // Returns the template's own array, not a copy; unknown ids give null.
            return allProps[templete].origions;
        }
        
        return null;
    }

    
    
    

    /// <summary>
    /// Builds the item from its template, then hands it to the overload below and passes its extra
    /// result out through the ref parameter.
    /// </summary>
    public static Props HandleGetProps(ref Props[] extra, int templeteid, int count, bool ui_tips = false, string name = "", int number = 1)
    {
        Props prop = CreateProps(templeteid, count);
        if (prop != null)
        {
            extra = HandleGetProps(prop, ui_tips, name, number);
        }
        else
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2, "不存在该物品!!"));
        }
        return prop;
    }

    /// <summary>
    /// Grants an item: ids below 1000 change currencies or run the template event string, and
    /// higher ids are merged into the owned list.
    /// </summary>
    public static Props[] HandleGetProps(Props prop, bool ui_tips = true, string name = "", int number = 1)
    {
        Props[] extra = null;
        if (prop.iTempleteId < 1000)
        {
            switch (prop.iTempleteId)
            {
                case 1:
                    PlayerManager.currRecord.ModifyIngot(prop.iCurrStack, false,ui_tips, name, number);
                    break;
                case 2:
                    PlayerManager.currRecord.ModifyCoins(prop.iCurrStack, false, ui_tips, name, number);
                    break;
                case 3:
                    Control.playerManager.ModifyExp(prop.iCurrStack, ui_tips);
                    break;
                case 4:
                    PlayerManager.currRecord.ModifyBossMoney(prop.iCurrStack, false, ui_tips, name, number);
                    break;
                case 5:
                    PlayerManager.currRecord.ModifyAthleticsMoney(prop.iCurrStack, false, ui_tips, name, number);
                    break;
                default:
                    if (prop.strEvent != null)
                    {
                        // Example: "61,3,2,1|50,2" grants cloth fashion 3 with the extra fields 2
                        // and 1, then sets the double experience flag.
                        string[] content = prop.strEvent.Split('|');
                        if (content == null || content.Length < 1)
                            return null;

                        foreach (string entry in content)
                        {
                            string[] prms = entry.Split(',');

                            if (prms == null || prms.Length < 1)
                                continue;

                            // A bad entry is skipped by the catch while later entries still run.
                            try
                            {
                                int type = Int32.Parse(prms[0]);
                                int ty = 0;

                                switch (type)
                                {
                                    case 61:          //衣服
                                        ty = byte.Parse(prms[1]);
                                        // extra is overwritten by each fashion entry, so only the
                                        // last one's result is returned; missing third and fourth
                                        // fields default to 1.
                                        extra = FashionManagr.HandleGetFashion(EFashionType.ECloth, (byte)ty, false, prms.Length > 2 ? Int32.Parse(prms[2]) : 1, prms.Length > 3 ? Int32.Parse(prms[3]) : 1);
                                        break;
                                    case 63:          //头饰
                                        ty = byte.Parse(prms[1]);
                                        extra = FashionManagr.HandleGetFashion(EFashionType.EHead, (byte)ty, false, prms.Length > 2 ? Int32.Parse(prms[2]) : 1, prms.Length > 3 ? Int32.Parse(prms[3]) : 1);
                                        break;
                                    case 62:          //武器
                                        ty = byte.Parse(prms[1]);
                                        extra = FashionManagr.HandleGetFashion(EFashionType.EWeapon, (byte)ty, false, prms.Length > 2 ? Int32.Parse(prms[2]) : 1, prms.Length > 3 ? Int32.Parse(prms[3]) : 1);
                                        break;
                                    case 55:          //技能
                                        ty = Int32.Parse(prms[1]);
                                        Control.playerManager.HandleGetSkill(ty, 1);
                                        break;
                                    case 111:
                                        ty = Int32.Parse(prms[1]);
                                        int lvl = 1;
                                        if (prms.Length > 2)
                                            lvl = byte.Parse(prms[2]);

                                        // Pet id from the second field and a level from the
                                        // optional third field, defaulting to 1.
                                        PetManager.SetHadPet(ty, lvl);
                                        break;
                                    case 50:
                                        ty = byte.Parse(prms[1]);
                                        // Value 1 sets double drop, 2 double experience, 3 auto
                                        // fight; any other value changes nothing.
                                        switch(ty)
                                        {
                                            case 1:
                                                PlayerManager.currRecord.doubleDrop = true;
                                                break;
                                            case 2:
                                                PlayerManager.currRecord.doubleExp = true;
                                                break;
                                            case 3:
                                                PlayerManager.currRecord.canAutoFight = true;
                                                break;
                                        }
                                        break; 
                                }
                            }
                            catch (Exception )
                            { }
                        }
                    }
                    break;
            }
        }
        else
        {
            bool found = false;
            foreach (Props pd in myProps)
            {
                if (pd.iTempleteId == prop.iTempleteId)
                {
                    // An existing stack grows by the new amount. Otherwise the passed object
                    // itself joins the list, so the caller shares that entry.
                    pd.iCurrStack += prop.iCurrStack;
                    found = true;
                    break;
                }
            }
            if (!found)
                myProps.Add(prop);
        }

        // Sent after every grant, currency ones included.
        Control.guiManager.SendPropModifyEvent();
        return extra;
    }


    /// <summary>
    /// Spends an item. Ids 1, 2, 4 and 5 lower the matching currency, other ids below 1000 change
    /// nothing, and higher ids lower the owned stack. Example: a stack of 5 becomes 2 after using
    /// 3, while using 5 or more removes it.
    /// </summary>
    public static void HandleUseProps(int templete, int number)
    {
        if (templete < 1000)//如果是币......
        {
            switch (templete)
            {

                case 1:
                    PlayerManager.currRecord.ModifyIngot(-number);
                    break;
                case 2:
                    PlayerManager.currRecord.ModifyCoins(-number);
                    break;
                case 4:
                    PlayerManager.currRecord.ModifyBossMoney(-number);
                    break;
                case 5:
                    PlayerManager.currRecord.ModifyAthleticsMoney(-number);
                    break;
            }
        }
        else
        {
            foreach (Props pd in myProps)
            {
                if (pd.iTempleteId == templete)
                {
                    pd.iCurrStack -= number;
                    if (pd.iCurrStack <= 0)
                    {
                        // The removal is followed by break before the foreach asks for the next
                        // element, so the changed list is never enumerated again.
                        myProps.Remove(pd);
                    }
                    Statistics.UseItem(pd.strName, number);
                    break;
                }
            }
        }
        Control.guiManager.SendPropModifyEvent();
    }

    /// <summary>
    /// Previews a template's event string without touching owned items; use_fashion is only ever
    /// set to true, so the caller must start it false.
    /// </summary>
    public static void HandlTryUseProps(int templete, ref bool use_fashion)
    {
        if (allProps.ContainsKey(templete))
        {
            string str = allProps[templete].strEvent;
            if (str != null)
            {
                string[] content = str.Split('|');
                if (content == null || content.Length < 1)
                    return;

                foreach (string entry in content)
                {
                    string[] prms = entry.Split(',');

                    if (prms == null || prms.Length < 1)
                        continue;

                    try
                    {
                        int type = Int32.Parse(prms[0]);
                        int ty = 0;
                        int level = 1;
                        int star = 1;
                        switch (type)
                        {
                            case 61:          //衣服
                                ty = byte.Parse(prms[1]);
                                if (prms.Length > 2)
                                    level = byte.Parse(prms[2]);
                                if (prms.Length > 3)
                                    star = byte.Parse(prms[3]);
                                FashionManagr.SetTryUseFashion(EFashionType.ECloth, (byte)ty, level, star);
                                use_fashion = true;
                                break;
                            case 63:          //头饰
                                ty = byte.Parse(prms[1]);
                                // The head fashion case ignores a third value and keeps level at 1.
                                if (prms.Length > 3)
                                    star = byte.Parse(prms[3]);
                                FashionManagr.SetTryUseFashion(EFashionType.EHead, (byte)ty, level, star);
                                use_fashion = true;
                                break;
                            case 62:          //武器
                                if (prms.Length > 2)
                                    level = byte.Parse(prms[2]);
                                if (prms.Length > 3)
                                    star = byte.Parse(prms[3]);
                                ty = byte.Parse(prms[1]);
                                FashionManagr.SetTryUseFashion(EFashionType.EWeapon, (byte)ty, level, star);
                                use_fashion = true;
                                break;
                            case 111:
                                ty = Int32.Parse(prms[1]);
                                level = 1;
                                if (prms.Length > 2)
                                    level = byte.Parse(prms[2]);
                                PetManager.HandleTryUsePet(ty, level);
                                break;
                            case 50:
                                ty = byte.Parse(prms[1]);
                                switch (ty)
                                {
                                    case 1:
                                        // Value 1 starts AI control only when a player state
                                        // exists and is not already AI-controlled; other values
                                        // are ignored.
                                        if (PlayerManager.playerState != null && !PlayerManager.playerState.IsAiControl)
                                        {
                                            PlayerManager.playerState.StartAiControl(20);
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    catch (Exception )
                    { }
                }
            }
        }
    }

    /// <summary>
    /// Passes the request to the template object itself; unknown ids do nothing.
    /// </summary>
    public static void HandleToGetProps(int templete, int gui_id)
    {
        if (allProps.ContainsKey(templete))
        {
            Props prop = allProps[templete];
            if (prop == null)
                return;

            prop.HandleToGetProps(gui_id);
        }
    }
}
