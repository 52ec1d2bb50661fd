/*
 * Holds the main character's appearance, level and experience, combat stats and quick-bar skills,
 * plus the starting contents for a new save. InitSkill fills one skill slot from a config string,
 * and InitPropData and InitSceneData parse config strings into private lists of {id, value} pairs.
 * InitScene, CreateRecordProps and CreateRecordFashion later apply those lists and strInitEquip to
 * the scene, props and fashion managers. Every pair string goes through ParsePairs, so the same
 * '|' and ',' format and the same skipping of bad items apply throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主角（ti_chuangjian_juese.dat 的一行）：外观、等级经验、当前属性、快捷技能和新存档的初始内容。
/// f 开头的整型属性与 MilitaryBornSync 相同，为千分比等整型值。
/// </summary>
public class Player
{
    /// <summary> 快捷技能栏的格数 </summary>
    public const int SKILL_COUNT = 5;

    public int iActorId;
    public string strName;
    public string strPhoto;
    public string strBaseModel;
    public Dictionary<string, CharacterElement> elements;
    public float fScale = 1f;

    public int Level;
    public int CurExperience;
    /// <summary> 升到下一级所需经验，满级为 -1 </summary>
    public int UpdateExperience;
    /// <summary> 战斗力 </summary>
    public int EuqipTotalScore;

    public int MaxHP;
    public int iMaxEnergy;
    public int RecoveryHP;
    public int fRecoveryEnergy;
    public int Attack;
    public int Defense;
    public int fAttackInterval;
    public int fMoveSpeed;
    public int iPoFang;
    public int iHit;
    public int iDodge;
    public int iCrit;
    public int fAttackRecHp;
    public int fAttackRecEnergy;
    public int iTenacity;
    public int fCritHurtRate;
    public int fReduceSkillCold;
    public int fHarmAddRate;
    public int fHarmRedRate;
    public int fZeroSkillCold;
    public int iMaxArmor;
    public float fArmorRecovery;
    public int iDodgeNeed;
    public int iCritNeed;
    public int iDefenseNeed;
    /// <summary> 警戒距离（与 CombatPartComponent 的缺省值相同） </summary>
    public float fAlertRange = 15f;
    /// <summary> 追赶距离（与 CombatPartComponent 的缺省值相同） </summary>
    public float fChaseRange = 25f;

    /// <summary> 快捷技能：0 默认技能，1 普攻，2、3 职业技能，4 心法 </summary>
    public SkillItem[] skillItems = new SkillItem[SKILL_COUNT];
    /// <summary> 新存档的初始装备 "type,quality|..."（type 为 EFashionType 的数值），第一件同类时装穿上 </summary>
    public string strInitEquip;

    /// <summary> 新存档的初始道具 {id, 数量} </summary>
    private List<int[]> initProps = new List<int[]>();
    /// <summary> 新存档的初始关卡状态 {关卡id, 星数} </summary>
    private List<int[]> initScenes = new List<int[]>();

    /// <summary>
    /// 设置快捷技能：str_skill 为 "skillId[,state[,level]]"，state 缺省 1（已获得，0 为未获得），level 缺省 1
    /// </summary>
    public void InitSkill(int index, string str_skill)
    {
        // An out-of-range index or an empty string leaves the slot untouched.
        if (index < 0 || index >= skillItems.Length || string.IsNullOrEmpty(str_skill))
            return;

        // E.g. "1001,0,3" gives id 1001, state 0, level 3, while "1001" alone gives state 1 and
        // level 1.
        string[] parms = str_skill.Split(',');
        try
        {
            int id = int.Parse(parms[0]);
            // A zero or negative id leaves the slot as it was.
            if (id <= 0)
                return;
            SkillItem skill = new SkillItem(id, parms.Length > 2 ? int.Parse(parms[2]) : 1);
            skill.iTargetSkill = id;
            skill.iPosition = index;
            skill.isNormalSkill = true;
            skill.iState = parms.Length > 1 ? int.Parse(parms[1]) : 1;
            // The icon below is loaded after this call, from whatever strIcon the skill holds at
            // that point.
            Control.skillManager.GetStrenNeedAndPro(ref skill, true);
            skill.texPicture = Resource.GetIcon(skill.strIcon, 60, 60);
            // The same texture serves as the gray picture.
            skill.grayTexPicture = skill.texPicture;
            skillItems[index] = skill;
        }
        catch (Exception ex)
        {
            // A non-numeric field lands here; the slot keeps its previous skill.
            Debuger.Log(ex.ToString());
        }
    }

    /// <summary>
    /// 初始道具 "id,count|..."，新建存档时发放
    /// </summary>
    public void InitPropData(string str_props)
    {
        // A missing count defaults to 1, e.g. "201|305,10" gives {201,1} and {305,10}.
        initProps = ParsePairs(str_props, 1);
    }

    /// <summary>
    /// 初始关卡状态 "sceneId,app|..."（app 为星数，0 为已开启未通关），新建存档时写入
    /// </summary>
    public void InitSceneData(string str_scenes)
    {
        // A missing star count defaults to 0, e.g. "11|12,3" gives {11,0} and {12,3}.
        initScenes = ParsePairs(str_scenes, 0);
    }

    /// <summary>
    /// 新建存档：设置初始关卡状态
    /// </summary>
    public void InitScene()
    {
        foreach (int[] scene in initScenes)
        {
            ChooseFubenGUI.InitSceneApp(scene[0], scene[1]);
        }
    }

    /// <summary>
    /// 新建存档：建立道具列表并发放初始道具
    /// </summary>
    public void CreateRecordProps()
    {
        // Runs before the grants below, which go through the same PropsManager.
        PropsManager.InitHadProps();
        foreach (int[] prop in initProps)
        {
            // A fresh null array is passed for each grant, and nothing here reads what
            // HandleGetProps puts into it.
            Props[] extra = null;
            PropsManager.HandleGetProps(ref extra, prop[0], prop[1]);
        }
    }

    /// <summary>
    /// 新建存档：获得初始装备，每类第一件穿上
    /// </summary>
    public void CreateRecordFashion()
    {
        List<EFashionType> dressed = new List<EFashionType>();
        // A missing quality defaults to 0. E.g. "1,2|1,3|2,1": the first type-1 item is worn, the
        // second type-1 item is only obtained, and the type-2 item is worn.
        foreach (int[] equip in ParsePairs(strInitEquip, 0))
        {
            EFashionType type = (EFashionType)equip[0];
            FashionManagr.HandleGetFashion(type, (byte)equip[1], !dressed.Contains(type));
            // The type is added even if already present; only Contains is checked, so duplicates
            // change nothing.
            dressed.Add(type);
        }
    }

    /// <summary>
    /// 解析 "a,b|a,b"，缺第二项时用 defaultSecond，无法解析的项跳过
    /// </summary>
    static List<int[]> ParsePairs(string str, int defaultSecond)
    {
        List<int[]> list = new List<int[]>();
        // Null, empty or "-1" yields an empty list.
        if (string.IsNullOrEmpty(str) || str == "-1")
            return list;

        foreach (string item in str.Split('|'))
        {
            string[] parms = item.Split(',');
            try
            {
                // A non-numeric field throws and the whole item is dropped, as is an empty item
                // between "||".
                int first = int.Parse(parms[0]);
                int second = parms.Length > 1 ? int.Parse(parms[1]) : defaultSecond;
                list.Add(new int[] { first, second });
            }
            catch (Exception)
            {
            }
        }
        return list;
    }
}
