/*
 * Holds the data of one game unit bound to a Unity GameObject (display, guild, combat and skill
 * fields), builds its component set and applies the server's frame-sync commands to it. The
 * constructor sets up a CharacterController, a Fabric scheduler whose events go to a
 * DomeActionCallBack, a MagicWeapon child node and a hidden selection halo. InitComponent then
 * adds the drawing, weapon and attack-queue components and subscribes to action and energy events.
 * DoAction dispatches each FrameSync by type; move and travel commands become actions attached to
 * the Fabric, keyed by their begin frame. Attack caches keyed by attack number link attack
 * commands to later emit commands, and mount and wing setters move the controller and the "xy"
 * node between rider and mount.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 游戏单位实现类
    /// </summary>
    public sealed class DomeUnitCore : DomeComponentManager
    {
        public int bProfession = 3;
        public const int kTypePlayer = 1;

        /// <summary>
        /// 角色等级
        /// </summary>
        public int iLevel = 0;
        /// <summary>
        /// 战队ID
        /// </summary>
        public Int64 iTeamId = 0;
        /// <summary>
        /// 小类：怪物为 EMonsterType，宠物为出战位置（PetData.Pos）
        /// </summary>
        public int iSmallType = 0;
        /// <summary>
        /// 阵营
        /// </summary>
        public Int16 bCamp = 0;
        /// <summary>
        /// 角色静态表中的id
        /// </summary>
        public int iBaseId = 0;
        /// <summary>
        /// 种子
        /// </summary>
        public uint iBaseSeed = 0;
        /// <summary>
        /// 角色名
        /// </summary>
        public string strName;
        /// <summary>
        /// 角色头像
        /// </summary>
        public string strPhoto;
        /// <summary>
        /// 角色模型
        /// </summary>
        public string strModel;
        /// <summary>
        /// 角色调整后的身高
        /// </summary>
        public float fBodySize = 0f;
        /// <summary>
        /// 角色透视缩放大小
        /// </summary>
        public float fBodyScale;
        /// <summary>
        /// 角色类型（1007，1009，1012，1013，5000）
        /// </summary>
        public Byte bBodyType = 0;
        /// <summary>
        /// 出生位置
        /// </summary>
        public Vector3 originPos = new Vector3();
        //起始位置的朝向
        public Vector3 originFacing = new Vector3();
        /// <summary>
        /// 站着是否可见
        /// </summary>
        public bool isVisible;
        //是否是宠物常态(始终显示在主角身边)
        public bool isNormalPet = false;
        /// <summary>
        /// 变形特效
        /// </summary>
        public EffectBundle iBlindVisual = null;
        /// <summary>
        /// 诞生特效
        /// </summary>
        public EffectBundle iBornVisual = null;
        /// <summary>
        /// 诞生动作
        /// </summary>
        public int iBornAction = 0;
        /// <summary>
        /// 被击特效
        /// </summary>
        public EffectBundle iHitVisual = null;
        /// <summary>
        /// 一般死亡效果
        /// </summary>
        public EffectBundle iNormalDeathVisual = null;
        /// <summary>
        /// 暴击致死效果
        /// </summary>
        public EffectBundle iCritDeathVisual = null;
        /// <summary>
        /// 头像
        /// </summary>
        public string strIcon;
        /// <summary>
        /// 角色职业
        /// </summary>
        public Byte bProfessionCamp = 0;
        /// <summary>
        /// 职业自定义名称
        /// </summary>
        public string strCampDuty;
        /// <summary>
        /// 角色当前的武魂
        /// </summary>
        public string strMagicWeaponModel;
        /// <summary>
        /// 武魂升级等级
        /// </summary>
        public Int16 sMagicWeaponLevel = 0;
        public Color skinColor;
        /// <summary>
        /// Skin texture name; Del hands it to Resource.FreeIcon whenever it is not the empty
        /// string.
        /// </summary>
        public string strSkinTex;
        public string strAiScript;
        public int iMasterRefId = 0;
        /// <summary>
        /// Added only for player units in InitComponent, as a component on the GameObject.
        /// SetWingStatus turns its NeedSwith off while a wing model is set and on again when the
        /// wing is removed.
        /// </summary>
        private IdleSwitch idleSwitch;

        public int iWeaponStarLevel = 0;
        public int iClothStarLevel = 0;
        /// <summary>
        /// 显示玩家名字（包括血条）
        /// </summary>
        public bool isShowName;
        /// <summary>
        /// 显示血条
        /// </summary>
        public bool isShowHp = false;
        /// <summary>
        /// 角色VIP等级
        /// </summary>
        public Byte bVipLevel = 0;
        /// <summary>
        /// 是否显示自己的名字
        /// </summary>
        public bool isOnlyShowName = false;
        /// <summary>
        /// Name, guild, title, camp and pet-title colours all default to cyan until set.
        /// </summary>
        public Color myNameColor = Color.cyan;
        public Color guildNameColor = Color.cyan;
        public Color titleNameColor = Color.cyan;
        public Color campNameColor = Color.cyan;
        public Color petTitleColor = Color.cyan;
        /// <summary>
        /// 角色使用的称号
        /// </summary>
        public string[] strTitleName = null;
        /// <summary>
        /// 声望对应的icon
        /// </summary>
        public string[] strTitleIcon = null;
        /// <summary>
        /// 仙盟ID
        /// </summary>
        public Int64 lGuildId = 0;
        /// <summary>
        /// 角色使用的仙盟名称
        /// </summary>
        public string strGuildName = null;
        /// <summary>
        /// 仙盟官位
        /// </summary>
        public string strGuildDuty = null;
        /// <summary>
        /// 仙盟旗帜
        /// </summary>
        public int iGuildFlag = 0;
        /// <summary>
        /// Passed to Draw.ModifyGuildInfo together with the guild name and duty each time
        /// ModifyComponent runs.
        /// </summary>
        public string strGuildFlagIcon;

        /// <summary>
        /// 部件表
        /// </summary>
        public Dictionary<string, CharacterElement> elements = null;
        /// <summary>
        /// 是否处于安全区域
        /// </summary>
        public bool IsInSafeZone = false;
        /// <summary>
        /// Set to true by StartAiControl and to false by EndAiControl. DoAction reads it through
        /// IsAiControl to stop AI on the death of units that are not the local player.
        /// </summary>
        private bool isAiControl = false;
        /// <summary>
        /// 战斗状态
        /// </summary>
        private bool isInBattle = false;
        /// <summary>
        /// Time.time at the moment IsInBattle was last set to true. The getter measures elapsed
        /// time from this value.
        /// </summary>
        private float fEnterBattleTime = 0;
        /// <summary>
        /// Seconds a unit stays in battle after the last hit, attack or shift. Example: set at
        /// 10.0, the getter still returns true at 14.9 and clears the flag at 15.0.
        /// </summary>
        private const float STAND_BATTLE_TIME = 5f;
        //游戏单位所操控的物体引用
        private GameObject gameObject = null;
        /// <summary>
        /// 玩家周身特效图
        /// </summary>
        private GameObject selectHalo;
        /// <summary>
        /// Transform of the bound object, cached once in the constructor. While mounted, TurnTo and
        /// TurnToDir rotate the mount's transform instead.
        /// </summary>
        private Transform trans = null;
        /// <summary>
        /// The rider's own controller. The Controller property returns the mount's controller
        /// instead while a MountComponent exists.
        /// </summary>
        private CharacterController controller = null;
        /// <summary>
        /// 玩家技能数据
        /// </summary>
        private List<SkillData> skillDatas = null;
        /// <summary>
        /// 技能释放缓存
        /// </summary>
        private Dictionary<int, AttackCache> attackCache = null;
        /// <summary>
        /// Scheduler for this unit's affairs and actions. It reports start, squeeze and finish
        /// events through callBack and is keyed by begin frame number.
        /// </summary>
        private Fabric fabric;
        /// <summary>
        /// Per-unit counters, each starting at 1 in the constructor. AttachAffair and AttachAction
        /// post-increment their counter to give every attached item its iRefid.
        /// </summary>
        private int affairRefidIncr;
        private int actionRefidIncr;
        private int castRefidIncr;

        /// <summary>
        /// Links Fabric events back to this unit and to the scene singleton that existed when the
        /// unit was built.
        /// </summary>
        private DomeActionCallBack callBack;
        private int iAttackNumber = 1;
        /// <summary>
        /// Set by the EDeath command and cleared only in Relive. While it is true, DoAction rejects
        /// every command except revive, death and damage.
        /// </summary>
        private bool is_dead = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ob">建立单位所绑定游戏物体</param>
        public DomeUnitCore(GameObject ob)
        {
            this.gameObject = ob;
            this.trans = ob.transform;
            // An existing CharacterController is reused as it is. Otherwise one is added with
            // radius 0.5, height 2 and centre y 1, so the capsule spans y 0 to 2 above the pivot.
            this.controller = ob.GetComponent<CharacterController>();

            if (!controller)
            {
                controller = ob.AddComponent<CharacterController>();
                controller.radius = 0.5f;
                controller.height = 2.0f;
                controller.center = new Vector3(0, 1, 0);
            }
            elements = new Dictionary<string, CharacterElement>();

            skillDatas = new List<SkillData>();
            attackCache = new Dictionary<int, AttackCache>();
            // The callback object reads DomeSceneCore.Instance here, so the scene singleton must
            // exist before any unit is constructed.
            callBack = new DomeActionCallBack(this, DomeSceneCore.Instance);

            // Every Fabric callback is routed to callBack, which is why callBack has to be created
            // first.
            fabric = new Fabric(
                new AffairStartedCallback(callBack.AffairStarted),
                new AffairSqueezedCallback(callBack.AffairSqueezed),
                new AffairFinishedCallback(callBack.AffairFinished),
                new ActionStartedCallback(callBack.ActionStarted),
                new ActionSqueezedCallback(callBack.ActionSqueezed),
                new ActionFinishedCallback(callBack.ActionFinished),
                100, 50);
            this.affairRefidIncr = 1;
            this.actionRefidIncr = 1;
            this.castRefidIncr = 1;

            // Makes sure a child named MagicWeapon exists with identity scale, rotation and
            // position. If one is already present, it is left unchanged.
            if (!gameObject.transform.FindChild("MagicWeapon"))
            {
                GameObject gameWeapon = new GameObject("MagicWeapon");
                gameWeapon.transform.parent = gameObject.transform;
                gameWeapon.transform.localScale = Vector3.one;
                gameWeapon.transform.localRotation = Quaternion.identity;
                gameWeapon.transform.localPosition = Vector3.zero;
            }

            // The halo is parented to the unit at its feet, scaled 2.5 times its prefab size and
            // kept hidden until SetSelected(true) is called.
            selectHalo = (GameObject)GameObject.Instantiate(Resource.GetPrefab("SelectHalo"));
            if (selectHalo != null)
            {
                selectHalo.transform.parent = gameObject.transform;
                selectHalo.transform.localPosition = new Vector3(0, 0f, 0);
                selectHalo.transform.localScale *= 2.5f;
                selectHalo.SetActive(false);
            }
        }

        public int AttackNumber
        {
            get
            {
                return iAttackNumber;
            }
            set
            {
                iAttackNumber = value;
            }
        }

        public void SetSelected(bool select)
        {
            // Does nothing when the halo prefab could not be instantiated in the constructor.
            if (selectHalo != null)
            {
                selectHalo.SetActive(select);
            }

        }

        /// <summary>
        /// Created lazily by the AroundPos property around BaseGameObject's transform, so a unit
        /// that nobody chases never allocates one.
        /// </summary>
        private AroundPos aroundPos;
        /// <summary>
        /// 围绕本单位给追击者分配的站位（第一次使用时创建）
        /// </summary>
        public AroundPos AroundPos
        {
            get
            {
                if (aroundPos == null)
                    aroundPos = new AroundPos(BaseGameObject.transform);
                return aroundPos;
            }
        }

        /// <summary>
        /// 基体物体
        /// </summary>
        public GameObject BaseGameObject
        {
            get
            {
                return gameObject;
            }
        }

        /// <summary>
        /// 人物控制器
        /// </summary>
        public CharacterController Controller
        {
            get
            {
                // While mounted, movement must drive the mount's controller. The rider's own
                // controller is returned again once the MountComponent is removed.
                if (Mount != null)
                {
                    return Mount.Controller;
                }
                else
                {
                    return controller;
                }
            }
        }

        public Transform Transform
        {
            get
            {
                return trans;
            }
        }

        public Queue<Vector3> CurrNavPathPoint
        {
            get
            {
                // Returns null instead of a queue when the unit has no Position component, so
                // callers must check for null.
                if (Position == null)
                {
                    return null;
                }
                else
                {
                    return Position.NavPathPoint;
                }
            }
        }

        public float SqrDisWithLocalPlayer
        {
            get
            {
                if (Position == null)
                {
                    // Fallback when no Position component exists, so callers comparing squared
                    // distances treat the unit as far away.
                    return 10000f;
                }
                else
                {
                    return Position.SqrDisWithLocalPlayer;
                }
            }
        }


        public bool IsDead
        {
            get
            {
                return is_dead;
            }
        }
        /// <summary>
        /// 初始化组件
        /// </summary>
        public void InitComponent()
        {
            //---------------绘制相关---------------------
            AddComponent<DrawComponent>().Init(this);
            // Order matters here: drawing, transparency and the magic weapon are set up first,
            // which assumes strMagicWeaponModel and sMagicWeaponLevel are already filled in.
            // Action.PlayIdle below also expects an Action component to be present.
            AddComponent<RoleTransparentComponent>().Init(trans);
            AddComponent<MagicWeaponComponent>().SetModel(strMagicWeaponModel, sMagicWeaponLevel);
            //---------------功能逻辑执行相关-------------
            AddComponent<AttackQueueComponent>(); 

            Action.PlayIdle(false);
            // Tower units also get a StatusComponent, and player units get an IdleSwitch component
            // on the GameObject. Other unit types get neither.
            if (uType == EUnitType.ETower)
            {
                AddComponent<StatusComponent>().Init(trans);
            }
            else if (uType == EUnitType.EPlayer)
            {
                idleSwitch = gameObject.AddComponent<IdleSwitch>();
            }

            // Every action played through Action now records an attack cache, and energy changes
            // are forwarded to EnergyChange, which updates the local player's skill buttons.
            Action.OnPlayAction += AddAttackCache;
            CombatPart.energyChange += this.EnergyChange;
        }
        /// <summary>
        /// 战斗状态
        /// </summary>
        public bool IsInBattle
        {
            get
            {
                // The flag is cleared lazily on read. A unit whose last battle event was at least
                // STAND_BATTLE_TIME seconds ago reports false even though nothing else reset it.
                if (Time.time - fEnterBattleTime >= STAND_BATTLE_TIME) //超过了状态时间, 退出战斗模式
                {
                    isInBattle = false;
                }
                return isInBattle;
            }
            set
            {
                // Only setting true refreshes the timestamp. Setting false clears the flag
                // immediately and leaves fEnterBattleTime unchanged.
                if (value == true)
                {
                    fEnterBattleTime = Time.time; //刷新战斗时间
                }
                isInBattle = value;
            }
        }
        public bool IsAiControl
        {
            get
            {
                return isAiControl;
            }
        }
        public void TurnTo(Vector3 position)
        {
            Transform tf = trans;
            // When mounted with a live mount model, the mount's transform is rotated so that rider
            // and mount turn together.
            if (Mount!=null&&Mount.GameObject!=null)
            {
                tf = Mount.Transform;
            }
            Vector3 my_turn = position - tf.position;
            // The vertical difference is dropped so the unit only yaws. Example: a unit at (0,0,0)
            // and a target at (3,5,4) give the direction (3,0,4).
            my_turn.y = 0;
            // A zero vector is skipped because Quaternion.LookRotation cannot build a rotation
            // from it, so a target directly above or at the unit leaves the facing unchanged.
            if (my_turn.sqrMagnitude > 0)
            {
                tf.rotation = Quaternion.LookRotation(my_turn);
            }
        }
        public void TurnToDir(Vector3 dir)
        {
            Transform tf = trans;
            if (Mount != null && Mount.GameObject != null)
            {
                tf = Mount.Transform;
            }
            // Same flattening and mount handling as TurnTo, but the argument is already a
            // direction rather than a point.
            Vector3 my_turn = dir;
            my_turn.y = 0;
            if (my_turn.sqrMagnitude > 0)
            {
                tf.rotation = Quaternion.LookRotation(my_turn);
            }
        }

        public void CheckStartAi()  //在秘境场景时开始Ai（感应怪物）
        {
            // Only monster units in ECheckpoint scenes start AI here, with a chase radius of 200
            // and no preset target list.
            if (DomeSceneCore.Instance.eSceneType == ESceneType.ECheckpoint && uType == EUnitType.EMonster)
            {
                StartAiControl(200f, null);
            }
        }
        /// <summary>
        /// 开始Ai操控
        /// </summary>
        /// <param name="chase_radius">追踪范围</param>
        /// <param name="target">攻击目标</param>
        public void StartAiControl(float chase_radius = 20, List<string> target = null)
        {
            // The AIComponent is created and initialised with this unit's skill list and chase
            // radius only when none exists. Later calls keep the old radius and only restart the
            // AI with the new target list.
            if (AI == null)//AI只有在第一次的时候会出栈
            {
                AddComponent<AIComponent>();
                AI.Init(this, skillDatas, chase_radius);
            }


            AI.Start(target);

            isAiControl = true;
        }
        /// <summary>
        /// 结束Ai
        /// </summary>
        public void EndAiControl()
        {
            // Removing the component means the next StartAiControl builds a fresh AI with the
            // radius then given.
            if(AI != null)
                RemoveComponent(typeof(AIComponent));
            isAiControl = false;
        }
        public void ModifySkillAttackRange(int skill_id, float range)
        {
            // Only the first skill whose iBaseSkillId matches is changed. An unknown id leaves
            // every skill unchanged.
            if (skillDatas == null) return;
            for (int i = 0; i < skillDatas.Count;i++ )
            {
                if(skillDatas[i].iBaseSkillId == skill_id)
                {
                    skillDatas[i].fAttackRange = range;
                    return;
                }
            }
        }

        public void AddSkillData(SkillData skill)
        {
            // Null skills and skills whose iBaseSkillId is already in the list are ignored, so the
            // first SkillData added for an id is the one kept.
            if (skill == null) return;
            for (int i = 0; i < skillDatas.Count; i++)
            {
                if (skillDatas[i].iBaseSkillId == skill.iBaseSkillId)
                    return;
            }
            skillDatas.Add(skill);
        }

        private void EnergyChange(int curr, int max)
        {
            // Only the local player reports energy changes, and only when the scene has a listener
            // attached.
            if (iRealId == DomeSceneCore.Instance.LocalPlayerId && DomeSceneCore.Instance.localPlayAttackDelegate != null)
            {
                foreach (var skill in skillDatas)
                {
                    // For each skill, 1 means current energy covers its cost and -1 means it does
                    // not. Example: curr 30 with iCostEnergy 50 sends -1, and curr 50 sends 1.
                    DomeSceneCore.Instance.localPlayAttackDelegate(skill.iPos, skill.fColdTime, curr >= skill.iCostEnergy ? 1 : -1);
                }
            }
        }
        /// <summary>
        /// 服务器命令驱动的技能释放时添加缓存
        /// </summary>
        /// <param name="attack"></param>
        public void AddAttackCache(FrameAttackSync attack)
        {
            AttackCache cache = new AttackCache();
            cache.iAttackNumber = attack.iAttackNumber; 
            cache.iBaseSkillId = attack.iSkillId;
            cache.hadHandleHit = false;
            // A new command with an attack number already in the cache replaces the old entry,
            // which also resets hadHandleHit to false.
            if (attackCache.ContainsKey(cache.iAttackNumber))
            {
                attackCache[cache.iAttackNumber] = cache;
            }
            else
            {
                attackCache.Add(cache.iAttackNumber, cache);
            }
        }
        /// <summary>
        /// 添加一条技能释放缓存
        /// </summary>
        /// <param name="action_helper"></param>
        /// <param name="curr_target"></param>
        public void AddAttackCache(ActionHelper action_helper, DomeUnitCore curr_target)
        {
            // Only the first action of a skill (index 0) or an action with a trigger mode other
            // than None records a cache, so later untriggered steps of the same cast keep the
            // entry from index 0.
            if (action_helper.action_index == 0 || action_helper.action.triger_mode != TrigerMode.None)
            {
                AttackCache cache = new AttackCache();
                cache.iAttackNumber = action_helper.iAttackNumber;
                cache.iBaseSkillId = action_helper.skill_helper.skill_id;
                cache.hadHandleHit = false;
                if (attackCache.ContainsKey(cache.iAttackNumber))
                {
                    attackCache[cache.iAttackNumber] = cache;
                }
                else
                {
                    attackCache.Add(cache.iAttackNumber, cache);
                }
            }
        }

        public AttackCache GetAttackCacheByAttackNumber(int attack_number)
        {
            AttackCache cache = null;
            // Returns null when no cast with this attack number has been cached. EEmit commands
            // rely on this to drop emits for unknown casts.
            attackCache.TryGetValue(attack_number, out cache);
            return cache;
        }
        /// <summary>
        /// 通过攻击id获取人物拥有的技能
        /// </summary>
        /// <param name="skill_id"></param>
        /// <returns></returns>
        public SkillData GetSkillData(int skill_id)
        {
            // Linear scan of the unit's own skills. It returns the first match, or null when the
            // unit has no such skill.
            foreach (SkillData skl in skillDatas)
            {
                if (skl.iBaseSkillId == skill_id)
                {
                    return skl;
                }
            }

            return null;
        }
        /// <summary>
        /// 修改单位组件数据
        /// </summary>
        public void ModifyComponent()
        {
            // Nothing is updated until the Draw component exists, so calling this before
            // InitComponent is a no-op.
            if (Draw != null)
            {
                Draw.ModifyVipLevel(bVipLevel);
                Draw.ModifyProfessionCamp(bProfessionCamp, strCampDuty);
                Draw.ModifyTitleInfo(strTitleName, strTitleIcon);
                Draw.ModifyGuildInfo(strGuildName, strGuildDuty, strGuildFlagIcon);

                // Expects the MagicWeaponComponent added in InitComponent to be present whenever
                // Draw is.
                GetComponent<MagicWeaponComponent>().SetModel(strMagicWeaponModel, sMagicWeaponLevel);

                // Move speed is copied only when both Position and CombatPart components exist.
                if (Position && CombatPart)
                {
                    this.Position.SetMoveSpeed(this.CombatPart.fMoveSpeed);
                }
            }

        }

        /// <summary>
        /// 设置坐骑
        /// </summary>
        /// <param name="model">坐骑模型</param>
        public void SetMountStatus(GameObject model, float speed, string skinTex)
        {
            // A non-null model mounts the unit and null dismounts it. The speed argument is not
            // read by this method.
            if (model)
            {
                // Only mounting is refused for a dead unit. The dismount branch runs regardless,
                // which the EDeath handling depends on.
                if (this.IsDead)//死亡状态则不能上坐骑
                {
                    return;
                }
                //先创建状态
                if (Mount == null)
                {
                    AddComponent<MountComponent>();
                }

                // For units with an "xy" element, the first child of the rider's "xy" node is
                // moved under an "xy" node on the mount model. That node is created with identity
                // local rotation and position if the mount lacks it.
                if (elements.ContainsKey("xy"))
                {
                    // 职业特殊处理
                    Transform mount_restore_node = BaseGameObject.transform.Find("xy");
                    if (mount_restore_node != null && mount_restore_node.childCount > 0)
                    {
                        Transform rider_weapon = mount_restore_node.GetChild(0);
                        if (rider_weapon != null)
                        {
                            rider_weapon.parent = null;
                            Transform new_weapon_node = model.transform.Find("xy");
                            if (new_weapon_node == null)
                            {
                                GameObject weapon_ob = new GameObject("xy");
                                new_weapon_node = weapon_ob.transform;
                                new_weapon_node.parent = model.transform;
                                new_weapon_node.localRotation = Quaternion.identity;
                                new_weapon_node.localPosition = Vector3.zero;
                            }
                            if (new_weapon_node != null)
                            {
                                rider_weapon.parent = new_weapon_node.transform;
                                rider_weapon.localRotation = Quaternion.identity;
                                rider_weapon.localPosition = Vector3.zero;
                            }
                        }
                    }
                }

                // The mount receives the rider's controller radius. Position then drives the mount
                // model, and the mount takes on the rider's render layer.
                Mount.SetModel(model, skinTex, controller.radius);
                Position.SetController(model);
                Draw.SetMount(model);

                model.layer = gameObject.layer;
            }
            else
            {
                // On dismount, the first child under the mount's "xy" node is returned to the
                // rider's "xy" body bone. If no such bone is found, it is left without a parent.
                if (Mount != null && elements.ContainsKey("xy"))
                {
                    Transform mountTrans = Mount.GameObject.transform;
                    Transform mount_restore_node = mountTrans.Find("xy");
                    if (mount_restore_node != null && mount_restore_node.childCount > 0)
                    {
                        Transform rider_weapon = mount_restore_node.GetChild(0);
                        if (rider_weapon != null)
                        {
                            rider_weapon.parent = null;
                            //需要做特殊处理的职业
                            GameObject weapon_parent = Utils.GetBodyBone(gameObject,"xy");
                            if (weapon_parent != null)
                            {                                
                                rider_weapon.parent = weapon_parent.transform;
                                rider_weapon.localRotation = Quaternion.identity;
                                rider_weapon.localPosition = Vector3.zero;
                            }
                        }
                    }
                }
                // Once the MountComponent is removed, Controller falls back to the rider's own
                // controller, and a wing hidden while riding is shown again.
                RemoveComponent(typeof(MountComponent));
                if (Wing != null)
                {
                    Wing.SetModelActive(true);
                }
                Position.SetController(gameObject);
                controller.Move(Vector3.up * 0.2f); //给出一个向上的速度，防止骑马时和Ground碰撞后，同时并不受重力influence，导致卡在Ground中
                // Draw is told about the dismount by passing the null model.
                Draw.SetMount(model);
            }
        }
        /// <summary>
        /// 设置翅膀属性
        /// </summary>
        /// <param name="model">翅膀模型</param>
        public void SetWingStatus(GameObject model)
        {
            if (Draw != null)
            {
                Draw.SetWing(model);
            }
            // Idle switching is active only while no wing model is set.
            if (idleSwitch)
            {
                idleSwitch.NeedSwith = model ? false : true;
            }
            if (model == null)
            {
                // A null model removes the WingComponent. A non-null model reuses the existing
                // component or adds one before assigning the model.
                RemoveComponent(typeof(WingComponent));
            }
            else
            {
                WingComponent wing_cp = GetComponent<WingComponent>();
                if (!wing_cp)
                {
                    wing_cp = AddComponent<WingComponent>();
                }
                wing_cp.SetModel(model);
            }
        }

        public bool HasWing
        {
            get
            {
                // The unit counts as winged only when the component exists and its wing node is
                // set. HasMount applies the same rule to mount_node.
                WingComponent wing = GetComponent<WingComponent>();
                return wing != null && wing.wing_node != null;
            }
        } 

        public bool HasMount
        {
            get
            {
                return Mount != null && Mount.mount_node != null;
            }
        }

        public bool Hide(bool needFade = true, float value = 0)
        {
            // Both Hide and Emerge return false and do nothing when no RoleTransparent component
            // exists. Hide fades towards value 0 by default and Emerge towards 1.
            if (RoleTransparent != null)
            {
                RoleTransparent.Hide(needFade, value, true);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Emerge(bool needFade = true, float value = 1)
        {
            if (RoleTransparent != null)
            {
                RoleTransparent.Emerge(needFade, value);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Del()
        {
            // The base components are released first, then the GameObject is destroyed immediately
            // instead of at the end of the frame, and the skin texture is freed last.
            base.Del();

            if (gameObject)
            {
                GameObject.DestroyImmediate(gameObject);
            }

            if (strSkinTex != string.Empty)
            {
                Resource.FreeIcon(strSkinTex);
            }
        }
        /// <summary>
        /// 设置坐标
        /// </summary>
        /// <param name="pos">坐标向量</param>
        public void SetPosition(Vector3 pos, Vector3 dir)
        {
            // Requires a Position component; the position and forward direction are written
            // straight to it.
            Position.CurrPosition = pos;
            Position.Forward = dir;
        }

        /// <summary>
        /// 动作执行
        /// </summary>
        /// <param name="action"></param>
        public bool DoAction(FrameSync action, DomeSceneCore scene)
        {
            // Returns false for missing input or rejected commands. It returns the Fabric result
            // for move and travel commands and true for every other case that reaches the end.
            if (action == null || scene == null)
            {
                return false;
            }
            // While dead, only revive, death and damage commands are processed; everything else
            // returns false.
            if (this.IsDead && action.actionType != EFrameSyncType.ERevive &&
                action.actionType != EFrameSyncType.EDeath && action.actionType != EFrameSyncType.EDamage)
            {
                return false;
            }
            switch (action.actionType)
            {
                case EFrameSyncType.EAttack: //攻击动作
                    FrameAttackSync attack = (FrameAttackSync)action;
                    attack.skillData = FightManager.Instance.GetSkill(attack.iSkillId);
                    if (attack.skillData != null)
                    {
                        // The energy check applies only to the local player and only if the skill
                        // is in skillDatas. Example: iCurrEnergy 20 with iCostEnergy 40 shows the
                        // red prompt and returns false without queuing.
                        if (iRealId == scene.LocalPlayerId)
                        {
                            foreach (SkillData data in skillDatas)
                            {
                                if (data.iBaseSkillId == attack.iSkillId)
                                {
                                    if (CombatPart.iCurrEnergy < data.iCostEnergy)
                                    {
                                        this.Draw.AddPromptMsg(new NormalPromptMsg(T._("能量不足"), Color.red,0f));
                                        return false;
                                    }
                                    break;
                                }
                            }
                        }
                        // A skill that the AttackQueue actually starts also puts the unit into
                        // battle state. A rejected skill does not.
                        bool played = AttackQueue.PlaySkill(attack, scene); 
                        if (played)
                        {
                            IsInBattle = true;
                            return played;
                        }
                        else
                        {
                            return played;
                        }
                    }
                    else
                    {
                        return false;
                    }
                case EFrameSyncType.EDeath: //角色死亡
                    // The unit is marked dead before dismounting. The unit is then snapped to the
                    // terrain so that dying on a mount does not leave it sunk into the ground.
                    is_dead = true;
                    if (Mount != null)
                    {
                        SetMountStatus(null, 5f, null);
                        Vector3 pos = Position.CurrPosition;
                        Utils.GetTerrainPos(ref pos, 2f, 10f); //解决坐骑掉落摔死后，动作穿插导致防止玩家卡入地表
                        Position.CurrPosition = pos;
                    }

                    FrameDeathSync death = (FrameDeathSync)action;
                    // Safe zone and collection units, and deaths with iBigType 5, are removed from
                    // the scene outright instead of playing a death sequence.
                    if (this.uType == EUnitType.ESafeZone || this.uType == EUnitType.ECollection || death.iBigType == 5)
                    {
                        //副本去删除人
                        scene.RemoveUnit(iRealId);
                    }
                    else
                    {
                        this.Action.PlayDie(death);
                        // HP and energy are both forced to 0 before the scene is told about the
                        // death.
                        CombatPart.SetAttribute(EnumAttrType.iCurrHp, 0);
                        CombatPart.SetAttribute(EnumAttrType.iCurEnergy, 0);
                        scene.UnitDeath(this, this.Position.CurrPosition);
                        if (iRealId !=  scene.LocalPlayerId && IsAiControl == true)
                        {
                            EndAiControl();
                        }

                        // Every component registered for the unit-died event is notified after the
                        // scene itself.
                        List<DomeComponent> list = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitDiedEvent), 0);
                        if (list != null)
                        {
                            foreach (DomeComponent com in list)
                            {
                                (com as DomeUnitDiedEvent).UnitDied(this, scene);
                            }
                        }

                        // Only monster deaths feed the kill-monster condition, using the monster's
                        // table id.
                        if (this.uType == EUnitType.EMonster)//如果是怪物是被杀的。则记录杀死的怪物。
                        {
                            scene.CheckCondition(EConditionType.EKillMonster, new double[] { this.iBaseId });
                        }
                    }
                    // Draw and PosSign death flags are set on both branches, including units just
                    // removed from the scene.
                    if (Draw != null)
                    {
                        Draw.IsDeath = true;
                    }
                    if (PosSign != null)
                    {
                        PosSign.IsDeath = true;
                    }
                    break;
                case EFrameSyncType.EDamage: //角色受击
                    FrameDamageSync damage = (FrameDamageSync)action;
                    // HP is set to the server's absolute value after the hit rather than reduced
                    // by the damage amount.
                    CombatPart.SetAttribute(EnumAttrType.iCurrHp, damage.iHpAfter);
                    if (AI != null)
                    {
                        // The AI raises hatred towards the caster unit by the damage dealt.
                        AI.ModifyHatred(scene.GetUnitByRefid(damage.iCast), damage.iHurt);
                    }
                    if (damage.iHurt != 0)
                    {
                        // Positive and negative hurt values produce prompts that differ only in
                        // the third argument. iFactor values above 1000 set the fourth argument.
                        if (damage.iHurt>0)
                        {
                            this.Draw.AddPromptMsg(new CombatPromptMsg(damage.castUnit, damage.iHurt, true, damage.iFactor > 1000, false, false));
                        }
                        else
                        {
                            this.Draw.AddPromptMsg(new CombatPromptMsg(damage.castUnit, damage.iHurt, false, damage.iFactor > 1000, false, false));
                        }
                        if (iRealId == scene.LocalPlayerId)
                        {
                            scene.CheckCondition(EConditionType.EHurtTimeLessThan, null);
                        }
                    }
                    // Battle state is refreshed on every damage command, including ones with zero
                    // hurt.
                    IsInBattle = true;
                    break;
                case EFrameSyncType.EShift: //角色被击动作 （强制移动动作）
                    FrameShiftSync shift = (FrameShiftSync)action;
                    this.Action.PlayShift(shift.hit, shift.hit_pos, shift.dst_pos, shift.attacker);
                    IsInBattle = true;
                    if (iRealId == scene.LocalPlayerId)
                    {
                        scene.CheckCondition(EConditionType.EShiftTimeLessThan, null);
                    }
                    break;
                case EFrameSyncType.EHit: //角色击中动作
                    FrameHitSync hit = (FrameHitSync)action;
                    // Energy is set to the absolute value after the hit, and only when some energy
                    // was regained.
                    if (hit.iEnergyRegain > 0)
                    {
                        this.CombatPart.SetAttribute(EnumAttrType.iCurEnergy, hit.iEnergyAfter);
                    }

                    if (hit.iHpRegain > 0)
                    {
                        this.Draw.AddPromptMsg(new CombatPromptMsg(this,Mathf.Abs(hit.iHpRegain), false, false, false, false));
                        // Regained HP is added to the current value instead of overwriting it,
                        // unlike EDamage. The hit's element is attached only in this case.
                        CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, hit.iHpRegain);

                        CombatPart.AttachElem(hit.skill_hit);
                    }
                    break;
                case EFrameSyncType.EMove:
                    FrameMoveSync move_frame = (FrameMoveSync)action;
                    // A missing speed falls back to the unit's move speed scaled by 0.001.
                    // Example: fMoveSpeed 5000 gives 5.
                    if (move_frame.fSpeed <= 0)
                    {
                        move_frame.fSpeed = CombatPart.fMoveSpeed * 0.001f;
                    }
                    switch (move_frame.iType)
                    {
                        case EMoveType.EJump:
                            JumpAction jump_action = new JumpAction(this, move_frame);
                            // Jump and walk actions expect to end one frame after they begin.
                            // Other move types fall through to break and return true without
                            // attaching anything.
                            move_frame.iExpectedFameno = move_frame.iBeginFrameo + 1;
                            return AttachAction(jump_action, move_frame.iBeginFrameo, move_frame.iExpectedFameno);
                        case EMoveType.EWalk:
                            MoveAction walk_action = new MoveAction(this, move_frame);
                            move_frame.iExpectedFameno = move_frame.iBeginFrameo + 1;
                            return AttachAction(walk_action, move_frame.iBeginFrameo, move_frame.iExpectedFameno);
                    }
                    break;
                case EFrameSyncType.ETravel:
                    FrameTravelSync travel = (FrameTravelSync)action;
                    if (travel.fSpeed <= 0)
                    {
                        travel.fSpeed = CombatPart.fMoveSpeed *0.001f;
                    }
                    // Travel time uses horizontal distance only. Example: an offset of (6,?,8) is
                    // 10 units; at speed 4 that is 2.5 s, so the expected frame is begin +
                    // ceil(25) = begin + 25.
                    Vector3 offset = travel.goalPos - Position.CurrPosition;
                    offset.y = 0;
                    float need_time = offset.magnitude / travel.fSpeed;
                    travel.iExpectedFameno = (uint)(travel.iBeginFrameo + Mathf.CeilToInt(need_time * 10f));
                    TravelAction travel_action = new TravelAction(this, travel);
                    return AttachAction(travel_action, travel.iBeginFrameo, travel.iExpectedFameno);
                case EFrameSyncType.EStatusSync:
                    // Status changes are ignored for units without a StatusComponent; only towers
                    // get one in InitComponent.
                    if (Status != null)
                    {
                        FrameStatusSync state = (FrameStatusSync)action;
                        Status.ModifyStatus(state.iStatus);
                    }
                    break;
                case EFrameSyncType.EAi:
                    FrameAISync ai = (FrameAISync)action;
                    switch(ai.type)
                    {
                        case FrameAISync.AiType.EChat:
                            // Monster chat goes to the scene's chat listener, if any, and is also
                            // shown above the unit for ai.fDuration.
                            if (scene.unitChatDelegate != null)
                            {
                                scene.unitChatDelegate(strName, ai.strMsg);
                            }
                            Draw.UpdateMonsterChat(ai.strMsg, ai.fDuration);
                            break;
                        case FrameAISync.AiType.EStandy:
                            this.Action.PlayIdle(false);
                            break;
                    }
                    break;
                case EFrameSyncType.ERevive:
                    FrameReviveSync revive = (FrameReviveSync)action;
                    switch (revive.type)
                    {
                        // Type 0 sets HP to an absolute value and plays the heal effect; the
                        // unit's death state is untouched.
                        case 0: //气血增加
                            VisualManager.Instance.PlaySpecialEffectBundle(this.Transform, "ztx_jiaxue");
                            CombatPart.SetAttribute(EnumAttrType.iCurrHp, revive.iCurrHp);
                            this.Draw.AddPromptMsg(new CombatPromptMsg(this, Mathf.Abs(revive.iCurrHp), false, false, false, false));
                            break;
                        case 1: //复活
                            // Only units other than the local player run Relive here, and is_dead
                            // is cleared only inside Relive. HP and the death flags of Draw and
                            // PosSign are updated for every unit.
                            if (iRealId != scene.LocalPlayerId)
                            {
                                Relive();
                            }
                            CombatPart.SetAttribute(EnumAttrType.iCurrHp, revive.iCurrHp);
                            
                            Draw.IsDeath = false;
                            if (PosSign != null)
                            {
                            PosSign.IsDeath = false;
                            }
                            break;
                    }
                    break;
                case EFrameSyncType.EEmit://发射子弹
                    FrameEmitSync emit = (FrameEmitSync)action;
                    // The emit's cast id is looked up as an attack number. Emits with no cached
                    // cast or no known skill are dropped silently.
                    AttackCache cache = GetAttackCacheByAttackNumber(emit.iCastId);
                    if (cache == null)
                    {
                        break;
                    }
                    Skill skill = FightManager.Instance.GetSkill(cache.iBaseSkillId);
                    if (skill == null)
                    {
                        break;
                    }

                    BulletManager.Instance.EmitBullet(this, skill, emit.sEmiterBaseId, emit.sBulletIndex, emit.pos, emit.dir);
                    break;
                case EFrameSyncType.EAppendBonus:
                    FrameAppendBonusSync append_bonus = (FrameAppendBonusSync)action;
                    // Bonuses are tracked by reference id, so ERemoveBonus must carry the same
                    // iBonusRefid that was appended.
                    CombatPart.AppendAttrBonus(append_bonus.iBonusRefid, append_bonus.attrName, append_bonus.iBonusValue,
                        append_bonus.bonusType);
                    break;
                case EFrameSyncType.ERemoveBonus:
                    FrameRemoveBonusSync remove_bonus = (FrameRemoveBonusSync)action;
                    CombatPart.RemoveAttrBonus(remove_bonus.iBonusRefid);
                    break;
            }
            return true;
        }

        public void Relive()
        {
            // Snaps the unit to the terrain before anything else, for the same reason given in the
            // EDeath case.
            Vector3 pos = Position.CurrPosition;
            Utils.GetTerrainPos(ref pos, 2f, 10f); //解决坐骑掉落摔死后，动作穿插导致防止玩家卡入地表
            Position.CurrPosition = pos;

            Action.ResetStatus();

            // HP and energy are changed by their maximums through ChangeAttribute rather than set,
            // starting from the zeros written at death.
            CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, CombatPart.iMaxHp);
            CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, CombatPart.iMaxEnergy);

            VisualManager.Instance.PlaySpecialEffectBundle(this.Transform, "ztx_fuhuo");
            // The dead flag is cleared before relive listeners run, so they see a living unit.
            is_dead = false;

            List<DomeComponent> list = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitReliveEvent), 0);
            if (list != null)
            {
                foreach (DomeComponent com in list)
                {
                    (com as DomeUnitReliveEvent).UnitRelive(this, DomeSceneCore.Instance);
                }
            }
        }
        /// <summary>
        /// 获取该单位当前事务状态
        /// </summary>
        /// <param name="frameno"></param>
        /// <returns></returns>
        public uint GetAffairState(int frameno)
        {
            // The int frame number is cast to uint for the Fabric, so a negative value would wrap
            // to a large frame number.
            return this.fabric.GetAffairState((uint)frameno);
        }
        /// <summary>
        /// 获取该单位当前动作状态
        /// </summary>
        /// <param name="frameno"></param>
        /// <returns></returns>
        public uint GetActionState(int frameno)
        {
            return this.fabric.GetActionState((uint)frameno);
        }

        public bool AttachAffair(AffairBase new_affair, uint begin_frameno, uint expected_frameno = uint.MaxValue)
        {
            if (new_affair == null)
            {
                return false;
            }
            // The begin frame doubles as the Fabric key. SqueezeAffair and FinishAffair look items
            // up with the same key through iBeginFrameno.
            uint key = begin_frameno;
            // Refid, actor and frame range are written before the Fabric is asked, so an affair
            // the Fabric rejects still uses up a refid. The expected end defaults to uint.MaxValue
            // when none is given.
            new_affair.iRefid = this.affairRefidIncr++;
            new_affair.actor = this;
            new_affair.iBeginFrameno = begin_frameno;
            new_affair.iExpectedFrameno = expected_frameno;
            return fabric.AttachAffair(key, begin_frameno, expected_frameno, 
                new_affair.metainfo, new_affair);
        }

        public bool AttachAction(ActionBase new_action, uint begin_frameno, uint expected_frameno = uint.MaxValue)
        {
            if (new_action == null)
            {
                return false;
            }
            uint key = begin_frameno;
            new_action.iRefid = this.actionRefidIncr++;
            new_action.actor = this;
            new_action.iBeginFrameno = begin_frameno;
            new_action.iExpectedFrameno = expected_frameno;
            // The AI is linked to the new action only when the Fabric accepted it.
            if (this.fabric.AttachAction(key, begin_frameno, expected_frameno, new_action.metainfo, new_action))
            {
                if (AI != null)
                {
                    AI.LinkCurrAction(new_action);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 挤动事务
        /// </summary>
        /// <param name="affair"></param>
        /// <returns></returns>
        public bool SqueezeAffair(AffairBase affair)
        {
            if (affair == null)
            {
                return false;
            }
            // Squeeze and finish both pass the scene's current frame as now and the item's begin
            // frame as the key used at attach time.
            uint now_frameno = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            return (this.fabric.SqueezeAffair(now_frameno, affair.iBeginFrameno, affair));
        }
        /// <summary>
        /// 挤动动作
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool SqueezeAction(ActionBase action)
        {
            if (action == null)
            {
                return false;
            }

            uint now_frameno = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            return (this.fabric.SqueezeAction(now_frameno, action.iBeginFrameno, action));
        }

        public bool FinishAffair(AffairBase affair)
        {
            if (affair == null)
            {
                return false;
            }
            uint now_frameno = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            return (this.fabric.FinishAffair(now_frameno, affair.iBeginFrameno, affair));
        }

        public bool FinishAction(ActionBase action)
        {
            if (action == null)
            {
                return false;
            }
            uint now_frameno = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            return (this.fabric.FinishAction(now_frameno, action.iBeginFrameno, action));
        }
    }
}
