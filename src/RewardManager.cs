/*
 * Loads the reward, daily mission, achievement and sign-in tables, restores their progress from
 * PlayerPrefs, and keeps the award notification flags current. LoadAllRewardInfo must run after
 * the item table, and LoadMissionInfo after LoadAllRewardInfo, because missions look up rewards by
 * id and achievements read stage records. At runtime, CheckDayMiisionCondition and
 * CheckAchieveMiisionCondition advance progress and CheckAllAwardState refreshes the flags. The
 * Save methods write strings in the same comma and bar layout that ReadState parses back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 奖励与任务：奖励表（关卡、怪物掉落、任务奖励共用）、每日任务、成就任务和五日签到，
/// 以及它们的存档（day_mission_state / achievement_state / login_day_state）。
/// </summary>
public static class RewardManager
{
    /// <summary> 签到天数上限（奖励界面有 5 格） </summary>
    public const int MAX_LOGIN_DAY = 5;

    /// <summary>
    /// Maps a reward id to its RewardInfo. LoadAllRewardInfo fills it, and every mission loader
    /// reads it through GetRewardInfo.
    /// </summary>
    static Dictionary<int, RewardInfo> allRewardInfo = new Dictionary<int, RewardInfo>();

    public static List<DayMission> allDayMission = new List<DayMission>();
    public static List<AchievementMission> allAchieveMission = new List<AchievementMission>();
    public static List<LoginReward> loginReward = new List<LoginReward>();

    /// <summary> 当前签到第几天（从 1 起，新的一天加 1） </summary>
    public static int iCurrLoginDay = 1;
    /// <summary> 今天的签到奖励是否已领 </summary>
    public static bool hadGetCurrLoginAward;

    /// <summary>
    /// Returns null for an unknown id, so a mission row naming a missing reward gets a null
    /// currReward.
    /// </summary>
    public static RewardInfo GetRewardInfo(int id)
    {
        RewardInfo info;
        return allRewardInfo.TryGetValue(id, out info) ? info : null;
    }

    /// <summary>
    /// 读奖励表 ti_jiangli.dat，每行一个随机格：int 奖励id，string 展示物品 "propId,count|..."（同一奖励只取第一行的），
    /// float 掉落概率，string 随机物品 "propId,count,weight|..."。同一奖励的各行按顺序成为各格。
    /// 展示物品的名称、图标、品质取自物品表，所以要在物品表之后读。
    /// </summary>
    public static void LoadAllRewardInfo()
    {
        allRewardInfo.Clear();
        // Display templates are shared by all rewards, so each item id is looked up in the item
        // table once per load.
        Dictionary<int, AwardShow> allShow = new Dictionary<int, AwardShow>();
        // Per-reward lists of slot probabilities and slot items are kept in step: both gain one
        // element for every row.
        Dictionary<int, List<float>> probs = new Dictionary<int, List<float>>();
        Dictionary<int, List<AwardItem>> items = new Dictionary<int, List<AwardItem>>();

        FileIO fileIO = new FileIO("ti_jiangli.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int count = fileIO.GetShort();
                Debuger.Log("ti_jiangli = " + count);
                for (int i = 0; i < count; i++)
                {
                    int id = fileIO.GetInt();
                    string show = fileIO.GetString();
                    float prob = fileIO.GetFloat();
                    string item = fileIO.GetString();

                    // Only the first row for an id builds the RewardInfo and its display; later
                    // rows just add slots. Example: rows (100, 0.5, A) and (100, 0.2, B) give
                    // reward 100 the probabilities [0.5, 0.2] and the items [A, B].
                    if (!allRewardInfo.ContainsKey(id))
                    {
                        AddShowTemplates(show, allShow);
                        RewardInfo info = new RewardInfo();
                        info.InitAwardShow(show, allShow);
                        allRewardInfo.Add(id, info);
                        probs.Add(id, new List<float>());
                        items.Add(id, new List<AwardItem>());
                    }
                    probs[id].Add(prob);
                    items[id].Add(new AwardItem(item));
                }
            }
            catch (Exception e)
            {
                // A read error keeps the rows parsed so far; the arrays below are still built for
                // every id that was started.
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }

        // Every reward in the dictionary has matching entries in probs and items, because all
        // three are added together.
        foreach (KeyValuePair<int, RewardInfo> kv in allRewardInfo)
        {
            kv.Value.fProbability = probs[kv.Key].ToArray();
            kv.Value.allAwardItems = items[kv.Key].ToArray();
        }
    }

    /// <summary>
    /// 为展示串中的物品 id 建立展示模板（取自物品表）
    /// </summary>
    static void AddShowTemplates(string show, Dictionary<int, AwardShow> allShow)
    {
        if (string.IsNullOrEmpty(show))
            return;
        foreach (string item in show.Split('|'))
        {
            int id;
            // Items whose id does not parse, or that already have a template, are skipped. Only
            // the first field of each "propId,count" pair is used.
            if (!int.TryParse(item.Split(',')[0], out id) || allShow.ContainsKey(id))
                continue;
            Props props = PropsManager.CreateProps(id);
            // A null name marks an id missing from the item table, so that id gets no template.
            if (props.strName == null)
                continue;
            AwardShow awardShow = new AwardShow();
            awardShow.iShowId = id;
            awardShow.strName = props.strName;
            awardShow.strIcon = props.strIcon;
            awardShow.iQuality = props.iQuality;
            awardShow.strDes = props.strDes;
            awardShow.iLevel = props.iLevel;
            allShow.Add(id, awardShow);
        }
    }

    /// <summary>
    /// 读每日任务、成就、签到表并恢复存档。sameDay 为上次退出是今天：
    /// 是则恢复每日任务进度和今天的签到状态，否则每日任务清零、签到天数加 1。成就总是恢复。
    /// 要在奖励表和关卡数据之后调用（通关成就按关卡记录恢复）。
    /// </summary>
    public static void LoadMissionInfo(bool sameDay)
    {
        LoadDayMission(sameDay);
        LoadAchieveMission();
        LoadLoginReward(sameDay);
        // This runs last because the flags depend on all three lists.
        CheckAllAwardState();
    }

    /// <summary>
    /// ti_meiri_renwu.dat：int id，string 名称，byte 品质，string 描述（"{0}" 为目标值），byte DayMissionType，
    /// int 目标值，int 奖励id
    /// </summary>
    static void LoadDayMission(bool sameDay)
    {
        // A fresh list replaces the old one, so a reload drops all progress before the saved state
        // is applied.
        allDayMission = new List<DayMission>();
        FileIO fileIO = new FileIO("ti_meiri_renwu.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int count = fileIO.GetShort();
                Debuger.Log("ti_meiri_renwu = " + count);
                for (int i = 0; i < count; i++)
                {
                    DayMission mission = new DayMission();
                    mission.iMissionId = fileIO.GetInt();
                    mission.strName = fileIO.GetString();
                    mission.bQuality = fileIO.GetByte();
                    mission.strInfo = fileIO.GetString();
                    mission.Type = (DayMissionType)fileIO.GetByte();
                    mission.iNeed = fileIO.GetInt();
                    mission.currReward = GetRewardInfo(fileIO.GetInt());
                    // Example: a description "Win {0} battles" with a target of 3 becomes "Win 3
                    // battles".
                    mission.strDes = string.Format(mission.strInfo, mission.iNeed);
                    mission.Value = 0;
                    allDayMission.Add(mission);
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }

        // 存档 "id,value,state|..."，只在同一天内有效
        if (!sameDay || !Control.isHadRecord)
            return;
        // Progress is restored only on the same day and only when a record exists; otherwise every
        // daily mission starts at 0.
        foreach (float[] state in ReadState(RecordId.DAY_MISSION_STATE, 3))
        {
            // Saved entries whose id no longer exists in the table are ignored.
            DayMission mission = allDayMission.Find(m => m.iMissionId == (int)state[0]);
            if (mission == null)
                continue;
            mission.Value = state[1];
            // Only a saved state of 1, meaning claimed, is copied back; any other state is left as
            // the mission sets it.
            if (state[2] == 1)
                mission.State = 1;
        }
    }

    /// <summary>
    /// ti_chengjiu.dat：int id，string 名称，byte 品质，string 描述（"{0}" 目标值，"{1}" 限定值），
    /// byte AchievementType，int 限定值（如星级、等级，0 为不限），string 各档 "目标值,奖励id|..."，byte 达成自动领取(1)
    /// </summary>
    static void LoadAchieveMission()
    {
        allAchieveMission = new List<AchievementMission>();
        FileIO fileIO = new FileIO("ti_chengjiu.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int count = fileIO.GetShort();
                Debuger.Log("ti_chengjiu = " + count);
                for (int i = 0; i < count; i++)
                {
                    AchievementMission mission = new AchievementMission();
                    mission.iMissionId = fileIO.GetInt();
                    mission.strName = fileIO.GetString();
                    mission.bQuality = fileIO.GetByte();
                    mission.strInfo = fileIO.GetString();
                    mission.Type = (AchievementType)fileIO.GetByte();
                    mission.iLimitValue = fileIO.GetInt();
                    mission.InitCondition(fileIO.GetString());
                    mission.autoGetAward = fileIO.GetByte() == 1;
                    // Rows with no tiers are skipped only after all their fields are read, so the
                    // stream stays aligned for the next row.
                    if (mission.NeedParm == null || mission.NeedParm.Length < 1)
                        continue;
                    mission.Init();
                    allAchieveMission.Add(mission);
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }

        // 存档 "id,档位,value,state|..."
        Dictionary<int, float[]> saved = new Dictionary<int, float[]>();
        // Saved states are keyed by mission id; a later entry for the same id replaces an earlier
        // one.
        if (Control.isHadRecord)
        {
            foreach (float[] state in ReadState(RecordId.ACHIEVEMENT_STATE, 4))
                saved[(int)state[0]] = state;
        }

        foreach (AchievementMission mission in allAchieveMission)
        {
            float[] state;
            // TryGetValue leaves state null on a miss, and the claimed check at the end of the
            // loop relies on that.
            if (saved.TryGetValue(mission.iMissionId, out state))
            {
                // The saved tier is clamped to the current table; for example, tier 5 with three
                // tiers becomes tier 2.
                int index = Mathf.Clamp((int)state[1], 0, mission.NeedParm.Length - 1);
                mission.iCurrNeedIndex = index;
                mission.iNeed = mission.NeedParm[index];
                mission.currReward = mission.Reward[index];
                // Stage-clear achievements show the target stage's name; other types show the
                // target number.
                string needValue = mission.Type == AchievementType.EFinishCheckpoint ? ChooseFubenGUI.GetSceneName(mission.iNeed) : mission.iNeed.ToString();
                // The limit is passed as the second format argument only when it is positive.
                mission.strDes = mission.iLimitValue > 0 ? string.Format(mission.strInfo, needValue, mission.iLimitValue) : string.Format(mission.strInfo, needValue);
                // The progress value is restored for counting types, while stage-clear types show
                // the stage name in red until the stage is cleared.
                if (mission.Type != AchievementType.EFinishCheckpoint)
                    mission.Value = state[2];
                else
                    mission.strProgress = string.Format("<color=red>{0}</color>", needValue);
            }

            // 通关成就按关卡记录判断（读关卡记录时任务表还没有读入）
            if (mission.Type == AchievementType.EFinishCheckpoint && ChooseFubenGUI.IsSceneFinish(mission.iNeed))
            {
                // State 0 marks a claimable award, which CheckAllAwardState turns into a
                // notification flag.
                mission.State = 0;
                mission.strProgress = string.Format("<color=green>{0}</color>", ChooseFubenGUI.GetSceneName(mission.iNeed));
            }

            // A saved claimed state wins over the stage check above because it is applied last.
            if (state != null && state[3] == 1)
                mission.State = 1;
        }
    }

    /// <summary>
    /// ti_qiandao.dat：int 第几天，byte 是否按道具显示(1)，string 奖励 "propId,count|..."
    /// </summary>
    static void LoadLoginReward(bool sameDay)
    {
        loginReward = new List<LoginReward>();
        FileIO fileIO = new FileIO("ti_qiandao.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                int count = fileIO.GetShort();
                Debuger.Log("ti_qiandao = " + count);
                for (int i = 0; i < count; i++)
                {
                    LoginReward reward = new LoginReward();
                    reward.iDay = fileIO.GetInt();
                    reward.isProps = fileIO.GetByte() == 1;
                    reward.InitGoods(fileIO.GetString());
                    loginReward.Add(reward);
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }
        // Sorting by day lets CheckAllAwardState compare the row count with the current day.
        loginReward.Sort((a, b) => a.iDay.CompareTo(b.iDay));

        // 存档 "day,已领(1/0)"
        iCurrLoginDay = 0;
        // Since the day starts from 0, a player with no record or no saved entry reaches day 1
        // below.
        hadGetCurrLoginAward = false;
        if (Control.isHadRecord)
        {
            List<float[]> saved = ReadState(RecordId.LOGIN_DAY, 2);
            if (saved.Count > 0)
            {
                iCurrLoginDay = (int)saved[0][0];
                hadGetCurrLoginAward = saved[0][1] == 1;
            }
        }
        // A new day, or a day of 0, moves on by one and clears the claimed flag. Example: saved
        // "3,1" gives day 3, claimed, on the same day, and day 4, unclaimed, on a new one. The day
        // is not capped here.
        if (!sameDay || iCurrLoginDay < 1)
        {
            iCurrLoginDay++;
            hadGetCurrLoginAward = false;
        }
    }

    /// <summary>
    /// 读存档 "a,b,..|a,b,.."（数值按不变区域格式），只留字段数至少为 fields 的项
    /// </summary>
    static List<float[]> ReadState(string key, int fields)
    {
        List<float[]> list = new List<float[]>();
        // A missing key yields an empty string and so an empty list.
        string data = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(data))
            return list;
        foreach (string item in data.Split('|'))
        {
            string[] parms = item.Split(',');
            // Entries with fewer than fields values are skipped; extra values are ignored.
            if (parms.Length < fields)
                continue;
            try
            {
                float[] values = new float[fields];
                for (int i = 0; i < fields; i++)
                    values[i] = float.Parse(parms[i], CultureInfo.InvariantCulture);
                list.Add(values);
            }
            catch (Exception)
            {
            }
        }
        return list;
    }

    /// <summary>
    /// 某天的签到奖励是否已领
    /// </summary>
    public static bool IsGetDayLoginAward(int day)
    {
        // Example: on day 3 with the reward unclaimed, days 1 and 2 count as claimed, while day 3
        // and later days do not.
        return day < iCurrLoginDay || (day == iCurrLoginDay && hadGetCurrLoginAward);
    }

    /// <summary>
    /// 每日任务进度：该类型未领奖的任务加 value。角色升级时也更新角色等级成就。
    /// </summary>
    public static void CheckDayMiisionCondition(DayMissionType type, int value)
    {
        foreach (DayMission mission in allDayMission)
        {
            // Claimed missions (State 1) no longer gain progress.
            if (mission.Type == type && mission.State != 1)
                mission.CheckCondition(value);
        }
        // A level-up also feeds the player's current level, not the increment, to the level
        // achievements.
        if (type == DayMissionType.ELevelUpPlayer && PlayerManager.player != null)
            CheckAchieveMiisionCondition(AchievementType.EPlayerLevel, PlayerManager.player.Level);
    }

    /// <summary>
    /// 成就进度：该类型未领完的成就按 value（和限定值 limit）推进
    /// </summary>
    public static void CheckAchieveMiisionCondition(AchievementType type, float value, int limit = 0)
    {
        foreach (AchievementMission mission in allAchieveMission)
        {
            if (mission.Type == type && mission.State != 1)
                mission.CheckCondition(value, limit);
        }
    }

    /// <summary>
    /// 刷新奖励界面三个分页和主界面奖励按钮的提示标记
    /// </summary>
    public static void CheckAllAwardState()
    {
        // The sign-in flag needs a day within 1..MAX_LOGIN_DAY, an unclaimed reward and at least
        // as many reward rows as the day number, so day 6 never raises it.
        bool login = iCurrLoginDay >= 1 && iCurrLoginDay <= MAX_LOGIN_DAY && !hadGetCurrLoginAward && loginReward.Count >= iCurrLoginDay;
        // The daily and achievement flags are raised by any mission in the claimable state 0.
        bool day = allDayMission.Exists(m => m.State == 0);
        bool achieve = allAchieveMission.Exists(m => m.State == 0);
        AwardGUI.AwardState[(int)AwardGUI.ActEnum.ELogin] = login;
        AwardGUI.AwardState[(int)AwardGUI.ActEnum.EDayMission] = day;
        AwardGUI.AwardState[(int)AwardGUI.ActEnum.EAchievement] = achieve;
        // The main screen button lights up if any of the three tabs has something to claim.
        MainGUI.ModifySystemState(GUIDef.GUI_AwardGUI, login || day || achieve);
    }

    /// <summary>
    /// Passing true releases the icons that an earlier call with false loaded, so the calls come in
    /// pairs.
    /// </summary>
    public static void LoadLoginAwardIcon(bool free = false)
    {
        foreach (LoginReward reward in loginReward)
        {
            if (free)
                reward.FreeIcon();
            else
                reward.LoadIcon();
        }
    }

    public static void LoadDayMissonIcon(bool free = false)
    {
        foreach (DayMission mission in allDayMission)
        {
            if (free)
                mission.FreeIcon();
            else
                mission.LoadIcon();
        }
    }

    public static void LoadAchieveMissonIcon(bool free = false)
    {
        foreach (AchievementMission mission in allAchieveMission)
        {
            if (free)
                mission.FreeIcon();
            else
                mission.LoadIcon();
        }
    }

    public static void SaveDayMissionData()
    {
        string states = string.Empty;
        foreach (DayMission mission in allDayMission)
        {
            if (states != string.Empty)
                states += "|";
            // Invariant formatting keeps '.' as the decimal mark so ReadState can parse the value
            // back, and entries are joined with '|', for example "7,2.5,0".
            states += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", mission.iMissionId, mission.Value, mission.State);
        }
        PlayerPrefs.SetString(RecordId.DAY_MISSION_STATE, states);
    }

    public static void SaveAchieveMissionData()
    {
        string states = string.Empty;
        foreach (AchievementMission mission in allAchieveMission)
        {
            if (states != string.Empty)
                states += "|";
            // Fields are written in the order LoadAchieveMission reads them: id, tier, value,
            // state.
            states += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", mission.iMissionId, mission.iCurrNeedIndex, mission.Value, mission.State);
        }
        PlayerPrefs.SetString(RecordId.ACHIEVEMENT_STATE, states);
    }

    public static void SaveLoginData()
    {
        // Written as "day,flag", for example "3,1" for day 3 with its reward claimed.
        PlayerPrefs.SetString(RecordId.LOGIN_DAY, string.Format("{0},{1}", iCurrLoginDay, hadGetCurrLoginAward ? 1 : 0));
    }
}
