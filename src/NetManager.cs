/*
 * Runs the game's HTTP calls on background threads and hands their results back to the main loop.
 * Most public starters check and set the shared isReq flag, often open a WaitForReqGUI, and start
 * a thread. That thread's worker builds a form body of the shape kwargs={...}, posts it through
 * GetResponseData, and usually parses the reply with LitJson into a NetReq that it enqueues.
 * Update then drains the queue through HandleReqs, which dispatches on iType to a handler that
 * closes the wait dialog and may set a message for a popup. SetUpFuWuQiDiZhi and
 * SetUpFuWuQiDiZhiFast must run first so the relative endpoints become full URLs.
 */
using System;
using System.Threading;
using System.Net;
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;
using System.Collections.Generic;

public class NetManager
{
	/// <summary>
	/// One request's kind plus the fields a worker fills from the reply; the iType constants are
	/// what HandleReqs switches on, and each kind fills only some fields, e.g. props only for
	/// EXCHANGE and strRobotIds only for ATHLETICS_INTO.
	/// </summary>
	public class NetReq
	{
		public const int GET_LOGIN_AWARD = 0;
		public const int EXCHANGE = 1;
		public const int VERIFY_AWARD = 2;
		public const int GAME_LOGIN = 3;
		public const int ATHLETICS_INTO = 4;
		public const int ATH_AWARD_GET = 5;
		public const int ATH_UPDATE_RANK = 6;//更新排行榜数据排行榜
		public int iType;
		public Dictionary<int, int> props;
		public Dictionary<string, string> ids;
		
		//返回值
		public int iResult;
		public int iTime;
		public int iGet;
		public int iTime_Ge;
		public int iRound;
		public string strRobotIds;
		public int iTimeToAward;
		public int iLastRank;
		public int iLastRound;
		//剩余奖励倒计时
		public int iAwardDownTime;
		//初始化
		public NetReq(int type)
		{
			iType = type;
		}
	}

	/// <summary>
	/// Paths relative to a base URL: these four get theirs from SetUpFuWuQiDiZhi, the PVP ones from
	/// SetUpFuWuQiDiZhiFast.
	/// </summary>
	public string EXCHANGE_URL = "use_sncode/";
	public string LOGIN_AWARD_URL = "get_award/";
	public string VERIFY_AWARD_URL = "verify_award/";
	public string SEND_LOG_URL = "send_log/";
	//PVP
	public string GAME_LOGIN = "login/";
	public string ATH_RANK_UPDATE = "update_rank/";
	public string GET_ROBOT = "get_playerid/";
	/// <summary>
	/// Same relative path as LOGIN_AWARD_URL; the two get their bases from different setup methods.
	/// </summary>
	public string GET_ATH_AWARD = "get_award/";

	/// <summary>
	/// While true, starters that check it return at once; Update only drains the queue while it is
	/// true and clears it afterwards.
	/// </summary>
	public bool isReq;
	private Thread processThread;
	/// <summary>
	/// currKey, reset_flag, curRank and curContent carry a starter's argument to its worker, since
	/// a parameterless ThreadStart cannot take one.
	/// </summary>
	private string currKey;
	private int reset_flag;
	private int curRank;

	private Queue<NetReq> netReqs;
	public NetManager()
	{
		netReqs = new Queue<NetReq>();
	}
	/// <summary>
	/// Seed for the log signature hash: MurmurHash2 of a fixed string with seed 0, computed once at
	/// type initialization.
	/// </summary>
	public static uint str_sign_seed = _Murmur2(System.Text.Encoding.UTF8.GetBytes("www.game-studio.example"), 0);

	/// <summary>
	/// Call once: each call prepends again, so base B turns use_sncode/ into Buse_sncode/ and a
	/// second call into BBuse_sncode/.
	/// </summary>
	public void SetUpFuWuQiDiZhi(string url)
	{
		EXCHANGE_URL = string.Format("{0}{1}", url, EXCHANGE_URL);
		LOGIN_AWARD_URL = string.Format("{0}{1}", url, LOGIN_AWARD_URL);
		VERIFY_AWARD_URL = string.Format("{0}{1}", url, VERIFY_AWARD_URL);
		SEND_LOG_URL = string.Format("{0}{1}", url, SEND_LOG_URL);
	}

	public void SetUpFuWuQiDiZhiFast(string url)
	{
		GAME_LOGIN = string.Format("{0}{1}", url, GAME_LOGIN);
		ATH_RANK_UPDATE = string.Format("{0}{1}", url, ATH_RANK_UPDATE);
		GET_ROBOT = string.Format("{0}{1}", url, GET_ROBOT);
		GET_ATH_AWARD = string.Format("{0}{1}", url, GET_ATH_AWARD);
	}

	/// <summary>
	/// Meant for the main loop, so handlers touch GUI objects on that thread; results sit in the
	/// queue until some worker has also set isReq.
	/// </summary>
	public void Update()
	{
		if(!isReq || netReqs.Count <= 0)
		{
			return;
		}
		
		while(netReqs.Count > 0)
		{
			HandleReqs(netReqs.Dequeue());
		}
		
		isReq = false;
	}
	
	public void HandleReqs(NetReq req)
	{
		if(req == null)
		{
			return;
		}
		string info = string.Empty;
		Debuger.LogError("收到什么信号"+req.iType);
		switch(req.iType)
		{
		case NetReq.GET_LOGIN_AWARD:
			HandleGetLoginAward(req, ref info);
			break;
		case NetReq.EXCHANGE:
			HandleExchange(req, ref info);
			break;
		case NetReq.VERIFY_AWARD:
			HandleChecked(req, ref info);
			break;
		case NetReq.ATH_UPDATE_RANK:
			HandleUpdateRank(req, ref info);
			break;
		case NetReq.ATHLETICS_INTO:
			HandleGetRobotIds(req, ref info);
			break;
		case NetReq.ATH_AWARD_GET:
			HandleGetAthAward(req, ref info);
			break;
		case NetReq.GAME_LOGIN:
			HandleGameLogin(req, ref info);
			break;
		}

		// Handlers leave info empty on success; any text they set opens a popup.
		if(info != string.Empty)
		{
			Control.guiManager.OpenGUI(new ShowInfoGUI(false, info, "提示"));
		}
	}

	/// <summary>
	/// This and the next three handlers only close the wait dialog through CallBack(2) and read no
	/// field of req.
	/// </summary>
	private void HandleGetRobotIds(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait!=null)
		Wait.CallBack(2);
	}

	private void HandleGetAthAward(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait!=null)
		Wait.CallBack(2);
	}

	private void HandleUpdateRank(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait!=null)
		Wait.CallBack(2);
	}

	private void HandleGameLogin(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait!=null)
		Wait.CallBack(2);
	}

	/// <summary>
	/// Starts login without opening a wait dialog.
	/// </summary>
	public void GameLogin()
	{
		if(isReq)
		{
			return;
		}
		isReq = true;
		processThread = new Thread(LoginA);
		processThread.Start();
	}

	/// <summary>
	/// Posts the device id with a 9000 ms timeout; result and jian_ge are only logged, loginReq is
	/// not enqueued, and isReq is cleared here instead of by Update.
	/// </summary>
	public void LoginA()
	{
		string JSONData = "kwargs={\"str_playerid\":\"" + Config.DEVICE_ID + "\"}";
		string result = GetResponseData(JSONData, GAME_LOGIN, 9000);
		
		Debuger.Log(result);
		NetReq loginReq = new NetReq(NetReq.GAME_LOGIN);
		
		// Any parse or missing-key failure lands in the catch, which also clears isReq so later
		// starters are not blocked.
		try
		{
			JsonData obj = JsonMapper.ToObject(result);
			loginReq.iResult = (int)obj["result"];
			loginReq.iTime_Ge = (int)obj["jian_ge"];
			Debuger.Log("Login Result= " + loginReq.iResult);
			Debuger.LogError("result:" + loginReq.iResult + "jian_ge" + loginReq.iTime_Ge);
			isReq = false;
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}

	/// <summary>
	/// content is spliced verbatim into the JSON, so it must already be comma-separated key:value
	/// pairs.
	/// </summary>
	public void GetRobotIds(string content)
	{
		if(isReq)
		{
			return;
		}
		isReq = true;
		curContent = content;
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		processThread = new Thread(GetRobotIdsA);
		processThread.Start();
	}
	public void GetRobotIdsA()
	{
		// The device id goes unquoted under key "0", then content, e.g. content "1":5 gives
		// {"player_ids":{"0":<id>,"1":5}}.
		string JSONData = "kwargs={\"player_ids\":{\"0\":" + Config.DEVICE_ID + "," + curContent + "}}";
		Debuger.LogError(JSONData + curContent);
		string result = GetResponseData(JSONData, GET_ROBOT);
		// The reply (null when there was none) goes to the handler, which closes the wait dialog.
		NetReq robotReq = new NetReq(NetReq.ATHLETICS_INTO);
		robotReq.strRobotIds = result;
		netReqs.Enqueue(robotReq);
	}

	/// <summary>
	/// isReq is not set here; the worker sets it only after the result is queued.
	/// </summary>
	public void GetAthAward()
	{
		if(isReq)
		{
			return;
		}
		processThread = new Thread(GetAthAwardA);
		processThread.Start();
	}
	
	public void GetAthAwardA()
	{
		string JSONData =
			"kwargs={\"str_playerid\":\"" + Config.DEVICE_ID
				+ "\"}";
		
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		
		string result = GetResponseData(JSONData, GET_ATH_AWARD);
		Debuger.LogError(result);
		NetReq awardReq = new NetReq(NetReq.ATH_AWARD_GET);
		
		try
		{
			JsonData obj = JsonMapper.ToObject(result);
			awardReq.iResult = (int)obj["result"];
			awardReq.iAwardDownTime = (int)obj["lingjiang_time"];
			netReqs.Enqueue(awardReq);
			// Setting isReq after enqueuing is what lets Update pick the result up.
			isReq = true;
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}

	public void UpdateAthRank(int rank)
	{
		if(isReq)
		{
			return;
		}
		isReq = true;
		curRank = rank;
		processThread = new Thread(UpdateAthRankA);
		processThread.Start();
	}

	public void UpdateAthRankA()
	{
		// The rank is sent as a string keyed by the device id, e.g. rank 7 gives
		// {"player_ranks":{"<id>":"7"}}.
		string JSONData =
			"kwargs={\"player_ranks\":{\""+ Config.DEVICE_ID +
			"\":\"" + curRank
				+ "\"}}";
		
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		
		string result = GetResponseData(JSONData, ATH_RANK_UPDATE);
		Debuger.LogError(result);
		NetReq rankReq = new NetReq(NetReq.ATH_UPDATE_RANK);
		
		try
		{					
			// The reply is only logged; the request is queued whatever it holds, so the handler
			// still closes the wait dialog.
			netReqs.Enqueue(rankReq);
			isReq = true;
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}

	public void CheckedDailyLogin(bool isFirst)
	{
		if(isReq)
		{
			return;
		}
		isReq = true;
		// Sent as the quoted string "1" or "0".
		reset_flag = isFirst == true ? 1 : 0;
		processThread = new Thread(CheckedDailyLoginA);
		processThread.Start();
	}
	
	private void CheckedDailyLoginA()
	{
		string JSONData =
			"kwargs={\"playerid\":\"" + Config.DEVICE_ID
				+ "\",\"reset_flag\":\"" + reset_flag
				+ "\"}";
		
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		
		string result = GetResponseData(JSONData, VERIFY_AWARD_URL);
		
		NetReq verifyReq = new NetReq(NetReq.VERIFY_AWARD);

		try
		{
			// A null reply from GetResponseData becomes -3, which HandleChecked shows as a network
			// message; lingqu_times and has_get are read only on result 0.
			if(result == null)
			{
				verifyReq.iResult = -3;
			}
			else
			{
				JsonData obj = JsonMapper.ToObject(result);
				verifyReq.iResult = (int)obj["result"];			
				if (verifyReq.iResult == 0)
				{
					verifyReq.iTime = (int)obj["lingqu_times"];
					verifyReq.iGet = (int)obj["has_get"];
				}
			}

			netReqs.Enqueue(verifyReq);
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}
	
	private void HandleChecked(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait!=null)
		Wait.CallBack(2);
		AwardGUI ag = Control.guiManager.FindGUI(GUI_Enum.AwardGUI) as AwardGUI;
		// 0 and unlisted codes leave info empty, so no popup appears.
		switch(req.iResult)
		{
		case 0:
			break;
		case -2:
			info = "无法连接服务器，请重试";
			break;
		case -3:
			info = "无法连接服务器，请检查网络设置";
			break;
		}
	}

	public void GetLoginAward()
	{
		if(isReq)
		{
			return;
		}
		isReq = true;
		processThread = new Thread(GetLoginAwardA);
		processThread.Start();
	}

	string curContent;
	private void GetLoginAwardA()
	{
		string JSONData = "kwargs={\"playerid\":\"" + Config.DEVICE_ID + "\"}";
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		string result = GetResponseData(JSONData, LOGIN_AWARD_URL);
		NetReq awardReq = new NetReq(NetReq.GET_LOGIN_AWARD);

		try
		{
			// -4 marks no reply here, apart from the server's own codes; -3 (already claimed
			// today) still carries lingqu_times.
			if(result == null)
			{
			    awardReq.iResult = -4;
			}
			else
			{
			    JsonData obj = JsonMapper.ToObject(result);
			    awardReq.iResult = (int)obj["result"];
			    if (awardReq.iResult == 0 || awardReq.iResult == -3)
			    {
			        awardReq.iTime = (int)obj["lingqu_times"];
			    }
			}

			netReqs.Enqueue(awardReq);
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}

	private void HandleGetLoginAward(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait != null)
		{
			Wait.CallBack(2);
		}

		AwardGUI ag = Control.guiManager.FindGUI(GUI_Enum.AwardGUI) as AwardGUI;
		switch(req.iResult)
		{
		case 0:
			break;
		case -2:
			info = "无法连接服务器，请重试";
			break;
		case -3:
			info = "已经获取过当天奖励,请勿重复领取!";
			break;
		case -1:
			info = "客户端请求参数错误";
			break;
		case -4:
			info = "无法连接服务器，请检查网络设置";
			break;
		}
	}

	public void ExchangeSncode(string key)
	{
		if(isReq)
		{
			return;
		}
		// Opens the wait dialog on the calling thread before the worker starts.
		currKey = key;
		isReq = true;
		Control.guiManager.OpenGUI(new WaitForReqGUI(2, null));
		processThread = new Thread(ExchangeSncodeA);
		processThread.Start();
	}
	
	private void ExchangeSncodeA()
	{
		// LitJson encodes the code as a JSON string so quotes or backslashes in it keep the body
		// valid; null becomes an empty string. empty_bags is always sent as 20000.
		string JSONData = 
			"kwargs={\"sncode\":" + new JsonData(currKey ?? string.Empty).ToJson()
				+ ",\"playerid\":\"" + Config.DEVICE_ID
				+ "\",\"empty_bags\":\"" + 20000
				+ "\"}";
		
		string result = GetResponseData(JSONData, EXCHANGE_URL);

		NetReq exchangeReq = new NetReq(NetReq.EXCHANGE);
		// No reply is reported as -2 without parsing, which HandleExchange shows as a server
		// error.
		if(result == null)
		{
			exchangeReq.iResult = -2;
			netReqs.Enqueue(exchangeReq);
			return;
		}
		
		try
		{
			JsonData obj = JsonMapper.ToObject(result);
			exchangeReq.iResult = (int)obj["result"];
			exchangeReq.props = new Dictionary<int, int>();

			Debuger.Log("Exange Result= " + exchangeReq.iResult);
			if(exchangeReq.iResult == 0)
			{
				// jiang_lis maps item ids as string keys to counts; each entry has its own try, so
				// a bad key, a bad value or a duplicate parsed id (e.g. "01" and "1") is logged
				// and skipped without losing the rest.
				ICollection<string> keys = obj["jiang_lis"].Keys;
				foreach(string k in keys)
				{
					Debuger.LogError("key= " + k + "  value= " + obj["jiang_lis"][k]);
					try
					{
						exchangeReq.props.Add(int.Parse(k), (int)obj["jiang_lis"][k]);
					}
					catch(Exception e)
					{
						Debuger.LogError(e.ToString());
					}
				}
			}

			netReqs.Enqueue(exchangeReq);
		}
		catch(Exception e)
		{
			isReq = false;
			Debuger.LogError(e.ToString());
		}
	}
	
	private void HandleExchange(NetReq req, ref string info)
	{
		WaitForReqGUI Wait = Control.guiManager.FindGUI(GUI_Enum.WaitGUI) as WaitForReqGUI;
		if(Wait != null)
		{
			Wait.CallBack(2);
		}
		
		switch (req.iResult)
		{
		case 0:
			if (req.props != null && req.props.Count > 0)
			{
				Props[] itemProp = null;
				// itemProp is passed by ref and shared across the loop while each id and count is
				// granted.
				foreach (KeyValuePair<int, int> item in req.props)
				{
					PropsManager.HandleGetProps(ref itemProp, item.Key, item.Value, false, string.Empty, 1);
				}
			}
			break;
		case -1:
			info = "请求错误";
			break;
		case -2:
			info = "服务器错误";
			break;
		case -3:
			info = "该兑换码未激活或已被使用";
			break;
		case -4:
			info = "该兑换码已过期";
			break;
		case -5:
			info = "该类型兑换码使用次数已用完";
			break;
		case -6:
			info = "无效兑换码";
			break;
		case -7:
			info = "背包空闲位置不足!";
			break;
		}
	}

	/// <summary>
	/// Builds the body into the shared field st on this thread, then a new thread posts it with a
	/// 4000 ms timeout; a second call before that thread reads st replaces the first body.
	/// </summary>
	public void SendLog(LogType type, int time = 0, byte cost_type = 1,
	                    float cost_value = 1, string cost_content = "")
	{
		Log(type, time, cost_type, cost_value, cost_content);
		Thread threadSend = new Thread(new ThreadStart(SendLog));
		threadSend.Start();
	}
	
	public enum LogType : byte
	{
		ENull = 0,
		ERegister = 1,
		ELogin = 2,
		EExit = 3,
		EPay = 4
	}
	
	/// <summary>
	/// Decoded by Method_A.A_B on each Log call and mixed into the signature; the decoded values
	/// themselves are not sent.
	/// </summary>
	private string aTemp = "p42z4PiNOoELxOrxoDBwzIG8y+HFGGhJKHJaLTqVRJKQQiFSmNgFh60Bax8uogf2";
	private string bTemp = "+cRbdacZPbYPv6y5zJzjfKg2yNPXE7MWNzf7INx8GfdrDUmt0HSCnma1i3bZ2FrZ";
	private string cTemp = "0lEC9HxB1og8AKiZUbaKaV0GZVlZDjOoOSIyeZgerCoCJlYeJOtRwsQtSPdS0Nu62duEWxXHp92DUTGn5E/9sQ==";
	/// <summary>
	/// Signs each entry: a fresh GUID is the token, the extra field's name comes from MD5(type +
	/// guid + a), and its value hashes MD5(device id + guid + b) followed by c.
	/// </summary>
	private void Log(LogType type, int time = 0, byte cost_type = 1,
	                 float cost_value = 1, string cost_content = "")
	{
		string a = Method_A.A_B(aTemp);
		string b = Method_A.A_B(bTemp);
		string c = Method_A.A_B(cTemp);
		string guid = Guid.NewGuid().ToString();
		string key = Md5Hex(((byte)type) + guid + a);
		// Keeps characters 9 to 17 of the 32-character hex digest.
		key = key.Substring(9, 9);
		string profile = Md5Hex(Config.DEVICE_ID + guid + b) + c;
		// ToString("x") is lowercase hex without leading zeros, so the value is 1 to 8 characters.
		profile = MurmurHash(System.Text.Encoding.UTF8.GetBytes(profile), str_sign_seed).ToString("x");
		
		// Every value goes out as a JSON string, and the signed pair is the last field, whose name
		// changes with each entry.
		st = "kwargs={\"type\":" + "\"" + (byte)type
			+ "\",\"str_playerid\":" + "\"" + Config.DEVICE_ID
				+ "\",\"str_qudao\":" + "\"" + Config.CHANNEL_NO
				+ "\",\"shi_chang\":" + "\"" + time
				+ "\",\"xiaofei_type\":" + "\"" + cost_type
				+ "\",\"xiaofei_value\":" + "\"" + cost_value
				+ "\",\"str_des\":" + "\"" + cost_content
				+ "\",\"token\":" + "\"" + guid + "\""
				+ ",\"" + key + "\":\"" + profile + "\"}";
	}
	
	private string st = string.Empty;
	/// <summary>
	/// The reply is ignored; st is cleared once the post returns.
	/// </summary>
	private void SendLog()
	{
		GetResponseData(st, SEND_LOG_URL, 4000);
		st = string.Empty;
	}

	/// <summary>
	/// Lowercase hex of the MD5 of the UTF-8 bytes, always 32 characters.
	/// </summary>
	private static string Md5Hex(string content) 
	{
		string hex = string.Empty;
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(content));
		for(int i = 0; i < hash.Length; ++i) hex += hash[i].ToString("x2");
		return hex;
	}

	private static uint MurmurHash(byte[] key, uint seed)
	{
		return _Murmur2(key, seed);
	}

	/// <summary>
	/// 32-bit MurmurHash2: mixes little-endian 4-byte blocks, folds the 1 to 3 leftover bytes, then
	/// applies the final avalanche; uint arithmetic wraps mod 2^32. An empty key gives h = seed and
	/// only the final mix runs.
	/// </summary>
	private static uint _Murmur2(byte[] key, uint seed)
	{
		const uint kMurmurMul = 0x5BD1E995;
		
		uint len = (uint)key.Length;
		uint pos = 0;
		uint h = seed ^ len;
		while(len - pos >= 4)
		{
			uint k = (uint)(key[pos + 0] | (key[pos + 1] << 8) | (key[pos + 2] << 16) | (key[pos + 3] << 24));
			k *= kMurmurMul;
			k ^= k >> 24;
			k *= kMurmurMul;
			
			h *= kMurmurMul;
			h ^= k;
			
			pos += 4;
		}
		// Each case XORs every remaining byte itself, since C# switch cases cannot fall through.
		switch(len - pos)
		{
		case 3:
			h ^= (uint)(key[pos + 2] << 16);
			h ^= (uint)(key[pos + 1] << 8);
			h ^= (uint)(key[pos + 0] << 0);
			h *= kMurmurMul;
			break;
		case 2:
			h ^= (uint)(key[pos + 1] << 8);
			h ^= (uint)(key[pos + 0] << 0);
			h *= kMurmurMul;
			break;
		case 1:
			h ^= (uint)(key[pos + 0] << 0);
			h *= kMurmurMul;
			break;
		}
			
		h ^= h >> 13;
		h *= kMurmurMul;
		h ^= h >> 15;
			return h;
	}
	/// <summary>
	/// Posts the body form-urlencoded and returns the whole UTF-8 reply, or null if anything
	/// throws, including timeouts and error statuses from GetResponse; callers treat null as no
	/// connection.
	/// </summary>
	private string GetResponseData(string JSONData, string Url, int timeout = 9000)
	{
		string output = null;
		try
		{
			byte[] data = System.Text.Encoding.UTF8.GetBytes(JSONData);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
			request.Method = "POST";
			// Must be the UTF-8 byte count, not the string length, since non-ASCII characters take
			// several bytes.
			request.ContentLength = data.Length;
			request.ContentType = "application/x-www-form-urlencoded";
			Stream stream = request.GetRequestStream();
			
			if (stream != null)
			{
				stream.Write(data, 0, data.Length);
				
				request.Timeout = timeout;
				request.Headers.Set("Pragma", "no-cache");
				
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				Stream reader = response.GetResponseStream();
				Encoding encode = Encoding.UTF8;
				
				StreamReader readStream = new StreamReader(reader, encode);
				
				output = readStream.ReadToEnd();
				
				reader.Dispose();
				readStream.Dispose();
			}
		}
		catch(Exception e)
		{
			Debuger.LogError(e.ToString());
		}
		
		return output;
	}
}
