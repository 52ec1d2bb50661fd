/*
 * Runs a dungeon stage on top of a DomeSceneCore. LoginScene or ResetFuben builds the core from
 * Scene data and loads monsters, players and pets, and FinishSceneLoad later switches the game
 * into its loop once the first spawn and the scene are ready. Each frame, Update passes pause and
 * joystick state to the core and counts down to the next monster batch, while FixedUpdate steps
 * the core in fixed 0.1 second ticks and turns joystick input into walk orders. Core callbacks
 * drive progress: unit deaths update the loaded and loading monster lists, open the next partition
 * or finish the stage, and a player death opens the relive or failure screen. FreeScene tears down
 * state before every load, reset and exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;
using ResoureManagerV1_0;

/// <summary>
/// 游戏玩法说明。
/// 通关：玩家在副本场景中杀尽所有怪物。
/// 分区：副本场景会分为多个区域，玩家杀尽当前区域怪物后会自动进入下一个区域。
/// 死亡：玩家死亡后如果还有重生次数会弹出重生界面，如果没有重生次数将弹出副本失败界面。
/// </summary>
public class SceneManager : MonoBehaviour 
{
    /// <summary>
    /// Callback type for ResetFuben; the stored instance runs once, from FinishSceneLoad, when the
    /// game loop begins.
    /// </summary>
    public delegate void FinishLoadFuben();
    public const string DEFAULT_TIPS = "当你感觉吃力的时候强化装备是一个不错的选择。";

    /// <summary>
    /// Static, so other classes reach the running stage through it; it is null until InitSceneCore
    /// runs, and most per-frame methods check for that.
    /// </summary>
    public static DomeSceneCore sceneCore;
    /// <summary>
    /// Static drop list for the current stage, filled by AddDrop and emptied by FreeScene; Awake
    /// also replaces it with a new list.
    /// </summary>
    static List<Props> dropProps = new List<Props> ();
	Scene currSceneData;

    /// <summary>
    /// Time banked for FixedUpdate's 0.1 second ticks; the remainder carries over from one call to
    /// the next.
    /// </summary>
    float fix_duratin ;
    /// <summary>
    /// Seconds until the next monster batch spawns. A value of -1 means no batch is pending, and
    /// SceneUnitDeath only advances partitions while it is negative.
    /// </summary>
    float fBornMonsterDuration;

    /// <summary>
    /// Relives used so far; SceneUnitDeath compares it with the scene's relive limit, and FreeScene
    /// sets it back to 0.
    /// </summary>
    int iCurrReliveTime;

    Control myControl;
    FadeInOut fadeInout;

    /// <summary>
    /// 重生次数.
    /// </summary>
    /// <value>The relive time.</value>
    public int ReliveTime
    {
        get{ return iCurrReliveTime; }
        set{ iCurrReliveTime = value; }
    }

    #region 摄像机
    //----------------------------------------------------
    public GameObject		cameraGameObject;
    public Camera			mainCamera;
    public CameraFollow 	mainCameraScript;		// 主摄像机脚本
    public FastBloom cameraBloomScript; //特效
    //----------------------------------------------------
    #endregion

    float fUnloadInter = 2f;

    /// <summary>
    /// Set to false by SetLoadingScene(true) while a scene loads and back to true by
    /// SetLoadingScene(false).
    /// </summary>
    bool isFinishLoadBaseScene = false;
    public bool FinishLoadBaseScene
    {
        set{isFinishLoadBaseScene = value;}
        get{return isFinishLoadBaseScene;}
    }

    /// <summary>
    /// Set elsewhere when a touch lands on a GUI button; Update consumes it on the next move
    /// release so that release doesn't act.
    /// </summary>
    public static bool isTouchGUIButton;

    public void FinishSceneLoad()
    {
        // Nothing happens until the game has started and the monster manager has finished its
        // first spawn; the method can be called again later.
        if(!Control.isHadBeginGame)
            return;

        if(Control.assetManager.isFinishLoadFirstBorn)
        {
            SceneInfo info = GameObject.FindObjectOfType<SceneInfo>();
            // A SceneInfo that is still loading also delays the switch; with no SceneInfo in the
            // scene, the stage starts at once.
            if(info != null && info.isDone == false)
            {
                return;
            }

            Control.gameStatus = Control.STATUS_GAMELOOP;
            FadeInOut(true);
            // Music is skipped when the string is "-1". Otherwise the background and special music
            // strings are split on '|' into track lists for the audio manager.
            if (sceneCore.strBgMusic!="-1") {
                Control.audioManager.SetSceneMusics(sceneCore.strBgMusic.Split('|'), sceneCore.strSpMusic.Split('|'), (EMUSIC_PLAY_MODE)sceneCore.bMusicMode, sceneCore.fMusicInterval);
                Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_SCENE);
            }

            Control.fightGUI.LimitTime = sceneCore.fLimitTime;
            //进入场景触发引导
            if (Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EEnterScene, sceneCore.iBaseId.ToString()) && toOpenGUI != null)
            {
                Control.guiManager.OpenGUI(toOpenGUI);
                toOpenGUI = null;
            }

            if(currSceneData.iBigType == ESceneType.ENormal)
            {
                Statistics.OnMission((int)Statistics.EMissionStatus.Begin, string.Format("关卡:{0}", currSceneData.strName), string.Empty);
            }

            // The ResetFuben callback is cleared after it runs, so later calls don't repeat it.
            if (finishLoad != null)
            {
                finishLoad();
                finishLoad = null;
            }
        }
    }

    void Awake()
    {
        // This component receives the FadeIn and FadeOut messages that FadeInOut sends to this
        // GameObject.
        fadeInout = gameObject.AddComponent<FadeInOut>();

        hadBornPartitionMonster = new List<int>();
        allMonster = new List<int>();
        loadingMonster = new List<int>();

        dropProps = new List<Props>();
    }

    void Update()
    {
        #region 副本
        if (sceneCore != null)
        {
            // The core is told about pause every frame instead of on change, so it always matches
            // Control.IsPause.
            sceneCore.GamePause = Control.IsPause;
            if (InputManager.moveJoystick != null)
            {
                sceneCore.JoystickInput(InputManager.moveJoystick.position.x, InputManager.moveJoystick.position.y);
            }
            sceneCore.Update();
        }

        if (PlayerManager.IsInFuben)
        {
            // While in a dungeon, unused assets are unloaded about every 2 seconds. The timer
            // counts down by frame time and is reset to 2 after each unload.
            if (fUnloadInter > 0)
            {
                fUnloadInter -= Time.deltaTime;
                if (fUnloadInter <= 0)
                {
                    Resources.UnloadUnusedAssets();
                    fUnloadInter = 2f;
                }
            }
            if (Control.assetManager.isFinishLoadFirstBorn && Control.isHadBeginGame && !Control.IsPause)
            {
                // A positive delay counts down only while unpaused. When it drops below zero, the
                // born position index moves to the next spawn point and the monster manager loads
                // that batch. The delay is set to -1 first and passed by ref, so the manager can
                // write the next delay or leave it pending-free.
                if (fBornMonsterDuration > 0)
                {
                    fBornMonsterDuration -= Time.deltaTime;
                    if (fBornMonsterDuration < 0f)
                    {
                        sceneCore.iCurrBornPosIndex++;
                        fBornMonsterDuration = -1f;
                        Control.monsterManager.LoadMonsterInPartition(sceneCore.iCurrBornPosIndex, ref fBornMonsterDuration);
                    }
                }
            }
        }
        #endregion

        if (mainCamera != null)
        {
            // Touch handling below stops while any GUI is open, and a press inside the skill area
            // is ignored.
            if (Control.guiManager.IsHaveOpenGUI())
                return;
            if (Control.inputManager.GetMouseButtonDown(0))
            {
                if (CheckTouchZone())
                    return;
            }
            if (Control.inputManager.GetMouseButtonUpToMove())
            {
                if (InputManager.isInLimitArea)
                    return;
                // A release that ends a GUI button touch clears the flag, so only that one release
                // is swallowed.
                if (isTouchGUIButton)
                {
                    isTouchGUIButton = false;
                    return;
                }
            }
        }
    }

    void LateUpdate()
    {
        if (sceneCore != null)
        {
            sceneCore.LateUpdate();
        }
    }

    void FixedUpdate()
    {
        // Simulation stops once the stage is finished or before the game starts; paused time is
        // not banked, so the core doesn't catch up after a pause.
        if (!Control.isHadBeginGame || sceneCore == null || hadFinishFuben)
            return;

        if (Control.IsPause)
            return;
        // Inside FixedUpdate, Unity's deltaTime is the fixed step. Ticks fire in 0.1 second
        // slices: with 0.25 banked, two ticks run and 0.05 carries over.
        fix_duratin += Time.deltaTime;
        while (fix_duratin > .1f)
        {
            fix_duratin -= 0.1f;


            if (sceneCore != null)
            {
                sceneCore.FixedUpdate();
            }

            #region 角色输入
            if (InputManager.moveJoystick != null)
            {
                float virtual_keyX = InputManager.moveJoystick.position.x;
                float virtual_keyZ = InputManager.moveJoystick.position.y;

                // A centred joystick (both axes 0) sends no move order, and a guide that blocks UI
                // events also blocks movement.
                if (virtual_keyX != 0 || virtual_keyZ != 0)
                {
                    if (Control.myGuideManager.CanTriggerUiEvent())
                    {
                        // The stick vector is turned into camera space and flattened onto the
                        // ground plane. The target is 5 units away from the player in that
                        // direction, so the speed of the walk doesn't depend on how far the stick
                        // is pushed.
                        Vector3 move = Control.sceneManager.mainCameraScript.transform.TransformDirection(new Vector3(virtual_keyX, 0f, virtual_keyZ));
                        move.y = 0;
                        move.Normalize();
                        if (sceneCore != null)
                        {
                            sceneCore.ReceiveMoveInput(PlayerManager.playerPos.CurrPosition, (PlayerManager.playerPos.CurrPosition + move * 5), EMoveType.EWalk);
                        }
                    }
                }
            }
            #endregion
            // The core's own frame counter advances once per 0.1 second tick, not once per Unity
            // frame.
            sceneCore.iCurrSelfFrameNumber++;
        }
    }

    void OnGUI()
    {
        // Scene UI is drawn with the shared GUI scaling matrix, so it lines up with the rest of
        // the game's GUI.
        GUI.depth = 1;
        if (sceneCore != null)
        {
            GUI.matrix = GUIManager.gui_matrix;
            sceneCore.DrawUI();
        }
    }

    bool CheckTouchZone()
    {
        // The mouse position is compared in scaled screen space, the same space as the skill
        // display rectangle.
        if(InputManager.rectSkillShow.Contains(Control.inputManager.ScaledScreenMousePosition))
            return true;
        return false;
    }

    #region Camera

    public void SetControlObject(Control cont) //相机控制系统
    {
        myControl = cont;
    }

    public float GetCameraDist()
    {
        return mainCameraScript.GetDist();
    }

    /// <summary>
    /// This overload places the camera object directly and does nothing before GetCamera has found
    /// it; the other overload goes through the follow script instead.
    /// </summary>
    public void SetCamera(Vector3 pos, Vector3 dir)
    {
        if (cameraGameObject != null)
        {
            cameraGameObject.transform.position = pos;
            cameraGameObject.transform.eulerAngles = dir;
        }
    }

    public void SetCamera(Transform transform, float dist, Vector3 lookPoint)
    {
        mainCameraScript.SetTarget(transform);
        mainCameraScript.SetDist(dist);
        mainCameraScript.SetLookPoint(lookPoint);
    }

    public void SetTargetFlag(bool ok)
    {
        mainCameraScript.SetTargetFlag(ok);
    }

    public void SetCameraTarget(Transform tr)
    {
        mainCameraScript.SetTarget(tr);
    }
    #endregion
    #region 载入场景

    public void SetLoadingScene(bool ok) //读取场景
    {
        // Starting a load clears the scene music lists, and the flag is the opposite of the
        // argument: loading means the base scene is not finished.
        if (ok)
        {
            Control.audioManager.SetSceneMusics(null, null, EMUSIC_PLAY_MODE.EMUSIC_PLAY_RANDOM, 0f);
        }

        isFinishLoadBaseScene = !ok;
    }

    public void FadeInOut(bool isin)
    {
        // No fade happens before GetCamera has set both the camera and its follow script.
        if (mainCamera == null || mainCameraScript == null)
            return;

        if (isin)
        {
            gameObject.SendMessage("FadeIn");
        }
        else
        {
            gameObject.SendMessage("FadeOut");
        }
    }
    #endregion
    /// <summary>
    /// 获取摄像机对象.
    /// </summary>
    public void GetCamera()
    {
        // Reads camera settings from sceneCore, so InitSceneCore must run first. Each call adds
        // another CameraFollow component to the camera object.
        cameraGameObject = GameObject.FindWithTag("MainCamera");
        if (cameraGameObject != null)
        {
            mainCamera = cameraGameObject.camera;
            mainCamera.fieldOfView = 60.0f;
			mainCamera.farClipPlane = 300f;
			mainCameraScript = cameraGameObject.AddComponent<CameraFollow>();
            mainCameraScript.SetAngle(sceneCore.fCameraAngle);
            mainCameraScript.SetDist(sceneCore.fCameraDis);
            mainCameraScript.SetCameraHeight(sceneCore.fCameraHeight);
        }
    }

    #region 副本

    /// <summary>
    /// Partitions whose monsters have already been loaded. FinishPartition refuses to advance from
    /// a partition that isn't listed here.
    /// </summary>
    List<int> hadBornPartitionMonster;
    /// <summary>
    /// Runtime ids of monsters that have finished loading and are alive; SceneUnitDeath removes
    /// them.
    /// </summary>
    List<int> allMonster;

    /// <summary>
    /// Runtime ids of monsters that are still loading. While this list has entries, a death never
    /// advances the partition.
    /// </summary>
    List<int> loadingMonster;

    /// <summary>
    /// Static and checked by FixedUpdate; once it is set, the simulation stops until FreeScene
    /// clears it.
    /// </summary>
    public static bool hadFinishFuben = false;
    /// <summary>
    /// A GUI waiting to be opened by the scene-entry guide in FinishSceneLoad.
    /// </summary>
    public static IGUI toOpenGUI;

    FinishLoadFuben finishLoad;

    /// <summary>
    /// isReset keeps skills, the joystick and loaded assets for a restart of the same stage. The
    /// born queue, monsters still loading, timers, audio, drops and player references are always cleared.
    /// </summary>
    public void FreeScene(bool isReset)
    {
        iCurrReliveTime = 0;
        fBornMonsterDuration = -1f;
        allMonster.Clear();
        loadingMonster.Clear();
        ClickBoxGUI.Instance.FreeData();
        hadBornPartitionMonster.Clear();
        // Unpausing comes before the GUI and audio are cleared, so a stage that was left while
        // paused starts the next one running.
        Control.Pause = 0;
        hadFinishFuben = false;

        Control.guiManager.CloseAllGUI();

        Control.fightGUI.iShowTotalScroe = PlayerManager.TotalScore;
        Control.fightGUI.BossWarning = -1f;
        Control.fightGUI.EnabeAttack = true; //战斗开启攻击
        if (!isReset)
        {
            Control.skillManager.FreeSkillDatas();

            Control.inputManager.SetJoystickObject(false);

            Control.assetManager.FreeAssetLoad();
        }
        Control.assetManager.ClearBornQueue();

        Control.fightGUI.LocalPlayerHitDelegate(-1);
        Control.fightGUI.IsDeathWarning = false;

        // The AI and pause buttons are shown only when the guide scene's stored count is above
        // zero.
        Control.fightGUI.showAiAndPause = ChooseFubenGUI.GetSceneApp(ChooseFubenGUI.iGuideScene) > 0;

        Control.audioManager.ClearAllAudio();

        Control.eventTimerManager.Clear();

        Resources.UnloadUnusedAssets();

        dropProps.Clear();

        if (sceneCore != null)
        {
            sceneCore.FreeData();
        }

        // Player references are dropped before GC.Collect so the old player objects can be
        // collected; LoadScenePlayers has to set them again.
        PlayerManager.playerState = null;
        PlayerManager.playerGameObject = null;
        PlayerManager.playerFightAttr = null;
        PlayerManager.playerPos = null;

        GC.Collect();
    }

    public void RegisterMonster(int refid, byte type)
    {
        // A loaded notice moves the id from the loading list to the live list. Any other type adds
        // it to the loading list without checking for duplicates.
        if (type == (byte)EMonsterState.ELoaded)
        {
            allMonster.Add(refid);
            if (loadingMonster.Contains(refid))
                loadingMonster.Remove(refid);
            
            return;
        }
        loadingMonster.Add(refid);
    }

    void FinishPartition()
    {
        Debuger.LogError(string.Format("当前分区:{0} 总分区:{1}", sceneCore.iCurrPartition, sceneCore.iEndPartition));
        // No advancing from a partition whose monsters were never loaded.
        if (!hadBornPartitionMonster.Contains(sceneCore.iCurrPartition))
            return;

        // Clearing the last partition finishes the stage only once, even if this runs again.
        if (sceneCore.iCurrPartition == sceneCore.iEndPartition)
        {  
            if (!hadFinishFuben)
            {
                hadFinishFuben = true;

                DisplayCompleteFuben();
            }

            return;
        }

        sceneCore.iCurrPartition++;
        // The spawn index for a partition is partition times ten plus one, so partition 2 starts
        // at born position 21.
        sceneCore.iCurrBornPosIndex = sceneCore.iCurrPartition * 10 + 1;
        if (hadBornPartitionMonster.Contains(sceneCore.iCurrPartition))
            return;
        hadBornPartitionMonster.Add(sceneCore.iCurrPartition);
		Control.monsterManager.LoadMonsterInPartition(sceneCore.iCurrBornPosIndex,ref fBornMonsterDuration);
        Debuger.LogError(string.Format("开启分区:{0}", sceneCore.iCurrPartition));
    }

    public static bool isSlowMotion;
    public static float fSlowMotionStartTime;

    public void DisplaySlowMotion(bool finish)
    {
        // Besides the slow-motion timer, the camera moves 3 units forward along its view and back
        // again, looking at a point 4 units ahead.
        FubenSlowMotionTimer timer = new FubenSlowMotionTimer(finish,2, true);
        Control.eventTimerManager.Add(timer);
        Vector3[] pathPoints = new Vector3[3];
        pathPoints[0] = mainCamera.transform.position;
        pathPoints[1] = mainCamera.transform.position + mainCamera.transform.forward * 3;
        pathPoints[2] = mainCamera.transform.position;
        Vector3[] lookPoints = new Vector3[1];
        lookPoints[0] = mainCamera.transform.position + mainCamera.transform.forward * 4f;
        Control.cameraAnimationManager.MoveCamera(.5f, pathPoints, lookPoints);
    }

    public void DisplayCompleteFuben()
    {
        if(!PlayerManager.IsInFuben)
            return;

        // Slow motion is skipped if it is already playing; the finish condition and statistics are
        // still reported.
        if(!isSlowMotion)
        {
            DisplaySlowMotion(true);
        }

        sceneCore.CheckCondition(EConditionType.EFinishFuben, null);
        if(currSceneData.iBigType == ESceneType.ENormal)
        {
            Statistics.OnMission((int)Statistics.EMissionStatus.Finish, string.Format("关卡:{0}", currSceneData.strName), string.Empty);
        }
    }

    public void ExitFuben()
    {
        StartCoroutine(Exit());
    }

    IEnumerator Exit()
    {
        Control.gameStatus = Control.STATUS_LOADING_DATA;
        FreeScene(false);

        // One frame passes after the teardown before the main GUI opens.
        yield return null;
        Control.gameStatus = Control.STATUS_GAMELOOP;
        Control.guiManager.OpenGUI(new MainGUI());
    }

    public void ResetFuben(FinishLoadFuben finish = null)
    {
        // Loading tips come from the scene, with DEFAULT_TIPS used when the scene gives an empty
        // string; the same rule appears in LoginScene.
        Resource.curLoadingTips = currSceneData.GetLoginTips();

        finishLoad = finish;
        if (Resource.curLoadingTips == string.Empty)
        {
            Resource.curLoadingTips = DEFAULT_TIPS;
        }
        StartCoroutine(FinishReset());
    }

    IEnumerator FinishReset()
    {
        Control.gameStatus = Control.STATUS_LOADING_DATA;
        // Reset keeps skills and loaded assets but rebuilds the core from the same Scene data. The
        // wait then gives the reload time before players, pets and the first partition's monsters
        // are created.
        FreeScene(true);

        Control.guiManager.CloseAllGUI();
        InitSceneCore(currSceneData);
        yield return new WaitForSeconds(3);

        Control.playerManager.LoadScenePlayers(sceneCore);

        PetManager.LoadScenePets(sceneCore.bornPos, sceneCore.bornDir);

        // After the reset, only the starting partition is marked as loaded.
        hadBornPartitionMonster.Clear();
		Control.monsterManager.LoadMonsterInPartition(sceneCore.iCurrBornPosIndex, ref fBornMonsterDuration);
        hadBornPartitionMonster.Add(sceneCore.iCurrPartition);

        LoadSceneEvent();
    }

    void InitSceneCore(Scene scene)
    {
        // Each call creates a new core. Delegates are hooked to fight GUI and local handlers, and
        // the scene's settings are copied in, including camera values that EnterSceneBoss restores
        // later.
        sceneCore = new DomeSceneCore(true);
        sceneCore.eSceneType = ESceneType.ECheckpoint;
        sceneCore.iBaseId = scene.iSceneID;
        DomeSceneCore.UI_BOSS_DIS = 10f;
        sceneCore.AddComponent<RegenManagerComponent>().Init(scene.iRegenTime);
        sceneCore.localPlayHitDelegate += new DomeSceneCore.LocalPlayerHitDelegate(Control.fightGUI.LocalPlayerHitDelegate);
        sceneCore.localPlayAttackDelegate += new DomeSceneCore.LocalPlayerAttackDelegate(Control.fightGUI.ColdSkill);
		sceneCore.localPlayHpDelegate += new DomeSceneCore.LocalPlayerHpDelegate (LocalPlayerHpChange);
        sceneCore.unitDeathDelegate += new DomeSceneCore.UnitDeathDelegate(SceneUnitDeath);
        sceneCore.enterBossAreaDelegate += new DomeSceneCore.EnterBossAreaDelegate(EnterSceneBoss);
        sceneCore.guideTrigger += Control.myGuideManager.DoGuide;
        sceneCore.bornPos = scene.bornPos;
        sceneCore.bornDir = scene.bornDir;
        sceneCore.iStartPartition = scene.iStartPartition;
        sceneCore.iEndPartition = scene.iEndPartition;
        sceneCore.fCameraAngle = scene.fCameraAngle;
        sceneCore.fCameraDis = scene.fCameraDist;
        sceneCore.fCameraHeight = scene.fCameraHeight;
        sceneCore.strBgMusic = scene.strBgMusic;
        sceneCore.strResources = scene.strResource;
        sceneCore.strSpMusic = scene.strSpMusic;

        sceneCore.LocalPlayerId = PlayerManager.player.iActorId;
        sceneCore.iCurrPartition = sceneCore.iStartPartition;
        // The first spawn index follows the same partition times ten plus one rule that
        // FinishPartition uses.
        sceneCore.iCurrBornPosIndex = sceneCore.iCurrPartition * 10 + 1;
        sceneCore.fLimitTime = scene.fLimitTime; 
        sceneCore.iReliveCount = scene.iReliveTime;
        sceneCore.iReliveConsume = scene.iReliveConsume;
        
        sceneCore.finishCondition = scene.finishCondition;
        sceneCore.ResetCondition();
        // The fight formulas and the monster born delay are static, so they apply to any core
        // created afterwards.
        DomeSceneCore.fightManager.CalcRecovery = Utils.CalcRecovery;
        DomeSceneCore.fightManager.CalcFinalDamage = Utils.CalcFinaDamage;
        DomeSceneCore.fightManager.CalcCritRate = Utils.CalcCritRate;
        MonsterManager.BORN_MONSTER_DURATION = scene.fBornMonsterDuration;
    }

    /// <summary>
    /// 载入副本场景.
    /// </summary>    
    public bool LoginScene(Scene scene)
    {
        FreeScene(false);
        currSceneData = scene;

        InitSceneCore(currSceneData);
        
        // If the monster data fails to load, an error window opens and false is returned before
        // players, pets or the dungeon flag are set up. The core and scene data have already been
        // replaced at that point.
        if (Control.monsterManager.LoadSceneMonsterFromDat(sceneCore.iBaseId, sceneCore.iCurrBornPosIndex, ref fBornMonsterDuration) == false)
        {
            ShowInfoGUI info = new ShowInfoGUI(false, "加载怪物数据出错,请检测", string.Empty);
            Control.guiManager.OpenGUI(info);
            return false;
        }
        hadBornPartitionMonster.Add(sceneCore.iCurrPartition);
        Control.playerManager.LoadScenePlayers(sceneCore);

        PetManager.LoadScenePets(sceneCore.bornPos, sceneCore.bornDir);

        PlayerManager.IsInFuben = true;

        LoadSceneEvent();

        // Starting the scene asset load comes after the logical setup; FinishSceneLoad later
        // finishes the switch to the game loop.
        myControl.SetLoadingScene(sceneCore.strResources);

        Resource.curLoadingTips = currSceneData.GetLoginTips();
        if (Resource.curLoadingTips == string.Empty)
        {
            Resource.curLoadingTips = DEFAULT_TIPS;
        }
        return true;
    }

    public List<Props> DropProps
    {
        get { return dropProps; }
    }

    /// <summary>
    /// 添加副本掉落.
    /// </summary>
    /// <param name="prop"></param>
    public void AddDrop(Props prop)
    {
        // The tip window always shows the new drop by itself, even when it is merged into an
        // existing stack.
        List<Props> show_added_props = new List<Props>();
        show_added_props.Add(prop);
        GetPropsTipsGUI.Instance.SetShowProps(show_added_props);

        foreach(Props p in dropProps)
        {
            // Drops with the same template id are merged into one stack. The first instance of
            // each id is stored as it is, so later merges change that same Props object.
            if (p.iTempleteId == prop.iTempleteId)
            {
                p.iCurrStack += prop.iCurrStack;
                return;
            }
        }
        dropProps.Add(prop);
    }

    public BaseCondition[] CurrCondition
    {
        get
        {
            return sceneCore.finishCondition;
        }
    }

    public void CheckCondition(EConditionType type, double[] parm)
    {
        if (sceneCore != null)
        {
            sceneCore.CheckCondition(type, parm);
        }
    }

    /// <summary>
    /// 计算副本完成后情况: 完成进度,计算奖励.
    /// </summary>
    /// <param name="first_state">首通奖励状态</param>
    /// <param name="firstReward">首通奖励</param>
    /// <param name="completeReward">完成奖励</param>
    public void CalcCompleteReward(ref EFirstAwardState first_state, ref List<Props> firstReward, ref List<Props> completeReward)
    {
        // Guide scenes count the first reward as already taken. Reward lists left unset in the
        // scene leave the caller's lists as they were.
        first_state = EFirstAwardState.ECannotget;
        if (currSceneData.iBigType == ESceneType.EGuide)
            first_state = EFirstAwardState.EHadget;

        if (currSceneData.firstCompleteReward != null)
            firstReward = currSceneData.firstCompleteReward.GetAward();
        if (currSceneData.completeReward != null)
            completeReward = currSceneData.completeReward.GetAward();
        int k = 0;
        foreach (BaseCondition condition in sceneCore.finishCondition)
        {
            if (condition.IsDone)
            {
                k++;
            }
        }
        // The first-clear reward becomes available only when exactly three finish conditions are
        // done; that count is also saved for the scene.
        if(first_state != EFirstAwardState.EHadget && k == 3)
        {
            first_state = EFirstAwardState.ECanget;
        }
        ChooseFubenGUI.ModifySceneApp(currSceneData.iSceneID, k);
    }

    static void LoadSceneEvent()
    {
    }

    void SceneUnitDeath(DomeUnitCore unit, Vector3 pos)
    {
        // A local player death goes to the guide first. Only when no guide triggers does it open
        // the relive screen while relives remain, or the failure screen once they are used up.
        if (unit.iRealId == sceneCore.LocalPlayerId)
        {
            if (!Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EPlayerDie, sceneCore.iBaseId.ToString()))
            {
                if (iCurrReliveTime < currSceneData.iReliveTime)
                {
                    Control.guiManager.OpenGUI(new ReliveGUI(false));
                }
                else
                {
                    ChooseFubenGUI.OpenCompleteFubenGUI(false);
				}
            }
            return;
        }

        if (unit.uType == EUnitType.EPet)
        {
            PetManager.HandleCurrPetDeath(unit.iRealId);
            return;
        }

        // Awards drop for every unit that isn't the local player or a pet, even if the unit isn't
        // in the live monster list.
        Control.monsterManager.ProduceAward(unit.iBaseId, pos);

        if (allMonster.Contains(unit.iRealId))
        {
            allMonster.Remove(unit.iRealId);

            // Killing a boss ends the stage right away, whatever other monsters remain.
            if (unit.iSmallType == (int)EMonsterType.EBOSS)
            {
                hadFinishFuben = true;

                DisplayCompleteFuben();
                return;
            }

            // Partitions move on only when no batch is pending and nothing is still loading. With
            // no monsters left, FinishPartition either advances or completes the stage. With one
            // monster left, the next partition is opened early so that its monsters spawn while
            // the last one is still alive.
            if (fBornMonsterDuration < 0 && loadingMonster.Count <= 0)
            {
                if (allMonster.Count <= 0)
                {
                    FinishPartition();
                }
                else if (allMonster.Count <= 1 && sceneCore.iCurrPartition < sceneCore.iEndPartition)
                {
                    sceneCore.iCurrPartition++;
                    if (sceneCore.iCurrPartition > sceneCore.iEndPartition)
                        return;
                    sceneCore.iCurrBornPosIndex = sceneCore.iCurrPartition * 10 + 1;
                    hadBornPartitionMonster.Add(sceneCore.iCurrPartition);
                    Control.monsterManager.LoadMonsterInPartition(sceneCore.iCurrBornPosIndex, ref fBornMonsterDuration);
                }
            }
        }
    }

    void LocalPlayerHpChange(float ratio)
    {
        // The HP ratio is turned into a whole percentage, so 0.756 is reported as 75.
        CheckCondition(EConditionType.EHpMoreThan, new double[] { (int)(ratio * 100) });
    }

    void EnterSceneBoss(DomeUnitCore unit, bool is_in)
    {
        if (is_in)
        {
            // Entering the boss area switches to the scene's boss camera settings; leaving
            // restores the values copied into the core. Both directions use the same smoothing.
            mainCameraScript.SetAngle(currSceneData.fBossCameraAngle);
            mainCameraScript.SetDist(currSceneData.fBossCameraDist);
            mainCameraScript.SetCameraHeight(currSceneData.fBossCameraHeight);
            mainCameraScript.SmoothTime = 5;
        }
        else
        {
            mainCameraScript.SetAngle(sceneCore.fCameraAngle);
            mainCameraScript.SetDist(sceneCore.fCameraDis);
            mainCameraScript.SetCameraHeight(sceneCore.fCameraHeight);
            mainCameraScript.SmoothTime = 5;
        }
    }

    # endregion
}
