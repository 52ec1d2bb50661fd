/*
 * Keeps the local player's state in static fields and runs its lifecycle. LoadPlayerData reads
 * three binary tables: actor definitions, per-level stats and attribute-to-score weights.
 * CreateRecord or LoadRecordData then picks the first actor as the current player and starts or
 * restores its save. CalcPlayersAttr rebuilds stats from the level table, adds fashion bonuses and
 * sums a weighted combat score, and ModifyExp calls it again after level-ups. SaveAllPlayerData
 * and its helpers write progress to PlayerPrefs, and LoadScenePlayers copies a separately computed
 * stat set into a spawn message for the scene.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;

/// <summary>
/// All fields are static, so every PlayerManager instance works on the same player, record and
/// tables; the instance methods only act on that shared state.
/// </summary>
public class PlayerManager
{

	public static GameObject playerGameObject;//玩家对象
	public static PositionComponent playerPos = null;
	/// <summary>
	/// InitFightSkillData, HandleGetSkill, ModifyExp and HandleRelivePlayer each check this for
	/// null before using it.
	/// </summary>
	public static DomeUnitCore playerState = null;//玩家状况
	public static CombatPartComponent playerFightAttr = null;//玩家属性对象
	/// <summary>
	/// The current hero; CreateRecord and LoadRecordData both set it to allCreatePlayer[0], and
	/// CalcPlayersAttr and ModifyExp change its fields in place.
	/// </summary>
	public static Player player;//玩家对象
	public static Record currRecord;
	private static bool isInFuben;
	/// <summary>
	/// Holds a copy of player.EuqipTotalScore, taken at the end of each CalcPlayersAttr.
	/// </summary>
	public static int TotalScore = 0;//玩家战斗力
	public static Transform CurrControlPlayerTrans;//当前镜头控制的目标对象
	
	/// <summary>
	/// Highest iLevel seen while loading the level table; a player at or above it gets
	/// UpdateExperience -1 and gains no more experience.
	/// </summary>
	private  static int iMaxPlayerLevel = 0;//玩家最大等级
	/// <summary>
	/// Every actor definition from the actor table, in file order; only index 0 is used as the
	/// current player.
	/// </summary>
	private static Player[] allCreatePlayer;
	
	/// <summary>
	/// Rows of the level table; lookups scan it in order for the first row whose iLevel equals the
	/// player's level.
	/// </summary>
	private static List<LevelUpData> playerLevelData;
	/// <summary>
	/// Weight for each attribute when turning stats into the combat score; if the file repeats a
	/// type, the later value wins.
	/// </summary>
	private static Dictionary<EnumAttrType, float> attrFactor;
	
	//当前玩家技能数据
	private static SkillItem[] currQuickSkillItems;

    /// <summary>
    /// 当前玩家技能数据
    /// </summary>
    public static SkillItem[] CurrQuickSkillItems 
	{
		get
		{
			return currQuickSkillItems;
		}
	}
	
	/// <summary>
	/// 每个属性与战斗力的系数
	/// 例如战斗力=每个属性*系数+......=totalScore
	/// </summary>
	public float GetAttrFactor(EnumAttrType type)
	{
		// An attribute missing from the table has weight 0, so it adds nothing to a score.
		if (attrFactor.ContainsKey(type))
		{
			return attrFactor[type];                              
		}
		return 0;
	}
	
	public static bool IsInFuben
	{
		get {
			return isInFuben;
		} 
		set
		{
			isInFuben = value;
		}
	}
	
	/// <summary>
	/// 点击开始游戏后控制角色显示
	/// </summary>
	public void CreateRecord()
	{
		// Starts a new record with the first actor and clears the fuben flag.
		isInFuben = false;
		currRecord = new Record();
		currRecord.currPlayer = allCreatePlayer[0];
		player = currRecord.currPlayer;
		
		// Array assignment copies the reference, so skill state changes through
		// currQuickSkillItems are also seen in player.skillItems.
		currQuickSkillItems = player.skillItems;
		
		Control.netManager.SendLog(NetManager.LogType.ERegister, 0, 1, 1, String.Empty);
		player.InitScene();
		
		//创建存档处理
		player.CreateRecordProps();
		player.CreateRecordFashion();
		
		// Runs after the initial props and fashion are created, so the stat and score calculation
		// sees the state those calls set up.
		InitPlayersData();		
    }
	
	/// <summary>
	/// 副本完读取退出
	/// </summary>
	public void LogoutFuben()
	{
		Control.guiManager.CloseAllGUI();
		isInFuben = false;
		
		// The instance flag is cleared and the base scene is marked as loaded before the fight GUI
		// is opened again.
		Control.sceneManager.FinishLoadBaseScene = true;
		
		Control.fightGUI.Open();
	}
	
	public void InitGame()
	{
		// InitPlayersData returns true on every path, so the login log and GameLogin always follow
		// the attribute calculation.
		if (InitPlayersData())
		{
			Control.netManager.SendLog(NetManager.LogType.ELogin, 0, 1, 1, String.Empty);
			Control.netManager.GameLogin();
		}
	}
	
	public void InitFightSkillData()
	{
		// Does nothing until both the skill array and the combat unit exist.
		if (currQuickSkillItems == null || playerState == null)
		{
			return;
		}
		
		for (int i = 0; i < currQuickSkillItems.Length; i++) 
		{
			// Entries with iState 0 or below are not registered; HandleGetSkill registers such a
			// skill later, once its state becomes positive.
			if (currQuickSkillItems[i].iState <= 0)
			{
				continue;
			}
			
			SkillData sData = new SkillData();
			sData.iBaseSkillId = currQuickSkillItems[i].iBaseSkillID;
			sData.iRealSkillId = currQuickSkillItems[i].iTargetSkill;
			// The slot position is the index in the quick-skill array, the same value
			// HandleGetSkill uses.
			sData.iPos = i;
			sData.fColdTime = currQuickSkillItems[i].fColdTime;
			// The attack range comes from FightManager by base skill ID, not from the SkillItem.
			sData.fAttackRange = FightManager.Instance.GetSkillRange(sData.iBaseSkillId);	
			playerState.AddSkillData(sData);	
		}
	}

    /// <summary>
    /// 根据等级，船坞，装备，进行属性计算
    /// </summary>
    /// <returns></returns>
    private bool InitPlayersData()
    {
        // Runs before CalcPlayersAttr, which adds FashionManagr.sumAttrList onto the stats.
        FashionManagr.InitFashionAttr();
        CalcPlayersAttr();
        return true;
    }

    /// <summary>
    /// 每次战斗前初始化玩家数据，计算属性值
    /// </summary>
    public void CalcPlayersAttr()
    {
            //读取玩家数据
            ReadPlayerLevelAttr(ref player);

            //计算玩家时装属性加成
            CalculateFashionAttribute(ref player);

        // ReadPlayerLevelAttr assigns level stats rather than adding them, which resets them
        // before the fashion bonuses are added on top; the score is then rebuilt from zero.
        player.EuqipTotalScore = 0;
        // Each weight multiplies one stat, and the product is truncated toward zero before it is
        // added. For example MaxHP 1000 with weight 0.35 adds 350, and Attack 57 with weight 0.5
        // adds 28. Types without a case here, such as armor, do not count toward the score.
        foreach (KeyValuePair<EnumAttrType, float> item in attrFactor)
        {
            switch (item.Key)
            {
                case EnumAttrType.iMaxHp://气血上限
                    player.EuqipTotalScore += (int)(player.MaxHP * item.Value);
                    break;
                case EnumAttrType.iMaxEnergy://最大怒气值
                    player.EuqipTotalScore += (int)(player.iMaxEnergy * item.Value);
                    break;
                case EnumAttrType.iAttack://攻击
                    player.EuqipTotalScore += (int)(player.Attack * item.Value);
                    break;
                case EnumAttrType.iDefense://防御
                    player.EuqipTotalScore += (int)(player.Defense * item.Value);
                    break;
                case EnumAttrType.iHit://命中
                    player.EuqipTotalScore += (int)(player.iHit * item.Value);
                    break;
                case EnumAttrType.iPoFang://穿透
                    player.EuqipTotalScore += (int)(player.iPoFang * item.Value);
                    break;
                case EnumAttrType.iCrit://暴击
                    player.EuqipTotalScore += (int)(player.iCrit * item.Value);
                    break;
                case EnumAttrType.iTenacity://韧性
                    player.EuqipTotalScore += (int)(player.iTenacity * item.Value);
                    break;
                case EnumAttrType.iDodge://闪避
                    player.EuqipTotalScore += (int)(player.iDodge * item.Value);
                    break;
               
                case EnumAttrType.fMoveSpeed://移动速度
                    player.EuqipTotalScore += (int)(player.fMoveSpeed * item.Value);
                    break;
                            
                default:
                    break;
            }
        }
		
		// Copies the result into the shared static score.
		TotalScore = player.EuqipTotalScore;
    }

    /// <summary>
    /// 根据当前等级修改升级需要经验
    /// </summary>
    private void ModifyPlayerLevelUpdateExperience(ref Player pl)
    {
        // Only refreshes the experience needed for the next level and leaves stats alone. If no
        // row matches, the old threshold stays.
        if (playerLevelData == null)
        {
            return;
        }
        foreach (LevelUpData item in playerLevelData)
        {
            if (item.iLevel == pl.Level)
            {
                pl.UpdateExperience = item.iUpdateExperience;
                break;
            }
        }
    }
    /// <summary>
    /// 根据Level读取各相应数据
    /// </summary>
    private void ReadPlayerLevelAttr(ref Player pl, bool fuben = false)
    {
        // Copies every stat of the matching level row onto pl; with no table or no matching row,
        // pl is left unchanged.
        if (playerLevelData == null)
        {
            return;
        }
        foreach (LevelUpData item in playerLevelData)
        {
            if (item.iLevel == pl.Level)
            {
                pl.UpdateExperience = item.iUpdateExperience;

                // At or above the highest table level the threshold becomes -1, which ModifyExp
                // treats as no further levelling.
                if (pl.Level >= iMaxPlayerLevel)
                {
                    pl.UpdateExperience = -1;
                }

                pl.MaxHP = item.iMaxHp;
                pl.iMaxEnergy = item.iMaxEnergy;
                pl.RecoveryHP = item.fRecoveryHp;
                pl.fRecoveryEnergy = item.fRecoveryEnergy;
                pl.Attack = item.iAttack;
                pl.Defense = item.iDefense;
                pl.fAttackInterval = item.fAttackInterval;
                pl.fMoveSpeed = item.fMoveSpeed;
                pl.iPoFang = item.iPoFang;
                pl.iHit = item.iHit;
                pl.iDodge = item.iDodge;
                pl.iCrit = item.iCrit;
                pl.fAttackRecHp = item.fAttackRecHp;
                pl.fAttackRecEnergy = item.fAttackRecEnergy;
                pl.iTenacity = item.iTenacity;
                pl.fCritHurtRate = item.fCritHurtRate;
                pl.fReduceSkillCold = item.fReduceSkillCold;
                pl.fHarmAddRate = item.fHarmAddRate;
                pl.fHarmRedRate = item.fHarmRedRate;
                pl.iMaxArmor = item.iMaxArmor;
                pl.fArmorRecovery = item.fArmorRecovery;
                pl.iDodgeNeed = item.iDodgeNeed;
                pl.iCritNeed = item.iCritNeed;
                pl.iDefenseNeed = item.iDefenseNeed;
                break;
            }
        }
    }

    /// <summary>
    /// 计算玩家时装属性加成
    /// </summary>
    /// <param name="player">主角</param>
    private void CalculateFashionAttribute(ref Player player, bool real = false)
    {
        // real selects FashionManagr.sumRealAttrList instead of sumAttrList; LoadScenePlayers
        // passes true, while CalcPlayersAttr uses the default false.
        List<AffectAttr> attrList = FashionManagr.sumAttrList;
        if (real)
        {
            attrList = FashionManagr.sumRealAttrList;
        }

        foreach (AffectAttr attr in attrList)
        {
            // Null entries in the bonus list are skipped.
            if (attr == null)
            {
                continue;
            }
            EnumAttrType attrType = attr.eAttrType;

            switch (attrType)
            {
                // Bonuses for current HP and for maximum HP both add to MaxHP.
                case EnumAttrType.iCurrHp://当前HP
                    player.MaxHP += attr.AffectValue;
                    break;

                case EnumAttrType.iMaxHp://气血上限
                    player.MaxHP += attr.AffectValue;
                    break;
                case EnumAttrType.iAttack://攻击
                    player.Attack += attr.AffectValue;
                    break;
                case EnumAttrType.iDefense://防御
                    player.Defense += attr.AffectValue;
                    break;
                case EnumAttrType.iDodge://闪避
                    player.iDodge += attr.AffectValue;
                    break;
                case EnumAttrType.iCrit://暴击
                    player.iCrit += attr.AffectValue;
                    break;
                case EnumAttrType.iHit://命中
                    player.iHit += attr.AffectValue;
                    break;
                case EnumAttrType.iTenacity://韧性
                    player.iTenacity += attr.AffectValue;
                    break;
                case EnumAttrType.iPoFang://穿透
                    player.iPoFang += attr.AffectValue;
                    break;
                case EnumAttrType.fRecoveryHp://气血回复
                    player.RecoveryHP += attr.AffectValue;
                    break;

                case EnumAttrType.fRecEnergy://怒气回复
                    player.fRecoveryEnergy += attr.AffectValue;
                    break;
                case EnumAttrType.fAttackRecEnergy://攻击怒气值
                    player.fAttackRecEnergy += attr.AffectValue;
                    break;
                case EnumAttrType.iDefenseNeed://抵抗穿透值
                    player.iDefenseNeed += attr.AffectValue;
                    break;
                case EnumAttrType.iCritNeed://鉴定
                    player.iCritNeed += attr.AffectValue;
                    break;
                case EnumAttrType.iDodgeNeed://耐力
                    player.iDodgeNeed += attr.AffectValue;
                    break;
                case EnumAttrType.fMoveSpeed://移动速度
                    player.fMoveSpeed += attr.AffectValue;
                    break;
                case EnumAttrType.fAttackInterval://攻击间隔
                    player.fAttackInterval += attr.AffectValue;
                    break;
                case EnumAttrType.fAttackRecHp://攻击吸血
                    player.fAttackRecHp += attr.AffectValue;
                    break;
                case EnumAttrType.fCritHurtRate://暴击伤害增加
                    player.fCritHurtRate += attr.AffectValue;
                    break;
                case EnumAttrType.fHarmAddRate://伤害提升万分比
                    player.fHarmAddRate += attr.AffectValue;
                    break;
                case EnumAttrType.fHarmRedRate://受到伤害减免万分比
                    player.fHarmRedRate += attr.AffectValue;
                    break;
                case EnumAttrType.fReduceSkillCold://技能减少万分比
                    player.fReduceSkillCold += attr.AffectValue;
                    break;
                case EnumAttrType.fZeroSkillCold://0技能CD
                    player.fZeroSkillCold += attr.AffectValue;
                    break;
                // Attribute types without a case, such as max energy or armor, get no fashion
                // bonus.
                default:
                    break;
            }


        }
    }

    /// <summary>
    /// 读取玩家数据
    /// </summary>
    public void LoadPlayerData()
    {
        // Must run before CreateRecord or LoadRecordData, which index allCreatePlayer, and before
        // CalcPlayersAttr, which iterates attrFactor without a null check.
        LoadAllActorData();

        LoadActorLevelData();

        LoadAttrFactorFromDat();
    }

    /// <summary>
    /// 读取当前玩家存档
    /// </summary>
    public void LoadRecordData()
    {
        // The record and current player are set before any check, so even without saved data the
        // player exists with its table defaults.
        currRecord = new Record();
        currRecord.currPlayer = allCreatePlayer[0];//默认是玩家1
        player = currRecord.currPlayer;
        string data = PlayerPrefs.GetString(RecordId.PLAYER_ATTR_DATA);
        // A missing or empty attribute string means there is no save, and the method stops before
        // restoring money, flags or skills.
        if (data == null || data == string.Empty)
        {
            return;
        }
        // SavePlayerAttrData writes this string as actorId,level,experience; only positions 1 and
        // 2 are read back.
        string[] subData = data.Split(',');
        if (subData == null)
        {
            return;
        }
        currRecord.iUsedCoins = PlayerPrefs.GetInt(RecordId.PLAYER_USED_COINS);
        currRecord.iUsedIngot = PlayerPrefs.GetInt(RecordId.PLAYER_USED_INGOT);

        int currCoins = PlayerPrefs.GetInt(RecordId.PLAYER_CURR_COINS);
        int currIngot = PlayerPrefs.GetInt(RecordId.PLAYER_CURR_INGOT);
        // Coins and ingot are stored XORed with a saved random value, and a second XOR with the
        // same value gives them back. For example 500 ^ 37 = 465 on save and 465 ^ 37 = 500 on
        // load. Values saved without the random key are read as they are.
        if (PlayerPrefs.HasKey(RecordId.PLAYER_MONEY_RANDOM))
        {
            currCoins = currCoins ^ PlayerPrefs.GetInt(RecordId.PLAYER_MONEY_RANDOM);
            currIngot = currIngot ^ PlayerPrefs.GetInt(RecordId.PLAYER_MONEY_RANDOM);
        }
        currRecord.Coins = currCoins;
        currRecord.Ingot = currIngot;

        // Each flag keeps the Record's default unless its key exists; a stored 1 means true.
        if (PlayerPrefs.HasKey(RecordId.DOUBLE_DROP_STATE))
        {
            currRecord.doubleDrop = PlayerPrefs.GetInt(RecordId.DOUBLE_DROP_STATE) == 1;
        }
        if (PlayerPrefs.HasKey(RecordId.DOUBLE_AWARD_STATE))
        {
            currRecord.doubleExp = PlayerPrefs.GetInt(RecordId.DOUBLE_AWARD_STATE) == 1;
        } 
        if (PlayerPrefs.HasKey(RecordId.AUTO_FIGHT_STATE))
        {
            currRecord.canAutoFight = PlayerPrefs.GetInt(RecordId.AUTO_FIGHT_STATE) == 1;
        }
        // Level and experience are parsed from positions 1 and 2 of the saved string.
        player.Level = int.Parse(subData[1]);
        player.CurExperience = int.Parse(subData[2]);

        // The skill array must be assigned before LoadSkillRecord, which writes into it.
        currQuickSkillItems = player.skillItems;
        LoadSkillRecord();
    }
	
	/// <summary>
    /// 获取技能存档
    /// </summary>
    private void LoadSkillRecord()
    {
        // Reads the entries written by SavePlayerSkillData, separated by '|', each laid out as
        // baseSkillId,state,level.
        string data = PlayerPrefs.GetString(RecordId.SKILL_STATE);
        if (data == null || data == string.Empty)
        {
            return;
        }
        string[] skillData = data.Split('|');
        if (skillData == null || skillData.Length <= 0)
        {
            return;
        }
        foreach (string item in skillData)
        {
            if (item == null)
            {
                continue;
            }
            string[] itemData = item.Split(',');
            // Entries with fewer than three comma-separated fields are skipped.
            if (itemData == null || itemData.Length <= 2)
            {
                continue;
            }
            // A parse failure skips only this entry; the empty catch lets the remaining entries
            // load.
            try
            {
                int skillID = int.Parse(itemData[0]);

                //找出相应的技能信息
                for (int i = 0; i < currQuickSkillItems.Length; i++)
                {
                    // Only the first slot with a matching base ID is updated; saved IDs that match
                    // no slot are ignored.
                    if (currQuickSkillItems[i].iBaseSkillID == skillID)
                    {
                        currQuickSkillItems[i].iCurrLevel = int.Parse(itemData[2]);
                        currQuickSkillItems[i].iState = int.Parse(itemData[1]);
                        // Runs after the saved level and state are written onto the item.
                        Control.skillManager.GetStrenNeedAndPro(ref currQuickSkillItems[i], true);
                        break;
                    }
                }

            }
            catch (Exception)
            {
            }
        }
	}

    /// <summary>
    /// 读取角色主数据
    /// </summary>
    private void LoadAllActorData()
	{
		// Reads a short count, then one fixed-layout record per actor. Every read advances the
		// stream, so the reads whose values are thrown away must stay to keep later fields
		// aligned.
		FileIO stream = new FileIO("ti_chuangjian_juese.dat", true);
		if (stream.CheckFile())
		{
			try
			{
				List<Player> playerList = new List<Player>();
				int iCount = stream.GetShort();
				Debuger.Log("ti_chuangjian_juese = " + iCount);
				for (int i = 0; i < iCount; i++)
				{
					Player player = new Player();
					player.iActorId = stream.GetInt();

					// Read and discarded.
					stream.GetShort();
					player.strName = stream.GetString();
					
                    player.strPhoto = Resource.GetResName(stream.GetInt());
                    player.strBaseModel = Resource.GetResName(stream.GetInt());//strModelName
					player.elements = new Dictionary<string, CharacterElement>();

                    // Three resource IDs are turned into names and added as character elements.
                    CharacterDownloader.ModifyCharacterElement(ref player.elements, Resource.GetResName(stream.GetInt()), string.Empty);//elements
                    CharacterDownloader.ModifyCharacterElement(ref player.elements, Resource.GetResName(stream.GetInt()), string.Empty);//elements				
                    CharacterDownloader.ModifyCharacterElement(ref player.elements, Resource.GetResName(stream.GetInt()), string.Empty);//elements

					player.Level = stream.GetByte();//byLevel
					stream.GetInt();//compower
					player.fScale = stream.GetFloat();//scale

					// Five skill strings fill quick-skill slots 0 to 4 in file order.
					player.InitSkill(0, stream.GetString());//默认技能
					player.InitSkill(1, stream.GetString());//普攻技能
					player.InitSkill(2, stream.GetString());//职业技能1
					player.InitSkill(3, stream.GetString());//职业技能2
					player.InitSkill(4, stream.GetString());//心法技能

					player.InitPropData(stream.GetString());//主角的初始道具
					player.strInitEquip = stream.GetString();//主角的初始装备
					player.InitSceneData(stream.GetString());//自然回血怒气
					
					
					
					// These trailing fields are read only to move to the next record.
					stream.GetByte();
					stream.GetInt();
					stream.GetString();
					stream.GetString();
					stream.GetString();//主角开场白
					
					playerList.Add(player);

				}
				// The array is assigned only after every record parses; on an exception it keeps
				// its previous value and the error is logged.
				allCreatePlayer = playerList.ToArray();
			}
			catch (Exception ex)
			{
				Debuger.Log(ex.ToString());
			}
			
			// Close runs whether or not parsing failed, because the catch does not rethrow.
			stream.Close();
		}
	}
        
    /// <summary>
    /// 读取玩家等级表
    /// </summary>
    private void LoadActorLevelData()
	{
		FileIO stream = new FileIO("ti_juese_dengji.dat", true);
		if (stream.CheckFile())
		{
			try
			{
				// The list is replaced before reading, so a failure partway through leaves only
				// the rows read so far.
				playerLevelData = new List<LevelUpData>();
				int iCount = stream.GetShort();
				Debuger.Log("ti_juese_dengji = " + iCount);
				for (int i = 0; i < iCount; i++)
				{
					LevelUpData levelup = new LevelUpData();
					
					levelup.iLevel = stream.GetInt();
					levelup.iMaxHp = stream.GetInt();
					levelup.iMaxEnergy = stream.GetInt();
					levelup.iAttack = stream.GetInt();
					levelup.iDefense = stream.GetInt();
					
					levelup.iPoFang = stream.GetInt();
					levelup.iHit = stream.GetInt();
					levelup.iDodge = stream.GetInt();
					levelup.iCrit = stream.GetInt();
					levelup.iTenacity = stream.GetInt();
					
					// These f-prefixed fields are read from the file as ints.
					levelup.fRecoveryHp = stream.GetInt();
					levelup.fRecoveryEnergy = stream.GetInt();
					levelup.fAttackRecHp = stream.GetInt();
					levelup.fAttackRecEnergy = stream.GetInt();
					
					levelup.fHarmAddRate = stream.GetInt();
					levelup.fHarmRedRate = stream.GetInt();
					
					levelup.fCritHurtRate = stream.GetInt();
					levelup.fMoveSpeed = stream.GetInt();
					
					levelup.fReduceSkillCold = stream.GetInt();//cdfix
					
					levelup.iDefenseNeed = stream.GetInt();
					levelup.iCritNeed = stream.GetInt();
					levelup.iDodgeNeed = stream.GetInt();
					
					levelup.iMaxArmor = stream.GetInt();
					// Armor recovery is the only value in the row read as a float.
					levelup.fArmorRecovery = stream.GetFloat();
					
					levelup.iUpdateExperience = stream.GetInt();
					
					playerLevelData.Add(levelup);

					// Keeps the highest level seen, whatever the row order; iMaxPlayerLevel is
					// never reset, so a reload can only raise it.
					if (iMaxPlayerLevel <= levelup.iLevel)
					{
						iMaxPlayerLevel = levelup.iLevel;
					}
					
				}
			}
			catch (Exception ex)
			{
				Debuger.LogError(ex.ToString());
			}
			
			stream.Close();
		}
	}

    /// <summary>
    /// 读取属性系数表
    /// </summary>
    private void LoadAttrFactorFromDat()
	{
		// The dictionary is created before the file check, so a missing file leaves an empty table
		// and every weight reads as 0.
		attrFactor = new Dictionary<EnumAttrType, float>();
		
		FileIO stream = new FileIO("ti_shuxing_xishu.dat", true);
		if (stream.CheckFile())
		{
			try
			{
				int iCount = stream.GetShort();
				Debuger.Log("ti_shuxing_xishu = " + iCount);
				for (int i = 0; i < iCount; i++)
				{
					// Each entry is a one-byte attribute type followed by a float weight.
					EnumAttrType type = (EnumAttrType)stream.GetByte();
					float fValue = stream.GetFloat();
					if (attrFactor.ContainsKey(type))
					{
						attrFactor[type] = fValue;
					}
					else
					{
						attrFactor.Add(type, fValue);
					}
				}
			}
			catch (Exception ex)
			{
				Debuger.Log(ex.ToString());
			}
			stream.Close();
		}
    }
	
	#region Save와 Load
	
	/// <summary>
    /// 保存玩家数据
    /// </summary>
	public bool SaveAllPlayerData()
	{
		// Without a record nothing is written, but the method returns true on every path.
		if (!Control.isHadRecord)
		{return true;}
		Debuger.Log(" ==========SaveAllPlayerData=========== ");
		SavePlayerAttrData();
        SavePlayerSkillData();
		FashionManagr.SaveFashionState();//时装状态
		
		ChooseFubenGUI.SaveSceneState();
		PetManager.SaveHadPet();
		StoreManager.SaveHadStore();
		PropsManager.SaveHadProp();
		RewardManager.SaveDayMissionData();
		RewardManager.SaveAchieveMissionData();
		RewardManager.SaveLoginData();
		DigManager.SaveDigState();
		MyGuideManager.SaveGuideState();
		MyGiftTipManager.SaveGiftTipState();
		
		// PlayerPrefs.Save writes the values set by all the calls above to disk in one step.
		PlayerPrefs.Save();
		return true;
	}
	
	
	/// <summary>
    /// 保存玩家属性
    /// </summary>
	public void SavePlayerAttrData()
	{
		if (!Control.isHadRecord)
		{ return;
		}
		// DateTime.Now.ToString() uses the current culture's format.
		PlayerPrefs.SetString(RecordId.LAST_EXIT_TIME, DateTime.Now.ToString());
		// Both currencies are XORed with the record's RandomValue, and that value is saved next to
		// them so LoadRecordData can undo the XOR.
		PlayerPrefs.SetInt(RecordId.PLAYER_CURR_COINS, (currRecord.Coins ^ currRecord.RandomValue));
		PlayerPrefs.SetInt(RecordId.PLAYER_CURR_INGOT, (currRecord.Ingot ^ currRecord.RandomValue));
		PlayerPrefs.SetInt(RecordId.PLAYER_MONEY_RANDOM, currRecord.RandomValue);
		PlayerPrefs.SetInt(RecordId.PLAYER_USED_COINS, currRecord.iUsedCoins);
		PlayerPrefs.SetInt(RecordId.PLAYER_USED_INGOT, currRecord.iUsedIngot);
		// Saved as actorId,level,experience; LoadRecordData reads positions 1 and 2.
		PlayerPrefs.SetString(RecordId.PLAYER_ATTR_DATA, string.Format("{0},{1},{2}",
		                                                               player.iActorId,
		                                                               player.Level,
		                                                               player.CurExperience));
		PlayerPrefs.SetInt(RecordId.DOUBLE_DROP_STATE, currRecord.doubleDrop ? 1 : 0);
		PlayerPrefs.SetInt(RecordId.DOUBLE_AWARD_STATE, currRecord.doubleExp ? 1 : 0);
		PlayerPrefs.SetInt(RecordId.AUTO_FIGHT_STATE, currRecord.canAutoFight ? 1 : 0);
		
		// Skill state is written as part of every attribute save.
		SavePlayerSkillData();
	}
	
	/// <summary>
    /// 保存玩家技能数据
    /// </summary>
	private void SavePlayerSkillData()
	{
		if (!Control.isHadRecord)
		{return;
		}
		// Builds baseSkillId,state,level entries joined by '|', so two skills give for example
		// "101,1,3|102,0,1"; null slots are left out.
		string res = string.Empty;
		for (int i = 0; i < currQuickSkillItems.Length; i++)
		{
			if (currQuickSkillItems[i] == null)
			{
				continue;
			}
			
			// The separator goes only between entries, never before the first.
			if (res != string.Empty)
			{
				res += "|";
			}
			res += string.Format("{0},{1},{2}", currQuickSkillItems[i].iBaseSkillID, 
			                                    currQuickSkillItems[i].iState, 
			                                    currQuickSkillItems[i].iCurrLevel);
        }
        PlayerPrefs.SetString(RecordId.SKILL_STATE, res);
    }

    #endregion

    /// <summary>
    /// 获取技能
    /// </summary>
    public void HandleGetSkill(int skill_id, int state = 1)
    {
        // Sets the state of every quick skill with the given base ID. When a skill goes from 0 or
        // below to a positive state while playerState exists, it is also registered with the
        // combat unit, as in InitFightSkillData.
        if (currQuickSkillItems != null)
        {
            for (int i = 0; i < currQuickSkillItems.Length; i++)
            {
                if (currQuickSkillItems[i].iBaseSkillID == skill_id)
                {
                    if (currQuickSkillItems[i].iState <= 0 && state > 0 && playerState != null)
                    {
                        SkillData sData = new SkillData();
                        sData.iBaseSkillId = currQuickSkillItems[i].iBaseSkillID;
                        sData.iRealSkillId = currQuickSkillItems[i].iTargetSkill;
                        sData.iPos = i;
                        sData.fColdTime = currQuickSkillItems[i].fColdTime;
                        sData.fAttackRange = FightManager.Instance.GetSkillRange(sData.iBaseSkillId);
                        playerState.AddSkillData(sData);
                    }
                    // The state is stored even when playerState is null, so InitFightSkillData
                    // registers the skill later.
                    currQuickSkillItems[i].iState = state;
                }
            }
        }      
    }

    public void LoadScenePlayers(DomeSceneCore sceneCore)
    {
		// A separate Player is built from the current level, so the spawn stats leave the shared
		// player untouched; it takes its bonuses from the real fashion list, not the one
		// CalcPlayersAttr uses.
		Player player = new Player();
		player.Level = PlayerManager.player.Level;
        ReadPlayerLevelAttr(ref player);
        CalculateFashionAttribute(ref player, true);

        // Name, ID, model and elements come from the shared player; the numeric stats below come
        // from the separate Player.
        MilitaryBornSync bornSync = new MilitaryBornSync();
        bornSync.bigType = EUnitType.EPlayer;
        bornSync.strName = PlayerManager.player.strName;
        bornSync.iRealId = PlayerManager.player.iActorId;
        bornSync.strModelName = PlayerManager.player.strBaseModel;
        bornSync.elements = PlayerManager.player.elements;

        bornSync.iMaxHp = player.MaxHP;
        bornSync.iMaxEnergy = player.iMaxEnergy;
        bornSync.fRecoveryHp = player.RecoveryHP;
        bornSync.fRecoveryEnergy = player.fRecoveryEnergy;
        bornSync.iAttack = player.Attack;
        bornSync.iDefense =player.Defense;
        bornSync.fAttackInterval = player.fAttackInterval;
        bornSync.fMoveSpeed = player.fMoveSpeed;

        bornSync.iPoFang = player.iPoFang;
        bornSync.iHit = player.iHit;
        bornSync.iDodge = player.iDodge;
        bornSync.iCrit = player.iCrit;

        bornSync.fAttackRecHp = player.fAttackRecHp;
        bornSync.fAttackRecEnergy = player.fAttackRecEnergy;

        bornSync.fZeroSkillCold = player.fZeroSkillCold;
        bornSync.iTenacity = player.iTenacity;
        bornSync.fCritHurtRate = player.fCritHurtRate;
        bornSync.fReduceSkillCold = player.fReduceSkillCold;
        bornSync.fHarmAddRate = player.fHarmAddRate;
        bornSync.fHarmRedRate = player.fHarmRedRate;

        bornSync.iMaxArmor = player.iMaxArmor;
        bornSync.fArmorRecovery = player.fArmorRecovery;

        bornSync.iDodgeNeed = player.iDodgeNeed;
        bornSync.iCritNeed = player.iCritNeed;
        bornSync.iDefenseNeed = player.iDefenseNeed;

        bornSync.fAlertRange = player.fAlertRange;//fAlertDis
        bornSync.fChaseRange = player.fChaseRange;//fChaseDis

        bornSync.bornPos = new Vector3(sceneCore.bornPos.x, sceneCore.bornPos.y, sceneCore.bornPos.z);      
        bornSync.bornDir = sceneCore.bornDir;
        bornSync.isEulerAngles = true;

        //动态加载技能特效
        if(PlayerManager.player.skillItems != null)
        {
            // Starts loading an effect asset for each of the player's skills, keyed by base skill
            // ID.
            foreach (SkillItem item in PlayerManager.player.skillItems)
            {
                Control.assetManager.LoadAsset(new SkillRequest(item.iBaseSkillID.ToString()), Resource.SKILL_DIR);
            }
        }

        // Hands the finished spawn data to the asset manager.
        Control.assetManager.SetLocalPlayerAsset(bornSync);      
    }
	
	/// <summary>
	/// 修改玩家的当前经验值
	/// </summary>
	/// <param name="exp">Exp.</param>
	public void ModifyExp(int exp, bool tips = false)
	{
		// Zero or negative amounts are ignored entirely.
		if (exp <= 0)
        {
            return;
        }

		string strMsg = "获得经验"+exp;

		// The prompt is shown before the max-level check, so it appears even when no experience is
		// added.
		if(playerState != null)
		{
			playerState.Draw.AddPromptMsg(new NormalPromptMsg("<Attr CG>"+strMsg+ "</Attr>", 0.0f));
		}

        // At max level nothing is added, and the tips and panel refresh below are skipped too.
        if (player.Level >= iMaxPlayerLevel)
        {
            return;
        }
        player.CurExperience += exp;
        int prevLevel = player.Level;

        // A threshold of 0 or below stops here; with such a threshold the loop below would never
        // end.
        if (player.UpdateExperience <= 0)
        {
            return;
        }

		// Several levels can be gained at once. With 250 experience at level 1, thresholds of 100
		// and 120 for levels 1 and 2, and a higher one for level 3, the loop goes to level 3 and
		// leaves 30.
		while (player.CurExperience >= player.UpdateExperience)
		{
			player.CurExperience -= player.UpdateExperience;

			player.Level += 1;
			// Loads the new level's threshold before the next comparison.
			ModifyPlayerLevelUpdateExperience(ref player);
			Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ELevelUp, player.Level.ToString());
						
			if (player.Level >= iMaxPlayerLevel)
			{
				player.UpdateExperience = -1;
				player.CurExperience = -1;//设置无穷大，不计算溢出经验
				break;
			}
		}

		//处理升级后，属性改变
		if (prevLevel < player.Level)
		{
			// Reports the number of levels gained to the daily mission check, then recalculates
			// stats and score for the new level.
			RewardManager.CheckDayMiisionCondition(DayMissionType.ELevelUpPlayer,player.Level - prevLevel);
			CalcPlayersAttr();

            // Plays the level-up effect on the player object when one exists, otherwise only the
            // sound.
            if (playerGameObject != null)
            {
                VisualManager.Instance.PlaySpecialEffectBundle(playerGameObject.transform, "ztx_shengji", "ui/shengjichenggong2");
            }
            else
            {
                Control.audioManager.PlaySound("ui/shengjichenggong2", 0, 0);
            }
		}
			
		if (tips)
		{
			Control.guiManager.OpenGUI(new TipsInfoGUI(2f, strMsg, false));
		}

		// Refreshes the attribute panel, if it is found, so the experience display matches.
		PlayerAttrGUI attrGUI = (PlayerAttrGUI)Control.guiManager.FindGUI(GUIType.PLAYERATTR);
		if(attrGUI != null)
		{
			attrGUI.ResetExpShow();
		}
    }

    /// <summary>
    /// 处理主角复活
    /// </summary>
    public void HandleRelivePlayer()
    {
        if (playerState != null)
        {
            playerState.Relive();

            Control.guiManager.CloseGUI(GUIType.ALERT);

            VisualManager.Instance.PlaySpecialEffectBundle(playerState.Transform, "ztx_fuhuo", string.Empty);
        }

        // ReliveTime is incremented even when there is no playerState to revive.
        Control.sceneManager.ReliveTime++;
    }
}
