/*
 * A Unity component that stays loaded across scene changes and drives game startup and scene
 * loading as a state machine held in the static gameStatus integer. Awake sets STATUS_INIT, and
 * each Update frame then advances one step: LoadStart creates the managers and publishes them in
 * static fields, then come the piracy check, the optional install, the optional version check, and
 * IntoLoginStatus. IntoLoginStatus loads the data tables and the save in a coroutine and finally
 * sets hadAllStaticData, which gates BeginGame and scene loading. Scene changes go through
 * SetLoadingScene, an empty "Null" level, OnLevelWasLoaded and an asset-bundle coroutine, while
 * UpdateLoadProgress turns their progress into CURR_BAR_VALUE for DrawUI. DeviceCallback parses
 * colon-separated strings from the device layer into purchase and exit handling.
 */
using UnityEngine;
using System;
using System.Collections;

public class Control : MonoBehaviour
{
    //*声明*/

    public  static InstallManager   installManager;                 //安装管理器--安装资源
    public  static UpdateManager    updateManager;                  //更新管理器--升级资源
    public  static AssetManager     assetManager;                   //资源管理器

    public  static SceneManager     sceneManager;                   //场景管理器
    public  static MonsterManager   monsterManager;                 //怪物管理器
    public  static PlayerManager    playerManager;                  //游戏角色管理器
    public  static AudioManager     audioManager;                   //声音管理器
    public  static SkillManager     skillManager;                   //技能管理器
    public  static PropsManager     propsManager;                   //道具管理器--游戏道具管理
    public  static CameraAnimationManager   cameraAnimationManager; //镜头动画管理器
    public  static GUIManager       guiManager;                     //GUI管理器
    public  static InputManager     inputManager;                   //输入管理器
    public  static ShowFps          fps;                            //帧率
    public  static FightGUI         fightGUI;                       //游戏战斗默认GUI
    public  static EventTimerManager    eventTimerManager;          //定时器管理器
    public  static NetManager           netManager;                 //通信管理器
    /// <summary>
    /// A separate GameObject created in LoadStart; it carries the GUIManager and ShowFps components
    /// rather than this component's own object.
    /// </summary>
    public  static GameObject           guiManagerGameObject;       //显示管理器物体

    public  static MyGuideManager       myGuideManager;             //本地化引导

    /// <summary>
    /// Holds one of the STATUS_* values; both Update and DrawUI branch on it with equality tests
    /// only.
    /// </summary>
    public  static int              gameStatus;                     //游戏状态

    /// <summary>
    /// Written by SetLoadingScene with the state that was active just before it switched to
    /// STATUS_START_LOAD.
    /// </summary>
    public  static int              iLastGameStatus;                //记录进入资源下载前状态

    /// <summary>
    /// Only LOADTYPE_SCENE changes behaviour in Update, where it triggers the empty-scene load;
    /// other values go straight to STATUS_LOADING_DATA.
    /// </summary>
    public  int                     iLoadType;                      //加载类型

    public  static bool             isHadRecord;                    //是否有存档

    /// <summary>
    /// Set true only at the end of LoadRecord or CreateRecord; STATUS_START_LOAD waits on it,
    /// BeginGame returns without it, and LoadAllStaticDataFromDat skips all its work once it is
    /// set.
    /// </summary>
    private static bool             hadAllStaticData = false;       //是 否 读取所有静态表

    public  static bool             isHadBeginGame   = false;       //是 否 开始了游戏  

    /// <summary>
    /// Marks that the next OnLevelWasLoaded comes from LoadNullScene, so only that load starts the
    /// bundle coroutine; it is cleared there.
    /// </summary>
    private bool                    isLoadNullScene = false;        //是 否 加载空场景

    /// <summary>
    /// LoadNullScene clears this, so UpdateLoadProgress does not read the previous load's finished
    /// operation before the coroutine assigns a new one.
    /// </summary>
    private static AsyncOperation   async_operation;                //异步ILevel操作

    /// <summary>
    /// Once non-null, its Progress takes priority over async_operation in UpdateLoadProgress.
    /// </summary>
    public  static SceneInfo        current_scene_info;             //当前场景

    private static bool             isPause = false;                //是 否 暂停

    /// <summary>
    /// A counter of outstanding pause requests, so nested pauses only end when every requester has
    /// released.
    /// </summary>
    private static int              iPauseNumber    = 0;            //停止数量

    /// <summary>
    /// Set to the wall-clock time whenever the application is paused.
    /// </summary>
    private static DateTime time;                      //游戏暂停的时间

    /// <summary>
    /// Recorded in LoadStart; OnApplicationQuit sends the elapsed real seconds since then.
    /// </summary>
    private static float startTime;

    /// <summary>
    /// Drawn against a maximum of 100 in the loading states and 200 in the login state.
    /// </summary>
    private float CURR_BAR_VALUE;                                      //当前进度条的值
   
    //**游戏状态**//
    public static int STATUS_INIT       = 10;                           //初始化

    /// <summary>
    /// Values only need to be distinct, because nothing orders or compares them by size.
    /// </summary>
    public static int STATUS_INIT2      = 11;                           //初始化2

    public static int STATUS_CHECK_COA  = 12;                           //游戏安全检测

    /// <summary>
    /// No Update branch leaves this state, and DrawUI draws only the background and logo for it.
    /// </summary>
    public static int STATUS_NOT_COA    = 9999;                         //盗版

    public static int STATUS_LOGO       = 20;                           //logo页面

    public static int STATUS_LOGIN      = 30;                           //进入查看角色界面

    public static int STATUS_CREATE_CHAR= 40;                           //创建角色

    public static int STATUS_START_LOAD = 50;                           //开始加载

    public static int STATUS_LOADING_DATA = 60;                         //正在加载数据

    public static int STATUS_GAMELOOP   = 70;                           //游戏循环，战斗

    /// <summary>
    /// While the game is in any of these three states, the Android back key is ignored.
    /// </summary>
    public static int STATUS_INSTALL    = 100;                          //安装资源

    public static int STATUS_CHECKVER   = 101;                          //检查版本

    public static int STATUS_UPDATEVER  = 102;                          //升级版本

    /// <summary>
    /// Scene loads are the only type acted on in this file.
    /// </summary>
    public static int LOADTYPE_SCENE = 1;                               //加载场景

    public static int LOADTYPE_PLAYER = 2;                              //加载玩家

    public static int LOADTYPE_ACTOR = 3;                               //加载角色

    public static int LOADTYPE_CREATE_ACTOR = 4;                        //加载创建角色

    public static bool IsPause
    {
        get { return isPause; }
    }

    /// <summary>
    /// Each set replaces the count, clamps negatives to 0 and derives isPause from it. For example,
    /// Pause++ twice then Pause-- once leaves 1, so the game is still paused; Pause-- from 0 gives
    /// -1, which is stored as 0.
    /// </summary>
    public static int Pause
    {
        get { return iPauseNumber; }
        set 
        {
            iPauseNumber = value;
            if (iPauseNumber < 0)
                iPauseNumber = 0;

            if (iPauseNumber > 0)
                isPause = true;
            else
                isPause = false;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Keeps this object and every manager component added to it alive through
        // LoadLevel("Null") and later scene loads; without it the state machine would be
        // destroyed.
        DontDestroyOnLoad(this); //保证物体一直不被销毁
        // Keeps Update running while the app is unfocused, so loading and networking continue.
        Application.runInBackground = true;
        Screen.sleepTimeout                     = SleepTimeout.NeverSleep; //屏幕永不休眠
       
        // At 30 fps, the every-30-frames GC.Collect in Update runs about once per second.
        Application.targetFrameRate = 30;
        //开始加载数据
        gameStatus = STATUS_INIT;
    }

    /// <summary>
    /// Called once from Update in STATUS_INIT; it switches the state at its end, so the next frame
    /// does not run it again.
    /// </summary>
    private void LoadStart()
    {
        startTime = Time.realtimeSinceStartup;
        // Must exist before this frame ends, because Update calls netManager.Update
        // unconditionally after the state branches.
        netManager = new NetManager();

        Resource.ReadConfig();                      //读配置文件
        Resource.CheckDir();                        //检查资源目录是否已经存在
        Statistics.OnStart();
        Statistics.SetAccount(Statistics.GetDeviceID(), "danji", "danji");
        // The scale helpers are given a 1280x720 reference resolution.
        Utils.InitScreenScale(1280,720);                 //初始化材质缩放
        Utils.InitImageScale();
        Utils.InitFightGUIScale(1280, 720);            //初始化战斗GUI材质比例
        Config.InitSystem();                        //初始化系统参数

        if (Config.isDebugLog)
        {
            gameObject.AddComponent<UnityGuiConsole>();
        }

        guiManagerGameObject    = new GameObject("GUIManager");
        guiManager              = guiManagerGameObject.AddComponent<GUIManager>();                     //添加GUI管理器      
        // Gives GUIManager a back-reference to this Control; sceneManager receives the same
        // reference below.
        guiManager.SetControlObject(this);                                           
        sceneManager            = this.gameObject.AddComponent<SceneManager>();                 //添加场景管理器
        inputManager            = this.gameObject.AddComponent<InputManager>();                 //添加输入管理器
        audioManager            = this.gameObject.AddComponent<AudioManager>();                 //添加声音管理器
        assetManager            = this.gameObject.AddComponent<AssetManager>();                 //资源管理器
        sceneManager.SetControlObject(this);
        fightGUI                = this.gameObject.AddComponent<FightGUI>();                     //添加战斗GUI
        // The fight GUI is opened here at startup and opened again in OnSceneWasLoaded after every
        // scene load.
        fightGUI.Open();
        eventTimerManager       = this.gameObject.AddComponent<EventTimerManager>();
        fps                     = guiManagerGameObject.AddComponent<ShowFps>();                        //添加显示帧数调节工具
        fps.IsShowFPS = true;
        installManager          = this.gameObject.AddComponent<InstallManager>();                     //添加安装管理器
        updateManager           = this.gameObject.AddComponent<UpdateManager>();                     //添加升级管理器
        cameraAnimationManager = this.gameObject.AddComponent<CameraAnimationManager>();

        //添加静态管理器
        playerManager = new PlayerManager();
        // These managers are plain objects, not components, so they do not depend on any
        // GameObject's lifetime.
        monsterManager = new MonsterManager();
        skillManager = new SkillManager();
        propsManager = new PropsManager();
        myGuideManager = new MyGuideManager();

        // Must run before DrawUI reaches states that index Resource.tipsRes rects and images.
        LoadTexResource();

        // Set last, so the piracy check runs on the next frame only after every manager exists.
        gameStatus = STATUS_CHECK_COA;
    }

    private void LoadTexResource()
    {
        CommonTexture2.Load(true);              //载入公共图片
        Resource.tipsRes = new GUIResource("LoadingGUI", true);                 //加载小提示资源
    }

    private void Update()
    {
        // Forces a full collection every 30th frame regardless of state.
        if (Time.frameCount % 30 == 0)
            GC.Collect();

        //初始化游戏参数等
        if (gameStatus == STATUS_INIT)
        {
            LoadStart();
        }
        else if (gameStatus == STATUS_CHECK_COA)
        {
            // Only a result of 1 passes. Any other value shows the message with that code
            // appended, attaches an exit event and enters the terminal STATUS_NOT_COA.
            int ret = DeviceInterface.ReCrack();
            if (ret != 1)
            {
                ShowInfoGUI gui = new ShowInfoGUI(null, "你运行的是破解版游戏，请支持正版游戏！(" + ret + ")", string.Empty);
                gui.SetGUIEvent(new ExitGameEvent());
                guiManager.OpenGUI(gui);
                gameStatus = STATUS_NOT_COA;
            } 
            else
            {
                gameStatus = STATUS_INIT2;
            }
        }
        else if (gameStatus == STATUS_INIT2)
        {
            // Stays true unless install is enabled and Install() returns false; in that case the
            // STATUS_INSTALL branch polls the install status every frame and repeats the update or
            // login decision below.
            bool next_status = true;
            if (Config.enableInstall && !installManager.Install())
            {
                next_status = false;
                gameStatus = STATUS_INSTALL;//开始安装
            }
            if (next_status)
            {
                //看看 是否需要升级
                if (Config.enableUpdate && DeviceInterface.GetNetworkConnect())
                {
                    // No Update branch handles STATUS_CHECKVER or STATUS_UPDATEVER; while in them,
                    // only DrawUI delegates to updateManager.Draw.
                    gameStatus = STATUS_CHECKVER;//检查版本
                    updateManager.ConnectServer(this);
                }
                else
                {
                    //进入可登陆界面
                    IntoLoginStatus();
                }
            }
        }
        else if (gameStatus == STATUS_INSTALL)
        {
            //正在安装状态
            if (installManager.GetStatus() == InstallManager.STATUS_FINISH)
            {
                //看看 是否需要升级
                if (Config.enableUpdate && DeviceInterface.GetNetworkConnect())
                {
                    gameStatus = STATUS_CHECKVER;//检查版本
                    updateManager.ConnectServer(this);
                }
                else
                {
                    //进入可登陆界面
                    IntoLoginStatus();
                }
            }
        }
        else if (gameStatus == STATUS_START_LOAD)
        {
            // Polls every frame until the record coroutine has finished loading all data.
            if (!hadAllStaticData)
                return;

            if (iLoadType == LOADTYPE_SCENE)
            {
                // Loads the empty level first; the real scene is loaded later from
                // OnLevelWasLoaded.
                LoadNullScene();//开始加载某关数据
            }

            //开始加载关卡数据
            gameStatus = STATUS_LOADING_DATA; 
            UpdateLoadProgress();
        }
        else if (gameStatus == STATUS_LOADING_DATA)
        {
            UpdateLoadProgress();
        }

        //监听返回键
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The back key reaches ExitSDK only outside the install and version states and
                // when inputManager.GetState() is true. The SDK's answer returns through
                // DeviceCallback with kind "exit".
                if (gameStatus != STATUS_INSTALL && gameStatus != STATUS_UPDATEVER && gameStatus != STATUS_CHECKVER && inputManager.GetState())
                {
                    DeviceInterface.ExitSDK();
                }
            }
        }

        // These run every frame in every state, including STATUS_NOT_COA.
        netManager.Update();
        myGuideManager.Update();
    }

    /// <summary>
    /// Picks the source of the bar value. SceneInfo wins: Progress 0.4 gives 0.4*75+25 = 55.
    /// Otherwise async progress 0.5 gives 12.5, or 50 once FinishLoadBaseScene is set. With neither
    /// source present, the value is left unchanged.
    /// </summary>
    private void UpdateLoadProgress()
    {
        if (current_scene_info != null)
        {
            CURR_BAR_VALUE = current_scene_info.Progress * 75 + 25;
        }
        else if (async_operation != null)
        {
            CURR_BAR_VALUE = async_operation.progress * 25;
            if (sceneManager.FinishLoadBaseScene)
            {
                CURR_BAR_VALUE = async_operation.progress * 100;
            }
        }
    }

    /// <summary>
    /// Uses immediate-mode GUI calls such as GUI.Button, so it only works when called during an
    /// OnGUI pass; each branch matches one group of states.
    /// </summary>
    public void DrawUI()
    {
        if (gameStatus == STATUS_START_LOAD || gameStatus == STATUS_LOADING_DATA)
        {
            // Before the game has begun, the start button is shown unless the story GUI is already
            // open.
            if (!isHadBeginGame)
            {
                if (guiManager.FindGUI(GUIDef.GUI_StoryGUI) == null)
                {
                    Graphics.DrawBGImage();
                    Graphics.DrawLogoImage();
                    if (GUI.Button(Resource.loginRes.rects[3], string.Empty, CommonStyle.loginBtnStle))
                    {
                        audioManager.PlaySound("ui/anjian", 0.0f, 0.0f);
                        BeginGame();
                    }
                }
            }
            else
            {
                // In tipsRes, index 5 is the background frame and index 4 is the tip text area.
                GUI.DrawTexture(Resource.tipsRes.rects[5], Resource.tipsRes.images[5]);//背景框
                GUI.Label(Resource.tipsRes.rects[4], string.Format("小提示：{0}", Resource.curLoadingTips), CommonText.str24middleStyles[0]);

                Graphics.DrawLoadingSceneBar(CURR_BAR_VALUE, 100);//载入条
                ClickBoxGUI.Instance.Draw();
            }
        }
        else if (gameStatus == STATUS_NOT_COA)
        {
            Graphics.DrawBGImage();
            Graphics.DrawLogoImage();
        }
        else if (gameStatus == STATUS_INIT || gameStatus == STATUS_INIT2 || gameStatus == STATUS_CHECK_COA)
        {
            Graphics.DrawBGImage();
            Graphics.DrawLogoImage();

            GUI.Label(Resource.loginRes.rects[3], "加载中，请稍后...", CommonText.str26middleStyles[2]);
        }
        else if (gameStatus == STATUS_LOGIN)          //登陆界面
        {
            // While isHadBeginGame is set but the data tables are not yet loaded, a loading bar
            // against 200 replaces the start screen.
            if (isHadBeginGame && !hadAllStaticData)
            {
                GUI.DrawTexture(Resource.tipsRes.rects[5], Resource.tipsRes.images[5]);//背景框
                GUI.Label(Resource.tipsRes.rects[4], string.Format("小提示：{0}", "当你感觉吃力的时候强化装备是一个不错的选择。"), CommonText.str24middleStyles[0]);

                Graphics.DrawLoadingSceneBar(CURR_BAR_VALUE, 200); //载入条
            }
            else
            {
                Graphics.DrawBGImage();
                Graphics.DrawLogoImage();

                //开始游戏
                if (GUI.Button(Resource.loginRes.rects[3], string.Empty, CommonStyle.loginBtnStle))
                {
                    // The click sound plays first; BeginGame then does nothing if the data is
                    // still loading.
                    audioManager.PlaySound("ui/anjian", 0.0f, 0.0f);
                    BeginGame();
                }
            }
        }
        else if (gameStatus == STATUS_INSTALL)        //安装资源
        {
            Graphics.DrawBGImage();
            Graphics.DrawLogoImage();

            Graphics.DrawBlackSideString(Resource.tipsRes.rects[8].y, Resource.tipsRes.rects[8].height, "正在安装资源，不会产生网络流量，请稍候...");

            GUI.Label(Resource.tipsRes.rects[9], string.Format("安装：{0}M / {1}M", installManager.GetCurrentInstallSizeString(), installManager.GetMaxInstallSizeString()), CommonText.str22leftStyles[2]);

            // The percentage is current size over max size times 100, so 30 of 120 gives 25; the
            // label below truncates it to a whole number.
            float progress =(float)(installManager.GetCurrentInstallSize() / installManager.GetMaxInstallSize() * 100);

            Graphics.DrawLoadingResBar(progress, 100);

            GUI.Label(Resource.tipsRes.rects[10], (int)progress + "%" , CommonText.str22rightStyles[2]);
        }
        else if (gameStatus == STATUS_UPDATEVER || gameStatus == STATUS_CHECKVER)
        {
            //升级的GUI
            updateManager.Draw();
        }
    }

    /// <summary>
    /// The existence of a save key chooses which coroutine loads the data; both of them finish by
    /// setting hadAllStaticData.
    /// </summary>
    public void IntoLoginStatus()
    {
        gameStatus = STATUS_LOGIN;//进入准备登陆界面
        assetManager.SetAssetDir();

        // isHadRecord also drives the same-day check in LoadAllStaticDataFromDat and the branch in
        // BeginGame.
        bool isRecordExist = PlayerPrefs.HasKey(RecordId.IS_EXIST_RECORD);
        isHadRecord = isRecordExist;
        audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_LOGIN);
        if (!isRecordExist)
        {
            //无存档
            StartCoroutine(CreateRecord());
        }
        else
        {
            //有存档
            StartCoroutine(LoadRecord());
        }

        audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_LOGIN);
    }

    /// <summary>
    /// Loads everything synchronously on the first frame, then yields one frame before the
    /// record-dependent step.
    /// </summary>
    private IEnumerator LoadRecord()
    {
        //第一次开始加载所有静态数据
        LoadAllStaticDataFromDat();

        //初始化游戏信息
        playerManager.LoadRecordData();
        playerManager.InitGame();

        // After this frame, the game loop is entered directly only if the player already pressed
        // start.
        yield return null;
        //进入游戏 
        if (isHadBeginGame)
        {
            gameStatus = STATUS_GAMELOOP;
            guiManager.OpenGUI(new MainGUI());
        }
        // Set last, so BeginGame and STATUS_START_LOAD never see partly loaded data.
        hadAllStaticData = true;
    }

    private IEnumerator CreateRecord()
    {
        //第一次开始加载所有静态数据
        LoadAllStaticDataFromDat();

        playerManager.CreateRecord();
        yield return null;
        //进入游戏 
        if (isHadBeginGame)
        {
            guiManager.OpenGUI(new StoryGUI());
        }
        // Runs whether or not the game has begun, after the new record is created.
        ChooseFubenGUI.LoginGuideScene();
        hadAllStaticData = true;
    }

    /// <summary>
    /// 加载所有文本数据
    /// </summary>
    private void LoadAllStaticDataFromDat()
    {
        // Once the flag is set, repeated calls return at once; the flag itself is set by the
        // calling coroutines.
        if (hadAllStaticData)
            return;

        // Compares the calendar date of the saved exit time with the local time now; an exit at
        // 23:50 followed by a start at 00:10 counts as a different day. An unparsable saved string
        // makes DateTime.Parse throw, which stops the calling coroutine before hadAllStaticData is
        // set.
        bool isSameDay = false;
        if (isHadRecord)
        {
            if (PlayerPrefs.HasKey(RecordId.LAST_EXIT_TIME))
            {
                string last_exit_time = PlayerPrefs.GetString(RecordId.LAST_EXIT_TIME);
                if (last_exit_time != null && last_exit_time != string.Empty)
                {
                    DateTime lastExitDate = DateTime.Parse(last_exit_time);
                    DateTime nowDate = DateTime.Now;
                    isSameDay = (nowDate.Year == lastExitDate.Year && nowDate.Month == lastExitDate.Month && nowDate.Day == lastExitDate.Day);
                }
            }
        }

        Resource.LoadAllResNameFromDat();
        // Across the whole method, the increments add 240 to CURR_BAR_VALUE.
        CURR_BAR_VALUE += 20;
        //加载游戏设置
        SetupGUI.LoadSetupInfo();
        //加载道具列表
        propsManager.LoadPropsFromDat();
        CURR_BAR_VALUE += 20;
        //任务奖励
        RewardManager.LoadAllRewardInfo();
        CURR_BAR_VALUE += 20;
        //加载章节 和临时数据
        ChooseFubenGUI.LoadAllSceneDataFromDat();
        CURR_BAR_VALUE += 40;
        //加载任务信息
        RewardManager.LoadMissionInfo(isSameDay);
        //加载商店信息
        StoreManager.LoadAllStoreDataFromDat();
        CURR_BAR_VALUE += 20;
        //时装信息
        FashionManagr.LoadDataFromDat();
        CURR_BAR_VALUE += 20;
        //加载所有怪物信息
        monsterManager.LoadAllMonsterFromDat();
        CURR_BAR_VALUE += 20;
        //加载技能信息
        skillManager.LoadSkillInfosFromDat();
        CURR_BAR_VALUE += 20;
        //加载宠物信息
        PetManager.LoadAllPetDataFromDat();
        CURR_BAR_VALUE += 20;
        //加载玩家信息
        playerManager.LoadPlayerData();
        CURR_BAR_VALUE += 20;
        //寻宝信息
        DigManager.LoadDigDataFromDat();
        CURR_BAR_VALUE += 20;
        //礼包弹框信息
        MyGiftTipManager.LoadGiftTipDataFromDat(isSameDay);

        // Guide data loads last, after every other table.
        myGuideManager.LoadGuideDataFromDat();            //加载引导信息
    }

    //点退出按钮
    public static void QuitGame()
    {
        //为了兼容IOS和Android，关闭应用程序必须用这种方式
        Application.Quit();
    }

    /// <summary>
    /// Needs the data tables. With a save, it marks the game begun and enters the game loop with
    /// the main GUI. Without one, it opens the story GUI and leaves both gameStatus and
    /// isHadBeginGame unchanged.
    /// </summary>
    private void BeginGame()//按开始游戏按钮（不是动画）
    {
        if (!hadAllStaticData)
            return;

        //开始游戏循环
        sceneManager.FinishLoadBaseScene = true;
        // Marking the base scene finished makes UpdateLoadProgress use the full 0–100 scale.
        sceneManager.FinishSceneLoad();

        if (isHadRecord)
        {
            isHadBeginGame = true;
            gameStatus = STATUS_GAMELOOP;
            guiManager.OpenGUI(new MainGUI());
        }
        else
        {
            guiManager.OpenGUI(new StoryGUI());
        }
    }

    /// <summary>
    /// Only flags the load; the scene that actually loads comes from SceneManager.sceneCore, and
    /// Update starts the work on the next frame.
    /// </summary>
    public void SetLoadingScene(string name)
    {
        iLoadType = LOADTYPE_SCENE;
        iLastGameStatus = gameStatus;
        gameStatus = STATUS_START_LOAD;
        sceneManager.SetLoadingScene(true);
    }

    /// <summary>
    /// Loading the empty level unloads the current scene's objects before the bundle scene loads.
    /// </summary>
    private void LoadNullScene()
    {
        async_operation = null;
        isLoadNullScene = true;
        Application.LoadLevel("Null");
    }

    /// <summary>
    /// Fires for every level load; only the one flagged by LoadNullScene continues into the bundle
    /// coroutine.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (isLoadNullScene)
        {
            isLoadNullScene = false;
            StartCoroutine(LoadSceneFromWWW());
        }
    }

    private IEnumerator LoadSceneFromWWW()
    {
        if (Config.EXTERNAL_RES)
        {
            string url = "file://" +                
                Resource.SCENE_DIR + SceneManager.sceneCore.strResources;
            // Start a load of the Main Scene from the web.
            WWW www = new WWW(url);
            // Wait for download to complete
            yield return www;
            if (www.error == null)
            {
                AssetBundle ab = www.assetBundle;
                if (ab == null)
                {
                    Debuger.LogError("场景加载出错 : " + SceneManager.sceneCore.strResources);
                }
                else
                {
                    // Assigning the field before yielding lets UpdateLoadProgress read live
                    // progress each frame.
                    async_operation = Application.LoadLevelAsync(SceneManager.sceneCore.strResources);
                    yield return async_operation;
                    if (ab != null)
                    {
                        // Unload(false) frees the bundle but keeps the scene objects already
                        // loaded from it.
                        ab.Unload(false);
                    }
                }
            }
            else
            {
                Debuger.LogError(www.error);
            }
            url = null;
            www.Dispose();
            www = null;
        }
        else
        {
            string url = Resource.SCENE_DIR + SceneManager.sceneCore.strResources;
            TextAsset data = (TextAsset)Resources.Load(url, typeof(TextAsset));
            AssetBundleCreateRequest abRequest = AssetBundle.CreateFromMemory(data.bytes);
            yield return abRequest;
            // The TextAsset is released once the bundle has been created from its bytes.
            Resources.UnloadAsset(data);
            data = null;
            AssetBundle ab = abRequest.assetBundle;
            if (ab != null)
            {
                async_operation = Application.LoadLevelAsync(SceneManager.sceneCore.strResources);
                yield return async_operation;
                if (ab != null)
                {
                    ab.Unload(false);
                }
            }
            else
            {
                Debuger.LogError("场景加载出错 : " + SceneManager.sceneCore.strResources);
            }
            data = null;
        }

        // If the loaded scene contains a SceneInfo, its progress drives the bar from 25 to 100.
        current_scene_info = FindObjectOfType<SceneInfo>();
        if (current_scene_info)
        {
            current_scene_info.SetScene(SceneManager.sceneCore.bornPos, SceneLoadMode.BaseArea, 150.0f);
        }
        OnSceneWasLoaded(SceneManager.sceneCore.strResources);
    }

    private void OnSceneWasLoaded(string name)
    {
        sceneManager.GetCamera();
        RenderSettings.ambientLight         = Color.white; // 环境光亮度	
        sceneManager.SetLoadingScene(false);
        // Also switches UpdateLoadProgress's async branch to the full 0–100 scale.
        sceneManager.FinishLoadBaseScene    = true;        
        fightGUI.Open();
    }
    
    /// <summary>
    /// The pause GUI opens only inside a dungeon, with no GUI open and no guide running. Player
    /// data is saved on both pause and resume, because the save sits outside the if.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause )
        {
            if (PlayerManager.IsInFuben && !guiManager.IsHaveOpenGUI() && !myGuideManager.IsGuiding)
            {
                guiManager.OpenGUI(new PauseGUI());
            }
            time = DateTime.Now;
        }
        if (playerManager != null)
            playerManager.SaveAllPlayerData();

        Debuger.LogError(" -------OnApplicationPause----------");
    }

    private void OnApplicationQuit()
    {
        // Sends the elapsed real seconds since LoadStart.
        netManager.SendLog(NetManager.LogType.EExit, (int)(Time.realtimeSinceStartup - startTime), 1, 1.0f, string.Empty);
        if (playerManager != null)
            playerManager.SaveAllPlayerData();
        CommonStyle.Load(false);
        Statistics.OnEnd();
        Debuger.LogError(" -------OnApplicationQuit-----------");
    }

    //外设返回调用
    public void DeviceCallback(string info)
    {
        //设置等待GUI的返回状态
       WaitForReqGUI wait_gui = (WaitForReqGUI)guiManager.FindGUI(GUIDef.GUI_WaitForReqGUI);
       if (wait_gui != null)
       {
           // Any device callback, whatever its content, releases a waiting request GUI with result
           // 1.
           wait_gui.CallBack(1);
       }

        Debuger.Log("DeviceCallback="+info);
        // Only messages of exactly three colon-separated parts are handled, in the form
        // id:kind:result. For example, "12:pay:ok" finishes store item 12, saves, and shows
        // success.
        string[] str = info.Split(':');

        if (str != null && str.Length == 3)
        {
            Debuger.Log("s1=" + str[0]);
            Debuger.Log("s2=" + str[1]);
            Debuger.Log("s3=" + str[2]);

            if (str[1].Equals("init"))
            {
                if (str[2].Equals("fail"))
                {
                    guiManager.OpenGUI(new ShowInfoGUI(true, "购买初始化失败！", null));
                }
            }
            else if (str[1].Equals("pay"))
            {
                if (str[2].Equals("ok"))
                {
                    // int.Parse throws if the first part is not a number.
                    int store_id = int.Parse(str[0]);

                    StoreData store_dat = StoreManager.GetStoreById(store_id);
                    if (store_dat != null)
                    {
                        StoreManager.FinishBuyStore(store_dat, 1);
                    }
                    // Saving straight after the purchase persists it even if the app is killed
                    // afterwards.
                    playerManager.SaveAllPlayerData();
                    guiManager.OpenGUI(new ShowInfoGUI(true, "购买成功！", null));
                }
                else if (str[2].Equals("fail"))
                {
                    // A failure uses StoreManager.CurrBuyStoreId instead of the id carried in the
                    // message.
                    StoreData store_dat = StoreManager.GetStoreById(StoreManager.CurrBuyStoreId);
                    if (store_dat != null)
                    {
                        StoreManager.FailedBuyStore(store_dat);
                    }
                    guiManager.OpenGUI(new ShowInfoGUI(true, "购买失败！", null));
                }
                else if (str[2].Equals("notfinish"))
                {
                    guiManager.OpenGUI(new ShowInfoGUI(true, "购买还在处理中，请稍后！", null));
                }
                else if (str[2].Equals("cancel"))
                {
                    guiManager.OpenGUI(new ShowInfoGUI(true, "购买取消了！", null));
                }
            }
            else if (str[1].Equals("exit"))
            {
                // "true" shows a confirmation dialog unless one is already showing; any other
                // value quits immediately.
                if (str[2].Equals("true"))
                {
                    if (!ExitGameQuestion.ShowExitQuestion)
                    {
                        ExitGameQuestion exit_event = new ExitGameQuestion();
                        QuestionGUI gui = new QuestionGUI("确定要离开游戏?", exit_event, true);
                        guiManager.OpenGUI(gui);
                    }
                }
                else
                {
                    Control.QuitGame();
                }
            }
        }
    }
}
