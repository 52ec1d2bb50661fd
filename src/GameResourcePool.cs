/*
 * Tracks reference-counted textures and prefabs, and describes gift tips whose trigger and
 * conditions come from config strings. GameResource starts at one reference and destroys its asset
 * once Process takes the count below one. GiftTip parses its trigger and condition strings and
 * checks every condition against scene, store, fashion and pet state. It then opens RaiseForceGUI
 * for store id -1 and GiftGUI otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//管理资源池 每个资源按引用计数加载
public class GameResource
{
    public Texture2D tex;                     //贴图
    public GameObject go;                     //prefab

    public int iCount;                        //引用次数 
    int iType;

    /// <summary>
    /// Starts at one reference, for the load that created it. Type 10 keeps the object as a texture
    /// and type 20 as a GameObject; any other type stores neither, so Process later destroys
    /// nothing. The cast throws if obj is not of the expected class.
    /// </summary>
    public GameResource(UnityEngine.Object obj, int type)
    {
        iType = type;
        iCount = 1;
        if (type == 10)
        {//贴图
            tex = (Texture2D)obj;
        }
        else if (type == 20)
        {
            go = (GameObject)obj;
        }
    }

    /// <summary>
    /// Adds a reference when isLoad is true and removes one otherwise. Once the count falls below
    /// one, the asset is destroyed, its field is cleared, and true is returned. Example: created
    /// (1), loaded again (2), then released twice (1, then 0); the second release destroys the
    /// asset and returns true.
    /// </summary>
    public bool Process(bool isLoad)
    {
        if (isLoad)
        {
            iCount++;
        }
        else
        {
            iCount--;
        }

        if (iCount < 1)
        {
            if (iType == 10)
            {
                MonoBehaviour.Destroy(tex);
                tex = null;
            }
            else if (iType == 20)
            {
                MonoBehaviour.Destroy(go);
                go = null;
            }
            return true;
        }
        return false;
    }

}

/// <summary>
/// gift提示
/// </summary>
public class GiftTip
{
    public int iTipId;

    /// <summary>
    /// 满足条件
    /// </summary>
    public GiftCondition[] Conditions;

    /// <summary>
    /// 产生触发条件
    /// </summary>
    public GiftTrigger Trigger;

    /// <summary>
    /// 相关促销(礼包)
    /// 如果是-1，则表示触发团购
    /// </summary>
    public int iStoreId;

    /// <summary>
    /// 可触发次数
    /// </summary>
    public int iMaxTime;
    /// <summary>
    /// 已触发次数
    /// </summary>
    public int iCurrTime;

    /// <summary>
    /// Store id -1 opens RaiseForceGUI; any other id opens GiftGUI for that store. Both pass along
    /// the scene and the close callback.
    /// </summary>
    public void OpenGiftUI(string gui_name, Scene clickScene = null, MyGiftTipManager.CloseGiftTip closeEvent = null)
    {
        if (iStoreId == -1)
        {
            Control.guiManager.OpenGUI(new RaiseForceGUI(clickScene, closeEvent));
        }
        else
        {
            Control.guiManager.OpenGUI(new GiftGUI(gui_name, iStoreId, false, clickScene,closeEvent));
        }
    }

    /// <summary> 满足条件 </summary>
    public enum ECondition
    {
        /// <summary> 场景状态满足 </summary>
        ESceneState = 1,
        /// <summary> 礼包状态满足 </summary>
        EStoreState = 2,
        /// <summary> 时装状态满足 </summary>
        EFashionStatus = 3,
        /// <summary> 宠物状态满足 </summary>
        EPetState = 4
    }

    /// <summary> 产生触发条件 </summary>
    public enum ETrigger
    {
        /// <summary> 打开指定GUI </summary>
        EOpenGUI = 1,
        /// <summary> 进入指定场景 </summary>
        EEnterScene = 2,
        /// <summary> 结束指定场景 </summary>
        EFinishScene = 3,
        /// <summary> 指定场景挂掉 </summary>
        EFailScene = 4,
    }

    /// <summary>
    /// Parses "type,param" entries separated by '|'. Each valid entry replaces Trigger, so the last
    /// one wins. Fields after the second are ignored, and entries that fail to parse are skipped,
    /// leaving Trigger as it was.
    /// </summary>
    public void ComputeTrigger(string str_trigger)
    {
        if (str_trigger == null)
        {
            return;
        }
        string[] triggers = str_trigger.Split('|');
        if (triggers == null || triggers.Length < 1)
        {
            return;
        }

        foreach (string trigger in triggers)
        {
            string[] gift_trigger = trigger.Split(',');
            if (gift_trigger == null || gift_trigger.Length < 2)
            {
                continue;
            }

            try
            {
                GiftTrigger giftTrigger = new GiftTrigger();

                giftTrigger.Type = (ETrigger)int.Parse(gift_trigger[0]);
                giftTrigger.Fir_parm = gift_trigger[1];
                Trigger = giftTrigger;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Parses "type#p1,p2,..." entries separated by '|' into Conditions, with the part after '#'
    /// split into the parameter array. Entries without '#' or with a non-numeric type are skipped.
    /// Null input leaves Conditions unchanged.
    /// </summary>
    public void ComputeConditions(string str_condition)
    {
        if (str_condition == null)
        {
            return;
        }
        string[] conditions = str_condition.Split('|');
        if (conditions == null || conditions.Length < 1)
        {
            return;
        }

        List<GiftCondition> list = new List<GiftCondition>();
        foreach (string temp in conditions)
        {
            string[] gift_condition = temp.Split('#');
            if (gift_condition == null || gift_condition.Length < 2)
            {
                continue;
            }

            try
            {
                GiftCondition giftCondition;
                giftCondition = new GiftCondition();

                giftCondition.Type = (ECondition)int.Parse(gift_condition[0]);
                giftCondition.parms = gift_condition[1].Split(',');

                list.Add(giftCondition);
            }
            catch (Exception)
            {
            }
        }

        Conditions = list.ToArray();
    }

    /// <summary>
    /// 需满足所有条件
    /// </summary>
    /// <returns> </returns>
    public bool MeetTheConditions()
    {
        // With no conditions the tip is allowed.
        if (Conditions == null || Conditions.Length < 1)
        {
            return true;
        }

        for (int index = 0; index < Conditions.Length; index++)
        {
            // A parse error or a missing parameter fails the whole check instead of skipping that
            // condition.
            try
            {
                // Condition types without a case here pass.
                switch (Conditions[index].Type)
                {
                    case ECondition.ESceneState:
                        {
                            // Compares the app value of the current scene with the first
                            // parameter.
                            if (ChooseFubenGUI.GetSceneApp(SceneManager.sceneCore.iBaseId) != int.Parse(Conditions[index].parms[0]))
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EStoreState:
                        {
                            StoreData temp = StoreManager.GetStoreById(iStoreId);
                            // When no store matches the id, the check ends as met at once and
                            // later conditions are not evaluated.
                            if (temp == null)
                            {
                                return true;
                            }
                            // Parameter 1 requires at least one earlier purchase; any other value
                            // requires none.
                            if (int.Parse(Conditions[index].parms[0]) == 1)
                            {//限时，无次数限制
                                if (temp.iHadBuyTime <= 0)
                                {
                                    return false;
                                }
                            }
                            else
                            {//无限时，次数限制
                                if (temp.iHadBuyTime > 0)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.EFashionStatus:
                        {
                            // Parameter 1 requires owning the fashion of the given type and
                            // quality; any other value requires not owning it.
                            if (int.Parse(Conditions[index].parms[0]) == 1)
                            {//是否获取时装
                                if (!FashionManagr.IsHadFashion((EFashionType)int.Parse(Conditions[index].parms[1]), byte.Parse(Conditions[index].parms[2]), -1, -1))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (FashionManagr.IsHadFashion((EFashionType)int.Parse(Conditions[index].parms[1]), byte.Parse(Conditions[index].parms[2]), -1, -1))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.EPetState:
                        {
                            // Applies the same owned or not-owned rule to the pet id in the second
                            // parameter.
                            if (int.Parse(Conditions[index].parms[0]) == 1)
                            {//是否获取宠物
                                if (!PetManager.IsHadPet(int.Parse(Conditions[index].parms[1])))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (PetManager.IsHadPet(int.Parse(Conditions[index].parms[1])))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// A parsed trigger: its kind and its first parameter, kept as an unparsed string.
/// </summary>
public class GiftTrigger
{
    public GiftTip.ETrigger Type;
    public string Fir_parm;
}
