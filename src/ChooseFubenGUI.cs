/*
 * Loads the level tables from .dat files into static collections shared by every instance, merges
 * saved progress from PlayerPrefs into them, and draws a chapter-by-chapter level selection
 * window. Each Scene carries iApp: a value below 0 means locked, 0 means unlocked but not cleared,
 * and a positive value is the star count shown out of MAX_STAR. LoadAllSceneDataFromDat must run
 * before any instance is initialised, because Init and SetCurrChapter index allChapters and their
 * checkpoint lists. ModifySceneApp raises stars and unlocks the next level or chapter.
 * SaveSceneState writes iApp back as the record that LoadSceneRecord reads on the next load.
 */
using System;
using ComponentEngine;
using ComponentEngine.Common;
using ComponentEngine.Managers;
using ComponentEngine.Networks;
using UnityEngine;
using System.Collections.Generic;
using ComponentEngine.Guides;
public class ChooseFubenGUI:IGUI
{
    /// <summary>
    /// Every scene from ti_scene.dat keyed by ID, including types other than checkpoints. It holds
    /// the same Scene objects as the chapter lists, so an iApp change made through either one is
    /// seen by both.
    /// </summary>
    public static Dictionary<int, Scene> allScenesData = new Dictionary<int, Scene>();      //场景数据
    /// <summary>
    /// Kept in the row order of ti_pianzhang.dat; each chapter's checkpoints list is filled by
    /// LoadAllSceneDataFromDat.
    /// </summary>
    public static List<Chapter> allChapters = new List<Chapter>();                          //章节信息
    public static Dictionary<int, string> allSceneTips = new Dictionary<int, string>();     //进入场景的提示

    /// <summary>
    /// Static, so reopening the window returns to the last chapter shown; -1 means not chosen yet
    /// and makes Init search again.
    /// </summary>
    private static int iCurrChapterIndex = -1;//当前章节
    /// <summary>
    /// Furthest chapter index the next-page button can reach; ModifySceneApp moves it forward when
    /// a chapter's first level unlocks.
    /// </summary>
    private static int iMaxChapterIndex = -1; //最大章节

    private FubenInfoGUI fubenInfoGUI;
    /// <summary>
    /// Number of rows visible at once in the slide area; SetCurrChapter scrolls only when the
    /// target row is at this index or beyond.
    /// </summary>
    private const int PER_PAGE_SHOW_SCENE = 4;
    private const int MAX_STAR = 3;
    private GUIResource guiRes;
    private GuiData gdata;
    private Chapter currChapter;    //当前选择的章节
    private Scene clickScene;       //当前选择的副本
    private Slide slide;            //关卡滑动条
    private float fStarWidth;        //星星间的间隔
    /// <summary>
    /// Chapter ID and scene ID requested through the constructor; -1 means no request.
    /// </summary>
    private int iChapterId = -1;
    private int iSceneId = -1;

    /// <summary>
    /// Scene that LoginGuideScene enters; the first clear of this scene sets the record flag in
    /// ModifySceneApp.
    /// </summary>
    public static int iGuideScene;
    /// <summary>
    /// Pass a chapter ID and a scene ID to open the window at that level; Init and SetCurrChapter
    /// look them up.
    /// </summary>
    public ChooseFubenGUI(int chapter = -1, int scene = -1)
    {
        iChapterId = chapter;
        iSceneId = scene;
    }

    /// <summary>
    /// 打开副本结束页面
    /// </summary>
    /// <param name="finish"></param>
    public static void OpenCompleteFubenGUI(bool finish)
    {
        // When TriggerGift returns true, it has been passed the matching open method and the
        // result window is not opened here; otherwise the window opens at once.
        if (finish)
        {
            if (MyGiftTipManager.TriggerGift("通关成功", GiftTip.ETrigger.EFinishScene, SceneManager.sceneCore.iBaseId.ToString(), null, OpenSceneCompleteGUI))
            {
                return;
            }
            OpenSceneCompleteGUI();
        }
        else
        {
            if (MyGiftTipManager.TriggerGift("通关失败", GiftTip.ETrigger.EFailScene, SceneManager.sceneCore.iBaseId.ToString(), null, OpenSceneFaiedGUI))
            {
                return;
            }
            OpenSceneFaiedGUI();
        }
    }

    /// <summary>
    /// Plays the finish music before opening the success window; the failure path plays no music.
    /// </summary>
    public static void OpenSceneCompleteGUI()
    {
        Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_FINISH);
        Control.guiManager.OpenGUI(new CompleteFubenGUI(true));
    }

    public static void OpenSceneFaiedGUI()
    {
        Control.guiManager.OpenGUI(new CompleteFubenGUI(false));
    }
    
    /// <summary>
    /// 进入主城
    /// </summary>
    public static void LoginGuideScene()
    {
        // Does nothing when the guide scene ID is not among the loaded scenes.
        if (false == allScenesData.ContainsKey(iGuideScene))
        {
            return;
        }
        Control.sceneManager.LoginScene(allScenesData[iGuideScene]);
    }

    /// <summary>
    /// 初始化每一关数据
    /// </summary>
    /// <param name="app"></param>
    public static void InitSceneApp(int scene_id, int app)
    {
        // Sets iApp directly, with none of the unlocking or achievement checks of ModifySceneApp;
        // unknown IDs are ignored.
        if (false == allScenesData.ContainsKey(scene_id))
        {
            return;
        }
        allScenesData[scene_id].iApp = app;
    }

    /// <summary>
    /// Records a result of app stars for a scene. A positive app unlocks the next level in the
    /// chapter, or, after a chapter's last level, the first level of the next chapter, which then
    /// becomes both current and maximum. The stored stars only go up: a lower app keeps the old
    /// value.
    /// </summary>
    public static void ModifySceneApp(int scene_id, int app)
    {
        // Counts chapters alongside the foreach, so it always equals the index of chapter in
        // allChapters.
        int iCurrChapter = 0;
        foreach (Chapter chapter in allChapters)
        {
            for (int i = 0; i < chapter.checkpoints.Count; i++)
            {
                Scene scene = chapter.checkpoints[i];
                if (scene.iSceneID == scene_id)
                {
                    // Only a positive result unlocks anything; app 0 can still move a locked scene
                    // to unlocked further down.
                    if (app > 0)
                    {
                        if (i + 1 < chapter.checkpoints.Count)
                        {
                            if (chapter.checkpoints[i + 1].iApp < 0)
                            {
                                chapter.checkpoints[i + 1].iApp = 0;
                                // Each level that is newly unlocked counts once toward the
                                // open-checkpoint daily mission.
                                RewardManager.CheckDayMiisionCondition(DayMissionType.EOpenCheckpoint, 1);
                            }
                        }
                        else
                        {
                            int iNextChapter = iCurrChapter + 1;
                            // A following chapter without levels has nothing to unlock.
                            if (allChapters.Count > iNextChapter && allChapters[iNextChapter].checkpoints != null && allChapters[iNextChapter].checkpoints.Count > 0 && allChapters[iNextChapter].checkpoints[0].iApp < 0)
                            {
                                allChapters[iNextChapter].checkpoints[0].iApp = 0;
                                RewardManager.CheckDayMiisionCondition(DayMissionType.EOpenCheckpoint, 1);
                                iMaxChapterIndex = iNextChapter;
                                iCurrChapterIndex = iMaxChapterIndex;
                            }
                        }

                        RewardManager.CheckAchieveMiisionCondition(AchievementType.EFinishCheckpoint, scene.iSceneID);
                        // iApp still holds the old value here, so this runs only on the first
                        // clear of the guide scene.
                        if (scene.iSceneID == iGuideScene&&scene.iApp<=0)
                        {
                            Control.isHadRecord = true;
                            PlayerPrefs.SetInt(RecordId.IS_EXIST_RECORD,1);
                        }
                    }

                    // Example: a stored 1 and a new 3 report 2 to the star-sum achievement and
                    // store 3. App 0 on a locked scene only unlocks it, with no report.
                    if (scene.iApp < app)
                    {
                        if (app != 0)
                        {
                            RewardManager.CheckAchieveMiisionCondition(AchievementType.ECheckpointSumApp, app - scene.iApp);
                        }
                        scene.iApp = app;
                    }
                    // Leaves only the checkpoint loop; the later chapters are still scanned.
                    break;
                }
            }
            iCurrChapter++;
        } 
    }

    /// <summary>
    /// 保存关卡数据
    /// </summary>
    public static void SaveSceneState()
    {
        if (allChapters == null)
        {
            return;
        }

        // Builds entries of the form sceneId,iApp joined by |, such as 101,3|102,0. Locked scenes
        // are skipped, so they load back as -1.
        string sceneState = string.Empty;
        foreach (Chapter chapter in allChapters)
        {
            List<Scene> checkpoints = chapter.checkpoints;
            if (checkpoints == null)
            {
                continue;
            }

            foreach (Scene scene in checkpoints)
            {
                if (scene == null || scene.iApp < 0)
                {
                    continue;
                }

                if (sceneState != string.Empty)
                {
                    sceneState += "|";
                }
                sceneState += string.Format("{0},{1}", scene.iSceneID, scene.iApp);
            }
        }

        PlayerPrefs.SetString(RecordId.SCENE_STATE, sceneState);
    }

    /// <summary>
    /// Order matters. The condition tables load before any Scene.SetCondition call, and chapters
    /// must exist before scenes are attached. The record and the awards are looked up per scene
    /// while reading, and the tips load last.
    /// </summary>
    public static void LoadAllSceneDataFromDat()
    {
        LoadSceneConditionDes();                                                            //加载通关条件描述
        LoadSceneCondition();                                                               //加载通关条件
        LoadAllChapters();                                                                  //加载章节信息
        Dictionary<int, int> state = new Dictionary<int, int>();
        LoadSceneRecord(ref state);                                                         //加载关卡记录
        Dictionary<int, SceneAward> sceneAwards = new Dictionary<int, SceneAward>();
        LoadSceneAward(ref sceneAwards);                                                    //加载关卡奖励

        // Rebuilt from scratch, so Scene objects from an earlier load are no longer reachable
        // through this dictionary.
        allScenesData = new Dictionary<int, Scene>();
        FileIO file = new FileIO("ti_scene.dat", true);
        if (file.CheckFile())
        {
            try
            {
                // The row count is a short at the head of the file. Fields are then read in a
                // fixed order that must match the file layout, and an exception stops reading
                // while keeping the scenes read so far.
                int count = file.GetShort();
                Debuger.Log("ti_scene count = " + count);
                for (int j = 0; j < count; j++)
                {
                    Scene scene = new Scene();
                    scene.iSceneID = file.GetInt();							//ID
                    scene.strIcon = Resource.GetResName(file.GetInt());	    //图标
                    scene.strTag = file.GetString();						//关卡标识
                    scene.strName = file.GetString();						//名称
                    scene.iBigType = (ESceneType)file.GetByte();						//类型
                    scene.iChapter = file.GetInt();							//章节
                    scene.strResource = Resource.GetResName(file.GetInt());//资源
	                scene.musicMode = file.GetByte();	                    //音乐播放模式
                    scene.fMusicInterval = file.GetShort();                 //音乐播放间隔
                    scene.isBossCheckpoint = (file.GetByte() == 1);	        //是否Boss关
                    scene.strBgMusic = file.GetString();					//背景音乐
                    scene.iRegenTime = file.GetInt();						//重生时间
                    scene.strSpMusic = file.GetString();					//特殊背景音乐
                    // Expects three comma-separated numbers in this order: distance, angle and
                    // height.
                    string[] temp = file.GetString().Split(',');            //副本里的镜头位置
                    scene.fCameraDist = float.Parse(temp[0]);
                    scene.fCameraAngle = float.Parse(temp[1]);
                    scene.fCameraHeight = float.Parse(temp[2]);

                    temp = file.GetString().Split(',');                     //boss出现的时候的镜头
                    scene.fBossCameraDist = float.Parse(temp[0]);
                    scene.fBossCameraAngle = float.Parse(temp[1]);
                    scene.fBossCameraHeight = float.Parse(temp[2]);

                    scene.SetCameraEffect(file.GetString());//行军画面运镜参数                   //运镜参数
                    scene.fBornMonsterDuration = file.GetFloat();            //行军画面时长
                    scene.fLimitTime = file.GetFloat();						//限制时间
                    scene.bornPos = Utils.ProcessPos(file.GetString());		//出生位置
                    scene.bornDir = Utils.ProcessPos(file.GetString());     //出生方向
                    scene.iStartPartition = file.GetInt();
                    if (scene.iStartPartition <= 0) //统一处理，出生时默认滚动在10个方格的左右
                    {
                        scene.iStartPartition = 10;
                    }
                    scene.iEndPartition = file.GetInt();
                    scene.iNeedTili = file.GetByte();						//体力消耗
                    scene.iNeedPower = file.GetInt();						//推荐战力
                    scene.SetLoginTips(file.GetString());	                //进入关卡时的说明
                    scene.SetCondition(file.GetString());					//三星条件
                    scene.iReliveTime = file.GetShort();					//复活时间上限
                    scene.iReliveConsume = file.GetInt();					//复活陨铁数量
                    scene.strDes = file.GetString();						//副本描述
                    // Defaults to locked; the saved record overrides this default.
                    scene.iApp = -1;
                    if (state.ContainsKey(scene.iSceneID))
                    {
                        scene.iApp = state[scene.iSceneID]; //添加副本完成情况                        //完成状况
                    }

                    if (sceneAwards.ContainsKey(scene.iSceneID))
                    {
                        // The three award IDs are turned into reward info only for scenes listed
                        // in the award table.
                        scene.firstCompleteReward = RewardManager.GetRewardInfo(sceneAwards[scene.iSceneID].iFirstAward); //副本首次典当奖励       //首通奖励
                        scene.dropReward = RewardManager.GetRewardInfo(sceneAwards[scene.iSceneID].iDropAward);           //副本掉落奖励         //掉落奖励
                        scene.completeReward = RewardManager.GetRewardInfo(sceneAwards[scene.iSceneID].iCompleteAward);          //副本典当奖励         //通关奖励
                    }

                    // When an ID repeats, the first scene read stays in the dictionary.
                    if (false == allScenesData.ContainsKey(scene.iSceneID))
                    {
                        allScenesData.Add(scene.iSceneID, scene);
                    }

                    // Only ECheckpoint scenes join a chapter list. They are appended in file order
                    // to every chapter with a matching ID.
                    if (scene.iBigType != ESceneType.ECheckpoint)
                    {
                        continue;
                    }
                    foreach (Chapter chapter in allChapters)
                    {
                        if (chapter.iChapterID == scene.iChapter)
                        {
                            chapter.checkpoints.Add(scene);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            file.Close();
        }

        sceneAwards.Clear();
        sceneAwards = null;
        LoadAllTips();
    }

    /// <summary>
    /// 加载关卡记录
    /// </summary>
    /// <param name="state">关卡的记录</param>
    private static void LoadSceneRecord(ref Dictionary<int, int> state)
    {
        // Without the record flag no progress is loaded, so every scene starts at -1.
        if (false == Control.isHadRecord)
        {
            return;
        }

        string recordData = PlayerPrefs.GetString(RecordId.SCENE_STATE);
        if (recordData != null)
        {
            string[] allRecords = recordData.Split('|');
            if (allRecords != null || allRecords.Length >= 1)
            {
                foreach (string sRecord in allRecords)
                {
                    if (sRecord == null)
                    {
                        continue;
                    }

                    // Each entry has the form sceneId,app. Entries with fewer than two parts, or
                    // with numbers that fail to parse, are skipped, and a repeated ID takes the
                    // later value.
                    string[] record = sRecord.Split(',');
                    if (record == null || record.Length < 2)
                    {
                        continue;
                    }

                    try
                    {
                        int sceneId = int.Parse(record[0]);
                        int app = int.Parse(record[1]);
                        if (state.ContainsKey(sceneId))
                        {
                            state[sceneId] = app;
                        }
                        else
                        {
                            state.Add(sceneId, app);
                        }
                        // Only cleared levels (1 star or more) are reported as finished; the record
                        // also keeps levels unlocked with 0 stars.
                        if (app > 0)
                        {
                            RewardManager.CheckAchieveMiisionCondition(AchievementType.EFinishCheckpoint, sceneId);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// 加载关卡通关条件
    /// </summary>
    private static void LoadSceneCondition()
    {
        // Scene.Conditions is replaced only when the file exists. Entries are keyed by the index
        // read first, and a repeated index keeps the later condition.
        FileIO mFile = new FileIO("ti_tongguan_tiaojian.dat", true);
        if (true == mFile.CheckFile())
        {
            try
            {
                Scene.Conditions = new Dictionary<int, BaseCondition>();
                int Count = mFile.GetShort();
                Debuger.Log("ti_tongguan_tiaojian count = " + Count);
                for (int i = 0; i < Count; i++)
                {
                    int index = mFile.GetInt();  //条件的下标
                    // The type is read before any object is created, so the switch decides which
                    // condition class parses the row's parameters.
                    EConditionType Type = (EConditionType)mFile.GetShort();
                    BaseCondition condition = null;
                    switch (Type)
                    {
                        case EConditionType.EInTime:
                            {
                                condition = new InTimeCondition();
                                break;
                            }
                        case EConditionType.EKillMonster:
                            {
                                condition = new KillMonsterConditon();
                                break;
                            }
                        case EConditionType.EBattleNumber:
                            {
                                condition = new BattleNumberConditon();
                                break;
                            }
                        case EConditionType.EBackHitMoreThan:
                            {
                                condition = new BackHitMoreThanConditon();
                                break;
                            }
                        case EConditionType.EHpMoreThan:
                            {
                                condition = new HpMoreThanCondition();
                                break;
                            }
                        case EConditionType.EHurtTimeLessThan:
                            {
                                condition = new HurtTimeLessThanConditon();
                                break;
                            }
                        case EConditionType.EUseSkill:
                            {
                                condition = new UseSkillCondition();
                                break;
                            }
                        case EConditionType.EWithFashion:
                            {
                                condition = new WithFashionCondition();
                                break;
                            }
                        case EConditionType.EWithPet:
                            {
                                condition = new WithPetCondition();
                                break;
                            }
                        case EConditionType.EWithPetCount:
                            {
                                condition = new WithPetCountConditon();
                                break;
                            }
                        case EConditionType.EFinishFuben:
                            {
                                condition = new FinishFubenConditon();
                                break;
                            }
                        case EConditionType.EShiftTimeLessThan:
                            {
                                condition = new ShiftTimeLessThanConditon();
                                break;
                            }
                        // 未知条件类型跳过，仍读完该行的星级和参数
                        default:
                            {
                                mFile.GetByte();
                                mFile.GetString();
                                mFile.GetString();
                                continue;
                            }
                    }

                    // A known condition takes its type, a star byte and two parameter strings from
                    // the same row.
                    condition.Type = Type;
                    condition.iStar = mFile.GetByte();
                    condition.InitParm(mFile.GetString(), mFile.GetString());
                    if (Scene.Conditions.ContainsKey(index))
                    {
                        Scene.Conditions[index] = condition;
                    }
                    else
                    {
                        Scene.Conditions.Add(index, condition);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
        }
    }

    /// <summary>
    /// 加载关卡通关条件的描述
    /// </summary>
    private static void LoadSceneConditionDes()
    {
        // Maps each condition type to its description text; a repeated type keeps the later text.
        FileIO mFile = new FileIO("ti_tongguan_miaoshu.dat", true);
        if (true == mFile.CheckFile())
        {
            try
            {
                BaseCondition.ConditionCof = new Dictionary<EConditionType, string>();
                int Count = mFile.GetShort();
                Debuger.Log("ti_tongguan_miaoshu count = " + Count);
                for (int i = 0; i < Count; i++)
                {
                    EConditionType Type = (EConditionType)mFile.GetShort();
                    string description = mFile.GetString();

                    if (BaseCondition.ConditionCof.ContainsKey(Type))
                    {
                        BaseCondition.ConditionCof[Type] = description;
                    }
                    else
                    {
                        BaseCondition.ConditionCof.Add(Type, description);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
        }
    }

    /// <summary>
    /// 加载章节
    /// </summary>
    private static void LoadAllChapters()
    {
        // Cleared first, so a missing file leaves no chapters. The description string is read and
        // dropped to keep the reader on the row layout.
        allChapters = new List<Chapter>();
        FileIO fileio = new FileIO("ti_pianzhang.dat", true);
        if (fileio.CheckFile())
        {
            try
            {
                int iCount = fileio.GetShort();
                Debuger.Log("ti_pianzhang count = " + iCount);
                for (int i = 0; i < iCount; i++)
                {
                    Chapter chapter = new Chapter();

                    chapter.iChapterID = fileio.GetInt();        //ID
                    chapter.strName = fileio.GetString();        //名字
                    chapter.strIcon = fileio.GetString();        //图标
                    fileio.GetString();                          //描述

                    chapter.checkpoints = new List<Scene>();     //添加副本列表

                    allChapters.Add(chapter);
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
        }
    }

    /// <summary>
    /// 加载副本奖励
    /// </summary>
    /// <param name="sceneAwards">副本奖励</param>
    private static void LoadSceneAward(ref Dictionary<int, SceneAward> sceneAwards)
    {
        // Keyed by scene ID, with a later row replacing an earlier one for the same scene.
        FileIO fileio = new FileIO("ti_scene_jiangli.dat", true);
        if (fileio.CheckFile())
        {
            try
            {
                int iCount = fileio.GetShort();
                Debuger.Log("ti_scene_jiangli count = " + iCount);
                for (int i = 0; i < iCount; i++)
                {
                    SceneAward sceneAward = new SceneAward();
                    sceneAward.iScene = fileio.GetInt();
                    sceneAward.iFirstAward = fileio.GetInt();
                    sceneAward.iCompleteAward = fileio.GetInt();
                    sceneAward.iDropAward = fileio.GetInt();

                    if (sceneAwards.ContainsKey(sceneAward.iScene))
                    {
                        sceneAwards[sceneAward.iScene] = sceneAward;
                    }
                    else
                    {
                        sceneAwards.Add(sceneAward.iScene, sceneAward);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
        }
    }

    //加载场景事件信息
    private static void LoadSceneEventsFromDat()
    {
        FileIO file = new FileIO("ti_scene_shijian.dat", true);
        if (file.CheckFile())
        {
            try
            {
                int count = file.GetShort();
                Debuger.LogWarning("ti_scene_shijian = " + count);
                for (int j = 0; j < count; j++)
                {
                    int sceneId = file.GetInt();
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            file.Close();
        }
    }

    /// <summary>
    /// 加载进入场景时的提示
    /// </summary>
    private static void LoadAllTips()
    {
        // Tips are keyed by ID; GetTips returns an empty string for an unknown ID.
        allSceneTips = new Dictionary<int, string>();
        FileIO fileio = new FileIO("ti_tishi.dat", true);
        if (fileio.CheckFile())
        {
            try
            {
                int iCount = fileio.GetShort();
                Debuger.Log("ti_tishi = " + iCount);
                for (int i = 0; i < iCount; i++)
                {
                    int iId = fileio.GetInt();
                    string strTip = fileio.GetString();

                    if (allSceneTips.ContainsKey(iId))
                    {
                        allSceneTips[iId] = strTip;
                    }
                    else
                    {
                        allSceneTips.Add(iId, strTip);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileio.Close();
        }
    }

    /// <summary>
    /// 根据场景ID获取提示
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetTips(int id)
    {
        if (allSceneTips.ContainsKey(id))
        {
            return allSceneTips[id];
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据副本ID获取推荐战力
    /// </summary>
    /// <param name="id">场景ID</param>
    /// <returns>推荐战力</returns>
    public static int GetSceneNeedFight(int id)
    {
        // Returns -1 for an unknown ID.
        if (allScenesData.ContainsKey(id))
        {
            return allScenesData[id].iNeedPower;
        }
        return -1;
    }

    public static int GetSceneApp(int id)
    {
        // An unknown ID gives -1, the same value a locked scene has.
        if (allScenesData.ContainsKey(id))
        {
            return allScenesData[id].iApp;
        }
        return -1;
    }

    public static bool IsSceneFinish(int id)
    {
        // Finished means at least one star; an unlocked scene at 0 is not finished.
        if (allScenesData.ContainsKey(id))
        {
            return allScenesData[id].iApp > 0;
        }
        return false;
    }

    public static string GetSceneName(int id)
    {
        if (allScenesData.ContainsKey(id))
        {
            return allScenesData[id].strName;
        }
        return string.Empty;
    }

    public void Init()
    {
        // gdata starts hidden until Open sets isShow.
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = (int)GUI_ID.GUI_FUBENCHOICE;

        guiRes = new GUIResource("ChooseFubenGUI", true);
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.ForceShowScene = true;
        gdata.isDrawEconomic = true;
        // The slide covers rects[54]; SetCurrChapter sets its length from the checkpoint count.
        slide = new Slide(guiRes.rects[54],Control.inputManager,-1,SlideType.UpDown,1000);//关卡滑动窗口
        // Horizontal step between star slots, taken from the first two star rects.
        fStarWidth = guiRes.rects[30].x-guiRes.rects[29].x;//星星间的间隔

        // On the first open (or while no chapter is known unlocked) it picks the last chapter
        // whose first level is unlocked, which is also the furthest one the next button reaches.
        // A requested chapter wins over that; an unknown chapter ID keeps the previous index.
        if (iCurrChapterIndex == -1 || iMaxChapterIndex == -1)
        {
            iCurrChapterIndex = 0;

            for (int i = 0; i < allChapters.Count; i++)
            {
                if (allChapters[i].checkpoints.Count <= 0)
                {
                    continue;
                }

                // The break stops at the first locked level, so a chapter counts only when its
                // first level has iApp 0 or more.
                foreach (Scene scene in allChapters[i].checkpoints)
                {
                    if (scene.iApp < 0)
                    {
                        break;
                    }
                    iCurrChapterIndex = i;
                    iMaxChapterIndex = i;
                }
            }
        } 
        if (iChapterId != -1)
        {
            for (int i = 0; i < allChapters.Count; i++)
            {
                if (allChapters[i].iChapterID == iChapterId)
                {
                    iCurrChapterIndex = i;
                    break;
                }
            }
        }

        SetCurrChapter();
    }

    /// <summary>
    /// 设置当前章节
    /// </summary>
    private void SetCurrChapter()
    {
        // The index comes from Init or from the page buttons, whose enabled states keep it between
        // 0 and iMaxChapterIndex.
        currChapter = allChapters[iCurrChapterIndex];
        if (null == currChapter)
        {
            return;
        }

        int iCurrSceneIndex = 0;
        // Without a requested scene, the target is the last level before the first locked one. A
        // requested ID that is not in this chapter leaves the target at 0.
        if (iSceneId == -1)
        {
            for (int i = 0; i < currChapter.checkpoints.Count; i++)
            {
                if (currChapter.checkpoints[i].iApp < 0)
                {
                    break;
                }
                iCurrSceneIndex = i;
            }
        }
        else
        {
            for (int i = 0; i < currChapter.checkpoints.Count; i++)
            {
                if (currChapter.checkpoints[i].iSceneID == iSceneId)
                {
                    iCurrSceneIndex = i;
                    break;
                }
            }
        }
        // The maximum scroll length is one row height per checkpoint.
        slide.MaxLength = currChapter.checkpoints.Count * guiRes.rects[55].height;
        // Example: row height 100 and index 5 slide to -200, moving rows 0 and 1 out so rows 2 to
        // 5 fill the four slots. Below index 4, the slide position is left as it was.
        if (iCurrSceneIndex >= PER_PAGE_SHOW_SCENE)
        {
            slide.SlideTo(-(guiRes.rects[55].height * (iCurrSceneIndex - PER_PAGE_SHOW_SCENE + 1)));
        }
    }

    public void Open()
    {
        gdata.isShow = true;
    }

    public void Close()
    {
        // Frees the GUI resources and clears gdata, after which Action and Draw return at once.
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
    }

    public void Action()
    {
        if (gdata == null)
        {
            return;
        }

        // The slide takes input only while this window has focus.
        if (gdata.isFocus)
        {
            slide.Update();
        }
    }

    public void Draw()
    {
        if (gdata == null || !gdata.isShow)
        {
            return;
        }
        
        // All rects used in Window are relative to this group.
        GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
        Window(gdata.id);
        GUI.EndGroup();
    }

    private void Window(int windowID)
    {
        bool enable = GUI.enabled;

        // The title is drawn before the check below, so it stays on screen while the level info
        // window is open and the rest of the window is hidden.
        GUI.DrawTexture(guiRes.rects[9], guiRes.images[9]);                 //标题图片

        if (fubenInfoGUI != null && fubenInfoGUI.GetGUIData() != null && fubenInfoGUI.GetGUIData().isShow)
        {
            return;
        }

        // Event 0 asks the GUI manager to close this window.
        if (GUI.Button(guiRes.rects[15], string.Empty, CommonStyle.returnBtnStyle))         //返回主城
        {
            GUIEvent(0);
            if (gdata == null) return;  //已关闭
        }

        GUI.DrawTexture(guiRes.rects[53], guiRes.images[53]);                                  //当前章节及选关底框
        Graphics.DrawTextureWithPixBorder(guiRes.rects[52], guiRes.images[52],25);        //当前关卡区域内的背景图

        // Disables the previous button on the first chapter and the next button at
        // iMaxChapterIndex, which keeps events 1 and 2 inside the unlocked range; GUI.enabled is
        // restored afterwards.
        GUI.enabled = iCurrChapterIndex > 0;
        if (GUI.Button(guiRes.rects[17], string.Empty, CommonStyle.leftPageBtnStyle))
        {
            GUIEvent(1);
        }


        GUI.enabled = iCurrChapterIndex + 1 <= iMaxChapterIndex;
        if (GUI.Button(guiRes.rects[20], string.Empty, CommonStyle.rightPageBtnStyle))
        {
            GUIEvent(2);
        }

        GUI.enabled = enable;


        if (null == currChapter)
        {
            return;
        }

        MyGUI.Label(guiRes.rects[36], currChapter.strName, CommonText.str28middleStyles[0]);

        DrawCheckpoints(currChapter.checkpoints);
    }

    /// <summary>
    /// 绘制章节
    /// </summary>
    /// <param name="checkpoints"></param>
    private void DrawCheckpoints(List<Scene> checkpoints)
    {
        if (checkpoints.Count <= 0)
        {
            return;
        }

        // Each row's template rects are laid out relative to the first row, rects[55]. This offset
        // moves them into the group and shifts them by slide.CurrSlidePos, and every row adds one
        // row height.
        Vector2 offsetPos = new Vector2(-guiRes.rects[55].x, slide.CurrSlidePos - guiRes.rects[55].y);
        GUI.BeginGroup(guiRes.rects[54]);
        for (int j = 0; j < checkpoints.Count; j++)
        {
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[47], offsetPos), guiRes.images[47]);
            MyGUI.Label(Slide.OffsetRect(guiRes.rects[21], offsetPos), checkpoints[j].strTag, CommonText.str24middleStyles[4], 1f);
            MyGUI.Label(Slide.OffsetRect(guiRes.rects[25], offsetPos), checkpoints[j].strName, CommonText.str24middleStyles[16], 1f);
            if (checkpoints[j].isBossCheckpoint)
            {
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[58], offsetPos), guiRes.images[51]);
            }
            // Three cases by iApp: cleared rows show stars and a replay button, unlocked rows show
            // the recommended power and a fight button, and locked rows show a not-open label.
            if (checkpoints[j].iApp > 0)
            {
                Rect starRect = Slide.OffsetRect(guiRes.rects[29], offsetPos);
                // Each slot draws the empty star, then draws the filled one on top while k < iApp;
                // for example, iApp 2 shows two filled stars and one empty.
                for (int k = 0; k < MAX_STAR; k++)
                {
                    GUI.DrawTexture(starRect, guiRes.images[32]);
                    if (checkpoints[j].iApp > k)
                    {
                        GUI.DrawTexture(starRect, guiRes.images[29]);
                    }
                    starRect.x += fStarWidth;
                }

                // Both fight buttons store the row's scene in clickScene before GUIEvent(3) opens
                // its info window.
                if (GUI.Button(Slide.OffsetRect(guiRes.rects[41], offsetPos), "再战", CommonStyle.fightAgainBtnStyle))
                {
                    clickScene = checkpoints[j];
                    GUIEvent(3);
                }
            }
            else if (checkpoints[j].iApp == 0)
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[56], offsetPos), string.Format("推荐战力:{0}", checkpoints[j].iNeedPower), CommonText.str20leftStyles[16]);
                if (GUI.Button(Slide.OffsetRect(guiRes.rects[41], offsetPos), string.Empty, CommonStyle.goFightBtnStyle))
                {
                    clickScene = checkpoints[j];
                    GUIEvent(3);
                }

            }
            else
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[44], offsetPos), "尚未开启", CommonText.str24middleStyles[16]);
                GUI.Label(Slide.OffsetRect(guiRes.rects[56], offsetPos), string.Format("推荐战力:{0}", checkpoints[j].iNeedPower), CommonText.str20leftStyles[16]);
            }

            offsetPos.y += guiRes.rects[55].height;
        }

        GUI.EndGroup();
    }

    public void GUIEvent(int eventType)
    {
        // Events are ignored without focus, while input is off, or while the guide manager blocks
        // UI events. The click sound plays only for event types below EVENT_DELAY_LINE.
        if (gdata.isFocus == false || Control.inputManager.GetState() == false)
        {
            return;
        }

        if (Control.myGuideManager.CanTriggerUiEvent() == false)
        {
            return;
        }

        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0, 0);
        }

        switch (eventType)
        {
            case 0:			//关闭界面按钮
                {
                    Control.guiManager.CloseGUI(gdata.id);
                    break;
                }
            case 1:			//切换章节-向前
                {
                    // Moves back one chapter and recomputes the target row and the scroll.
                    // iSceneId still holds the constructor's request, so it is searched for again
                    // in the new chapter.
                    iCurrChapterIndex--;
                    SetCurrChapter();
                    break;
                }
            case 2:			//切换章节-向后
                {
                    iCurrChapterIndex++;
                    SetCurrChapter();
                    break;
                }
            case 3:			//进入副本
                {
                    if (clickScene != null)
                    {
                        // The info window is kept, so Window can hide the level list while that
                        // window is showing.
                        fubenInfoGUI = new FubenInfoGUI(clickScene);
                        Control.guiManager.OpenGUI(fubenInfoGUI);
                    }
                }
                break;
            case 4:			//退出游戏
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Also turns the slide on or off, so scrolling follows focus.
    /// </summary>
    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
        slide.Enable = ok;
    }

    public int CurrentClickButton()
    {
        return 0;
    }

    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {
        return;
    }

    public GuiData GetGUIData()
    {
        return gdata;
    }

    public void SetGUIResourceList()
    {

    }
}
