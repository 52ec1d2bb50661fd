/*
 * Holds one pet's table data, stats for its current level, ownership state and display assets.
 * ModifySkills rebuilds hadSkillItems from a skill string. Entries are separated by '|', and each
 * is an id with an optional level after a comma. The list is capped at PetManager.MAX_SKILL_COUNT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宠物（ti_chongwu.dat 的一行，加上当前等级的属性和玩家的拥有状态）。
/// f 开头的整型属性与 MilitaryBornSync 相同，为千分比等整型值。
/// </summary>
public class PetData
{
    public int iGuid;
    public string strName;
    public string strIcon;
    public string strModel;
    /// <summary>
    /// Defaults used unless set elsewhere: scale 1 and a white skin color.
    /// </summary>
    public float fScale = 1f;
    public float fPos_Y;
    public float fPos_Z;
    public int iMaxArmor;
    public float fArmorRecovery;
    public string strSkinTex;
    public Color skinColor = Color.white;
    public string strAiScript;
    /// <summary> 获得消耗 </summary>
    public UpNeed toGetNeed;
    /// <summary> 升到下一级的消耗 </summary>
    public UpNeed levelUpNeed;
    /// <summary> 获得方式说明 </summary>
    public string strGet;
    public string strDes;
    /// <summary> 显示用的属性：名称 -> 数值文字（含下一级增量） </summary>
    public Dictionary<string, string> currUpAttr;

    /// <summary>
    /// isHad, canGet and canLevelUp decide what PetGUI shows: the get or level-up button, a grey
    /// portrait, and the hint marker.
    /// </summary>
    public bool isHad;
    /// <summary> 是否有下一级的数据 </summary>
    public bool existLevelUpData;
    public bool canLevelUp;
    public bool canGet;

    public int iLevel;
    /// <summary> 出战位置 0..2，-1 表示未出战 </summary>
    public int Pos = -1;
    public int iTotalScore;

    public int iRealMaxHp;
    public int iRealAttack;
    public int iRealDefense;
    public int iMaxHp;
    public int iMaxEnergy;
    public int iAttack;
    public int iDefense;
    public int iCrit;
    public int iDodge;
    public int iHit;
    public int iTenacity;
    public int iPoFang;
    public int iDefenseNeed;
    public int iDodgeNeed;
    public int iCritNeed;
    public int fMoveSpeed;
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int fAttackRecHp;
    public int fAttackRecEnergy;
    public int fHarmAddRate;
    public int fHarmRedRate;
    public int fCritHurtRate;
    public int fReduceSkillCold;
    public int fAttackInterval;
    /// <summary> 警戒距离（与 CombatPartComponent 的缺省值相同） </summary>
    public float fAlertRange = 15f;
    /// <summary> 追赶距离（与 CombatPartComponent 的缺省值相同） </summary>
    public float fChaseRange = 25f;

    /// <summary> 当前等级拥有的技能 </summary>
    public SkillItem[] hadSkillItems;
    public Texture2D texPhoto;
    /// <summary> 宠物界面里展示的模型 </summary>
    public GameObject model;

    /// <summary>
    /// 按等级表的技能串 "skillId[,level]|..." 重建技能列表，最多 PetManager.MAX_SKILL_COUNT 个
    /// </summary>
    public void ModifySkills(string strSkills)
    {
        List<SkillItem> list = new List<SkillItem>();
        // A null, empty or "-1" string gives an empty array, so hadSkillItems is never null after
        // this call.
        if (!string.IsNullOrEmpty(strSkills) && strSkills != "-1")
        {
            foreach (string item in strSkills.Split('|'))
            {
                // The cap counts only skills that were added, so skipped entries do not use up
                // slots.
                if (list.Count >= PetManager.MAX_SKILL_COUNT)
                    break;
                string[] parms = item.Split(',');
                try
                {
                    // Example: "1001,2|1002|-5|x" gives skill 1001 at level 2 and skill 1002 at
                    // level 1; -5 fails the id check and "x" is dropped by the caught parse
                    // exception.
                    int id = int.Parse(parms[0]);
                    if (id <= 0)
                        continue;
                    SkillItem skill = new SkillItem(id, parms.Length > 1 ? int.Parse(parms[1]) : 1);
                    skill.iTargetSkill = id;
                    skill.iState = 1;
                    list.Add(skill);
                }
                catch (Exception)
                {
                }
            }
        }
        hadSkillItems = list.ToArray();
    }
}
