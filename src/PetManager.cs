/*
 * Keeps a static registry of pets for the game. It reads a level table and a pet config table from
 * binary .dat files and merges in the owned-pet record saved in PlayerPrefs. It then fills up to
 * three battle slots and builds display strings of stats that show next-level gains in orange rich
 * text. LoadAllPetDataFromDat must run first, because it fills AllPets and creates the level
 * lookup that ModifyLevelUpData reads. SaveHadPet writes ownership, level and slot back in the
 * same text format that LoadPetRecord parses. For a scene, LoadScenePets copies the filled slots
 * into the pets list and spawns only the first through BornPet; InitBattlePet binds the spawned
 * unit to pets[0], and ChangeCurrBattlePet or HandleCurrPetDeath later swap a reserve into index
 * 0.
 */
using System;

using System.Collections.Generic;


using ComponentEngine;
using UnityEngine;


/// <summary>
/// All state is static, so there is one pet registry per process. Each PetData object is shared by
/// reference between AllPets, the battlePets slots and BattlePet.petData, so a change made through
/// one path shows in the others.
/// </summary>
public class PetManager
{
    public const int START_SKILL_INDEX = 1; //角色技能只有第2个开始

    public const int MAX_SKILL_COUNT = 2;  //宠物可以有2个技能

    /// <summary>
    /// Sets the size of the battlePets array; ModifyBattlePet ignores any position outside
    /// 0..MAX_BATTLE_PET-1, so a Pos of -1 means the pet is not in a slot.
    /// </summary>
    public const int MAX_BATTLE_PET = 3; //随身带宠物数量

    public const int SLIDE_ATTR_COUNT = 4; //宠物底层属性数量
    
    //全部宠物数据
    static public List<PetData> AllPets = new List<PetData>();

    //宠物等级数据
    static private Dictionary<long, PetLevelUpData> petLevelUpData;

    //当前出战宠物数据
    static private PetData[] battlePets = new PetData[MAX_BATTLE_PET]; //只可以随身带3只宠物


    //当前出战宠物数量
    static private int iBattlePetCount = 0;

    /// <summary>
    /// 当前出战宠物数据
    /// </summary>
    static public PetData[] BattlePets
    {
        get
        {
            // Returns the live slot array rather than a copy, so a caller that writes into it
            // changes what LoadScenePets will spawn.
            return battlePets;
        }
    }

    /// <summary>
    /// 当前出战宠物数量
    /// </summary>
    static public int BattlePetCount
    {
        get
        {
            // Goes up only in ModifyBattlePet and is reset to zero by LoadAllPetDataFromDat and
            // SaveBattlePet.
            return iBattlePetCount;
        }

    }

    /// <summary>
    /// 已获得宠物数量
    /// </summary>
    static private int iHadPetCount;
    static public int HadPetCount
    {
        get
        {
            // Goes up once for each saved record matched to a config row during loading and once
            // for each pet newly granted by SetHadPet; no code here lowers it.
            return iHadPetCount;
        }
    }

    /// <summary>
    /// 该宠物是否已出战
    /// </summary>
    /// <param name="petid"></param>
    /// <returns></returns>
    static public bool IsPetInBattle(int petid)
    {
        // Scans every slot, skipping empty ones, so a pet found in any slot counts as in battle,
        // not only the one that is spawned.
        for (int i = 0; i < battlePets.Length; ++i)
        {
            if (battlePets[i] == null)
            {
                continue;
            }
            if (battlePets[i].iGuid == petid)
            {
                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// 判断该宠物是否已获得
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    static public bool IsHadPet(int guid)
    {
        // AllPets holds every configured pet, owned or not, so finding a row is not enough; the
        // result is that row's isHad flag.
        if (AllPets == null)
        {
            return false;
        }
        for (int i = 0; i < AllPets.Count; ++i)
        {
            // The first entry with a matching guid decides the result; a guid with no config row
            // returns false.
            if (AllPets[i].iGuid == guid)
            {
                return AllPets[i].isHad;
            }
        }
        return false;
    }

    /// <summary>
    /// 处理当前出战宠物的死亡
    /// </summary>
    /// <param name="guid"></param>
    static public void HandleCurrPetDeath(int guid)
    {
        // Acts only when the dying guid is the active scene pet at pets[0]; a death reported for a
        // reserve or unknown pet is ignored. After it is marked dead, ChangeCurrBattlePet(-1)
        // brings in the first living reserve; if there is none, the dead pet stays at index 0.
        if (pets != null && pets.Count > 0 && pets[0] != null && pets[0].iGuid == guid)
        {
            pets[0].isDead = true;
            ChangeCurrBattlePet(-1);
        }
    }

    /// <summary>
    /// 保存已获得的宠物数据
    /// </summary>
    static public void SaveHadPet()
    {
        // With no pets loaded, it returns without writing, so any record saved earlier stays as it
        // was.
        if (AllPets == null || AllPets.Count < 1)
            return;
        string states = string.Empty;

        foreach (PetData pet in AllPets)
        {
            if (!pet.isHad)
                continue;
            // The separator goes before every entry except the first, giving no leading or
            // trailing '|'.
            if (states != string.Empty)
                states += "|";
            // Each owned pet becomes "guid,level,pos". For example, pet 101 at level 3 in slot 0
            // and pet 105 at level 1 in no slot give "101,3,0|105,1,-1". Unowned pets are left out
            // and are treated as unowned on the next load.
            states += string.Format("{0},{1},{2}", pet.iGuid, pet.iLevel, pet.Pos);

        }

        PlayerPrefs.SetString(RecordId.PET_STATE, states);
    }

    /// <summary>
    /// 加载宠物数据,在登陆加载完游戏数据后被调用
    /// </summary>
    static public void LoadAllPetDataFromDat()
    {
        // Slots and their count are cleared before loading; each pet placed from the record adds
        // one.
        battlePets = new PetData[MAX_BATTLE_PET]; //先重置出战宠物数据
        iBattlePetCount = 0;

        //读取已获得宠物信息
        List<HadPet> allHadPets = new List<HadPet>();
        // The owned count is rebuilt from scratch; saved records count only when they match a
        // config row further down, so a record for a pet missing from the config is dropped.
        iHadPetCount = 0;
        LoadPetRecord(ref allHadPets);

        // Earlier PetData objects are discarded from the list, and any scene BattlePet that still
        // refers to one keeps the old object.
        AllPets.Clear();
        //读取宠物等级信息
        if (petLevelUpData == null)
        {
            // The level table is read only while the lookup is still null, so later reloads reuse
            // the first result and skip this file.
            petLevelUpData = new Dictionary<long, PetLevelUpData>();
            FileIO file = new FileIO("ti_chongwu_dengji.dat", true);
            if (file.CheckFile())
            {
                try
                {
                    // A short count comes first, then each row's fields in a fixed order; the
                    // reads below must follow the file's column order exactly, or every later
                    // field and row will shift.
                    int nSize = file.GetShort();
                    Debuger.Log("ti_chongwu_dengji = " + nSize);
                    for (int i = 0; i < nSize; i++)
                    {
                        PetLevelUpData value = new PetLevelUpData();
                        value.iGuid = file.GetInt();
                        value.iLevel = file.GetInt();
                        value.iFight = file.GetInt();
                        value.iRealMaxHp = file.GetInt();
                        value.iRealAttack = file.GetInt();
                        value.iRealDefense = file.GetInt();
                        value.iMaxHp = file.GetInt();
                        value.iMaxEnergy = file.GetInt();
                        value.iAttack = file.GetInt();
                        value.iDefense = file.GetInt();
                        value.iPoFang = file.GetInt();
                        value.iHit = file.GetInt();
                        value.iDodge = file.GetInt();
                        value.iCrit = file.GetInt();
                        value.iTenacity = file.GetInt();
                        value.fRecoveryHp = file.GetInt();
                        value.fRecoveryEnergy = file.GetInt();
                        value.fAttackRecHp = file.GetInt();
                        value.fAttackRecEnergy = file.GetInt();
                        value.fHarmAddRate = file.GetInt();
                        value.fHarmRedRate = file.GetInt();
                        value.fCritHurtRate = file.GetInt();
                        value.fMoveSpeed = file.GetInt();
                        value.iDefenseNeed = file.GetInt();
                        value.iCritNeed = file.GetInt();
                        value.iDodgeNeed = file.GetInt();
                        value.strSkills = file.GetString();
                        value.levelUpNeed = new UpNeed();
                        value.levelUpNeed.InitGoods(file.GetString());
                        

                        // The key packs guid into the high 32 bits and level into the low bits.
                        // For example, guid 101 at level 3 gives 101*4294967296+3 = 433791696899,
                        // so each (pet, level) pair maps to a single key.
                        long petlevelid = ((long)value.iGuid << 32) + value.iLevel;
                        // If two rows share a guid and level, the later row replaces the earlier
                        // one instead of throwing.
                        if (!petLevelUpData.ContainsKey(petlevelid))
                        {
                            petLevelUpData.Add(petlevelid, value);
                        }
                        else
                        {
                            petLevelUpData[petlevelid] = value;
                        }
                        
                    }

                }

                catch (Exception e)
                {
                    // A read error stops parsing at that row; rows already added stay in the
                    // lookup, and the file is still closed below.
                    Debuger.Log(e.ToString());
                }
            }
            // Close runs whether or not CheckFile succeeded.
            file.Close();

        }

        //读取宠物配置信息
        FileIO petFile = new FileIO("ti_chongwu.dat", true);
        // Unlike the level table, the pet config is parsed again on every call and rebuilds
        // AllPets in file order.
        if (petFile.CheckFile())
        {
            try
            {
                int nSize = petFile.GetShort();
                Debuger.Log("ti_chongwu = " + nSize);
                for (int i = 0; i < nSize; i++)
                {
                    PetData value = new PetData();
                    value.iGuid = petFile.GetInt();
                    value.strName = petFile.GetString();
                    // The file stores numeric resource ids; Resource.GetResName turns them into
                    // the names used later for icons, models and skin textures.
                    value.strIcon = Resource.GetResName(petFile.GetInt());
                    value.strModel = Resource.GetResName(petFile.GetInt());
                    value.fScale = petFile.GetFloat();
                    value.fPos_Y = petFile.GetFloat();
                    value.fPos_Z = petFile.GetFloat();
                    value.iMaxArmor = petFile.GetInt();
                    value.fArmorRecovery = petFile.GetFloat();
                    value.strSkinTex = Resource.GetResName(petFile.GetInt());
                    // Colour channels are stored as 0-255 values and scaled to Unity's 0-1 range;
                    // for example, 255,128,0 becomes about (1, 0.502, 0).
                    value.skinColor = new Color(petFile.GetFloat() / 255, petFile.GetFloat() / 255, petFile.GetFloat() / 255);
                    value.strAiScript = petFile.GetString();
                    value.toGetNeed = new UpNeed();
                    value.toGetNeed.InitGoods(petFile.GetString());
                    value.strGet = petFile.GetString();
                    value.strDes = petFile.GetString();

                    // This must be created before ModifyLevelUpData, which clears and fills it.
                    value.currUpAttr = new Dictionary<string, string>();
                    // The first saved record with this pet's id wins; duplicate records for the
                    // same id are not looked at.
                    for (int j = 0; j < allHadPets.Count; ++j)
                    {
                        if (allHadPets[j].iPetId == value.iGuid)
                        {
                            value.isHad = true;
                            iHadPetCount++;
                            value.iLevel = allHadPets[j].iLevel;
                            value.Pos = allHadPets[j].iPos;
                            // isHad and the saved level are set before this call so that
                            // ModifyLevelUpData also builds the next-level preview and
                            // levelUpNeed, which it only does for owned pets.
                            ModifyLevelUpData(ref value);
                            // A saved Pos of -1 or out of range leaves the pet out of the slots;
                            // if two records name the same slot, the one parsed later takes it.
                            ModifyBattlePet(value, value.Pos);
                            break;
                        }
                    }

                    if (!value.isHad)
                    {
                        // Unowned pets show their level-1 stats, and because isHad is false they
                        // get no next-level preview.
                        value.iLevel = 1;
                        ModifyLevelUpData(ref value);
                    }
                    

                    AllPets.Add(value);
                }
            }

            catch (Exception e)
            {
                // A read error stops loading the remaining rows; pets already added to AllPets
                // stay.
                Debuger.Log(e.ToString());
            }

            petFile.Close();
        }

        // The parsed record is only needed during this load.
        allHadPets.Clear();
    }

    /// <summary>
    /// 读取个人保存记录
    /// </summary>
    /// <param name="allHadPets">已有宠物信息</param>
    static private void LoadPetRecord( ref List<HadPet> allHadPets)
    {
        // With no saved record the list stays empty, so every configured pet loads as unowned.
        if (!Control.isHadRecord)
            return;
        // PlayerPrefs returns an empty string when the key is missing. That splits into one empty
        // entry, which then has fewer than three comma fields and is skipped, so an empty record
        // yields no pets.
        string m_strState = PlayerPrefs.GetString(RecordId.PET_STATE); 
        if (m_strState != null)
        {
            //一条数据
            string[] states = m_strState.Split('|');

            if (states != null && states.Length >= 1)
            {
                //每个宠物状态
                foreach (string pet in states)
                {
                    if (pet == null)
                    {
                        continue;
                    }
                    //具体状态:0为id1为等级2为出战位置
                    string[] state = pet.Split(',');
                    // Entries with fewer than id, level and position are skipped; fields after the
                    // third are ignored.
                    if (state == null || state.Length < 3)
                    {
                        continue;
                    }

                    // A value that fails int.Parse drops only that entry; the others are still
                    // read.
                    try
                    {
                        HadPet tmp = new HadPet();
                        tmp.iPetId = int.Parse(state[0]);
                        tmp.iLevel = int.Parse(state[1]);
                        tmp.iPos = int.Parse(state[2]);
                        allHadPets.Add(tmp);
                    }
                    catch (Exception)
                    {
                        
                    }
                    
                }

            }

        }
    }

    /// <summary>
    /// 修改随身宠物
    /// </summary>
    /// <param name="pet"></param>
    static public void SaveBattlePet(PetData[] pet)
    {
        // Every pet is first marked as outside the slots, then pet[i] is placed in slot i, so the
        // array index is the slot. Null entries empty their slot, and entries past MAX_BATTLE_PET
        // are ignored. The new positions reach storage only when SaveHadPet runs.
        iBattlePetCount = 0;
        for (int i = 0; i < AllPets.Count; ++i)
        {
            AllPets[i].Pos = -1;
        }
        for (int i = 0; i < pet.Length; ++i)
        {
            ModifyBattlePet(pet[i], i);
        }

    }

    static private void ModifyBattlePet(PetData pet, int pos)
    {
        // Rejects -1 and any index past the slot array, so unplaced pets never enter a slot.
        if (pos >= battlePets.Length || pos < 0)
        {
            return;
        }
        // The slot is emptied first, so a null pet leaves it empty.
        if (battlePets[pos] != null)
        {
            battlePets[pos] = null;
        }
        if (pet != null)
        {
            // The slot index is written back into the pet, because GetPetTotalScore and SaveHadPet
            // read Pos rather than the slot array.
            pet.Pos = pos;
            battlePets[pos] = pet;
            ++iBattlePetCount;
        }
    }
    /// <summary>
    /// 宠物升级
    /// </summary>
    /// <param name="pet"></param>
    static public void LevelUpPet(ref PetData pet)
    {
        // No level cap is checked here; if the level table has no row for the new level,
        // ModifyLevelUpData leaves the stats unchanged while iLevel still rises.
        pet.iLevel++;
        if (pet.hadSkillItems != null)
        {
            // Icons of the current skills are freed before ModifyLevelUpData, which calls
            // ModifySkills with the new level's skill string and may change hadSkillItems.
            for (int i = 0; i < pet.hadSkillItems.Length; ++i)
            {
                if (pet.hadSkillItems[i].texPicture != null)
                {
                    Resource.FreeIcon(pet.hadSkillItems[i].strIcon);
                }
            }
        }
        ModifyLevelUpData(ref pet);
        if (pet.hadSkillItems != null)
        {
            for (int i = 0; i < pet.hadSkillItems.Length; ++i)
            {
                // Icons for the resulting skill set are loaded again at 60x60, whether or not the
                // skills changed.
                pet.hadSkillItems[i].texPicture = Resource.GetIcon(pet.hadSkillItems[i].strIcon, 60, 60,false,false);

            }
        }

    }

    /// <summary>
    /// 修改宠物等级数据
    /// </summary>
    /// <param name="pet"></param>
    static private void ModifyLevelUpData(ref PetData pet)
    {
        if (pet == null)
        {
            return;
        }

        long petlevelid = ((long)pet.iGuid << 32) + pet.iLevel;
        // When the table has no row for this guid and level, nothing changes, including
        // currUpAttr, levelUpNeed and existLevelUpData.
        if (petLevelUpData.ContainsKey(petlevelid))
        {
            // The dictionary is cleared first because Dictionary.Add below throws on a duplicate
            // key.
            pet.currUpAttr.Clear();
            PetLevelUpData upData = petLevelUpData[petlevelid];
            // The table's iFight value becomes the pet's score that GetPetTotalScore sums.
            pet.iTotalScore = upData.iFight;
            pet.iRealMaxHp = upData.iRealMaxHp;
            pet.iRealAttack = upData.iRealAttack;
            pet.iRealDefense = upData.iRealDefense;
            pet.iMaxHp = upData.iMaxHp;
            pet.iMaxEnergy = upData.iMaxEnergy;
            pet.iAttack = upData.iAttack;
            pet.iDefense = upData.iDefense;
            pet.iCrit = upData.iCrit;
            pet.iDodge = upData.iDodge;
            pet.iHit = upData.iHit;
            pet.iTenacity = upData.iTenacity;
            pet.iPoFang = upData.iPoFang;
            pet.iDefenseNeed = upData.iDefenseNeed;
            pet.iDodgeNeed = upData.iDodgeNeed;
            pet.iCritNeed = upData.iCritNeed;

            pet.fMoveSpeed = upData.fMoveSpeed;
            pet.fRecoveryHp = upData.fRecoveryHp;
            pet.fRecoveryEnergy = upData.fRecoveryEnergy;
            pet.fAttackRecHp = upData.fAttackRecHp;
            pet.fAttackRecEnergy = upData.fAttackRecEnergy;
            pet.fHarmAddRate = upData.fHarmAddRate;
            pet.fHarmRedRate = upData.fHarmRedRate;
            pet.fCritHurtRate = upData.fCritHurtRate;

            // Only stats above zero get a display line; SetLevelUpAttr relies on this to know
            // which keys already exist.
            if (pet.iMaxHp > 0)
            {
                pet.currUpAttr.Add("生    命:", pet.iMaxHp.ToString());
            }
            if (pet.iMaxEnergy > 0)
            {
                pet.currUpAttr.Add("能    量:", pet.iMaxEnergy.ToString());
            }
            if (pet.iAttack > 0)
            {
                pet.currUpAttr.Add("攻    击:", pet.iAttack.ToString());
            }
            if (pet.iDefense > 0)
            {
                // Defense is stored in tenths of a percent and shown with no decimals; for
                // example, 150 is shown as "15%". Crit and the other rate fields below use the
                // same scale.
                pet.currUpAttr.Add("防    御:", string.Format("{0:f0}%", pet.iDefense*0.1f));
            }
            if (pet.iCrit > 0)
            {
                pet.currUpAttr.Add("暴    击:", string.Format("{0:f0}%", pet.iCrit * 0.1f));
            }
            if (pet.iDodge > 0)
            {
                pet.currUpAttr.Add("闪    避:", pet.iDodge.ToString());
            }
            if (pet.iHit > 0)
            {
                pet.currUpAttr.Add("命    中:", pet.iHit.ToString());
            }
            if (pet.iTenacity > 0)
            {
                pet.currUpAttr.Add("韧    性:", pet.iTenacity.ToString());
            }
            if (pet.iPoFang > 0)
            {
                pet.currUpAttr.Add("破    防:", pet.iPoFang.ToString());
            }
            if (pet.fRecoveryHp > 0)
            {
                pet.currUpAttr.Add("生命恢复:", string.Format("{0:f0}%", pet.fRecoveryHp * 0.1f));
            }
            if (pet.fRecoveryEnergy > 0)
            {
                pet.currUpAttr.Add("能量恢复:", string.Format("{0:f0}%", pet.fRecoveryEnergy * 0.1f));
            }
            if (pet.fAttackRecHp > 0)
            {
                pet.currUpAttr.Add("攻击吸血:", pet.fAttackRecHp.ToString());
            }
            if (pet.fAttackRecEnergy > 0)
            {
                pet.currUpAttr.Add("攻击聚能:", pet.fAttackRecEnergy.ToString());
            }
            if (pet.fHarmAddRate > 0)
            {
                pet.currUpAttr.Add("伤害加成:", string.Format("{0:f0}%", pet.fHarmAddRate * 0.1f));
            }
            if (pet.fHarmRedRate > 0)
            {
                pet.currUpAttr.Add("伤害减免:", string.Format("{0:f0}%", pet.fHarmRedRate * 0.1f));
            }
            if (pet.fCritHurtRate > 0)
            {
                pet.currUpAttr.Add("暴击伤害:", string.Format("{0:f0}%", pet.fCritHurtRate * 0.1f));
            }

            // The skill set comes from the row for the current level.
            pet.ModifySkills(upData.strSkills);

            // Unowned pets stop here, so they never get a next-level preview and existLevelUpData
            // keeps its old value.
            if (!pet.isHad)
            {
                return;
            }
            //读取下一级宠物升级信息
            petlevelid = ((long)pet.iGuid << 32) + (pet.iLevel + 1);
            // Looks up the row for level+1 with the same key packing.
            if (petLevelUpData.ContainsKey(petlevelid))
            {
                pet.existLevelUpData = true;
                // levelUpNeed then holds the cost of reaching the next level, taken from that next
                // row.
                pet.levelUpNeed = petLevelUpData[petlevelid].levelUpNeed;
                SetLevelUpAttr(ref pet, petLevelUpData[petlevelid]);
            }
            else
            {
                // At the top level there is no next row, so existLevelUpData is false and
                // levelUpNeed keeps whatever it held before.
                pet.existLevelUpData = false;
            }
        }
    }

    /// <summary>
    /// 设置宠物下一级属性 只修改底层四位属性
    /// </summary>
    /// <param name="pet"></param>
    /// <param name="upData"></param>
    static private void SetLevelUpAttr(ref PetData pet, PetLevelUpData upData)
    {
        // Appends the gain to the next level in orange to each current stat line. For example,
        // iMaxHp 500 rising to 620 turns "500" into "500<color=orange>+120</color>". A stat that
        // is zero now but positive at the next level gets a new "0<color=orange>+X</color>" line
        // instead.
        if (pet == null || upData == null)
        {
            return;
        }
        int diff = 0;
        string value = string.Empty;
        // A stat that is zero at the next level is skipped entirely, and a stat that does not rise
        // leaves its line as it was.
        if (upData.iMaxHp > 0)
        {
            diff = upData.iMaxHp - pet.iMaxHp;
            if (pet.iMaxHp > 0)
            {
                if (diff > 0)
                {
                    // This indexer lookup is safe because ModifyLevelUpData added this key
                    // whenever the current value is above zero.
                    value = pet.currUpAttr["生    命:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["生    命:"] = value;
                }
            }
            else
            {
                // Add does not throw here, since ModifyLevelUpData adds no line for a stat whose
                // current value is zero.
                pet.currUpAttr.Add("生    命:", string.Format("0<color=orange>+{0}</color>", upData.iMaxHp));
            }


        }

        if (upData.iMaxEnergy > 0)
        {
            diff = upData.iMaxEnergy - pet.iMaxEnergy;
            if (pet.iMaxEnergy > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["能    量:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["能    量:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("能    量:", string.Format("0<color=orange>+{0}</color>", upData.iMaxEnergy));
            }


        }

        if (upData.iAttack > 0)
        {
            diff = upData.iAttack - pet.iAttack;
            if (pet.iAttack > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["攻    击:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["攻    击:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("攻    击:", string.Format("0<color=orange>+{0}</color>", upData.iAttack));
            }


        }

        if (upData.iDefense > 0)
        {
            diff = upData.iDefense - pet.iDefense;
            if (pet.iDefense > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["防    御:"];
                    // The gain uses the same tenths scale as the line; for example, defense going
                    // from 150 to 200 appends "+5%".
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff*0.1f);
                    pet.currUpAttr["防    御:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("防    御:", string.Format("0<color=orange>+{0:f0}%</color>", upData.iDefense * 0.1f));
            }


        }
        if (upData.iCrit > 0)
        {
            diff = upData.iCrit - pet.iCrit;
            if (pet.iCrit > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["暴    击:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["暴    击:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("暴    击:", string.Format("0<color=orange>+{0:f0}%</color>", upData.iCrit * 0.1f));
            }


        }
        if (upData.iDodge > 0)
        {
            diff = upData.iDodge - pet.iDodge;
            if (pet.iDodge > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["闪    避:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["闪    避:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("闪    避:", string.Format("0<color=orange>+{0}</color>", upData.iDodge));
            }


        }
        if (upData.iHit > 0)
        {
            diff = upData.iHit - pet.iHit;
            if (pet.iHit > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["命    中:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["命    中:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("命    中:", string.Format("0<color=orange>+{0}</color>", upData.iHit));
            }


        }
        if (upData.iTenacity > 0)
        {
            diff = upData.iTenacity - pet.iTenacity;
            if (pet.iTenacity > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["韧    性:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["韧    性:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("韧    性:", string.Format("0<color=orange>+{0}</color>", upData.iTenacity));
            }


        }
        if (upData.iPoFang > 0)
        {
            diff = upData.iPoFang - pet.iPoFang;
            if (pet.iPoFang > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["破    防:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["破    防:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("破    防:", string.Format("0<color=orange>+{0}</color>", upData.iPoFang));
            }


        }
        // The recovery, damage-rate and crit-damage blocks that follow show their gain as a
        // percent in tenths, while the on-attack recovery blocks show raw numbers.
        if (upData.fRecoveryHp > 0)
        {
            diff = upData.fRecoveryHp - pet.fRecoveryHp;
            if (pet.fRecoveryHp > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["生命恢复:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["生命恢复:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("生命恢复:", string.Format("0<color=orange>+{0:f0}%</color>", upData.fRecoveryHp * 0.1f));
            }

        }
        if (upData.fRecoveryEnergy > 0)
        {
            diff = upData.fRecoveryEnergy - pet.fRecoveryEnergy;
            if (pet.fRecoveryEnergy > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["能量恢复:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["能量恢复:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("能量恢复:", string.Format("0<color=orange>+{0:f0}%</color>", upData.fRecoveryEnergy * 0.1f));
            }


        }
        // Shown as a raw number with no percent, the same way ModifyLevelUpData shows this stat.
        if (upData.fAttackRecHp > 0)
        {
            diff = upData.fAttackRecHp - pet.fAttackRecHp;
            if (pet.fAttackRecHp > 0)
            {
                if (diff > 0)
                {
                    value = pet.currUpAttr["攻击吸血:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["攻击吸血:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("攻击吸血:", string.Format("0<color=orange>+{0}</color>", upData.fAttackRecHp));
            }


        }
        if (upData.fAttackRecEnergy > 0)
        {
            diff = upData.fAttackRecEnergy - pet.fAttackRecEnergy;
            if (pet.fAttackRecEnergy > 0)
            {

                if (diff > 0)
                {
                    value = pet.currUpAttr["攻击聚能:"];
                    value += string.Format("<color=orange>+{0}</color>", diff);
                    pet.currUpAttr["攻击聚能:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("攻击聚能:", string.Format("0<color=orange>+{0}</color>", upData.fAttackRecEnergy));
            }


        }
        if (upData.fHarmAddRate > 0)
        {
            diff = upData.fHarmAddRate - pet.fHarmAddRate;
            if (pet.fHarmAddRate > 0)
            {

                if (diff > 0)
                {
                    value = pet.currUpAttr["伤害加成:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["伤害加成:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("伤害加成:", string.Format("0<color=orange>+{0:f0}%</color>", upData.fHarmAddRate * 0.1f));
            }


        }
        if (upData.fHarmRedRate > 0)
        {
            diff = upData.fHarmRedRate - pet.fHarmRedRate;
            if (pet.fHarmRedRate > 0)
            {

                if (diff > 0)
                {
                    value = pet.currUpAttr["伤害减免:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["伤害减免:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("伤害减免:", string.Format("0<color=orange>+{0:f0}%</color>", upData.fHarmRedRate * 0.1f));
            }


        }
        if (upData.fCritHurtRate > 0)
        {
            diff = upData.fCritHurtRate - pet.fCritHurtRate;
            if (pet.fCritHurtRate > 0)
            {

                if (diff > 0)
                {
                    value = pet.currUpAttr["暴击伤害:"];
                    value += string.Format("<color=orange>+{0:f0}%</color>", diff * 0.1f);
                    pet.currUpAttr["暴击伤害:"] = value;
                }
            }
            else
            {
                pet.currUpAttr.Add("暴击伤害:", string.Format("0<color=orange>+{0:f0}%</color>", upData.fCritHurtRate * 0.1f));
            }


        }
    }

    /// <summary>
    /// 获得所有出战宠物的战斗力总和
    /// </summary>
    /// <returns></returns>
    static public int GetPetTotalScore()
    {
        // Sums iTotalScore only for owned pets whose Pos marks a slot, that is Pos of 0 or more.
        if (AllPets == null)
        {
            return 0;
        }
        int score = 0;

        foreach (PetData pet in AllPets)
        {
            if (pet.isHad &&  pet.Pos >= 0)
            {
                score += pet.iTotalScore;
            }
        }
        return score;
    }

    /// <summary>
    /// This is the scene roster: index 0 is the pet that is spawned and fighting, and the other
    /// entries are reserves waiting to be swapped in.
    /// </summary>
    static public List<BattlePet> pets;
    /// <summary>
    /// Becomes true as soon as any slot is filled when a scene loads.
    /// </summary>
    static public bool hadBattlePet;
    /// <summary>
    /// 加载场景宠物信息
    /// </summary>
    /// <param name="bornPos">出生位置</param>
    /// <param name="bornDir">出生朝向</param>
    static public void LoadScenePets(Vector3 bornPos, Vector3 bornDir)
    {
        if (AllPets == null)
        {
            return;
        }
        // The list is created on first use; ChangeCurrBattlePet and InitBattlePet need it to
        // exist.
        if (pets == null)
        {
            pets = new List<BattlePet>();
        }
        //清除数据 释放图片
        for (int i = 0; i < pets.Count; ++i)
        {
            // Entries from the previous scene are reset and their photos freed before the list is
            // cleared, so icons loaded per scene are released again.
            if (pets[i] == null)
            {
                continue;
            }
            pets[i].isDead = false;
            pets[i].unitCore = null;
            Resource.FreeIcon(pets[i].strIcon);
        }
        pets.Clear();

        hadBattlePet = false;

        //设置出生位置
        Quaternion rotation = Quaternion.Euler(0f, -180f, 0f);

        // Rotating forward by -180 degrees about Y points it along -Z, so the spawn point moves 6
        // units that way; for example, (10,0,10) becomes (10,0,4).
        bornPos = bornPos + rotation * Vector3.forward * 6f;

        //逻辑需要设置只对前1只宠物进行pet_born消息的处理
        bool first = false;
        // Slots are read in order, so pets follows slot order with empty slots skipped, and index
        // 0 is the lowest filled slot.
        for (int i = 0; i < battlePets.Length; ++i)
        {
            if (battlePets[i] != null)
            {
                //宠物添加到数据队列中并设置初始血量
                BattlePet pet = new BattlePet();
                pet.iGuid = battlePets[i].iGuid;
                pet.strIcon = battlePets[i].strIcon;
                pet.texPhoto = Resource.GetIcon(pet.strIcon,60,60,false,false);

                // Each pet enters the scene at its full iRealMaxHp.
                pet.iCurrHp = battlePets[i].iRealMaxHp;
                pet.petData = battlePets[i];

                pets.Add(pet);
                hadBattlePet = true;

                if (!first)
                {
                    // Only the first filled slot is spawned, through the first-born path; the
                    // others stay in pets until ChangeCurrBattlePet brings them out.
                    BornPet(battlePets[i], pet.iCurrHp, bornPos, bornDir, true);
                    first = true;
                }
            }
        }
    }

    static void BornPet(PetData pet, int currHp, Vector3 bornPos, Vector3 bornDir, bool first, bool try_use = false)
    {
        // Builds the spawn message from the pet's data; smallType carries the pet's slot position.
        MilitaryBornSync syncdata = new MilitaryBornSync();
        syncdata.bigType = EUnitType.EPet;
        syncdata.isTryUse = try_use;
        syncdata.smallType = pet.Pos;
        syncdata.strName = pet.strName;
        syncdata.strModelName = pet.strModel;
        syncdata.strIcon = pet.strIcon;
        syncdata.iRealId = pet.iGuid;
        syncdata.strAiScript = pet.strAiScript;
        syncdata.fSize = pet.fScale;
        syncdata.skinColor = pet.skinColor;
        syncdata.strSkinTex = pet.strSkinTex;
        syncdata.iCurrHp = currHp;
        // Combat uses the "real" HP, attack and defense values, while the stat text built in
        // ModifyLevelUpData shows the other set of values.
        syncdata.iMaxHp = pet.iRealMaxHp;
        syncdata.iMaxEnergy = pet.iMaxEnergy;
        syncdata.fRecoveryHp = pet.fRecoveryHp;
        syncdata.fRecoveryEnergy = pet.fRecoveryEnergy;
        syncdata.iAttack = pet.iRealAttack;
        syncdata.iDefense = pet.iRealDefense;
        syncdata.fAttackInterval = pet.fAttackInterval;
        syncdata.fMoveSpeed = pet.fMoveSpeed;
        syncdata.iPoFang = pet.iPoFang;
        syncdata.iHit = pet.iHit;
        syncdata.iDodge = pet.iDodge;
        syncdata.iCrit = pet.iCrit;
        syncdata.fAttackRecHp = pet.fAttackRecHp;
        syncdata.fAttackRecEnergy = pet.fAttackRecEnergy;
        syncdata.iTenacity = pet.iTenacity;
        syncdata.fCritHurtRate = pet.fCritHurtRate;
        syncdata.fReduceSkillCold = pet.fReduceSkillCold;
        syncdata.fHarmAddRate = pet.fHarmAddRate;
        syncdata.fHarmRedRate = pet.fHarmRedRate;
        syncdata.iMaxArmor = pet.iMaxArmor;
        syncdata.fArmorRecovery = pet.fArmorRecovery;

        syncdata.iDodgeNeed = pet.iDodgeNeed;
        syncdata.iCritNeed = pet.iCritNeed;
        syncdata.iDefenseNeed = pet.iDefenseNeed;

        syncdata.fAlertRange = pet.fAlertRange;
        syncdata.fChaseRange = pet.fChaseRange;
        syncdata.bornPos = bornPos;
        syncdata.bornDir = bornDir;
        syncdata.isEulerAngles = true;
        // The spawned unit is tied to the player's actor as its master.
        syncdata.iMaster = PlayerManager.player.iActorId;
        if (pet.hadSkillItems != null)
        {
            // Skill ids are copied in the pet's skill order, and a skill asset request is queued
            // for each one.
            syncdata.skills = new int[pet.hadSkillItems.Length];
            for (int j = 0; j < pet.hadSkillItems.Length; ++j)
            {
                syncdata.skills[j] = pet.hadSkillItems[j].iBaseSkillID;
                Control.assetManager.LoadAsset(new SkillRequest(pet.hadSkillItems[j].iBaseSkillID.ToString()), Resource.SKILL_DIR);
            }
        }
        // The first pet of a scene goes through SetFirstBornAsset; swaps and try-use pets go
        // through SetActorBornAsset.
        if (first)
        {
            //第一只根据对应状态进行初始化
            Control.assetManager.SetFirstBornAsset(syncdata);
        }
        else
        {
            Control.assetManager.SetActorBornAsset(syncdata);
        }
    }

    /// <summary>
    /// Try-use units are handed to AI control and added to the fight without going into pets. Any
    /// other unit is bound to pets[0], so this assumes the unit that just spawned is the active
    /// roster pet. When pets is empty, nothing happens, and pets must already exist from
    /// LoadScenePets.
    /// </summary>
    static public void InitBattlePet(DomeUnitCore core, int pos, bool tryuse)
    {
        if (tryuse)
        {
            core.StartAiControl(20f);
            DomeSceneCore.fightManager.Actors.AddLast(core);
        }
        else if (pets.Count > 0)
        {
            pets[0].unitCore = core;
            pets[0].combatPart = core.CombatPart;
            core.StartAiControl(20f);
            DomeSceneCore.fightManager.Actors.AddLast(core);
        }
    }

    /// <summary>
    /// 宠物切换
    /// </summary>
    static public void ChangeCurrBattlePet(int click = -1)
    {
        // Needs pets to be non-empty and pets[0].unitCore to have been bound by InitBattlePet,
        // because the outgoing unit's position and combat HP are read from it.
        BattlePet curr = pets[0];   //当前宠物
        BattlePet nextpet = null;   //下只宠物
        if (click == -1)
        {
            // With no choice given, the first living reserve after index 0 is chosen, and click
            // becomes its index for the swap below.
            for (int i = 1; i < pets.Count; ++i)
            {
                if (pets[i].isDead)
                {
                    continue;
                }
                click = i;
                nextpet = pets[i];
                break;
            }
        }
        else
        {
            // An explicit index is used only if it is inside the list and that pet is alive.
            if (pets.Count > click && !pets[click].isDead)
            {
                nextpet = pets[click];
            }
        }
        // When no living candidate is found, the active pet stays as it is.
        if (nextpet == null || nextpet.isDead)
        {
            return;   //没有宠物了
        }

        // The position is taken before the old unit is removed, so the new pet appears exactly
        // where the old one stood.
        Vector3 pos = curr.unitCore.Position.CurrPosition;
        //切换宠物数据
        curr.unitCore.EndAiControl();
        // The two entries swap places, and the outgoing pet keeps its remaining combat HP; for
        // example, a pet at 300 of 800 HP comes back later with 300.
        pets[0] = nextpet;
        pets[click] = curr;
        pets[click].iCurrHp = curr.combatPart.iCurrHp;

        // The old unit is removed from the scene before the new one is spawned at the saved
        // position, with zero direction and through the non-first spawn path.
        SceneManager.sceneCore.RemoveUnit(curr.unitCore.iRealId);//产生新宠物之前先移除
        //生成新宠物
        BornPet(pets[0].petData, pets[0].iCurrHp, pos, Vector3.zero, false);
    }

    static public void HandleTryUsePet(int petid, int level)
    {
        if (AllPets == null)
        {
            return;
        }

        // A separate PetData is built so that the trial spawn never changes the real entry in
        // AllPets; only appearance fields are copied from the matching config row.
        PetData tmp=new PetData();
        for (int i = 0; i < AllPets.Count; ++i)
        {
            if (AllPets[i].iGuid == petid)
            {
                tmp.iGuid = AllPets[i].iGuid;
                tmp.strName = AllPets[i].strName;
                tmp.strModel = AllPets[i].strModel;
                tmp.strIcon = AllPets[i].strIcon;
                tmp.strAiScript = AllPets[i].strAiScript;
                tmp.fScale = AllPets[i].fScale;
                tmp.skinColor = AllPets[i].skinColor;
                tmp.strSkinTex = AllPets[i].strSkinTex;
                break;
            }
        }
        if (tmp != null)
        {
            // The stats come from the level table for the requested level. Since tmp.isHad is
            // false, no next-level preview is built, and the pet spawns at full real HP at the
            // player's position with try_use set.
            tmp.iLevel = level;
            tmp.currUpAttr = new Dictionary<string, string>();
            ModifyLevelUpData(ref tmp);
            BornPet(tmp, tmp.iRealMaxHp, PlayerManager.playerPos.CurrPosition, Vector3.zero, false, true);

        }
    }
    /// <summary>
    /// 设置已获得宠物
    /// </summary>
    /// <param name="pet"></param>
    static public void SetHadPet(PetData pet, int level = 1)
    {

        // Only pets not yet owned are granted; calling again for an owned pet does nothing, even
        // with a higher level.
        if (pet != null && !pet.isHad)
        {
            if (pet.isHad == false)
            {
                // A newly granted pet is counted, left out of the slots with Pos -1, and shown
                // through PetViewGUI.
                iHadPetCount++; 
                pet.Pos = -1;
                pet.isHad = true;
                Control.guiManager.OpenGUI(new PetViewGUI(pet));
            }

            // The level can only rise or stay the same; for example, a pet at level 1 granted at
            // level 3 moves to 3, while a request for a lower level leaves the level as it is.
            if (pet.iLevel <= level)
            {
                pet.iLevel = level;
                #region 更新 释放内存和评估图片
                if (pet.hadSkillItems != null)
                {
                    for (int i = 0; i < pet.hadSkillItems.Length; ++i)
                    {
                        if (pet.hadSkillItems[i].texPicture != null)
                        {
                            Resource.FreeIcon(pet.hadSkillItems[i].strIcon);
                        }
                    }
                }
                // With isHad now true, this call also fills in the next-level preview and
                // levelUpNeed.
                ModifyLevelUpData(ref pet);
                // Skill icons are loaded again only while the pet GUI is open.
                if (Control.guiManager.FindGUI(GUIType.PET) != null && pet.hadSkillItems != null)
                {
                    for (int i = 0; i < pet.hadSkillItems.Length; ++i)
                    {
                        pet.hadSkillItems[i].texPicture = Resource.GetIcon(pet.hadSkillItems[i].strIcon, 60, 60, false, false);

                    }
                }
                #endregion
            }
        }
    }

    static public void SetHadPet(int id, int level = 1)
    {
        if (AllPets != null)
        {
            for (int i = 0; i < AllPets.Count; ++i)
            {
                // The first config row with this id is granted; an unknown id does nothing.
                if (AllPets[i].iGuid == id)
                {
                    SetHadPet(AllPets[i], level);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 读取所有宠物图片资源
    /// </summary>
    static public void LoadIcons()
    {
        // For every pet, loads its requirement icons and checks them, then its 60x60 photo and its
        // 84x84 skill icons.
        if (AllPets.Count<=0)
        {
            return;
        }
        foreach (PetData pet in AllPets)
        {
            LoadIcon(pet);
        }

    }

    /// <summary>
    /// Counts the actions available now: owned pets that can level up and unowned pets that can be
    /// obtained. Check is still called on the other requirement of each pet, but its result is not
    /// counted.
    /// </summary>
    static public void CheckAllNeed()
    {
        if (AllPets.Count <= 0)
        {
            return;
        }
        int count = 0;
        foreach (PetData pet in AllPets)
        {
            if (pet.isHad)
            {
                if (pet.toGetNeed != null)
                {
                    pet.toGetNeed.Check();
                }
                if (pet.levelUpNeed != null)
                {
                    pet.canLevelUp = pet.levelUpNeed.Check();
                    count += pet.canLevelUp ? 1 : 0;
                }
            }
            else
            {
                if (pet.toGetNeed != null)
                {
                    pet.canGet = pet.toGetNeed.Check();
                    count += pet.canGet ? 1 : 0;
                }
                if (pet.levelUpNeed != null)
                {
                    pet.levelUpNeed.Check();
                }

            }
        }
        // The pet system flag on the main GUI is set when at least one action is available and
        // cleared otherwise.
        MainGUI.ModifySystemState(GUIType.PET, count > 0);
    }

    static public void LoadIcon(PetData value)
    {
        if (value.toGetNeed != null)
        {
            // Requirement icons are loaded with false here, and FreeIcon calls the same method
            // with true.
            value.toGetNeed.LoadIcon(false);
            value.toGetNeed.Check();
        }
        if (value.levelUpNeed != null)
        {
            value.levelUpNeed.LoadIcon(false);
            value.levelUpNeed.Check();
        }
        value.texPhoto = Resource.GetIcon(value.strIcon, 60, 60, false, false);
        if (value.hadSkillItems != null)
        {
            foreach (SkillItem skill in value.hadSkillItems)
            {
                if (skill.strIcon != null)
                {
                    // Skill icons are loaded at 84x84 here, while LevelUpPet and SetHadPet load
                    // them at 60x60.
                    skill.texPicture = Resource.GetIcon(skill.strIcon, 84, 84, false, false);
                }
            }
        }
    }
    /// <summary>
    /// 释放图片资源
    /// </summary>
    static public void FreeIcons()
    {
        if (AllPets.Count<=0)
        {
            return;
        }
        foreach (PetData pet in AllPets)
        {
            FreeIcon(pet);
        }
    }


    static public void FreeIcon(PetData value)
    {
        // The photo is freed only if it was loaded; skill icons below are freed whenever they have
        // a name.
        if (value.texPhoto != null)
        {
            Resource.FreeIcon(value.strIcon);
        }
        if (value.hadSkillItems != null)
        {
            foreach (SkillItem skill in value.hadSkillItems)
            {
                if (skill.strIcon != null)
                {
                    Resource.FreeIcon(skill.strIcon);
                }
            }
        }

        if (value.toGetNeed != null)
        {
            value.toGetNeed.LoadIcon(true);
        }
        if (value.levelUpNeed != null)
        {
            value.levelUpNeed.LoadIcon(true);
        }
    }

    /// <summary>
    /// 宠物模型
    /// </summary>
    static public void LoadObjects()
    {
        // For every pet, a model spawn is requested and tagged for the pet GUI, through the same
        // SetActorBornAsset path used for battle spawns.
        if (AllPets.Count<=0)
        {
            return;
        }
        foreach (PetData pet in AllPets)
        {
            ModelViewSync sync = new ModelViewSync();
            sync.iInGUI = GUIType.PET; 
            sync.iModelId = pet.iGuid;
            sync.strName = pet.strName;
            sync.strModelName = pet.strModel;
            sync.skinColor = pet.skinColor; 
            sync.fSize = pet.fScale;
            sync.strSkinTex = pet.strSkinTex;

            Control.assetManager.SetActorBornAsset(sync);
        }
    }
    /// <summary>
    /// 释放模型
    /// </summary>
    static public void FreeObjects()
    {
        // Destroys each pet's model object where one is set.
        if (AllPets.Count<=0)
        {
            return;
        }
        foreach (PetData pet in AllPets)
        {
            if (pet.model != null)
            {
                GameObject.Destroy(pet.model);
            }
        }
    }
}
