/*
 * Runs one combat scene. It keeps a registry of units by real id, by player key id and by
 * GameObject, and drives those units from server frame-sync messages, scene event syncs and local
 * player input. Each FixedUpdate first drains the per-role frame queues up to the locally computed
 * frame and runs the fixed-update listeners. It then applies deferred unit removals, destroys
 * units whose removal delay has passed, and applies scene events that are due. Removing a unit
 * takes two steps: callers only queue a real id, and the unit leaves the maps during FixedUpdate,
 * so no map changes while another part of the cycle enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Derives from DomeComponentManager, so the combat, move and input-cache managers attach to
    /// the scene as components. Listeners registered under ComponentEnum.ESCENE_BOX receive its
    /// update, render and unit added or removed events.
    /// </summary>
    public class DomeSceneCore : DomeComponentManager
    {
        public const float UI_HIDE_DIS = 15f;
        /// <summary>
        /// Static and writable, so it can be changed at run time. It starts equal to UI_HIDE_DIS.
        /// </summary>
        public static float UI_BOSS_DIS = UI_HIDE_DIS;

        public const float HIDE_ROLE_DIS_LESS = 10;
        public const float HIDE_ROLE_DIS_NONE = 0;
        public const float DEL_ROLE_DIS = 30;
        /// <summary>
        /// Passed to Utils.GetTerrainPos whenever a remote unit is snapped to a synced position
        /// because it drifted 10 or more units from it horizontally.
        /// </summary>
        private const float DIS_TO_JUMP = 10f;

        /// <summary>
        /// Static and writable, unlike the role-hide constants above it.
        /// </summary>
        public static float HIDE_ROLE_DIS = 25;

        /// <summary>
        /// Number of Time.time seconds a removed unit stays hidden before Del is called on it.
        /// RemoveUnit back-dates EScene units by this amount, so they are destroyed on the next
        /// FixedUpdate.
        /// </summary>
        private const float DIE_TO_DESTROY = 1.9f;

        public delegate void EnterBossAreaDelegate(DomeUnitCore unit, bool is_in);
        public delegate void LocalPlayerAttackDelegate(int skill_id, float cold_time, int type = 0);
        public delegate void LocalPlayerHitDelegate(int value);
        public delegate void LocalPlayerHpDelegate(float ratio);
        public delegate void NotFoundRoleDelegate(int refid);
        public delegate void SceneEventSyncDelegate(EventSync sync);
        public delegate bool SceneGuideTrigger(int guideId);
        public delegate void SceneUnitChat(String role, String chat);
        public delegate void UnitDeathDelegate(DomeUnitCore unit, Vector3 pos);

        public delegate void UnitRemoveDelegate(int refid);

        /// <summary>
        /// Both statics are overwritten by every constructor call, so Instance and IsLocalFuben
        /// reflect the scene built most recently.
        /// </summary>
        private static DomeSceneCore instance = null;
        private static bool isLocalFuben = false; 

        /// <summary>
        /// Hits landed by the local player, grouped by the real id of the struck unit.
        /// PlayHitDelegate appends to it.
        /// </summary>
        public Dictionary<int, List<HitHelper>> hits = new Dictionary<int, List<HitHelper>>();

        /// <summary>
        /// Units waiting for destruction, each mapped to the Time.time base from which
        /// DIE_TO_DESTROY is counted. A unit is added once; a second removal does not reset its
        /// timer.
        /// </summary>
        private Dictionary<DomeUnitCore, float> unitToDel;
        /// <summary>
        /// Scratch list that FixedUpdate fills with expired entries, because unitToDel cannot be
        /// changed while it is being enumerated.
        /// </summary>
        private List<DomeUnitCore> toDel;
        /// <summary>
        /// Real ids queued by RemoveUnit(int), with no duplicates. FixedUpdate drains them after
        /// the fixed-update listeners have run.
        /// </summary>
        private List<int> toRemove;
        /// <summary>
        /// These listener lists are fetched again from DomeComponentMeta at each use, so components
        /// added later are still reached.
        /// </summary>
        private List<DomeComponent> sceneUpdateEvents;
        private List<DomeComponent> sceneFixedUpdateEvents;
        private List<DomeComponent> sceneRenderUIEvents;

        /// <summary>
        /// The scene id and a counter intended for numbering unit ids.
        /// </summary>
        public uint uRefid;
        public uint uUnitRefidIncr;

        // 场景基础数据
        public int iBaseId;
        /// <summary>
        /// Creation time paired with iCreateServerFrameNumber. ModifySelfFrameNumber counts local
        /// frames from these two values.
        /// </summary>
        public long fCreateTime;
        public int iCreateServerFrameNumber;
        /// <summary>
        /// Raised to the highest begin frame seen in any queued frame sync, including syncs that
        /// are not yet due.
        /// </summary>
        public int iCurrServerFrameNumber;
        /// <summary>
        /// Local frame clock. Only frame syncs, event syncs and inputs at or before this frame are
        /// applied.
        /// </summary>
        public int iCurrSelfFrameNumber;
        /// <summary>
        /// Collision object shared by the scene's cast checks.
        /// </summary>
        public Colobj localcastColobj;

        // 上次刷新场景的时间
        public float fUpdateTime;

        // 场景数据
        public string strName;
        /// <summary>
        /// Relive settings carried with the scene data.
        /// </summary>
        public int iReliveCount;
        public int iReliveConsume;

        // 场景划分的初始位置和结束位置
        public int iStartPartition;
        /// <summary>
        /// Together with iStartPartition, bounds the scene's range of partitions.
        /// </summary>
        public int iEndPartition;
        // 当前场景所处在的划分点
        public int iCurrBornPosIndex;
        /// <summary>
        /// Together with iCurrBornPosIndex, records which partition and born point the scene is
        /// currently at.
        /// </summary>
        public int iCurrPartition;

        // 本地玩家信息
        private static int iLocalPlayerId;

        /// <summary>
        /// Static, like iLocalPlayerId, so the local player is shared by all instances. The
        /// constructor resets the id and FreeData clears the unit.
        /// </summary>
        private static DomeUnitCore localPlayerUnit;
        /// <summary>
        /// When set, LocalPlayerTrans returns this avatar's transform in place of the unit's own.
        /// </summary>
        private GameObject localPlayerAvatar;

        /// <summary>
        /// Scene type. Several paths branch on EScene, such as the removal delay and the low-hp
        /// warning.
        /// </summary>
        public ESceneType eSceneType;
        public byte bSmallType;
        public string strResources;
        public string strScript;
        public string strBgMusic;
        public string strSpMusic;
        public byte bMusicMode;
        public float fMusicInterval;

        public float fAbsoluteHeight;
        public float fCameraAngle;
        public float fCameraDis;
        public float fCameraHeight;
        public int iWidth;
        public int iHeight;
        public Vector3 bornPos;
        public Vector3 bornDir;
        public float fLimitTime;

        public InputCache previousInput;
        // 当前输入
        public InputCache currInput;

        //同步帧数据
        public Dictionary<int, List<FrameSync>> allFramEvents;
        /// <summary>
        /// Role ids whose queues were emptied, were unknown or failed during this FixedUpdate. They
        /// are removed from allFramEvents after the loop, and the list is then cleared.
        /// </summary>
        public List<int> toRemoveFrameEvent;

        // 战斗管理器
        // 数据逻辑管理器
        public static FightManager fightManager = new FightManager();
        /// 表现管理器
        public static VisualManager effectManager = new VisualManager();
        /// 子弹管理器
        public static BulletManager bulletManager = new BulletManager();
        /// 行为树管理器
        public static BehaviorTreeManager behaviorTreeManager = new BehaviorTreeManager(Config.EXTERNAL_RES);

        /// <summary>
        /// Hooks the outer game sets to observe local player hits, hp and attacks, unit deaths and
        /// removals, boss area changes, scene events, chat and guide triggers.
        /// </summary>
        public LocalPlayerHitDelegate localPlayHitDelegate;
        public UnitDeathDelegate unitDeathDelegate;
        public LocalPlayerHpDelegate localPlayHpDelegate;
        public LocalPlayerAttackDelegate localPlayAttackDelegate;
        public NotFoundRoleDelegate notFoundRoleDelegate;
        public UnitRemoveDelegate unitRemoveDelegate;
        public EnterBossAreaDelegate enterBossAreaDelegate;
        public SceneEventSyncDelegate eventSyncDelegate;
        public SceneUnitChat unitChatDelegate;
        public SceneGuideTrigger guideTrigger;

        /// <summary>
        /// Added as components by the constructor. The InputCache property re-adds the input
        /// component if it has been removed.
        /// </summary>
        private CombatManagerComponent combatManager;
        public MoveManagerComponent moveManager;
        private InputCacheComponent inputCacheManager;

        // 本场景中离本地玩家最近的boss
        private DomeUnitCore nearestBoss;

        /// <summary>
        /// Raw joystick axes written by JoystickInput. Nothing here reads them back.
        /// </summary>
        public Vector2 JoystickMove;
        /// <summary>
        /// Last move input of the local player. ReceiveMoveInput, SyncWaypoint and ShiftEndDelegate
        /// replace it.
        /// </summary>
        public InputCache localPlayerMove;
        /// <summary>
        /// Action the local player last played at a skill start or a triggered step, with
        /// current_target as its target. Both are set by PlayActionDelgate.
        /// </summary>
        public ActionHelper localPlayerAttack;
        public DomeUnitCore current_target;

        /// <summary>
        /// Finish conditions of the scene. ResetCondition and CheckCondition do nothing while this
        /// is null.
        /// </summary>
        public BaseCondition[] finishCondition;
        // 场景的墙体数据
        public Dictionary<int, SceneWall> sceneWallData;
        // 场景事件的同步数据
        public Dictionary<int, List<EventSync>> eventSycns;
        /// <summary>
        /// Static, so event states outlive the instance until a constructor replaces the map.
        /// ModifySceneEvent adds one GameObject carrying an EventState per event id.
        /// </summary>
        public static Dictionary<int, EventState> sceneEventState;

        /// <summary>
        /// Main unit registry, keyed by real id. Every value is cast to DomeUnitCore when read.
        /// </summary>
        private Dictionary<int, DomeComponentManager> hadUnits;
        /// <summary>
        /// Reverse lookup from a unit's base GameObject, used by GetUnitByGameObject.
        /// </summary>
        private Dictionary<GameObject, DomeComponentManager> gameObjectUnits;
        /// <summary>
        /// Maps a player's base id (key id) to its current real id. Only players with a positive
        /// base id are entered here.
        /// </summary>
        private Dictionary<int, int> keyIdUnits;

        /// <summary>
        /// Listener lists fetched again each time a unit is removed or added.
        /// </summary>
        private List<DomeComponent> unitRemovedEvent;
        private List<DomeComponent> unitAddedEvent;

        /// <summary>
        /// Time.time of the last distance sort in DrawUI. A new sort happens at most every 0.5
        /// seconds.
        /// </summary>
        private float last_sort_time;

        public DomeSceneCore(bool localFuben = false)
        {
            // Static state is set before anything else, so IsLocalFuben already holds the new
            // value while the components below are added.
            DomeSceneCore.isLocalFuben = localFuben;

            unitToDel = new Dictionary<DomeUnitCore, float>();
            toDel = new List<DomeUnitCore>();
            toRemove = new List<int>();
            // Listener lists are taken once here and fetched again each frame in Update,
            // FixedUpdate and DrawUI.
            sceneUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUpdateEvent), ((int)ComponentEnum.ESCENE_BOX));
            sceneFixedUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneFixedUpdateEvent), ((int)ComponentEnum.ESCENE_BOX));
            sceneRenderUIEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneRenderUIEvent), ((int)ComponentEnum.ESCENE_BOX));

            allFramEvents = new Dictionary<int, List<FrameSync>>();
            toRemoveFrameEvent = new List<int>();
            // The fight manager is a shared static, so its five callbacks are repointed at this
            // scene, and earlier scenes stop receiving them.
            fightManager.OnPlayAction = new PlayActionDelegate(PlayActionDelgate);
            fightManager.OnPlayHit = new PlayHitDelegate(this.PlayHitDelegate);
            fightManager.OnPlaySkill = new PlaySkillDelegate(this.PlaySkillDelegate);
            fightManager.OnEmitBullet = new EmitBulletDelegate(this.EmitBulletDelegate);
            fightManager.OnShiftEnd = new ShiftEndDelegate(this.ShiftEndDelegate);
            // The local player id is reset to 0, so AddUnit only matches the local player after
            // LocalPlayerId has been set.
            iLocalPlayerId = 0;
            combatManager = this.AddComponent<CombatManagerComponent>();
            this.moveManager = this.AddComponent<MoveManagerComponent>();
            this.inputCacheManager = this.AddComponent<InputCacheComponent>();
            // Instance is published only after the managers exist, so code that reads Instance
            // finds the scene components in place.
            instance = this;

            hadUnits = new Dictionary<int, DomeComponentManager>();
            keyIdUnits = new Dictionary<int, int>();
            gameObjectUnits = new Dictionary<GameObject, DomeComponentManager>();

            sceneWallData = new Dictionary<int, SceneWall>();

            eventSycns = new Dictionary<int, List<EventSync>>();
            sceneEventState = new Dictionary<int, EventState>();
        }

        public static DomeSceneCore Instance
        {
            get
            {
                return instance;
            }
        }

        public static bool IsLocalFuben
        {
            get
            {
                return isLocalFuben;
            }
        }

        /// <summary>
        /// Tears the scene down: it drops queued frame syncs, deactivates and removes every
        /// component, clears the shared static managers, calls Del on each registered unit and
        /// empties the lookup maps.
        /// </summary>
        public void FreeData()
        {
            allFramEvents.Clear();

            List<DomeComponent> components = this.GetAllComponents();
            foreach (DomeComponent component in components)
            {
                component.Deactivated();
                this.RemoveComponent(component.GetType());
            }

            // The fight, bullet and effect managers are static and shared, so clearing them here
            // affects any other scene that uses them.
            fightManager.Actors.Clear();
            bulletManager.Free();
            effectManager.Free();
            if (sceneUpdateEvents != null)
            {
                sceneUpdateEvents.Clear();
            }
            if (sceneFixedUpdateEvents != null)
            {
                sceneFixedUpdateEvents.Clear();
            }
            if (sceneRenderUIEvents != null)
            {
                sceneRenderUIEvents.Clear();
            }
            // Units are destroyed with Del before the maps are cleared, so each unit still
            // registered is released once.
            foreach (DomeUnitCore core in hadUnits.Values)
            {
                core.Del();
            }
            hadUnits.Clear();
            keyIdUnits.Clear();
            gameObjectUnits.Clear();
            localPlayerUnit = null;
            nearestBoss = null;
        }

        /// <summary>
        /// Derives the local frame from elapsed time at 100 time units per frame, counted from the
        /// server frame at creation. With currTime - fCreateTime = 1250 and
        /// iCreateServerFrameNumber = 40, the result is 12 + 40 = 52. A negative elapsed time is
        /// clamped to 0, which gives the creation frame.
        /// </summary>
        public void ModifySelfFrameNumber(long currTime)
        {
            // The long difference is cast to int before the integer division, so the fraction of a
            // frame is dropped.
            iCurrSelfFrameNumber = Mathf.Max(0, (int)(currTime - fCreateTime) / 100) + iCreateServerFrameNumber;
        }


        public int LocalPlayerId
        {
            get
            {
                return iLocalPlayerId;
            }
            set
            {
                iLocalPlayerId = value;
            }
        }

        public DomeUnitCore LocalPlayerUnit
        {
            get
            {
                return localPlayerUnit;
            }
        }
        /// <summary>
        /// Returns null until the local player unit exists. After that the avatar's transform is
        /// preferred over the unit's own.
        /// </summary>
        public Transform LocalPlayerTrans
        {
            get
            {
                if (localPlayerUnit == null)
                {
                    return null;
                }
                if (localPlayerAvatar != null)
                {
                    return localPlayerAvatar.transform;
                }
                else
                {
                    return localPlayerUnit.Transform;
                }
            }
        }

        public bool GamePause { get; set; }

        /// <summary>
        /// Swaps the object the local player is drawn with, then tells every live unit's Position
        /// part to pick up the new local player transform. LocalPlayerUnit must already be set,
        /// because its Transform is read first.
        /// </summary>
        public void SetLocalPlayerAvatar(GameObject avatar)
        {
            if (localPlayerAvatar != avatar)
            {
                Transform lastT = LocalPlayerUnit.Transform;
                if (avatar != null)
                {
                    lastT = avatar.transform;
                }
                localPlayerAvatar = avatar;

                // Units without a Position part and dead units are skipped; they keep the
                // transform they had.
                foreach (DomeComponentManager unit in hadUnits.Values)
                {
                    if (unit == null || unit.Position == null) continue;
                    if (unit is DomeUnitCore && ((DomeUnitCore)unit).IsDead) continue;
                    {
                        unit.Position.SetLocalPlayerTrans();
                    }
                }
            }
        }

        /// <summary>
        /// Hides a boss that has died without clearing the field; ModifyNearestBoss or FreeData
        /// clear it.
        /// </summary>
        public DomeUnitCore NearestBoss
        {
            get
            {
                if (nearestBoss != null && !nearestBoss.IsDead)
                {
                    return nearestBoss;
                }

                return null;
            }
        }

        /// <summary>
        /// Keeps track of the boss nearest to the local player as units enter or leave its area.
        /// Only monsters count. Leaving clears the field only when the leaving unit is the current
        /// boss, and fires the delegate with false.
        /// </summary>
        public void ModifyNearestBoss(DomeUnitCore unit, bool isOut)
        {
            if (unit.uType != EUnitType.EMonster)
            {
                return;
            }
            if (isOut)
            {
                if (nearestBoss == unit)
                {
                    nearestBoss = null;
                    if (enterBossAreaDelegate != null)
                    {
                        enterBossAreaDelegate(unit, false);
                    }
                }
            }
            else
            {
                // Entering needs a small type at or above EBOSS. Re-entry of the current boss is
                // ignored, so the delegate is not fired twice for it.
                if (unit.iSmallType < (int)EMonsterType.EBOSS)
                {
                    return;
                }
                if (unit == nearestBoss)
                {
                    return;
                }
                // 此为最新进入的boss
                if (nearestBoss == null)
                {
                    nearestBoss = unit;
                }
                else
                {
                    // A new boss replaces the current one unless it is strictly farther by squared
                    // distance to the local player, so on a tie the newcomer wins. The replaced
                    // boss gets no false notification.
                    if (unit.SqrDisWithLocalPlayer > nearestBoss.SqrDisWithLocalPlayer)
                    {
                        return;
                    }
                    nearestBoss = unit;
                }
                if (enterBossAreaDelegate != null)
                {
                    enterBossAreaDelegate(unit, true);
                }
            }
        }

        /// <summary>
        /// Looks the unit up by player key id. It does nothing when no unit has that id; the up
        /// flag is not used here.
        /// </summary>
        public void ModifyWingStatus(int keyId, bool up, GameObject ob)
        {
            DomeUnitCore core = GetUnitByKeyid(keyId);
            if (core != null)
            {
                core.SetWingStatus(ob);
            }
        }

        /// <summary>
        /// Returns false when no unit has the key id, so the caller can tell the mount was not
        /// applied.
        /// </summary>
        public bool ModifyMountStatus(int keyId, float speed, GameObject model, string skinTex)
        {
            DomeUnitCore core = GetUnitByKeyid(keyId);
            if (core != null)
            {
                core.SetMountStatus(model, speed, skinTex);
                return true;
            }
            return false;
        }

        public void Fork(DomeTinyBacon bacon)
        {
        }

        public int ForkAfter(uint forward, DomeTinyBacon bacon)
        {
            return 1;
        }

        public void RemoveFork(int forkId)
        {
        }

        public bool HadExistKeyId(int keyId)
        {
            return keyIdUnits.ContainsKey(keyId);
        }

        public bool HadExistRealId(int realId)
        {
            return hadUnits.ContainsKey(realId);
        }

        public int GetUnitCount()
        {
            return hadUnits.Count;
        }

        /// <summary>
        /// Counts only players with a positive base id, so it can be lower than GetUnitCount.
        /// </summary>
        public int GetKeyedCount()
        {
            return keyIdUnits.Count;
        }

        /// <summary>
        /// Registers a unit in all lookup maps and notifies the unit-added listeners. A null unit
        /// or a real id that is already registered is ignored. A different real id that shares an
        /// already mapped GameObject makes Dictionary.Add throw.
        /// </summary>
        public void AddUnit(DomeUnitCore unit)
        {
            if (unit == null)
            {
                return;
            }
            if (hadUnits.ContainsKey(unit.iRealId))
            {
                return;
            }
            hadUnits.Add(unit.iRealId, unit);
            gameObjectUnits.Add(unit.BaseGameObject, unit);
            if (unit.uType == EUnitType.EPlayer)
            {
                // Player key ids are overwritten when they repeat, so the latest player with a
                // given base id wins the key lookup.
                int keyId = unit.iBaseId;
                if (keyId > 0)
                {
                    if (keyIdUnits.ContainsKey(keyId))
                    {
                        keyIdUnits[keyId] = unit.iRealId;
                    }
                    else
                    {
                        keyIdUnits.Add(keyId, unit.iRealId);
                    }
                }
            }
            // Matching the stored local player id marks this unit as the local player and routes
            // its hp changes to LocalPlayerHpChange.
            if (unit.iRealId == iLocalPlayerId)
            {
                localPlayerUnit = unit;
                localPlayerUnit.CombatPart.hpChange = LocalPlayerHpChange;
            }
            this.unitAddedEvent = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitAddedEvent), ((int)ComponentEnum.ESCENE_BOX));
            if (unitAddedEvent == null)
            {
                return;
            }
            foreach (DomeComponent listener in unitAddedEvent)
            {
                ((DomeSceneUnitAddedEvent)listener).UnitAdded(unit, this);
            }
        }

        /// <summary>
        /// Only queues the real id. The unit stays registered and visible until the next
        /// FixedUpdate. This lets callers such as FrameUpdateResUnitsSync remove units while they
        /// are iterating hadUnits.
        /// </summary>
        public void RemoveUnit(int realid)
        {
            if (!hadUnits.ContainsKey(realid))
            {
                return;
            }
            if (!toRemove.Contains(realid))
            {
                toRemove.Add(realid);
            }
        }

        /// <summary>
        /// Resolves a player key id to its real id and queues that id; unknown key ids are ignored.
        /// </summary>
        public void RemoveUnitByKeyId(int keyId)
        {
            if (!keyIdUnits.ContainsKey(keyId))
            {
                return;
            }
            RemoveUnit(keyIdUnits[keyId]);
        }

        /// <summary>
        /// Does the actual removal during FixedUpdate. It hides the GameObject, schedules Del,
        /// notifies the delegate and listeners, and then drops the unit from the fight manager, the
        /// nearest-boss tracking and all three maps.
        /// </summary>
        private void RemoveUnit(DomeComponentManager unit)
        {
            if (unit == null)
            {
                return;
            }
            DomeUnitCore subUnit = (DomeUnitCore)unit;
            if (subUnit == null)
            {
                return;
            }
            subUnit.BaseGameObject.SetActive(false);
            if (subUnit.Draw)
            {
                subUnit.Draw.IsDeath = true;
            }
            if (!unitToDel.ContainsKey(subUnit))
            {
                // In an EScene the stored base is back-dated by DIE_TO_DESTROY, so Time.time -
                // base >= 1.9 already holds and Del runs in this same FixedUpdate. Other scene
                // types keep the unit for 1.9 seconds first, for example stored at 10.0 and
                // destroyed once Time.time reaches 11.9.
                unitToDel.Add(subUnit, Time.time + ((eSceneType == ESceneType.EScene) ? -DomeSceneCore.DIE_TO_DESTROY : 0));
                if (unitRemoveDelegate != null)
                {
                    unitRemoveDelegate(subUnit.iRealId);
                }
            }
            // Listeners are told while the unit is still in hadUnits, so they can look it up by
            // id.
            unitRemovedEvent = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitRemovedEvent), ((int)ComponentEnum.ESCENE_BOX));
            if (unitRemovedEvent != null && unitRemovedEvent.Count > 0)
            {
                foreach (DomeComponent listener in unitRemovedEvent)
                {
                    ((DomeUnitRemovedEvent)listener).UnitRemoved(subUnit, this);
                }
            }

            fightManager.Actors.Remove(subUnit);

            // Treats the removed unit as leaving the boss area, which clears nearestBoss if it was
            // that unit.
            ModifyNearestBoss(subUnit, true);

            hadUnits.Remove(unit.iRealId);

            gameObjectUnits.Remove(subUnit.BaseGameObject);

            // Stops right after the first matching key because removing from keyIdUnits
            // invalidates the enumerator; at most one key maps to a given real id.
            foreach (KeyValuePair<int, int> idAndRealid in keyIdUnits)
            {
                if (idAndRealid.Value == unit.iRealId)
                {
                    keyIdUnits.Remove(idAndRealid.Key);
                    break;
                }
            }
        }

        public void AppendMessage(float recvTime, object msg)
        {
        }

        /// <summary>
        /// Appends incoming syncs to each role's queue in arrival order, creating a queue on first
        /// sight of a role. Nothing is applied until FixedUpdate reaches each sync's begin frame.
        /// </summary>
        public void AppendFrameAction(List<FrameSync> actions)
        {
            foreach (FrameSync sync in actions)
            {
                if (!allFramEvents.ContainsKey(sync.iRole))
                {
                    allFramEvents.Add(sync.iRole, new List<FrameSync>());
                }
                allFramEvents[sync.iRole].Add(sync);
            }
        }

        /// <summary>
        /// Treats the list as the full set of units the server knows. Ids missing locally are
        /// reported through notFoundRoleDelegate. Registered units absent from the list, except the
        /// local player, are queued for removal. The list is cleared afterwards.
        /// </summary>
        private void FrameUpdateResUnitsSync(List<int> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            foreach (int refid in list)
            {
                if (!hadUnits.ContainsKey(refid))
                {
                    notFoundRoleDelegate(refid);
                }
            }
            // RemoveUnit(int) only queues ids, so hadUnits is not changed while this loop
            // enumerates it.
            foreach (KeyValuePair<int, DomeComponentManager> kvp in hadUnits)
            {
                if (!list.Contains(kvp.Key))
                {
                    if (kvp.Key == DomeSceneCore.iLocalPlayerId)
                    {
                        continue;
                    }
                    RemoveUnit(kvp.Key);
                }
            }
            list.Clear();
        }

        public DomeUnitCore GetUnitByRefid(int refid)
        {
            if (hadUnits.ContainsKey(refid))
            {
                return (DomeUnitCore)(hadUnits[refid]);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a GameObject that is not a registered unit's base object.
        /// </summary>
        public DomeUnitCore GetUnitByGameObject(GameObject model)
        {
            if (gameObjectUnits.ContainsKey(model))
            {
                return (DomeUnitCore)(gameObjectUnits[model]);
            }
            return null;
        }

        public DomeUnitCore GetUnitByKeyid(int keyId)
        {
            if (keyIdUnits.ContainsKey(keyId))
            {
                int realid = keyIdUnits[keyId];
                return GetUnitByRefid(realid);
            }
            return null;
        }

        /// <summary>
        /// Returns the live value view of hadUnits. It reflects later additions and removals, and
        /// it must not be held while units are added or removed.
        /// </summary>
        public Dictionary<int, DomeComponentManager>.ValueCollection GetAllUnits()
        {
            return hadUnits.Values;
        }

        /// <summary>
        /// Builds a new list on every call, filtered on the unit type stored on each manager.
        /// </summary>
        public List<DomeComponentManager> GetAllUnits(EUnitType type)
        {
            List<DomeComponentManager> list = new List<DomeComponentManager>();
            foreach (KeyValuePair<int, DomeComponentManager> kvp in hadUnits)
            {
                if (kvp.Value.uType == type)
                {
                    list.Add(kvp.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Calls the predicate once per registered unit and returns the matches in a new list.
        /// </summary>
        public List<DomeUnitCore> GetUnits(System.Predicate<DomeUnitCore> match)
        {
            List<DomeUnitCore> list = new List<DomeUnitCore>();
            foreach (DomeUnitCore unit in hadUnits.Values)
            {
                if (match(unit))
                {
                    list.Add(unit);
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the event nearest to curr_pos by squared distance, skipping deleted events, events
        /// that did not spawn monsters and events whose GameObject has been destroyed. target_pos
        /// is changed only when a match is found, and the return value says whether one was.
        /// </summary>
        public bool GetNearestEventPos(Vector3 curr_pos, ref Vector3 target_pos)
        {
            if (sceneEventState.Count > 0)
            {
                float minDis = float.MaxValue;
                bool pos_finded = false;
                foreach (KeyValuePair<int, EventState> kvp in sceneEventState)
                {
                    if (kvp.Value.iState == EEventStatus.EDel)
                    {
                        continue;
                    }
                    if (!kvp.Value.isBornMonster || kvp.Value.gameObject == null)
                    {
                        continue;
                    }
                    Vector3 temp_pos = kvp.Value.currPosition;
                    float temp_dis = (temp_pos - curr_pos).sqrMagnitude;
                    if (temp_dis < minDis)
                    {
                        pos_finded = true;
                        minDis = temp_dis;
                        target_pos = temp_pos;
                    }
                }
                return pos_finded;
            }
            return false;
        }

        public void UpdateAwake()
        {
        }

        /// <summary>
        /// Order matters: frame syncs first, then listeners, then queued removals, then timed
        /// destruction, then event syncs. This way a unit removed by a role-list sync is
        /// unregistered in the same tick.
        /// </summary>
        public void FixedUpdate()
        {
            foreach (int role_id in allFramEvents.Keys)
            {
                try
                {
                    // Actions to drop are collected separately and removed after the handler
                    // returns, because the handler is enumerating the same list.
                    List<FrameSync> toRemoveActions = new List<FrameSync>();
                    HandleRoleFrameSync(role_id, allFramEvents[role_id], ref toRemoveActions);
                    foreach (FrameSync action in toRemoveActions)
                    {
                        allFramEvents[role_id].Remove(action);
                    }
                    if (allFramEvents[role_id].Count <= 0)
                    {
                        this.toRemoveFrameEvent.Add(role_id);
                    }
                }
                catch (Exception e)
                {
                    // A role whose frames fail is reported and dropped like an unknown role.
                    Debug.LogError(e);
                    this.toRemoveFrameEvent.Add(role_id);
                }
            }
            // Empty, unknown or failing roles are removed after the loop over allFramEvents.Keys,
            // since removing keys during enumeration would throw.
            foreach (int role_id in toRemoveFrameEvent)
            {
                allFramEvents.Remove(role_id);
            }
            toRemoveFrameEvent.Clear();
            // Listeners run after this tick's frame syncs have been applied, but before queued
            // removals take effect.
            sceneFixedUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneFixedUpdateEvent), ((int)ComponentEnum.ESCENE_BOX));
            if (sceneFixedUpdateEvents.Count > 0)
            {
                foreach (DomeSceneFixedUpdateEvent baseUpdate in sceneFixedUpdateEvents)
                {
                    baseUpdate.FixedUpdated(this);
                }
            }
            // Ids whose unit is already gone are skipped, so a duplicate request or a unit removed
            // since queueing does no harm.
            if (toRemove.Count > 0)
            {
                foreach (int refid in toRemove)
                {
                    if (!hadUnits.ContainsKey(refid))
                    {
                        continue;
                    }
                    RemoveUnit(hadUnits[refid]);
                }
                toRemove.Clear();
            }

            // Expired units are collected first and then removed from unitToDel, because the
            // dictionary cannot change while it is enumerated.
            if (unitToDel.Count > 0)
            {
                foreach (KeyValuePair<DomeUnitCore, float> kvp in unitToDel)
                {
                    if (Time.time - kvp.Value >= DIE_TO_DESTROY)
                    {
                        toDel.Add(kvp.Key);
                    }
                }
                for (int i = 0; i < toDel.Count; i++)
                {
                    unitToDel.Remove(toDel[i]);
                    toDel[i].Del();
                    toDel[i] = null;
                }
                toDel.Clear();
            }

            UpdateEventSync();
        }

        /// <summary>
        /// Applies one role's queued syncs that are due at the local frame. All due attacks and
        /// moves are folded into at most one latest attack and one merged travel, which
        /// HandleRoleMoveAndAttackSync then plays. Syncs for later frames stay queued.
        /// </summary>
        private void HandleRoleFrameSync(int role_id, List<FrameSync> frameSyncs, ref List<FrameSync> toRemove)
        {
            // Role -1 carries scene-wide role lists. Every queued item is dropped, and only the
            // FrameRoleSync with the highest begin frame above 0 is applied, so older lists cannot
            // override a newer one.
            if (role_id == -1)
            {
                uint last_frameo = 0;
                FrameRoleSync last_rolesync = null;
                foreach (FrameSync action in frameSyncs)
                {
                    toRemove.Add(action);
                    if ((action is FrameRoleSync) && last_frameo < action.iBeginFrameo)
                    {
                        last_frameo = action.iBeginFrameo;
                        last_rolesync = (FrameRoleSync)action;
                    }
                }
                if (last_rolesync != null)
                {
                    HandleFrameSync(null, last_rolesync);
                }
                return;
            }
            // A role with no registered unit is dropped whole and reported, so its syncs are not
            // retried.
            DomeUnitCore unitCore = GetUnitByRefid(role_id);
            if (unitCore == null)
            {
                toRemoveFrameEvent.Add(role_id);
                if (notFoundRoleDelegate != null)
                {
                    notFoundRoleDelegate(role_id);
                }
                return;
            }

            FrameAttackSync last_attack = null;
            FrameTravelSync last_move = null;
            foreach (FrameSync action in frameSyncs)
            {
                // Due syncs are consumed and removed. Syncs with a later begin frame are only used
                // to advance the server frame number.
                if (action.iBeginFrameo <= iCurrSelfFrameNumber)
                {
                    switch (action.actionType)
                    {
                        case EFrameSyncType.EAttack:
                            // When a later attack arrives, the earlier one is moved into the
                            // unit's attack cache. A due attack that does not begin later than the
                            // kept one is consumed without being cached.
                            if (last_attack == null)
                            {
                                last_attack = (FrameAttackSync)action;
                            }
                            else
                            {
                                if (last_attack.iBeginFrameo < action.iBeginFrameo)
                                {
                                    unitCore.AddAttackCache(last_attack);
                                    last_attack = (FrameAttackSync)action;
                                }
                            }
                            break;
                        case EFrameSyncType.EMove:
                            FrameMoveSync move_sync = (FrameMoveSync)action;
                            // ETell moves are consumed without any effect here.
                            if (move_sync.iType == EMoveType.ETell)
                            {
                                break;
                            }
                            if (last_move == null)
                            {
                                // A jump is applied at once and is never merged. A jump that
                                // follows a merged move also discards that merge.
                                if (move_sync.iType == EMoveType.EJump)
                                {
                                    this.HandleFrameSync(unitCore, move_sync);
                                    break;
                                }
                                // A walk-type move becomes a travel that ends one frame after its
                                // begin frame and faces the move direction. Later moves keep this
                                // object and overwrite its target.
                                last_move = new FrameTravelSync(move_sync.iRole, move_sync.iBeginFrameo);
                                last_move.iEndFameno = move_sync.iBeginFrameo + 1;
                                last_move.goalPos = move_sync.goalPos;
                                last_move.startPos = move_sync.startPos;
                                last_move.fSpeed = move_sync.fSpeed;
                                last_move.needToFace = true;
                                last_move.faceDir = move_sync.dir;
                            }
                            else if (last_move.iBeginFrameo < move_sync.iBeginFrameo)
                            {
                                // The same jump rule as above: the jump plays immediately, and any
                                // move merged so far is discarded.
                                if (move_sync.iType == EMoveType.EJump)
                                {
                                    this.HandleFrameSync(unitCore, move_sync);
                                    last_move = null;
                                    break;
                                }
                                last_move.iEndFameno = move_sync.iBeginFrameo + 1;
                                last_move.goalPos = move_sync.goalPos;
                                last_move.startPos = move_sync.startPos;
                                last_move.needToFace = true;
                                last_move.faceDir = move_sync.dir;
                                last_move.actionFlag = 1;
                                last_move.fAnimationSpeed = 1;
                            }
                            break;
                        case EFrameSyncType.ETravel:
                            if (last_move == null)
                            {
                                // The first travel is used directly, so the fields set later
                                // mutate the queued sync object itself.
                                last_move = (FrameTravelSync)action;
                                last_move.needToFace = false;
                            }
                            else if (last_move.iBeginFrameo < action.iBeginFrameo)
                            {
                                // A later travel overrides the end frame, path, speed and
                                // animation fields, and turns off facing.
                                FrameTravelSync travel_sync = (FrameTravelSync)action;
                                last_move.iEndFameno = travel_sync.iEndFameno;
                                last_move.startPos = travel_sync.startPos;
                                last_move.goalPos = travel_sync.goalPos;
                                last_move.fSpeed = travel_sync.fSpeed;
                                last_move.needToFace = false;
                                last_move.fAnimationSpeed = travel_sync.fAnimationSpeed;
                                last_move.actionFlag = travel_sync.actionFlag;
                            }
                            break;
                        default:
                            HandleFrameSync(unitCore, action);
                            break;
                    }
                    toRemove.Add(action);
                }
                // Tracks the newest server frame seen, whether or not that sync was due yet.
                if (iCurrServerFrameNumber < action.iBeginFrameo)
                {
                    iCurrServerFrameNumber = (int)action.iBeginFrameo;
                }
            }
            // Runs even when nothing was due; with both arguments null it does nothing.
            HandleRoleMoveAndAttackSync(unitCore, last_move, last_attack);
        }
        
        /// <summary>
        /// Chooses whether the merged move or the latest attack plays. When both exist and the
        /// attack ends later, the unit is snapped to the move's goal if it is 10 or more units
        /// away, and the attack plays. Otherwise the attack is cached and the move plays.
        /// </summary>
        private void HandleRoleMoveAndAttackSync(DomeUnitCore unitCore, FrameTravelSync last_move, FrameAttackSync last_attack)
        {
            bool sync_move = false;
            bool sync_attack = false;
            if (last_attack != null)
            {
                last_attack.ComputeEndFrameo();
                if (last_move != null)
                {
                    if (last_attack.iEndFameno > last_move.iEndFameno)
                    {                        
                        Vector3 pos_dis = unitCore.Position.CurrPosition - last_move.goalPos;
                        pos_dis.y = 0;
                        // The comparison uses the square of 10 on the flat distance, so only
                        // horizontal drift of 10 units or more triggers a snap.
                        if (pos_dis.sqrMagnitude >= 10 * 10)
                        {
                            Utils.GetTerrainPos(ref last_move.goalPos, 2f, DIS_TO_JUMP);
                            unitCore.SetPosition(last_move.goalPos, last_move.faceDir);
                        }
                        sync_attack = true;
                    }
                    else
                    {
                        unitCore.AddAttackCache(last_attack);
                        sync_move = true;
                    }
                }
                else
                {
                    sync_attack = true;
                }
            }
            else
            {
                if (last_move != null)
                {
                    sync_move = true;
                }
            }
            if (sync_move)
            {
                // Moves are replayed from the unit's current position. Only when the synced start
                // lies more than 10 units away horizontally is the unit teleported to that start
                // first.
                Vector3 dis_start = last_move.startPos - unitCore.Position.CurrPosition;
                dis_start.y = 0;
                if (dis_start.sqrMagnitude > 10 * 10)
                {
                    Utils.GetTerrainPos(ref last_move.startPos, 2f, DIS_TO_JUMP);
                    unitCore.SetPosition(last_move.startPos, last_move.faceDir);
                }

                // A move whose end frame has already passed is stretched to end on the next frame,
                // so the speed computation below never divides by zero or a negative frame count.
                if (last_move.iEndFameno <= iCurrSelfFrameNumber)
                {
                    last_move.iEndFameno = (uint)iCurrSelfFrameNumber + 1;                    
                }
                dis_start = last_move.goalPos - unitCore.Position.CurrPosition;
                // When the unit is more than 2 frames behind, the speed is recomputed to reach the
                // goal by the end frame, counting each frame as 0.1. For example, 6 units left
                // over frames 102 to 105 gives 6 / (3 * 0.1) = 20.
                if (iCurrSelfFrameNumber - last_move.iBeginFrameo > 2)
                {
                    dis_start.y = 0;
                    last_move.fSpeed = dis_start.magnitude / ((last_move.iEndFameno - iCurrSelfFrameNumber) * 0.1f);
                }
                
                // The begin frame is rebased to now, so the move plays from the current frame and
                // not from the late server frame.
                last_move.iBeginFrameo = (uint)iCurrSelfFrameNumber;
                HandleFrameSync(unitCore, last_move);
            }
            else
            {
                if (sync_attack)
                {
                    // An attack that has already ended is not played; it goes into the unit's
                    // attack cache.
                    if (last_attack.iEndFameno > iCurrSelfFrameNumber)
                    {
                        // When more than 2 frames late, the attack is sped up to the fraction of
                        // frames that remain. For example, begin 100, end 110 and now 104 give 6 /
                        // 10 = 0.6.
                        if (iCurrSelfFrameNumber - last_attack.iBeginFrameo > 2)
                        {
                            float left_frames = last_attack.iEndFameno - iCurrSelfFrameNumber;
                            float total_frames = last_attack.iEndFameno - last_attack.iBeginFrameo;
                            last_attack.fSpeed = left_frames / total_frames;
                        }

                        last_attack.iBeginFrameo = (uint)iCurrSelfFrameNumber;
                        HandleFrameSync(unitCore, last_attack);
                    }
                    else
                    {
                        unitCore.AddAttackCache(last_attack);
                    }
                }
            }
        }

        // 处理锚点同步的具体逻辑
        private void HandleFrameSync(DomeUnitCore unit, FrameSync action)
        {
            // Role-list syncs have no unit and only reconcile the registry. All other syncs are
            // run by the unit, and a hit is additionally fanned out to the damaged, shifted and
            // dodging units.
            if (action.actionType == EFrameSyncType.ERoleSync)
            {
                FrameUpdateResUnitsSync(((FrameRoleSync)action).unitList);
            }
            else
            {
                unit.DoAction(action, this);
                if (action.actionType == EFrameSyncType.EHit)
                {
                    FrameHitSync hit = (FrameHitSync)action;
                    if (hit != null)
                    {

                        // Each damage entry becomes its own damage sync for the target unit,
                        // carrying the caster and the hit's begin frame. Targets that are no
                        // longer registered are skipped.
                        foreach (FrameHitSync.HitDamage hurt in hit.hurts.Values)
                        {
                            FrameDamageSync damage = new FrameDamageSync(hurt.iRole, action.iBeginFrameo, hurt, hit.skill_hit);
                            damage.castUnit = unit;
                            DomeUnitCore hurUnit = GetUnitByRefid(damage.iRole);
                            if (hurUnit != null)
                            {
                                hurUnit.DoAction(damage, this);
                            }

                        }
                        if (hit.shifts != null)
                        {
                            for (int j = 0; j < hit.shifts.Count; j++)
                            {
                                DomeUnitCore shiftOffUnit = GetUnitByRefid(hit.shifts[j].iRole);
                                if (shiftOffUnit != null)
                                {
                                    shiftOffUnit.DoAction(hit.shifts[j], this);
                                }
                            }
                        }
                        // Dodging units get a combat prompt attributed to the hitting unit, with
                        // no damage value.
                        if (hit.dodges != null)
                        {
                            foreach (int uid in hit.dodges)
                            {
                                DomeUnitCore dodge_unit = GetUnitByRefid(uid);
                                if (dodge_unit != null)
                                {
                                    dodge_unit.Draw.AddPromptMsg(new CombatPromptMsg(unit, -1, true, false, true, false));
                                 }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies every event-sync batch whose frame key is at or before the local frame, then
        /// removes those keys after the loop. Batches are applied in the dictionary's enumeration
        /// order, which is not sorted by frame.
        /// </summary>
        private void UpdateEventSync()
        {
            if (eventSycns.Count <= 0)
            {
                return;
            }
            List<int> tmp = new List<int>();
            foreach (KeyValuePair<int, List<EventSync>> timeAndSync in eventSycns)
            {
                if (timeAndSync.Key <= iCurrSelfFrameNumber)
                {
                    foreach (EventSync eventSync in timeAndSync.Value)
                    {
                        ModifySceneEvent(eventSync);
                    }
                    tmp.Add(timeAndSync.Key);
                }
            }
            foreach (int tKey in tmp)
            {
                eventSycns.Remove(tKey);
            }
            tmp.Clear();
        }

        /// <summary>
        /// Creates the event's state object on first sight, updates its status, notifies the
        /// delegate, and then updates the walls bound to the event. Walls without a model get an
        /// asset load request; walls with a model get the new status directly.
        /// </summary>
        private void ModifySceneEvent(EventSync sync)
        {
            if (sync == null)
            {
                return;
            }
            // An event's GameObject is placed at the born position of its first sync only. Later
            // syncs change its status but not where it stands.
            if (!sceneEventState.ContainsKey(sync.iEventId))
            {
                GameObject sceneEvent_ob = new GameObject(string.Format("SceneEvent:{0}", sync.iEventId));
                sceneEvent_ob.transform.position = sync.bornPos;
                EventState state = sceneEvent_ob.AddComponent<EventState>();
                state.InitData(sync);
                sceneEventState.Add(sync.iEventId, state);
            }
            sceneEventState[sync.iEventId].SetStatus(sync.iState, sync.iActiveTime);
            if (this.eventSyncDelegate != null)
            {
                eventSyncDelegate(sync);
            }
            switch (sync.iState)
            {
                // Activation affects walls enabled by this event.
                case EEventStatus.EActive:
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iEnableEvent == sync.iEventId)
                        {
                            if (wall.model == null)
                            {
                                EventBornSync born_sync = new EventBornSync(wall.strModel);
                                born_sync.iEventId = wall.iEventId;
                                born_sync.iActiveFrame = sync.iActiveTime;
                                born_sync.state = sync.iState;
                                born_sync.bornDir = wall.dir;
                                born_sync.bornPos = wall.bornPos;
                                born_sync.scale = wall.scale;
                                born_sync.strModelName = wall.strModel;
                                AssetManager.Instance.LoadAsset(born_sync, Resource.S_DIR + "ef/sk/");
                            }
                            else
                            {
                                wall.SetStatus(sync.iState, sync.iActiveTime);
                            }
                        }
                    }
                    break;
                // Deletion only updates finish walls that already have a model; walls without a
                // model are not loaded for it.
                case EEventStatus.EDel:
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iFinishEvent == sync.iEventId && wall.model != null)
                        {
                            wall.SetStatus(sync.iState, sync.iActiveTime);
                        }
                    }
                    break;
                // Deactivation affects walls that either start or finish on this event.
                case EEventStatus.EUnActive:
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iEnableEvent == sync.iEventId || wall.iFinishEvent == sync.iEventId)
                        {
                            if (wall.model == null)
                            {
                                EventBornSync born_sync = new EventBornSync(wall.strModel);
                                born_sync.iEventId = wall.iEventId;
                                born_sync.iActiveFrame = sync.iActiveTime;
                                born_sync.state = sync.iState;
                                born_sync.bornDir = wall.dir;
                                born_sync.bornPos = wall.bornPos;
                                born_sync.scale = wall.scale;
                                born_sync.strModelName = wall.strModel;
                                AssetManager.Instance.LoadAsset(born_sync, Resource.S_DIR + "ef/sk/");
                            }
                            else
                            {
                                wall.SetStatus(sync.iState, sync.iActiveTime);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Attaches a loaded model and its status to a wall by refid; an unknown refid is ignored.
        /// </summary>
        public void SetSceneBlockModel(int refid, GameObject ob, EEventStatus state, int activeFrame)
        {
            if (sceneWallData.ContainsKey(refid))
            {
                sceneWallData[refid].SetModel(ob);
                sceneWallData[refid].SetStatus(state, activeFrame);
            }
        }

        /// <summary>
        /// Runs the per-frame scene listeners, which are fetched again so new components are picked
        /// up, then updates the shared effect manager.
        /// </summary>
        public void Update()
        {
            sceneUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUpdateEvent), ((int)ComponentEnum.ESCENE_BOX));
            if (sceneUpdateEvents.Count > 0)
            {
                foreach (DomeSceneUpdateEvent baseUpdate in sceneUpdateEvents)
                {
                    baseUpdate.Updated(this);
                }
            }
            effectManager.Update();
        }

        public void LateUpdate()
        {
            effectManager.LateUpdate();
            bulletManager.LateUpdate();
        }

        /// <summary>
        /// Draws the scene UI listeners from farthest to nearest to the main camera, so nearer
        /// units' UI is drawn last. It then flashes the low-hp overlay.
        /// </summary>
        public void DrawUI()
        {
            this.sceneRenderUIEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneRenderUIEvent), ((int)ComponentEnum.ESCENE_BOX));
            if (sceneRenderUIEvents == null || sceneRenderUIEvents.Count <= 0)
            {
                return;
            }
            // The comparator compares m2's distance against m1's, which gives descending order.
            // Pairs without a Position compare as equal. Sorting is skipped when no main camera
            // exists.
            if (Time.time - last_sort_time > 0.5f && Camera.main)
            {
                sceneRenderUIEvents.Sort(delegate(DomeComponent m1, DomeComponent m2)
                {
                    if (m1.Entity.Position == null || m2.Entity.Position == null)
                    {
                        return 0;
                    }
                    float dis1 = (m2.Entity.Position.CurrPosition - Camera.main.transform.position).sqrMagnitude;
                    return dis1.CompareTo((m1.Entity.Position.CurrPosition - Camera.main.transform.position).sqrMagnitude);
                });
                last_sort_time = Time.time;
            }
            for (int i = 0; i < sceneRenderUIEvents.Count; i++)
            {
                ((DomeSceneRenderUIEvent)sceneRenderUIEvents[i]).OnGUI(this);
            }
            if (isCloseToDeath)
            {
                if (deathWarning != null)
                {
                    // Time.time is in seconds, so the overlay shows for the first 300 milliseconds
                    // of each second, which makes it blink.
                    if ((int)(Time.time * 1000) % 1000 < 300)
                    {
                        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), deathWarning);
                    }
                }
            }
        }

        /// <summary>
        /// Loaded once per type from Resources; DrawUI skips the overlay if the load returned null.
        /// </summary>
        private static Texture2D deathWarning = (Texture2D)(Resources.Load("UI/ui_fuben_jiaobao", typeof(Texture2D)));
        private bool isCloseToDeath = false;

        /// <summary>
        /// Sets the low-hp warning for non-EScene scenes when hp falls below 20% of the maximum.
        /// For example, 150 / 1000 = 0.15 turns it on. A maximum of 0 is ignored, which avoids the
        /// division, and hp 0 turns the warning off.
        /// </summary>
        public void LocalPlayerHpChange(int currhp, int maxhp)
        {
            if (eSceneType == ESceneType.EScene)
            {
                return;
            }
            if (maxhp == 0)
            {
                return;
            }
            if (currhp == 0)
            {
                isCloseToDeath = false;
                return;
            }
            float ratio = ((float)currhp) / maxhp;
            if (ratio < 0.2f)
            {
                isCloseToDeath = true;
            }
            else
            {
                isCloseToDeath = false;
            }
        }

        /// <summary>
        /// Builds an attack sync for the local player at the current local frame. AttackNumber
        /// increases only when the unit accepts the action. The local player unit must exist.
        /// </summary>
        public bool ReceiveAttackInput(int skillId, int skillType)
        {
            FrameAttackSync sync = new FrameAttackSync(iLocalPlayerId, (uint)iCurrSelfFrameNumber);
            sync.iSkillId = skillId;
            sync.goalPos = Vector3.one;
            sync.iAttackNumber = localPlayerUnit.AttackNumber;
            sync.iSkillType = (byte)skillType;
            sync.hadTargetPos = false;

            if (localPlayerUnit.DoAction(sync, this))
            {
                localPlayerUnit.AttackNumber++;
                return true;
            }
            return false;
        }

        public void JoystickInput(float x, float y)
        {
            JoystickMove.x = x;
            JoystickMove.y = y;
        }

        /// <summary>
        /// Plays a local move immediately and caches it as input. Waypoint moves become travel
        /// syncs with a flattened goal; other types become move syncs with the raw start and goal.
        /// The input is recorded only when the unit accepts the action.
        /// </summary>
        public void ReceiveMoveInput(Vector3 start, Vector3 goal, EMoveType type = EMoveType.EWalk)
        {
            InputCache input = new InputCache();
            input.iRole = iLocalPlayerId;
            input.iCurrFrameNumber = iCurrSelfFrameNumber;
            input.goalPos = new Vector3(goal.x, 0, goal.z);
            input.iMoveType = type;
            // The input is built first, but nothing is recorded when there is no local player.
            if (localPlayerUnit == null)
            {
                return;
            }
            // Any move cancels the local player's queued attacks, even if the unit then rejects
            // the move.
            localPlayerUnit.AttackQueue.Clear();
            if (type != EMoveType.EWaypoint)
            {
                FrameMoveSync moveSync = new FrameMoveSync(LocalPlayerId, (uint)iCurrSelfFrameNumber, start, goal, type);
                if (localPlayerUnit.DoAction(moveSync, this))
                {
                    localPlayerMove = input;
                    this.InputCache.Enqueue(input);
                }
            }
            else
            {
                FrameTravelSync moveSync = new FrameTravelSync(LocalPlayerId, (uint)iCurrSelfFrameNumber);
                moveSync.goalPos = new Vector3(goal.x, 0, goal.z);
                moveSync.isLocalPlayer = true;
                if (localPlayerUnit.DoAction(moveSync, this))
                {
                    localPlayerMove = input;
                    this.InputCache.Enqueue(input);
                }
            }
        }

        /// <summary>
        /// Records the local player's current flattened position as the start of the move input;
        /// calls for any other unit are ignored.
        /// </summary>
        public void SyncWaypoint(DomeUnitCore enity)
        {
            if (enity == null || enity.iRealId != iLocalPlayerId)
            {
                return;
            }
            InputCache input = new InputCache();
            input.iRole = iLocalPlayerId;
            input.iCurrFrameNumber = iCurrSelfFrameNumber;

            input.startMovePos = new Vector3(enity.Position.CurrPosition.x, 0, enity.Position.CurrPosition.z);
            this.localPlayerMove = input;
        }

        /// <summary>
        /// Re-adds the input cache component if it was removed, for example by FreeData, so the
        /// input methods can still enqueue.
        /// </summary>
        public InputCacheComponent InputCache
        {
            get
            {
                if (GetComponent<InputCacheComponent>() == null)
                {
                    this.AddComponent<InputCacheComponent>();
                }
                return GetComponent<InputCacheComponent>();
            }
        }

        public void ResetCondition()
        {
            if (finishCondition != null)
            {
                for (int i = 0; i < finishCondition.Length; i++)
                {
                    finishCondition[i].Reset();
                }
            }
        }

        /// <summary>
        /// Passes the parameters to every finish condition of the matching type. Conditions of
        /// other types are untouched.
        /// </summary>
        public void CheckCondition(EConditionType type, double[] parm)
        {
            if (finishCondition != null)
            {
                for (int i = 0; i < finishCondition.Length; i++)
                {
                    if (finishCondition[i].Type == type)
                    {
                        finishCondition[i].Check(parm);
                    }
                }
            }
        }

        public void UnitDeath(DomeUnitCore unit, Vector3 pos)
        {
            if (unitDeathDelegate != null)
            {
                unitDeathDelegate(unit, pos);
            }
        }

        /// <summary>
        /// Forwards the hp ratio to localPlayHpDelegate only for the local player's id.
        /// </summary>
        public void LocalPlayerHpChange(int refid, float ratio)
        {
            if (refid == iLocalPlayerId && localPlayHpDelegate != null)
            {
                localPlayHpDelegate(ratio);
            }
        }

        /// <summary>
        /// Records only actions cast by the local player: either the first action of a skill, or an
        /// action with a trigger mode.
        /// </summary>
        void PlayActionDelgate(ActionHelper action_helper, DomeUnitCore current_target)
        {
            if (action_helper == null || action_helper.skill_helper == null )
            {
                return;
            }

            if (action_helper.skill_helper.master == null || action_helper.skill_helper.master.iRealId != iLocalPlayerId)
            {
                return;
            }

            if (action_helper.action_index == 0 || action_helper.action.triger_mode != TrigerMode.None)
            {
                this.localPlayerAttack = action_helper;
                this.current_target = current_target;
            }
        }

        void PlaySkillDelegate(SkillHelper skill_helper)
        {
        }

        void EmitBulletDelegate(BulletHelper bullet_helper)
        {
        }

        /// <summary>
        /// Records only hits the local player lands with a bullet. Each hit is stored under the
        /// struck unit's real id, and each one raises localPlayHitDelegate with a count of 1.
        /// </summary>
        void PlayHitDelegate(HitHelper hit_helper)
        {
            if (hit_helper == null || hit_helper.bullet == null || hit_helper.emiter == null || hit_helper.attacker.iRealId != iLocalPlayerId || hit_helper.unit == null)
            {
                return;
            }
            if (!hits.ContainsKey(hit_helper.unit.iRealId))
            {
                hits.Add(hit_helper.unit.iRealId, new List<HitHelper>());
            }
            hits[hit_helper.unit.iRealId].Add(hit_helper);

            if (localPlayHitDelegate != null)
            {
                localPlayHitDelegate(1);
            }
        }

        /// <summary>
        /// When a unit's shift ends, the local move input is replaced with an ETell input at the
        /// unit's flattened position, tagged with the local player id.
        /// </summary>
        void ShiftEndDelegate(DomeUnitCore unit)
        {
            if (unit == null || unit.Transform == null)
            {
                return;
            }
            InputCache input = new InputCache();
            input.iRole = iLocalPlayerId;
            input.iCurrFrameNumber = iCurrSelfFrameNumber;
            input.startMovePos = new Vector3(unit.Transform.position.x, 0, unit.Transform.position.z);
            input.iMoveType = EMoveType.ETell;
            this.localPlayerMove = input;
        }

        /// <summary>
        /// In a local fuben the result is whether the unit's armor is broken. Otherwise it is false
        /// only when the bullet targets enemies and the unit is not a common monster.
        /// </summary>
        public bool TrigerLocalShiftsElems(Bullet bullet, DomeUnitCore unit)
        {
            if (IsLocalFuben)
            {
                return unit.CombatPart.IsBrokenArmor;
            }

            if (bullet.target != BulletTarget.Enemy || (unit.uType == EUnitType.EMonster && unit.iSmallType == (int)EMonsterType.ECommon))
            {
                return true;
            }
            return false;
        }
    }
}
