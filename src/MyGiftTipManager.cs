/*
 * Keeps a static list of gift tips read from a data file and opens the first tip whose trigger
 * matches a UI event and whose display limit and conditions allow it. Each opening raises the
 * tip's display count. SaveGiftTipState writes the non-zero counts to PlayerPrefs as "id,count"
 * pairs joined by "|", and LoadGiftTipDataFromDat restores them only on the same day, guarded by
 * hadLoadAllData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyGiftTipManager
{
	public delegate void CloseGiftTip();

	public static bool hadLoadAllData;

	private static List<GiftTip> giftTipInfo;

	/// <summary>
	/// Returns false while a guide is running. For tips with store id -1, parm is parsed as a scene
	/// id, and the tip is skipped when the player's equipment score exceeds that scene's required
	/// fight value: required 5000 with a score of 6000 skips it.
	/// </summary>
	public static bool TriggerGift(string gui_name, GiftTip.ETrigger trigger, string parm, Scene clickScene = null, MyGiftTipManager.CloseGiftTip closeEvent = null)
	{
		if (Control.myGuideManager.IsGuiding)
		{
			return false;
		}
		if (MyGiftTipManager.giftTipInfo != null)
		{
			foreach (GiftTip giftTip in MyGiftTipManager.giftTipInfo)
			{
				if (giftTip.Trigger != null && giftTip.Trigger.Type == trigger && giftTip.Trigger.Fir_parm == parm)
				{
					if (giftTip.iStoreId == -1)
					{
						if (ChooseFubenGUI.GetSceneNeedFight(int.Parse(parm)) < PlayerManager.player.EuqipTotalScore)
						{
							continue;
						}
					}
					if (MyGiftTipManager.DoGiftTip(gui_name, giftTip, clickScene, closeEvent))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static void SaveGiftTipState()
	{
		if (MyGiftTipManager.giftTipInfo == null)
		{
			return;
		}
		string strState = string.Empty;
		// Tips never shown are left out, so "4,2|9,1" records tip 4 shown twice and tip 9 once.
		for (int i = 0; i < MyGiftTipManager.giftTipInfo.Count; i++)
		{
			if (MyGiftTipManager.giftTipInfo[i].iCurrTime > 0)
			{
				if (strState != string.Empty)
				{
					strState += "|";
				}
				strState += string.Format("{0},{1}", MyGiftTipManager.giftTipInfo[i].iTipId, MyGiftTipManager.giftTipInfo[i].iCurrTime);
			}
		}
		PlayerPrefs.SetString(RecordId.GIFT_TIP_STATE, strState);
	}

	public static void LoadGiftTipDataFromDat(bool sameDay)
	{
		if (MyGiftTipManager.hadLoadAllData)
		{
			return;
		}
		Dictionary<int, int> savedTimes = new Dictionary<int, int>();
		// Saved counts apply only when a record exists and sameDay is true; otherwise every tip
		// keeps GiftTip's default count.
		if (Control.isHadRecord && sameDay)
		{
			string strState = PlayerPrefs.GetString(RecordId.GIFT_TIP_STATE);
			if (strState != null && strState != string.Empty)
			{
				string[] tipStates = strState.Split(new char[]
				{
					'|'
				});
				if (tipStates != null)
				{
					for (int i = 0; i < tipStates.Length; i++)
					{
						string[] tipState = tipStates[i].Split(new char[]
						{
							','
						});
						if (tipState != null)
						{
							if (tipState.Length >= 2)
							{
								int iTipId = int.Parse(tipState[0]);
								int iCurrTime = int.Parse(tipState[1]);
								savedTimes.Add(iTipId, iCurrTime);
							}
						}
					}
				}
			}
		}
		FileIO fileIO = new FileIO("ti_libao_tankuang.dat", true);
		if (fileIO.CheckFile())
		{
			try
			{
				MyGiftTipManager.giftTipInfo = new List<GiftTip>();
				int iCount = fileIO.GetShort();
				Debuger.LogWarning("ti_libao_tankuang count =  " + iCount);
				for (int j = 0; j < iCount; j++)
				{
					GiftTip giftTip = new GiftTip();
					giftTip.iTipId = fileIO.GetInt();
					giftTip.ComputeTrigger(fileIO.GetString());
					giftTip.ComputeConditions(fileIO.GetString());
					giftTip.iStoreId = fileIO.GetInt();
					giftTip.iMaxTime = fileIO.GetShort();
					if (savedTimes.ContainsKey(giftTip.iTipId))
					{
						giftTip.iCurrTime = savedTimes[giftTip.iTipId];
					}
					MyGiftTipManager.giftTipInfo.Add(giftTip);
				}
			}
			catch (Exception ex)
			{
				Debuger.Log(ex.ToString());
			}
		}
		fileIO.Close();
		// The flag is set even when the file is missing or parsing failed, so later calls don't
		// retry.
		MyGiftTipManager.hadLoadAllData = true;
	}

	private static bool DoGiftTip(string gui_name, GiftTip giftTip, Scene clickScene = null, MyGiftTipManager.CloseGiftTip closeEvent = null)
	{
		// A max time of -1 means unlimited; otherwise the tip stops once shown that many times, so
		// max 3 with a current count of 3 returns false.
		if (giftTip.iMaxTime != -1 && giftTip.iMaxTime <= giftTip.iCurrTime)
		{
			return false;
		}
		if (!giftTip.MeetTheConditions())
		{
			return false;
		}
		giftTip.OpenGiftUI(gui_name, clickScene, closeEvent);
		giftTip.iCurrTime++;
		return true;
	}
}
