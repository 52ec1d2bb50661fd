/*
 * Turns a unit's spawn record into a live unit once its model has loaded. OnCharacterLoad puts the
 * model on the terrain, then sets tag and layer by unit type, builds a DomeUnitCore and copies
 * this record into it with SetUnitData; monsters and pets also get skills through InitSkillData.
 * Players, virtual players and monsters join the fight manager's actor list, and a loaded local
 * player is also wired to the camera, joystick and PlayerManager statics, while pets go to
 * PetManager. Towers, NPCs and statues get no unit; every model is scaled, and a record marked
 * dead replays the death once a unit exists.
 */
using ComponentEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MilitaryBornSync : BornSync
{
    public int iBaseId;//模型外形ID
    public int bProfession = 3;
    public float fSize = 1.0f;
    public float fFigureRadius = 0.5f;	//占位半径 
    public float fRealScale = 1.0f;
    public float fVisualScale = 1.0f;
    /// <summary>
    /// When set, SetUnitData plays the born effect and a pet plays its "chusheng" animation; a
    /// model that is not new skips both.
    /// </summary>
    public bool IsNewBorn = true;
    /// <summary>
    /// -1 means start at full health; any other value becomes the current HP as given.
    /// </summary>
    public int iCurrHp = -1;

    public int iMaster;//主人ID
    public int iLevel;//等级
    public long iTeamId;//组队ID

    public string strAiScript = "PlayerAi.ai";//AI脚本名
    public string strIcon;//头像图标 
    public string eventName;
    public short iCamp;

    public float fAlbertRange;
    public Vector3[] patrols;
    /// <summary>
    /// Skill ids for InitSkillData; zero or negative entries are skipped.
    /// </summary>
    public int[] skills;

    public int idamageVisual;
    public int iDeathVisual;

    public bool isNormalPet = true;

    public bool isSetLocalPlayerData = false;

    public int iBlindVisual;
    public int iBornVisual;
    public int iBornAction;
    public int iHitVisual;
    public int iNormalDeathVisual;
    public int iCritDeathVisual;
    public bool IsDead;
    /// <summary>
    /// Combat values copied into the unit's CombatPartComponent by SetUnitData.
    /// </summary>
    public int iMaxHp;
    public int iMaxEnergy;
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int iAttack;
    public int iDefense;
    public int fAttackInterval;
    public int fMoveSpeed;
    public int iPoFang;
    public int iHit;
    public int iDodge;
    public int iCrit;
    public int fAttackRecHp;
    public int fAttackRecEnergy;
    public int fZeroSkillCold;
    public int iTenacity;
    public int fCritHurtRate;
    public int fReduceSkillCold;
    public int fHarmAddRate;
    public int fHarmRedRate;
    public int iUpdateExperience;
    public int iMaxArmor;
    public float fArmorRecovery;
    public int iDodgeNeed;
    public int iCritNeed;
    public int iDefenseNeed;
    public float fAlertRange;
    public float fChaseRange;

    public byte bProfessionCamp;
    public string strCampDuty;
    public string strMagicWeaponModel;
    public short sMagicWeaponLevel;
    public byte bVipLevel;

    public long lGuildId;
    public string strGuildName;
    public string strGuildDuty;
    public int iGuildFlag;
    public string strGuildFlagIcon;

    public string[] strTitleName;
    public string[] strTitleIcon;
    public string talk;
    public string function;
    public string func_flags;

    public bool isTryUse;

    /// <summary>
    /// Units waiting for their master's name, keyed by the master's real id; when that player or
    /// virtual player loads, the waiting unit's Draw gets the name and the entry is removed.
    /// </summary>
    public static Dictionary<int, DomeUnitCore> needFindMaster = new Dictionary<int, DomeUnitCore>();

    public override void OnCharacterLoad(GameObject character)
    {
        character.name = strName;
        // bornPos is passed by ref, so any change made to it is kept for the transform and later
        // for SetUnitData's originPos.
        Utils.GetTerrainPos(ref bornPos, 2f, 10f);
        character.transform.position = bornPos;
        // isEulerAngles decides whether bornDir is read as a forward vector or as Euler angles.
        if (!isEulerAngles)
        {
            character.transform.forward = bornDir;
        }
        else
        {
            character.transform.eulerAngles = bornDir;
        }

        DomeUnitCore unitCore = null;
        switch (bigType)
        {
            case EUnitType.EPlayer:
            case EUnitType.EVirtualPlayer:
                character.layer = Layers.LAYER_PLAYER;
                character.tag = "Player";

                // The combat part must exist before SetUnitData, which writes all stats through
                // unit.CombatPart; InitComponent runs only after the data is in place.
                unitCore = DomeUnitBuilder.BuildUnit(iRealId, iBaseId, bigType, iCamp, character, 0);
                unitCore.AddComponent<CombatPartComponent>();
                unitCore.isShowHp = false;
                unitCore.isShowName = false;
                SetUnitData(ref unitCore, this);
                unitCore.InitComponent();
                unitCore.Controller.slopeLimit = 60f;
                // Only the locally controlled player hooks scene streaming, its own AI script, the
                // joystick, the camera and the PlayerManager statics.
                if (iRealId == SceneManager.sceneCore.LocalPlayerId)
                {
                    SceneInfo sceneInfo = GameObject.FindObjectOfType<SceneInfo>();
                    if (sceneInfo)
                    {
                        sceneInfo.SetScene(character.transform, SceneLoadMode.BaseArea, 150f);
                    }
                    // Replaces the script copied by SetUnitData with one named after the model,
                    // e.g. model "hero" gives "hero.ai".
                    unitCore.strAiScript = string.Format("{0}.ai", strModelName);
                    Control.inputManager.SetJoystickObject(true);
                    Control.sceneManager.SetCameraTarget(character.transform);
                    PlayerManager.CurrControlPlayerTrans = character.transform;
                    PlayerManager.playerGameObject = character;
                    PlayerManager.playerPos = unitCore.GetComponent<PositionComponent>();
                    PlayerManager.playerState = unitCore;
                    PlayerManager.playerFightAttr = unitCore.CombatPart;
                    Control.playerManager.InitFightSkillData();
                    Control.assetManager.FinishLoadLocalPlayer();
                }
                DomeSceneCore.fightManager.Actors.AddLast(unitCore);
                if (needFindMaster.ContainsKey(iRealId))
                {
                    needFindMaster[iRealId].Draw.ModifyMasterName(strName);
                    needFindMaster.Remove(iRealId);
                }
                break;
            case EUnitType.EMonster:
                character.tag = "Monster";
                // Boss and world boss monsters get their own layer; other monsters get the common
                // monster layer.
                if (smallType == (int)EMonsterType.EBOSS || smallType == (int)EMonsterType.EWorldBOSS)
                {
                    character.layer = Layers.LAYER_NB_MONSTER;
                }
                else
                {
                    character.layer = Layers.LAYER_MONSTER;
                }
                // The Animation may sit on the root or on a child; AlwaysAnimate keeps it running
                // while the model is off screen.
                Animation anim = character.GetComponent<Animation>();
                if (!anim)
                {
                    anim = character.GetComponentInChildren<Animation>();
                }
                if (anim)
                {
                    anim.cullingType = AnimationCullingType.AlwaysAnimate;
                }
                unitCore = DomeUnitBuilder.BuildMonsterUnit(iRealId, bigType, iCamp, character, smallType);
                unitCore.AddComponent<CombatPartComponent>();
                SetUnitData(ref unitCore, this);
                // Monsters and pets get skills from the record; players do not go through
                // InitSkillData here.
                InitSkillData(ref unitCore, this);
                unitCore.isShowName = false;
                // Only common monsters show an HP bar, and names stay hidden for all monsters.
                unitCore.isShowHp = unitCore.iSmallType == (int)EMonsterType.ECommon;
                unitCore.InitComponent();
                unitCore.Controller.slopeLimit = 60f;
                if (strSkinTex != null && strSkinTex != string.Empty)
                {
                    Texture2D skinTex = Resource.GetIcon(strSkinTex, 60, 60);
                    Utils.ChangeSkinTexture(character, skinTex);
                }
                // Elite and world boss monsters get the world-boss marker pair; others get only
                // the enemy marker.
                if (smallType == (int)EMonsterType.EElite || smallType == (int)EMonsterType.EWorldBOSS)
                {
                    unitCore.AddComponent<PosSignComponent>().Init(CommonTexture2.militaryHpTexture[(int)MilitaryHpTextureIndex.HICON_WORLD_BOSS], CommonTexture2.militaryHpTexture[(int)MilitaryHpTextureIndex.HICON_WORLD_BOSS_YELLOW]);
                }
                else
                {
                    unitCore.AddComponent<PosSignComponent>().Init(CommonTexture2.militaryHpTexture[(int)MilitaryHpTextureIndex.HICON_ENEMY], null);
                }
                Utils.ChangeActorSkinShader(character);
                Utils.ChangeSkinColor(character, skinColor);
                DomeSceneCore.fightManager.Actors.AddLast(unitCore);
                Control.sceneManager.RegisterMonster(unitCore.iRealId, (byte)EMonsterState.ELoaded);
                // CheckStartAi is passed as the end callback of the "chusheng" animation; when the
                // call returns false, the AI check runs at once so the monster does not wait for a
                // callback.
                if (!unitCore.Action.PlaySpecifiedAnimation("chusheng", 0f, false, 1f, unitCore.CheckStartAi))
                {
                    unitCore.CheckStartAi();
                }
                break;
            case EUnitType.ETower:
                break;
            case EUnitType.EPet:
                character.tag = "Daemon";
                character.layer = Layers.LAYER_DAEMON;
                Animation panim = character.GetComponent<Animation>();
                if (!panim)
                {
                    panim = character.GetComponentInChildren<Animation>();
                }
                if (panim)
                {
                    panim.cullingType = AnimationCullingType.AlwaysAnimate;
                }
                // Pets are built like monsters but get the Daemon tag and layer and no position
                // marker, and they are not added to the fight manager's actors.
                unitCore = DomeUnitBuilder.BuildMonsterUnit(iRealId, bigType, iCamp, character, smallType);
                unitCore.AddComponent<CombatPartComponent>();
                SetUnitData(ref unitCore, this);
                InitSkillData(ref unitCore, this);
				unitCore.InitComponent();
                unitCore.Controller.slopeLimit = 60f;
                if (strSkinTex != null && strSkinTex != string.Empty)
                {
                    Texture2D skinTex = Resource.GetIcon(strSkinTex, 60, 60);
                    Utils.ChangeSkinTexture(character, skinTex);
                }
                Utils.ChangeActorSkinShader(character);
				Utils.ChangeSkinColor(character, skinColor);
                if (IsNewBorn)
                {
                    unitCore.Action.PlaySpecifiedAnimation("chusheng");
                }
                PetManager.InitBattlePet(unitCore, smallType, isTryUse);
                break;
            case EUnitType.ENpc:
                break;
            case EUnitType.EStatue:
                break;
            default:
                break;
        }


        // Scaling by fSize happens for every unit type, including towers, NPCs and statues that
        // got no unit.
        Utils.ZoomGameObject(character.transform, fSize);//模型缩放
        // A record marked dead is fed a death sync stamped with the current frame number, so the
        // unit goes through its death action right after spawning; types without a unit skip this.
        if (IsDead && unitCore != null)
        {
            FrameDeathSync sync = new FrameDeathSync(unitCore.iRealId, (uint)SceneManager.sceneCore.iCurrSelfFrameNumber);
            unitCore.DoAction(sync, SceneManager.sceneCore);
        }
    }
    /// <summary>
    /// Copies the spawn record onto the unit, resolves visual ids through the skill manager, sets
    /// the name colour, plays the iBlindVisual and born effects, and fills the combat part. Needs
    /// unit.CombatPart to be a CombatPartComponent and, for units other than the local player,
    /// PlayerManager.playerState to be set for the camp check.
    /// </summary>
    public static void SetUnitData(ref DomeUnitCore unit, MilitaryBornSync data)
    {
        unit.iRealId = data.iRealId;
        unit.iTeamId = data.iTeamId;
        unit.strAiScript = data.strAiScript;
        unit.strIcon = data.strIcon;
        unit.uType = data.bigType;
        unit.bCamp = data.iCamp;
        unit.iBaseId = data.iBaseId;
        unit.iMasterRefId = data.iMaster;
        unit.originPos = data.bornPos;
        unit.originFacing = data.bornDir;
        unit.strName = data.strName;
        unit.iLevel = data.iLevel;
        unit.strModel = data.strModelName;
        unit.strPhoto = data.strIcon;
        unit.isVisible = true;
        unit.fBodyScale = data.fSize;
        unit.bProfession = data.bProfession;


        unit.iSmallType = data.smallType;


        unit.bProfessionCamp = data.bProfessionCamp;
        unit.strCampDuty = data.strCampDuty;
        unit.strMagicWeaponModel = data.strMagicWeaponModel;
        unit.sMagicWeaponLevel = data.sMagicWeaponLevel;
        unit.bVipLevel = data.bVipLevel;
        unit.elements = data.elements;

        unit.lGuildId = data.lGuildId;
        unit.strGuildName = data.strGuildName;
        unit.strGuildDuty = data.strGuildDuty;
        unit.iGuildFlag = data.iGuildFlag;
        unit.strGuildFlagIcon = data.strGuildFlagIcon;
        unit.skinColor = data.skinColor;
        unit.strSkinTex = data.strSkinTex;

        unit.strTitleIcon = data.strTitleIcon;
        unit.strTitleName = data.strTitleName;

        // Record values are visual ids; the unit stores whatever GetVisualEffect returns for them.
        unit.iBlindVisual = Control.skillManager.GetVisualEffect(data.iBlindVisual);
        unit.iBornAction = data.iBornAction;
        unit.iBornAction = data.iBornAction;
        unit.iBornVisual = Control.skillManager.GetVisualEffect(data.iBornVisual);
        unit.iHitVisual = Control.skillManager.GetVisualEffect(data.iHitVisual);
        unit.iNormalDeathVisual = Control.skillManager.GetVisualEffect(data.iNormalDeathVisual);
        unit.iCritDeathVisual = Control.skillManager.GetVisualEffect(data.iCritDeathVisual);

        unit.isNormalPet = data.isNormalPet;


        // A "cb" element with a non-empty bundle name supplies the wing bone: bundle "wing01" is
        // looked up as the bone "wing01(Clone)" and passed to SetWingStatus.
        if (unit.elements != null && unit.elements.ContainsKey("cb") && unit.elements["cb"].strAssetBundleName != string.Empty)
        {
            string wingName = string.Format("{0}(Clone)", unit.elements["cb"].strAssetBundleName);
            unit.SetWingStatus(Utils.GetBodyBone(unit.BaseGameObject, wingName));
        }

        // The local player passes true for the same-camp argument; others compare their camp with
        // PlayerManager.playerState's camp, so that state must already be set.
        if (unit.iRealId == SceneManager.sceneCore.LocalPlayerId)
        {
            unit.myNameColor = Utils.GetNameColor(unit.iRealId == SceneManager.sceneCore.LocalPlayerId, unit.uType,
            (EMonsterType)unit.iSmallType, true);
        }
        else
        {
            unit.myNameColor = Utils.GetNameColor(unit.iRealId == SceneManager.sceneCore.LocalPlayerId,
            unit.uType, (EMonsterType)unit.iSmallType, unit.bCamp == PlayerManager.playerState.bCamp,unit.bCamp);
        }

        // Status may be null, and death and damage visuals are set only for ids above zero.
        if (unit.Status != null)
        {
            if (data.iDeathVisual > 0)
            {
                unit.Status.SetDeathVisual(Control.skillManager.GetVisualEffect(data.iDeathVisual));
            }
            if (data.idamageVisual > 0)
            {
                unit.Status.SetDamageVisual(Control.skillManager.GetVisualEffect(data.idamageVisual));
            }
        }

        // Effect size is the controller's diameter, e.g. radius 0.5 gives 1, or 1 when there is no
        // controller.
        VisualManager.Instance.PlayEffectBundle(unit.Transform, unit.Action.Bones, unit.iBlindVisual, unit.Controller != null ? unit.Controller.radius * 2f : 1);

        if (data.IsNewBorn)
        {
            VisualManager.Instance.PlayEffectBundle(unit.Transform, unit.Action.Bones, unit.iBornVisual, unit.Controller != null ? unit.Controller.radius * 2f : 1);
        }


        // 填充角色数据
        CombatPartComponent combatData = unit.CombatPart as CombatPartComponent;
        combatData.iBaseHp = data.iMaxHp;
        combatData.iBaseEnergy = data.iMaxEnergy;
        combatData.fBaseRecoveryHp = data.fRecoveryHp;
        combatData.fBaseRecoveryEnergy = data.fRecoveryEnergy;
        combatData.iBaseAttack = data.iAttack;
        combatData.iBaseDefense = data.iDefense;
        combatData.fBaseAttackInterval = data.fAttackInterval;
        combatData.fBaseMoveSpeed = data.fMoveSpeed;
        combatData.iBasePoFang = data.iPoFang;
        combatData.iBaseHit = data.iHit;
        combatData.iBaseDodge = data.iDodge;
        combatData.iBaseCrit = data.iCrit;
        combatData.fBaseAttackRecHp = data.fAttackRecHp;
        combatData.fBaseAttackRecEnergy = data.fAttackRecEnergy;
        combatData.iBaseTenacity = data.iTenacity;
        combatData.fBaseCritHurtRate = data.fCritHurtRate;
        combatData.fBaseReduceSkillCold = data.fReduceSkillCold;
        combatData.fBaseHarmAddRate = data.fHarmAddRate;
        combatData.fBaseHarmRedRate = data.fHarmRedRate;


        // Current values start from the base ones. Energy and armour always start full, and HP
        // starts full only when iCurrHp is -1; iMaxHp 500 with iCurrHp 120 starts at 120 of 500.
        combatData.iMaxHp = combatData.iBaseHp;
        if (data.iCurrHp == -1)
        {
            combatData.iCurrHp = combatData.iMaxHp;
        }
        else
        {
            combatData.iCurrHp = data.iCurrHp;
        }
        combatData.iMaxEnergy = combatData.iBaseEnergy;
        combatData.iCurrEnergy = combatData.iMaxEnergy;
        combatData.fRecoveryHp = combatData.fBaseRecoveryHp;
        combatData.fRecoveryEnergy = combatData.fBaseRecoveryEnergy;
        combatData.iAttack = combatData.iBaseAttack;
        combatData.iDefense = combatData.iBaseDefense;
        combatData.fAttackInterval = combatData.fBaseAttackInterval;
        combatData.fMoveSpeed = combatData.fBaseMoveSpeed;
        combatData.iPoFang = combatData.iBasePoFang;
        combatData.iHit = combatData.iBaseHit;
        combatData.iDodge = combatData.iBaseDodge;
        combatData.iCrit = combatData.iBaseCrit;
        combatData.fAttackRecHp = combatData.fBaseAttackRecHp;
        combatData.fAttackRecEnergy = combatData.fBaseAttackRecEnergy;
        combatData.iTenacity = combatData.iBaseTenacity;
        combatData.fCritHurtRate = combatData.fBaseCritHurtRate;
        combatData.fReduceSkillCold = combatData.fBaseReduceSkillCold;
        // These values come straight from the record, with no base copy.
        combatData.fZeroSkillCold = data.fZeroSkillCold;
        combatData.fHarmAddRate = combatData.fBaseHarmAddRate;
        combatData.fHarmRedRate = combatData.fBaseHarmRedRate;
        combatData.iDodgeNeed = data.iDodgeNeed;
        combatData.iCritNeed = data.iCritNeed;
        combatData.iDefenseNeed = data.iDefenseNeed;
        combatData.fAlertRange = data.fAlertRange;
        combatData.fChaseRange = data.fChaseRange;
        combatData.iMaxArmor = data.iMaxArmor;
        combatData.iCurrArmor = combatData.iMaxArmor;
        combatData.fArmorRecovery = data.fArmorRecovery;
    }

    /// <summary>
    /// Adds one SkillData per positive id in the record, with base and real id equal and the range
    /// taken from FightManager. A null array adds nothing, and repeated ids are each passed to
    /// AddSkillData.
    /// </summary>
    public static void InitSkillData(ref DomeUnitCore unit, MilitaryBornSync data)
    {
        if (data.skills != null)
        {
            for (int i = 0; i < data.skills.Length; i++)
            {
                if (data.skills[i] <= 0)
                {
                    continue;
                }
                SkillData skillData = new SkillData();
                skillData.iBaseSkillId = data.skills[i];
                skillData.iRealSkillId = data.skills[i];
                skillData.fAttackRange = FightManager.Instance.GetSkillRange(skillData.iBaseSkillId);
                unit.AddSkillData(skillData);
            }
        }
    }
}
