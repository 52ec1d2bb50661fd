/*
 * Loads monster templates from a binary data file into a dictionary keyed by template id, then
 * loads the placement records for one scene and keeps those whose template is known. Spawning goes
 * through LoadMonster, which copies template stats into a MilitaryBornSync, passes it to the asset
 * manager and registers non-elite monsters with the scene manager under a fresh runtime id.
 * LoadAllMonsterFromDat has to run before the scene loader, because placements with an unknown
 * template are dropped. The runtime id counter restarts at 100 on each scene load, so the first
 * spawned monster gets 101.
 */
using ComponentEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterManager
{
	/// <summary>
	/// Written into the caller's born-duration reference when a placement belongs to the partition
	/// right after the requested one.
	/// </summary>
	public static float BORN_MONSTER_DURATION = 5f;

	/// <summary>
	/// Templates keyed by template id; when ids repeat, the first record read wins.
	/// </summary>
	private Dictionary<int, BaseMonster> allMonster;

	/// <summary>
	/// Placements of the current scene whose template exists; cleared on each scene load and by
	/// ClearMonsterData.
	/// </summary>
	private List<SceneMonster> sceneMonster;

	/// <summary>
	/// Runtime id counter, reset to 100 per scene load and incremented before each spawn.
	/// </summary>
	private int iMonsterId;

	public MonsterManager()
	{
		this.allMonster = new Dictionary<int, BaseMonster>();
		this.sceneMonster = new List<SceneMonster>();
	}

	public void LoadAllMonsterFromDat()
	{
		// Clearing first makes a reload replace the whole table; a read failure keeps the records
		// parsed before it.
		this.allMonster.Clear();
		FileIO fileIO = new FileIO("ti_guaiwu.dat", true);
		if (fileIO.CheckFile())
		{
			try
			{
				// The record count is a short at the head of the file, and every field below is
				// read in strict order, so adding or reordering one field shifts all later reads.
				int count = fileIO.GetShort();
				Debuger.Log("ti_guaiwu count= " + count);
				for (int i = 0; i < count; i++)
				{
					BaseMonster baseMonster = new BaseMonster();
					baseMonster.iMonster = fileIO.GetInt();
					baseMonster.strName = fileIO.GetString();
					// Icon and model are stored as resource ids and turned into names through
					// Resource.GetResName.
					baseMonster.strIcon = Resource.GetResName(fileIO.GetInt());
					baseMonster.strModel = Resource.GetResName(fileIO.GetInt());
					baseMonster.iLevel = fileIO.GetShort();
					// The byte becomes the spawn request's smallType, which drives the boss and
					// elite checks in LoadMonster.
					baseMonster.Type = (EMonsterType)fileIO.GetByte();
					// Any byte other than 1 reads as false.
					baseMonster.isHaveSlowMotion = (fileIO.GetByte() == 1);
					baseMonster.iCamp = fileIO.GetByte();
					baseMonster.iMaxHp = fileIO.GetInt();
					baseMonster.iMaxEnergy = fileIO.GetInt();
					baseMonster.iAttack = fileIO.GetInt();
					baseMonster.iDefense = fileIO.GetInt();
					baseMonster.iPoFang = fileIO.GetInt();
					baseMonster.iHit = fileIO.GetInt();
					baseMonster.iDodge = fileIO.GetInt();
					baseMonster.iCrit = fileIO.GetInt();
					baseMonster.iTenacity = fileIO.GetInt();
					// These fields are whole integers, as in the file.
					baseMonster.fRecoveryHp = fileIO.GetInt();
					baseMonster.fRecoveryEnergy = fileIO.GetInt();
					baseMonster.fAttackRecHp = fileIO.GetInt();
					baseMonster.fAttackRecEnergy = fileIO.GetInt();
					baseMonster.fHarmAddRate = fileIO.GetInt();
					baseMonster.fHarmRedRate = fileIO.GetInt();
					baseMonster.fCritHurtRate = fileIO.GetInt();
					baseMonster.fMoveSpeed = fileIO.GetInt();
					baseMonster.fReduceSkillCold = fileIO.GetInt();
					baseMonster.fAttackInterval = fileIO.GetInt();
					baseMonster.iDefenseNeed = fileIO.GetInt();
					baseMonster.iCritNeed = fileIO.GetInt();
					baseMonster.iDodgeNeed = fileIO.GetInt();
					baseMonster.iMaxArmor = fileIO.GetInt();
					baseMonster.fArmorRecovery = fileIO.GetFloat();
					baseMonster.fAlertRange = fileIO.GetFloat();
					baseMonster.fChaseRange = fileIO.GetFloat();
					baseMonster.iDropId = fileIO.GetInt();
					baseMonster.strAiScript = fileIO.GetString();
					// The event field is a comma-separated id list; entries that fail to parse are
					// skipped, so "3,,7" yields [3, 7] because the empty middle entry throws and
					// is ignored.
					string[] events = fileIO.GetString().Split(new char[]
					{
						','
					});
					if (events != null)
					{
						List<int> list = new List<int>();
						for (int j = 0; j < events.Length; j++)
						{
							string s = events[j];
							try
							{
								list.Add(int.Parse(s));
							}
							catch (Exception)
							{
							}
						}
						baseMonster.iEvent = list.ToArray();
					}
					baseMonster.strDes = fileIO.GetString();
					baseMonster.fVisualScale = fileIO.GetFloat();
					baseMonster.SetSkill(fileIO.GetString());
					baseMonster.fScale = fileIO.GetFloat();
					baseMonster.strSkinTex = Resource.GetResName(fileIO.GetInt());
					baseMonster.iBlindVisual = fileIO.GetInt();
					baseMonster.iBornVisual = fileIO.GetInt();
					baseMonster.iBornAction = fileIO.GetInt();
					baseMonster.iHitVisual = fileIO.GetInt();
					baseMonster.iNormalDeathVisual = fileIO.GetInt();
					baseMonster.iCritDeathVisual = fileIO.GetInt();
					// Four shorts are read as red, green, blue and alpha in the 0–255 range and
					// scaled to Unity's 0–1 floats: 255 becomes 1.0 and 128 about 0.502.
					baseMonster.skinColor = new Color(fileIO.GetShort() / 255f, fileIO.GetShort() / 255f, fileIO.GetShort() / 255f, fileIO.GetShort() / 255f);
					// A later record with an id already present is ignored without a message.
					if (!this.allMonster.ContainsKey(baseMonster.iMonster))
					{
						this.allMonster.Add(baseMonster.iMonster, baseMonster);
					}
				}
			}
			catch (Exception ex)
			{
				// An exception stops parsing at the current record; templates added before it stay
				// in the table.
				Debuger.Log(ex.ToString());
			}
			fileIO.Close();
		}
		fileIO.Close();
	}

	/// <summary>
	/// Spawns each stored placement of the given partition and returns how many placements matched
	/// that partition. If any placement belongs to partition + 1, fBornMonsterDuration is set to
	/// BORN_MONSTER_DURATION; otherwise the caller's value is left as it was.
	/// </summary>
	public int LoadMonsterInPartition(int partition, ref float fBornMonsterDuration)
	{
		int count = 0;
		if (this.sceneMonster.Count > 0)
		{
			foreach (SceneMonster monster in this.sceneMonster)
			{
				if (monster.iPartition == partition)
				{
					if (this.allMonster.ContainsKey(monster.iTemplateId))
					{
						// Uses the stored born position with isFirstBorn false, so the asset
						// manager takes the regular actor-born path.
						this.LoadMonster(this.allMonster[monster.iTemplateId], monster, monster.bornPos, false, -1);
					}
					count++;
				}
				else if (monster.iPartition == partition + 1)
				{
					fBornMonsterDuration = MonsterManager.BORN_MONSTER_DURATION;
				}
			}
		}
		return count;
	}

	public bool LoadSceneMonsterFromDat(int scene, int partition, ref float fBornMonsterDuration)
	{
		bool result = false;
		// Resetting here restarts runtime ids at 101 for each scene, whatever earlier scenes
		// spawned.
		this.sceneMonster.Clear();
		this.iMonsterId = 100;
		FileIO fileIO = new FileIO("ti_scene_guaiwu.dat", true);
		if (fileIO.CheckFile())
		{
			try
			{
				// The file holds placements for all scenes; each record is read in full even when
				// its scene id doesn't match, which keeps the reader aligned for the next record.
				int count = fileIO.GetShort();
				Debuger.LogWarning("ti_scene_guaiwu = " + count);
				for (int i = 0; i < count; i++)
				{
					int sceneId = fileIO.GetInt();
					SceneMonster sceneMonster = new SceneMonster();
					sceneMonster.iMonster = fileIO.GetInt();
					sceneMonster.iPartition = fileIO.GetInt();
					sceneMonster.iTemplateId = fileIO.GetInt();
					sceneMonster.iSerialNumber = fileIO.GetByte();
					sceneMonster.strName = fileIO.GetString();
					// Position and then direction are read as three floats each, in x, y, z order.
					sceneMonster.bornPos = new Vector3(fileIO.GetFloat(), fileIO.GetFloat(), fileIO.GetFloat());
					sceneMonster.dir = new Vector3(fileIO.GetFloat(), fileIO.GetFloat(), fileIO.GetFloat());
					sceneMonster.iRefreshTime = fileIO.GetShort();
					sceneMonster.iRefreshInter = fileIO.GetFloat();
					sceneMonster.strEvent = fileIO.GetString();
					sceneMonster.strAiScript = fileIO.GetString();
					sceneMonster.strPatrol = fileIO.GetString();
					sceneMonster.isPartitionBoss = (fileIO.GetByte() == 1);
					// Only placements of the requested scene with a known template are kept, and
					// for those the born, blind, death and skill visuals are preloaded through the
					// skill manager before anything spawns.
					if (sceneId == scene)
					{
						if (this.allMonster.ContainsKey(sceneMonster.iTemplateId))
						{
							BaseMonster baseMonster = this.allMonster[sceneMonster.iTemplateId];
							if (baseMonster != null)
							{
								this.sceneMonster.Add(sceneMonster);
								Control.skillManager.LoadVisual(baseMonster.iBornVisual);
								Control.skillManager.LoadVisual(baseMonster.iBlindVisual);
								Control.skillManager.LoadVisual(baseMonster.iNormalDeathVisual);
								Control.skillManager.LoadVisual(baseMonster.iCritDeathVisual);
								if (baseMonster.skills != null)
								{
									for (int j = 0; j < baseMonster.skills.Length; j++)
									{
										int iSkill = baseMonster.skills[j];
										Control.skillManager.LoadSkillVisual(iSkill);
									}
								}
								// Placements in the requested partition spawn right away with
								// isFirstBorn true; a placement in the next partition only sets
								// the born duration.
								if (sceneMonster.iPartition == partition)
								{
									if (this.allMonster.ContainsKey(sceneMonster.iTemplateId))
									{
										this.LoadMonster(this.allMonster[sceneMonster.iTemplateId], sceneMonster, sceneMonster.bornPos, true, -1);
									}
								}
								else if (sceneMonster.iPartition == partition + 1)
								{
									fBornMonsterDuration = MonsterManager.BORN_MONSTER_DURATION;
								}
							}
						}
					}
				}
				Debuger.Log("scene " + scene + " monster = " + this.sceneMonster.Count);
				// True means the file was read to the end, even when no placement matched the
				// scene; a missing file or a read exception gives false.
				result = true;
			}
			catch (Exception ex)
			{
				Debuger.Log(ex.ToString());
				result = false;
			}
		}
		fileIO.Close();
		return result;
	}

	/// <summary>
	/// Builds one spawn request from a template by copying its combat stats and visuals. A given
	/// scene placement overrides the name and supplies the facing direction; with null the template
	/// name is used and bornDir is left unset. Returns false only for a null template.
	/// </summary>
	private bool LoadMonster(BaseMonster baseMonster, SceneMonster sceneMonster, Vector3 pos, bool isFirstBorn, int partiton = -1)
	{
		if (baseMonster == null)
		{
			return false;
		}
		// Incremented before use, so iRealId is unique within the current scene load.
		this.iMonsterId++;
		MilitaryBornSync militaryBornSync = new MilitaryBornSync();
		militaryBornSync.bigType = EUnitType.EMonster;
		militaryBornSync.smallType = (byte)baseMonster.Type;
		militaryBornSync.strName = baseMonster.strName;
		militaryBornSync.iBaseId = baseMonster.iMonster;
		militaryBornSync.iRealId = this.iMonsterId;
		militaryBornSync.strModelName = baseMonster.strModel;
		militaryBornSync.bornPos = pos;
		militaryBornSync.iCamp = (byte)baseMonster.iCamp;
		militaryBornSync.isEulerAngles = true;
		militaryBornSync.skills = baseMonster.skills;
		militaryBornSync.strAiScript = baseMonster.strAiScript;
		militaryBornSync.iBlindVisual = baseMonster.iBlindVisual;
		militaryBornSync.iBornAction = baseMonster.iBornAction;
		militaryBornSync.iBornVisual = baseMonster.iBornVisual;
		militaryBornSync.iHitVisual = baseMonster.iHitVisual;
		militaryBornSync.iNormalDeathVisual = baseMonster.iNormalDeathVisual;
		militaryBornSync.iCritDeathVisual = baseMonster.iCritDeathVisual;
		militaryBornSync.fSize = baseMonster.fScale;
		militaryBornSync.skinColor = baseMonster.skinColor;
		militaryBornSync.strSkinTex = baseMonster.strSkinTex;
		militaryBornSync.skills = baseMonster.skills;
		militaryBornSync.iMaxHp = baseMonster.iMaxHp;
		militaryBornSync.iMaxEnergy = baseMonster.iMaxEnergy;
		militaryBornSync.fRecoveryHp = baseMonster.fRecoveryHp;
		militaryBornSync.fRecoveryEnergy = baseMonster.fRecoveryEnergy;
		militaryBornSync.iAttack = baseMonster.iAttack;
		militaryBornSync.iDefense = baseMonster.iDefense;
		militaryBornSync.fAttackInterval = baseMonster.fAttackInterval;
		militaryBornSync.fMoveSpeed = baseMonster.fMoveSpeed;
		militaryBornSync.iPoFang = baseMonster.iPoFang;
		militaryBornSync.iHit = baseMonster.iHit;
		militaryBornSync.iDodge = baseMonster.iDodge;
		militaryBornSync.iCrit = baseMonster.iCrit;
		militaryBornSync.fAttackRecHp = baseMonster.fAttackRecHp;
		militaryBornSync.fAttackRecEnergy = baseMonster.fAttackRecEnergy;
		militaryBornSync.iTenacity = baseMonster.iTenacity;
		militaryBornSync.fCritHurtRate = baseMonster.fCritHurtRate;
		militaryBornSync.fReduceSkillCold = baseMonster.fReduceSkillCold;
		militaryBornSync.fHarmAddRate = baseMonster.fHarmAddRate;
		militaryBornSync.fHarmRedRate = baseMonster.fHarmRedRate;
		militaryBornSync.iMaxArmor = baseMonster.iMaxArmor;
		militaryBornSync.fArmorRecovery = baseMonster.fArmorRecovery;
		militaryBornSync.iDodgeNeed = baseMonster.iDodgeNeed;
		militaryBornSync.iCritNeed = baseMonster.iCritNeed;
		militaryBornSync.iDefenseNeed = baseMonster.iDefenseNeed;
		militaryBornSync.fAlertRange = baseMonster.fAlertRange;
		militaryBornSync.fChaseRange = baseMonster.fChaseRange;
		if (sceneMonster != null)
		{
			militaryBornSync.strName = sceneMonster.strName;
			militaryBornSync.bornDir = sceneMonster.dir;
		}
		// Spawning a boss sets the fight GUI's boss warning to 3.
		if (militaryBornSync.smallType == (int)EMonsterType.EBOSS)
		{
			Control.fightGUI.BossWarning = 3f;
		}
		if (isFirstBorn)
		{
			Control.assetManager.SetFirstBornAsset(militaryBornSync);
		}
		else
		{
			Control.assetManager.SetActorBornAsset(militaryBornSync);
		}
		// Elite monsters are not registered with the scene manager; every other type is registered
		// in the loading state under its runtime id.
		if (militaryBornSync.smallType != (int)EMonsterType.EElite)
		{
			Control.sceneManager.RegisterMonster(militaryBornSync.iRealId, (byte)EMonsterState.ELoading);
		}
		return true;
	}

	public void ClearMonsterData()
	{
		// Drops only the scene placements; templates and the id counter stay.
		this.sceneMonster.Clear();
	}

	/// <summary>
	/// Spawns a template at an explicit position. If a stored placement uses this template, the
	/// first one found supplies name and direction; returns false when the template id is unknown.
	/// </summary>
	public bool SummonMonster(int monsterId, Vector3 pos, int partiton)
	{
		foreach (SceneMonster monster in this.sceneMonster)
		{
			if (monster.iTemplateId == monsterId)
			{
				if (this.allMonster.ContainsKey(monsterId))
				{
					return this.LoadMonster(this.allMonster[monsterId], monster, pos, false, partiton);
				}
				return false;
			}
		}
		// No placement uses this template, so it spawns with the template's own name and no
		// direction.
		return this.allMonster.ContainsKey(monsterId) && this.LoadMonster(this.allMonster[monsterId], null, pos, false, partiton);
	}

	/// <summary>
	/// Unknown template ids do nothing; otherwise each prop of the template's reward entry is
	/// loaded as a drop asset at the given position.
	/// </summary>
	public void ProduceAward(int monsterId, Vector3 pos)
	{
		if (!this.allMonster.ContainsKey(monsterId))
		{
			return;
		}
		BaseMonster baseMonster = this.allMonster[monsterId];
		if (baseMonster != null)
		{
			RewardInfo rewardInfo = RewardManager.GetRewardInfo(baseMonster.iDropId);
			// When RewardManager returns null for the drop id, nothing is dropped.
			if (rewardInfo != null)
			{
				List<Props> award = rewardInfo.GetAward();
				foreach (Props prop in award)
				{
					Control.assetManager.LoadAsset(new DropAssetEvent(prop.strModel, prop, pos), Resource.EFFECT_DIR);
				}
			}
			if (baseMonster.iEvent != null && baseMonster.iEvent.Length > 0)
			{
				int[] iEvent = baseMonster.iEvent;
				for (int i = 0; i < iEvent.Length; i++)
				{
					int eventId = iEvent[i];
				}
			}
		}
	}
}
