/*
 * Loads three binary skill tables into in-memory lookups and requests the skill, effect and sound
 * assets that fights use. LoadSkillInfosFromDat fills base skill rows by id, effect rows by id,
 * and upgrade rows keyed by skill id and level, along with the highest level seen per skill.
 * StrengthenSkill and GetStrenNeedAndPro read the upgrade rows to move a SkillItem to its next
 * level and to fill in its next-level cost and text. LoadSkillVisual requests a skill's asset
 * once. FinishLoadSkillResData takes a loaded Skill, registers it with the fight manager and
 * requests every effect and sound its actions name.
 */
using System.Collections.Generic;
using System;

public class SkillManager
{
    /// <summary>
    /// Effect rows from ti_visual.dat by result id; the first row for an id is kept.
    /// </summary>
    Dictionary<int, EffectBundle> allVisuals;
    /// <summary>
    /// Base skill rows from ti_jineng.dat by skill id; the first row for an id is kept.
    /// </summary>
    Dictionary<int, BaseSkill> allSkillData;
    /// <summary>
    /// Upgrade rows keyed by (skill id &lt;&lt; 32) + level, so one long holds both values; a later
    /// row with the same key replaces an earlier one.
    /// </summary>
    Dictionary<long, SkillStrenData> allSkillStrenData;
    /// <summary>
    /// Highest level found in the upgrade table for each skill id; StrengthenSkill compares against
    /// it to report a fully upgraded skill.
    /// </summary>
    Dictionary<int, int> maxSkillLevel;

    /// <summary>
    /// Skill ids whose asset has been requested, so LoadSkillVisual asks for each id only once
    /// until FreeSkillDatas clears the list.
    /// </summary>
    List<int> skillsHadLoadedVisuals;
    public SkillManager()
    {
        allVisuals = new Dictionary<int, EffectBundle>();
        allSkillData = new Dictionary<int, BaseSkill>();
        skillsHadLoadedVisuals = new List<int>();
        allSkillStrenData = new Dictionary<long, SkillStrenData>();
        maxSkillLevel = new Dictionary<int, int>();
    }

    void Update()
    {
    }

    /// <summary>
    /// Only forgets which skill assets were requested; all table data stays loaded, and the next
    /// LoadSkillVisual call for a skill requests its asset again.
    /// </summary>
    public void FreeSkillDatas()
    {
        skillsHadLoadedVisuals.Clear();
    }

    /// <summary>
    /// Reads the three tables in sequence; each has its own try block, so a failure in one leaves
    /// the others loaded.
    /// </summary>
    public void LoadSkillInfosFromDat()
    {
        LoadAllSkillsFromDat();
        LoadAllVisualsFromDat();
        LoadSkillStrengthDataFromDat();
    }
    #region 技能强化等级数据
    void LoadSkillStrengthDataFromDat()
    {
        FileIO fileIO = new FileIO("ti_jineng_shengji.dat", true);
        if (fileIO.CheckFile())

        {

            try
            {
                // The row count is a 16-bit value read first; every later read advances the same
                // reader, so the field reads must follow the file's column order.
                int ulCount = fileIO.GetShort();
                Debuger.Log("ti_jineng_shengji count =  " + ulCount);
                for (int i = 0; i < ulCount; i++)
                {
                    SkillStrenData data = new SkillStrenData();
                    data.iSkillId = fileIO.GetInt();
                    data.iLevel = fileIO.GetShort();
                    data.strNeed = fileIO.GetString();
                    data.levelUpNeed = new UpNeed();
                    data.levelUpNeed.InitGoods(fileIO.GetString());
                    data.strDes = fileIO.GetString();
                    // For example, skill 1001 at level 3 gives 1001 × 2^32 + 3 = 4299262263299;
                    // StrengthenSkill and GetStrenNeedAndPro build the same key to find a row.
                    long guid = ((long)data.iSkillId << 32) + data.iLevel;
                    if (allSkillStrenData.ContainsKey(guid))
                    {
                        allSkillStrenData[guid] = data;
                    }
                    else
                    {
                        allSkillStrenData.Add(guid, data);
                    }
                    if (maxSkillLevel.ContainsKey(data.iSkillId))
                    {
                        // The <= keeps the largest level per skill whatever order the rows arrive
                        // in; rows for levels 2, 5 and 4 leave 5.
                        if (maxSkillLevel[data.iSkillId] <= data.iLevel)
                        {
                            maxSkillLevel[data.iSkillId] = data.iLevel;
                        }
                    }
                    else
                    {
                        maxSkillLevel.Add(data.iSkillId, data.iLevel);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops reading but keeps the rows added before it, and the file is
                // still closed below.
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }
    }
    #endregion

    #region 技能基本数据

    void LoadAllSkillsFromDat()
    {
        FileIO fileIO = new FileIO("ti_jineng.dat", true);
        if (fileIO.CheckFile())

        {

            try
            {
                int ulCount = fileIO.GetShort();
                Debuger.Log("ti_jineng = " + ulCount);
                for (int i = 0; i < ulCount; i++)
                {
                     BaseSkill baseSkill = new BaseSkill();
                     baseSkill.iSkillId = fileIO.GetInt();
                     baseSkill.strName = fileIO.GetString();
                     // The icon column holds a numeric resource id, which Resource.GetResName
                     // turns into a name.
                     baseSkill.strIcon = Resource.GetResName(fileIO.GetInt());
                     baseSkill.fColdTime = fileIO.GetFloat();
                     baseSkill.strDes = fileIO.GetString();
                     // Unlike the upgrade table, a repeated id here keeps the first row and
                     // ignores later ones.
                     if (!allSkillData.ContainsKey(baseSkill.iSkillId))
                     {
                         allSkillData.Add(baseSkill.iSkillId, baseSkill);
                     }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }
    }

    #endregion

    #region 技能特效基础信息
    void LoadAllVisualsFromDat()
    {
        FileIO fileIO = new FileIO("ti_visual.dat", true);
        if (fileIO.CheckFile())
        {
            
            try
            {
                int ulCount = fileIO.GetShort();
                Debuger.Log("ti_visual = " + ulCount);
                for (int i = 0; i < ulCount; i++)
                {
                    // Each row starts with the result id used as the key, followed by the visual,
                    // sound and shock columns in this fixed order.
                    int iResultID = fileIO.GetInt();
                    EffectBundle effect = new EffectBundle();
                    effect.visual = new VisualEffect();
                    effect.sound = new SoundEffect();
                    effect.shock = new ShockEffect();
                    effect.visual.asset = fileIO.GetString();
                    effect.visual.binding = fileIO.GetString();
                    effect.visual.start_point = fileIO.GetFloat();
                    effect.visual.valid_time = fileIO.GetFloat();
                    effect.visual.scale = fileIO.GetFloat();
                    effect.visual.binding_time = fileIO.GetFloat();

                    effect.sound.asset = fileIO.GetString();
                    effect.fSoundProbability = fileIO.GetFloat();
                    effect.sound.start_point = fileIO.GetFloat();
                    effect.sound.valid_time = fileIO.GetFloat();
                    // The loop flag is stored as a byte, and only the value 1 counts as looping.
                    effect.sound.is_loop = fileIO.GetByte() == 1;
                    effect.shock.start_point = fileIO.GetFloat();
                    effect.shock.valid_time = fileIO.GetFloat();
                    effect.shock.shock_rate = fileIO.GetFloat();
                    effect.shock.shock_range = fileIO.GetFloat();
                    if (!allVisuals.ContainsKey(iResultID))
                    {
                        allVisuals.Add(iResultID, effect);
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

    #endregion

    /// <summary>
    /// Returns null for an id with no base row, so callers must check the result.
    /// </summary>
    public BaseSkill GetBaseSkill(int skill_id)
    {
        if (allSkillData.ContainsKey(skill_id))
        {
            return allSkillData[skill_id];
        }
        return null;
    }

    public bool StrengthenSkill(ref SkillItem skill)
    {
        if (skill == null)
        {
            return false;
        }
        // Looks up the row for the level after the current one; at level 2 this is the level 3
        // row.
        long guid = ((long)skill.iBaseSkillID << 32) + (skill.iCurrLevel + 1);
        if (allSkillStrenData.ContainsKey(guid))
        {
            SkillStrenData data = allSkillStrenData[guid];
            // The new level is taken from the row rather than from a plain increment, so it always
            // matches the table.
            skill.iCurrLevel = data.iLevel;
            skill.strDes = data.strDes;
            // HandleUseGoods runs on the need the item already holds, which GetStrenNeedAndPro set
            // to this level's cost; it must run before GetStrenNeedAndPro below replaces that need
            // with the following level's.
            skill.levelUpNeed.HandleUseGoods();
            skill.levelUpNeed.LoadIcon(true);
            GetStrenNeedAndPro(ref skill);
            // When the new level reaches the highest level in the table, the skill counts once
            // toward the max-level skill achievement.
            if (maxSkillLevel.ContainsKey(skill.iBaseSkillID) && skill.iCurrLevel >= maxSkillLevel[skill.iBaseSkillID])
            {
                RewardManager.CheckAchieveMiisionCondition(AchievementType.EMaxLevelSkillCount, 1, 0);
            }
            return true;
        }
        // If there is no row for the next level, the item is left unchanged and false tells the
        // caller the upgrade did not happen.
        Debuger.LogError(" -----------------");
        return false;
    }


    public void GetStrenNeedAndPro(ref SkillItem skill,bool getCurrDes = false)
    {
        // Uses the table's key scheme for the next level; a found row means another upgrade
        // exists, and its cost and text are copied onto the item.
        long currGuid = ((long)skill.iBaseSkillID << 32) + (skill.iCurrLevel + 1);
        if (allSkillStrenData.ContainsKey(currGuid))
        {
            skill.levelUpNeed = allSkillStrenData[currGuid].levelUpNeed;
            skill.strNextDes = allSkillStrenData[currGuid].strDes;
            skill.existLevelUpData = true;
        }
        else
        {
            // At the top level the next cost is shown as the fixed 99999 and existLevelUpData
            // turns false, while levelUpNeed keeps whatever it held before.
            skill.strNextDes = "已达强化上限";
            skill.iNexNeedGold = 99999;
            skill.existLevelUpData = false;
        }
        if (getCurrDes)
        {
            // With getCurrDes set, the row for the current level supplies the current text, so a
            // level 0 item needs a level 0 row for anything to be set.
            currGuid = ((long)skill.iBaseSkillID << 32) + (skill.iCurrLevel);
            if (allSkillStrenData.ContainsKey(currGuid))
            {
                skill.strDes = allSkillStrenData[currGuid].strDes;
                // For a locked skill, the current row's need and text describe what unlocks it,
                // and Check runs on that need right away.
                if (skill.iState <= 0)  // 未解锁
                {
                    skill.toGetNeed = allSkillStrenData[currGuid].levelUpNeed;
                    skill.toGetNeed.Check();
                    skill.strGet = allSkillStrenData[currGuid].strNeed;
                }
            }
        }
    }
   
    public void LoadSkillVisual(int skill)
    {
        // -1 marks no skill and is ignored.
        if (skill == -1)
            return;
        if (skillsHadLoadedVisuals.Contains(skill))
        {
            return;
        }
        // The request is named by the skill id as text and looked up under the sk/ folder of
        // S_DIR. The id is recorded right after the request, before the asset arrives, so a second
        // call meanwhile does not request it again.
        Control.assetManager.LoadAsset(new SkillRequest(skill.ToString()), Resource.S_DIR + "sk/");
        skillsHadLoadedVisuals.Add(skill);
    }

    public void FinishLoadSkillResData(int skillId, Skill sk)
    {
        Debuger.LogWarning("Begin Load Skill Res = " + skillId);
        if (sk == null)
        {
            Debuger.LogWarning("null sk");
            return;
        }
        // When the minimum and maximum attack distances are both zero, Skill.CheckSkill runs
        // before the skill is registered.
        if (sk.min_attack_dis == 0 && sk.max_attack_dis == 0)
        {
            Skill.CheckSkill(sk);
        }
        // The skill is registered under skillId first; only then are each action's effects and
        // sounds requested.
        ComponentEngine.FightManager.Instance.AddSkill(skillId, sk);
        if (sk.actions != null)
        {
            foreach (Action action in sk.actions)
            {
                LoadActionVisual(action);
            }
        }
    }

    protected void LoadActionVisual(Action action)
    {
        if (action == null)
        {
            return;
        }
        if (action.vfx != null && action.vfx.Count > 0)
        {
            foreach (VisualEffect vfx in action.vfx)
            {
                LoadVisual(vfx.asset);
            }
        }
        // Suits with no bullet are skipped. For the rest, the warning effect and bullet effect are
        // requested from the effect folder and the bullet sound from the audio folder.
        foreach (BulletSuit suit in action.bullet_suits)
        {
            if (suit == null || suit.bullet == null)
            {
                continue;
            }
            if (suit.bullet.warn_effect != null)
            {
                LoadVisual(suit.bullet.warn_effect.asset);
            }
            if (suit.bullet.visual_effect != null)
            {
                LoadVisual(suit.bullet.visual_effect.asset);
            }
            if (suit.bullet.sound != null)
            {
                LoadSound(suit.bullet.sound.asset);
            }
        }
    }
    /// <summary>
    /// Loads both the visual and the sound asset of an effect row; the sound goes through LoadSound.
    /// </summary>
    public void LoadVisual(int visual)
    {
        if (visual != -1 && allVisuals.ContainsKey(visual))
        {
            LoadVisual(allVisuals[visual].visual.asset);
            LoadSound(allVisuals[visual].sound.asset);
        }
    }
    protected void LoadVisual(string visual)
    {
        // Null, empty and "-1" names mean no asset and are skipped; any other name is requested
        // from EFFECT_DIR.
        if (visual != null && visual != string.Empty && visual != "-1")
        {
            Control.assetManager.LoadAsset(new VisualRequest(visual), Resource.EFFECT_DIR);
        }
    }
    protected void LoadSound(string sound)
    {
        // Uses the same filter as LoadVisual(string), but requests the asset from AUDIO_DIR.
        if (sound != null && sound != string.Empty && sound != "-1")
        {
            Control.assetManager.LoadAsset(new VisualRequest(sound), Resource.AUDIO_DIR);
        }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public EffectBundle GetVisualEffect(int id)
    {
        if (allVisuals.ContainsKey(id))
        {
            return allVisuals[id];
        }
        return null;
    }
}
