/*
 * Runs scripted tutorial guides. A static table of guides is read from a data file, a trigger
 * picks the first guide whose type and parameter match, and that guide's steps play one at a time.
 * While a guide runs, isDoingStroy is set and Control.Pause is raised by one, which ExitStroyMode
 * undoes. Update and Draw drive the current step each frame and pass the GuideEvent it returns to
 * DoGuideEvent, which either finishes the step and advances or exits the guide. Play counts are
 * saved to PlayerPrefs as "id,count" pairs joined by "|" and restored on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyGuideManager
{
	public const float UI_GUIDE_DURATION = 15f;

	public static bool hadLoadAllGuideData;

	private BaseGuideStep currStep;

	private bool currStepTrigerUiEvent;

	private GuideEvent currGuideEvent;

	private List<BaseGuideStep> currAllSteps;

	/// <summary>
	/// Exposed through IsGuiding, which the gift tip manager checks to hold back its pop-ups while
	/// a guide plays.
	/// </summary>
	private static bool isDoingStroy;

	/// <summary>
	/// A GUI to open once the current guide exits; cleared after opening and by FreeData.
	/// </summary>
	private static IGUI toOpenGUI;

	/// <summary>
	/// Index into currAllSteps of the step being played.
	/// </summary>
	private int iStroyIndex;

	private GUIResource guideRes;

	private MyGuide currGuide;

	private int iCurrGuide;

	private static Dictionary<int, MyGuide> guideInfo;

	public bool IsGuiding
	{
		get
		{
			return MyGuideManager.isDoingStroy;
		}
	}

	public void FreeData()
	{
		MyGuideManager.isDoingStroy = false;
		MyGuideManager.toOpenGUI = null;
	}

	/// <summary>
	/// Every loaded guide is written, including those with a count of 0.
	/// </summary>
	public static void SaveGuideState()
	{
		if (MyGuideManager.guideInfo == null || MyGuideManager.guideInfo.Count < 1)
		{
			return;
		}
		string strState = string.Empty;
		foreach (KeyValuePair<int, MyGuide> pair in MyGuideManager.guideInfo)
		{
			if (strState != string.Empty)
			{
				strState += "|";
			}
			strState += string.Format("{0},{1}", pair.Key, pair.Value.iCurrTime);
		}
		PlayerPrefs.SetString(RecordId.GUIDE_STATE, strState);
	}

	public bool TriggerGuide(MyGuide.ETrigger trigger, string parm)
	{
		if (MyGuideManager.isDoingStroy)
		{
			return false;
		}
		if (MyGuideManager.guideInfo != null)
		{
			foreach (MyGuide guide in MyGuideManager.guideInfo.Values)
			{
				if (guide.Trigger != null)
				{
					if (guide.Trigger.Type == trigger)
					{
						// For enter-scene triggers a first parameter of "-1" matches any scene;
						// every other trigger type needs an exact parameter match.
						if (trigger == MyGuide.ETrigger.EEnterScene)
						{
							if (guide.Trigger.Fir_parm != "-1" && guide.Trigger.Fir_parm != parm)
							{
								continue;
							}
						}
						else if (guide.Trigger.Fir_parm != parm)
						{
							continue;
						}
						if (this.DoGuide(guide))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public void LoadGuideDataFromDat()
	{
		if (MyGuideManager.hadLoadAllGuideData)
		{
			return;
		}
		Dictionary<int, int> savedTimes = new Dictionary<int, int>();
		// Saved counts are restored whenever a record exists, with no same-day check.
		if (Control.isHadRecord)
		{
			string strState = PlayerPrefs.GetString(RecordId.GUIDE_STATE);
			if (strState != null && strState != string.Empty)
			{
				string[] guideStates = strState.Split(new char[]
				{
					'|'
				});
				if (guideStates != null)
				{
					for (int i = 0; i < guideStates.Length; i++)
					{
						string[] guideState = guideStates[i].Split(new char[]
						{
							','
						});
						if (guideState != null)
						{
							if (guideState.Length >= 2)
							{
								int iGuideId = int.Parse(guideState[0]);
								int iCurrTime = int.Parse(guideState[1]);
								savedTimes.Add(iGuideId, iCurrTime);
							}
						}
					}
				}
			}
		}
		FileIO fileIO = new FileIO("ti_yindao.dat", true);
		if (fileIO.CheckFile())
		{
			try
			{
				MyGuideManager.guideInfo = new Dictionary<int, MyGuide>();
				int iCount = fileIO.GetShort();
				Debuger.LogWarning("ti_yindao count =  " + iCount);
				for (int j = 0; j < iCount; j++)
				{
					MyGuide myGuide = new MyGuide();
					myGuide.iGuideId = fileIO.GetInt();
					myGuide.ComputeSteps(fileIO.GetString());
					myGuide.ComputeTrigger(fileIO.GetString());
					myGuide.ComputeConditions(fileIO.GetString());
					myGuide.iMaxTime = fileIO.GetShort();
					myGuide.iCurrTime = 0;
					if (savedTimes.ContainsKey(myGuide.iGuideId))
					{
						myGuide.iCurrTime = savedTimes[myGuide.iGuideId];
					}
					// A later record with the same guide id replaces the earlier one.
					if (MyGuideManager.guideInfo.ContainsKey(myGuide.iGuideId))
					{
						MyGuideManager.guideInfo[myGuide.iGuideId] = myGuide;
					}
					else
					{
						MyGuideManager.guideInfo.Add(myGuide.iGuideId, myGuide);
					}
				}
			}
			catch (Exception ex)
			{
				Debuger.Log(ex.ToString());
			}
		}
		fileIO.Close();
		// Set even when the file is missing or unreadable, so the load is not retried.
		MyGuideManager.hadLoadAllGuideData = true;
	}

	/// <summary>
	/// Refuses guides that have reached their max play count (-1 means unlimited) or fail their
	/// conditions; otherwise copies the steps and starts playing from the first.
	/// </summary>
	public bool DoGuide(MyGuide guide)
	{
		if (guide.iMaxTime != -1 && guide.iMaxTime <= guide.iCurrTime)
		{
			return false;
		}
		if (!guide.MeetTheConditions())
		{
			return false;
		}
		if (this.guideRes == null)
		{
			this.guideRes = new GUIResource("GuideGUI", true, -1, -1, false);
		}
		this.currGuide = guide;
		// Copying lets ExitStroyMode clear currAllSteps without emptying the guide's own step
		// list.
		this.currAllSteps = new List<BaseGuideStep>();
		if (this.currGuide.AllSteps != null)
		{
			foreach (BaseGuideStep step in this.currGuide.AllSteps)
			{
				this.currAllSteps.Add(step);
			}
		}
		this.InitToStroyMode();
		return true;
	}

	public bool DoGuide(int guideId)
	{
		return MyGuideManager.guideInfo.ContainsKey(guideId) && this.DoGuide(MyGuideManager.guideInfo[guideId]);
	}

	private void InitToStroyMode()
	{
		Debuger.LogError(" -----------InitToStroyMode----------  " + this.currGuide.iGuideId);
		Statistics.OnMission((int)Statistics.EMissionStatus.Begin, string.Format("引导:{0}", this.currGuide.iGuideId), string.Empty);
		MyGuideManager.isDoingStroy = true;
		this.iStroyIndex = 0;
		// Pause is a counter that ExitStroyMode decrements, so each started guide has to reach
		// exit to unpause.
		Control.Pause++;
		this.DisplayStroy();
	}

	private void ExitStroyMode()
	{
		Statistics.OnMission((int)Statistics.EMissionStatus.Finish, string.Format("引导:{0}", this.currGuide.iGuideId), string.Empty);
		MyGuideManager.isDoingStroy = false;
		this.currAllSteps.Clear();
		// The play count rises only on exit.
		this.currGuide.iCurrTime++;
		this.currGuide = null;
		if (MyGuideManager.toOpenGUI != null)
		{
			Control.guiManager.OpenGUI(MyGuideManager.toOpenGUI);
			MyGuideManager.toOpenGUI = null;
		}
		Control.Pause--;
	}

	public void Update()
	{
		if (!MyGuideManager.isDoingStroy)
		{
			return;
		}
		if (this.currStep == null)
		{
			return;
		}
		// Counts down a start or end delay. When it runs out, a start delay lets the step begin
		// acting, and an end delay finishes the step and moves on to the next one.
		if (this.currStep.fDelay > 0f)
		{
			this.currStep.fDelay -= Time.deltaTime;
			if (this.currStep.fDelay <= 0f)
			{
				this.currStep.fDelay = -1f;
				if (this.currStep.isStartDelay)
				{
					this.currStep.isStartDelay = false;
					this.currStep.isStart = true;
				}
				else if (this.currStep.isEndDelay)
				{
					this.currStep.isEndDelay = false;
					this.currStep.isFinish = true;
					this.iStroyIndex++;
					this.DisplayStroy();
				}
			}
		}
		if (!this.currStep.isStart)
		{
			return;
		}
		// Once started, the step's Action runs every frame, and the event it returns can finish
		// the step or exit the guide.
		this.currGuideEvent = this.currStep.Action();
		this.DoGuideEvent();
	}

	public void Draw()
	{
		if (!MyGuideManager.isDoingStroy)
		{
			return;
		}
		if (this.currStep == null || !this.currStep.isStart)
		{
			return;
		}
		this.currStep.DrawMarskWindow();
		this.currGuideEvent = this.currStep.Draw(this.guideRes);
		this.DoGuideEvent();
	}

	public void DoGuideEvent()
	{
		switch (this.currGuideEvent)
		{
		case GuideEvent.EFinish:
			this.FinishCurrSubStep();
			break;
		case GuideEvent.EExit:
			this.ExitStroyMode();
			break;
		}
	}

	public void DisplayStroy()
	{
		// Skips null entries and starts the first real step at or after iStroyIndex; when the list
		// runs out, the guide exits.
		while (this.currAllSteps.Count > this.iStroyIndex)
		{
			this.currStep = this.currAllSteps[this.iStroyIndex];
			if (this.currStep == null)
			{
				this.iStroyIndex++;
			}
			else
			{
				this.DoStep(this.currStep);
				return;
			}
		}
		this.ExitStroyMode();
	}

	/// <summary>
	/// Outside a guide every UI event is allowed. During a guide, a step still waiting out its
	/// start delay blocks events; a step that accepts the event is finished, and its trigerUIEvent
	/// decides whether the event still goes through.
	/// </summary>
	public bool CanTriggerUiEvent()
	{
		if (!MyGuideManager.isDoingStroy)
		{
			return true;
		}
		if (this.currStep != null && !this.currStep.isStart)
		{
			return false;
		}
		if (this.currStep.CanTriggerUiEvent())
		{
			this.currStepTrigerUiEvent = this.currStep.trigerUIEvent;
			this.FinishCurrSubStep();
			return this.currStepTrigerUiEvent;
		}
		return false;
	}

	private void DoStep(BaseGuideStep step)
	{
		if (step == null)
		{
			return;
		}
		// A positive start delay keeps the step inactive until Update counts it down, yet Start is
		// still called at once and its event handled.
		if (step.fStartDelay > 0f)
		{
			step.fDelay = step.fStartDelay;
			step.isStartDelay = true;
			step.isStart = false;
		}
		else
		{
			step.isStart = true;
		}
		this.currGuideEvent = step.Start(this.guideRes);
		this.DoGuideEvent();
		Control.audioManager.PlayVoice(step.strSoundAsset);
	}

	public void FinishCurrSubStep()
	{
		// Returning while an end delay counts down keeps repeated finish events from skipping
		// steps.
		if (this.currStep == null || this.currStep.isEndDelay)
		{
			return;
		}
		// With an end delay the index is not advanced here; Update marks the step finished once
		// the delay runs out, then advances the index and redisplays.
		if (this.currStep.fEndDelay > 0f)
		{
			this.currStep.isEndDelay = true;
			this.currStep.fDelay = this.currStep.fEndDelay;
		}
		else
		{
			this.currStep.isFinish = true;
			this.iStroyIndex++;
			this.DisplayStroy();
		}
	}
}
