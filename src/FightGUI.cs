/*
 * Drives and draws the combat HUD shown inside a dungeon (fuben) using Unity's immediate-mode GUI.
 * The constructor calls Init, which loads the "FightGUI" layout into guiRes and maps its rect and
 * image indices onto skill slots, pet icons and the condition panel; everything after reads those
 * arrays. Update advances state from Time.deltaTime: it polls the five skill buttons, decays the
 * combo counter, runs the boss-warning timer, slides the condition panel, ticks skill cooldowns
 * and runs the fight timer. Draw paints the HUD from PlayerManager, PetManager and SceneManager
 * state. Every click goes through GUIEvent, which reads fields (clickSkill*, iClickIndex) that the
 * caller fills in just before raising the event.
 */
using UnityEngine;
using System;
using ComponentEngine;

public class FightGUI:MonoBehaviour
{
	/// <summary>
	/// Compared with Time.realtimeSinceStartup minus lastHitTime in FubenUpdate, so the combo
	/// survives pauses that stop deltaTime.
	/// </summary>
	const int BATTLE_INTER = 4;//战斗连击间隔
	GuiData gdata;
	GUIResource guiRes;
	
	string strGetSkill=string.Empty;
	/// <summary>
	/// Seconds left for the flashing boss warning. It is set through BossWarning and counted down
	/// in FubenUpdate, and -1 means no warning is showing.
	/// </summary>
	float fShowBossWarning = -1.0f;
	#region Condition
	/// <summary>
	/// Pixels per second that conditonBgRect.x moves between closeConditionX and showConditionX.
	/// </summary>
	const float SHOW_SPEED = 400.0f;
	/// <summary>
	/// Seconds the condition panel stays open after ResetConditionShow before it starts closing by
	/// itself.
	/// </summary>
	const float AUTO_HIDE_TIME = 4.0f;
	/// <summary>
	/// EShow and EClose are resting states. The two transition states are advanced in FubenUpdate
	/// until the background rect reaches its target x.
	/// </summary>
	enum ConditionShowState
	{
		EShow = 0,
		EClose = 1,
		ECloseToShow = 2,
		EShowToClose = 3,
	};
	/// <summary>
	/// Style for the invisible auto-fight toggle button; only its active background is set (guiRes
	/// image 5), so it shows only while pressed.
	/// </summary>
	GUIStyle vipStyle;
	
	#endregion
	Rect[] petIconRects;
	/// <summary>
	/// Pet slot clicked in DrawPartnerHP, read by the CHANGE_BATTLE_PET event, which ignores 0.
	/// </summary>
	int iClickIndex;
	//pet button
	int iCurrPetIndex;
	/// <summary>
	/// These three fields and strGetSkill are copied from the pressed quick-skill item in
	/// FubenUpdate just before GUIEvent(SKILL_ATTACK_PRESSED) reads them.
	/// </summary>
	int clickSkillState;//技能按键状态
	int clickSkillID;//技能ID
	int clickSkillType;//技能类型
	/// <summary>
	/// skill_buttons, skillButtonRects and skillMarks are parallel arrays of five; index i of each
	/// belongs to quick-skill slot i.
	/// </summary>
	Button[] skill_buttons;
	Rect[] skillButtonRects;
	SkillMark[] skillMarks;
	/// <summary>
	/// Built with 1.0f; its material overlays the icons of slots 1-4 while EnabeAttack is false.
	/// </summary>
	SkillMark enableAttackMark;
	#region Pet
	/// <summary>
	/// Progress is set every draw to the missing fraction of the first pet's HP.
	/// </summary>
	SkillMark petHpMark;
	#endregion
	Texture2D deathWarning;
	/// <summary>
	/// Set through IsDeathWarning; while true, Draw flashes deathWarning over the whole screen.
	/// </summary>
	bool isCloseToDeath=false;
	
	/// <summary>
	/// Incremented by LocalPlayerHitDelegate; reset there on -1, or in FubenUpdate after
	/// BATTLE_INTER seconds without a hit.
	/// </summary>
	int iBattleCount;
	float lastHitTime;
	
	BattleNumberMsg battleNumber;
	#region condition
	/// <summary>
	/// Countdown to the condition panel's auto-close; values &lt;= 0 mean none is pending.
	/// </summary>
	float fAutoHideCondition;
	float showConditionX;
	float closeConditionX;
	Rect conditonBgRect;
	ConditionShowState conditionState;
	/// <summary>
	/// With a time limit this holds the seconds remaining and counts down; without one it holds the
	/// elapsed seconds and counts up.
	/// </summary>
	float fFightTime = -1;
	#endregion
	/// <summary>
	/// A positive value is a time limit in seconds; any other value selects the counting-up timer.
	/// </summary>
	float fLimitTime = -1;
	/// <summary>
	/// When false, skill buttons are not polled and are drawn with a covering overlay.
	/// </summary>
	public bool EnabeAttack=true;
	public bool showAiAndPause =true;
	public int iShowTotalScroe;
	#region FontPlayerMsg
	Rect[] conditionIconRect;
	Rect[] conditionLabelRect;
	Rect[] petIconRect;
	#endregion
	
	public FightGUI ()
	{
		Init ();
	}
	
	public void Open(){
		gdata.isShow=true;
	}
	
	public void Close(){
		gdata.isShow=false;
	}
	
	/// <summary>
	/// Slot rects are not in index order: slot 0 uses rect 25, slot 1 rect 57, slot 2 rect 46, slot
	/// 3 rect 55 and slot 4 rect 45. Slots 1-4 share pressed image 46 and have no normal image,
	/// because their icons are drawn separately.
	/// </summary>
	public void Init (){
		gdata=new GuiData();
		gdata.isShow=false;
		gdata.x=0;
		gdata.y=0;
		gdata.width=Screen.width;
		gdata.height=Screen.height;
		gdata.id=GUIDef.GUI_FightGUI;
		guiRes = new GUIResource("FightGUI",true,0,0,true);
		
		skillButtonRects=new Rect[5];
		skillButtonRects[0] = guiRes.rects[25];
		skillButtonRects[4] = guiRes.rects[45];
		skillButtonRects[3] = guiRes.rects[55];
		skillButtonRects[2] = guiRes.rects[46];
		skillButtonRects[1] = guiRes.rects[57];
		
		Texture2D texSkill = (Texture2D)Resources.Load("UI/ui_jineng_up",typeof(Texture2D));
		Texture2D chargeTex = (Texture2D)Resources.Load("UI/ui_jineng_up",typeof(Texture2D));
		
		skill_buttons =new Button[5];
		skill_buttons[0]=new Button(Button.TYPE_NORMAL,guiRes.images[23],guiRes.images[24],true);
		skill_buttons[1]=new Button(Button.TYPE_NORMAL,null,guiRes.images[46],false);
		skill_buttons[2]=new Button(Button.TYPE_NORMAL,null,guiRes.images[46],false);
		skill_buttons[3]=new Button(Button.TYPE_NORMAL,null,guiRes.images[46],false);
		skill_buttons[4]=new Button(Button.TYPE_NORMAL,null,guiRes.images[46],false);
		
		texSkill = null;
		chargeTex = null;
		// Combo-count display, fed through ModifyValue and animated by Action each frame.
		battleNumber = new BattleNumberMsg(guiRes.rects[54],guiRes.rects[27],guiRes.images[27]);
		#region PetIcon
		petIconRects =new Rect[3];
		
		petIconRects[0] = guiRes.rects[50];
		petIconRects[1] = guiRes.rects[51];
		petIconRects[2] = guiRes.rects[52];
		#endregion
		
		deathWarning = (Texture2D)Resources.Load("UI/ui_fuben_jiaobao",typeof(Texture2D));
		
		// All five marks start at 0.0f; ResetSkillCold rebuilds them the same way.
		skillMarks = new SkillMark[5];
		for (int i=0; i<skillMarks.Length; i++)
		{
			skillMarks[i] = new SkillMark(0.0f,null);
		}
		
		enableAttackMark = new SkillMark (1.0f,null);
		#region Pet
		petHpMark = new SkillMark (10.0f,null);
		petHpMark.SetMode(1.0f);
		petHpMark.SetMarkColor(new UnityEngine.Color(1.0f,0.0f,0.0f,0.0f));
		#endregion
		#region Condition
		conditionIconRect = new Rect[3];
		conditionIconRect[0] = guiRes.rects[11];
		conditionIconRect[1] = guiRes.rects[12];
		conditionIconRect[2] = guiRes.rects[13];
		
		conditionLabelRect = new Rect[3];
		conditionLabelRect[0] = guiRes.rects[84];
		conditionLabelRect[1] = guiRes.rects[14];
		conditionLabelRect[2] = guiRes.rects[15];
		
		conditonBgRect = guiRes.rects[18];
		// The closed x comes from rect 8 and the shown x from rect 18. conditonBgRect also starts
		// as rect 18, so the panel begins fully shown.
		closeConditionX = guiRes.rects[8].x;
		showConditionX = guiRes.rects[18].x;
		#endregion
		#region Pet
		petIconRect = new Rect[3];
		petIconRect[0] = guiRes.rects[50];
		petIconRect[1] = guiRes.rects[51];
		petIconRect[2] = guiRes.rects[52];
		#endregion
		
		vipStyle = new GUIStyle();
		vipStyle.active.background = guiRes.images [5];
	}
	
	/// <summary>
	/// Runs from OnApplicationQuit; releases the death-warning texture, the skill buttons and the
	/// combo display.
	/// </summary>
	private void Free(){		
		Resources.UnloadAsset(deathWarning);
		gdata=null;
		skillButtonRects=null;
		for (int i=0; i<skill_buttons.Length; i++) {
			skill_buttons[i].Free();
			skill_buttons[i]=null;
		}
		
		Resources.UnloadAsset(deathWarning);
		deathWarning = null;
		if (battleNumber!=null)
			battleNumber.Free();
	}
	
	void OnApplicationQuit ()
	{
		Free ();
	}
	
	/// <summary>
	/// Does nothing unless Control.gameStatus is STATUS_GAMELOOP; the dungeon logic runs only while
	/// PlayerManager.IsInFuben.
	/// </summary>
	public void Update (){
		if (Control.gameStatus!=Control.STATUS_GAMELOOP) {
			return ;
		}
		
		Graphics.UpdateRotateAroundTime();
		if (PlayerManager.IsInFuben)
			FubenUpdate();
	}
	
	void FubenUpdate()
	{
		// Order matters: input, combo decay, boss warning and panel sliding run first. The pause
		// check then freezes cooldowns and the fight timer, and clearing the dungeon freezes only
		// the timer.
		if (EnabeAttack)
		{
			for (int index=0; index < skill_buttons.Length; index++) {
				// A press always marks the touch as used by the GUI, but the skill event fires
				// only when the slot is not cooling down.
				if (skill_buttons [index].Update (skillButtonRects [index])) {
					SceneManager.isTouchGUIButton = true;
					if(skillMarks[index] == null || !skillMarks[index].ColdDown)
					{
						clickSkillState = PlayerManager.CurrQuickSkillItems[index].iState;
						clickSkillID = PlayerManager.CurrQuickSkillItems[index].iBaseSkillID;
						clickSkillType = PlayerManager.CurrQuickSkillItems[index].iType;
						strGetSkill=PlayerManager.CurrQuickSkillItems[index].strGet;
						GUIEvent(GUIEventType.SKILL_ATTACK_PRESSED);
					}
				}
			}
		}
		
		// battle number 
		if (Time.realtimeSinceStartup - lastHitTime > BATTLE_INTER && iBattleCount > 0)
		{
			// Example: last hit at 10.0 s and now 14.5 s gives 4.5 > 4, so the combo drops to 0
			// and the display is told once, since the count is then no longer > 0.
			iBattleCount = 0;
			battleNumber.ModifyValue(iBattleCount);
		}
		battleNumber.Action();
		
		if (fShowBossWarning > 0.0f)
		{
			// On crossing zero the timer snaps to -1, so Draw stops the warning.
			fShowBossWarning -= Time.deltaTime;
			if (fShowBossWarning <= 0.0f)
				fShowBossWarning = -1.0f;
		}
		
		if (fAutoHideCondition>0.0f) 
		{
			fAutoHideCondition -= Time.deltaTime;
			// On expiry the panel starts closing from whatever state it is in; the countdown then
			// stays <= 0 until ResetConditionShow.
			if (fAutoHideCondition <= 0.0f)
				conditionState = ConditionShowState.EShowToClose;
		}
		switch (conditionState)
		{
			case ConditionShowState.EShowToClose:
				// At 60 fps a frame moves about 400 * 0.0167 ≈ 6.7 px. The rect is clamped to the
				// target so it never overshoots before the resting state is set.
				conditonBgRect.x -= Time.deltaTime*SHOW_SPEED;
				if (conditonBgRect.x <= closeConditionX)
				{
					conditonBgRect.x = closeConditionX;
					conditionState = ConditionShowState.EClose;
				}
				break;
			case ConditionShowState.ECloseToShow:
				conditonBgRect.x += Time.deltaTime*SHOW_SPEED;
				if (conditonBgRect.x >= showConditionX)
				{
					conditonBgRect.x = showConditionX;
					conditionState = ConditionShowState.EShow;
				}
				break;
		}
		
		if (Control.IsPause)
			return;
		
		// Skipped while Control.IsPause, so skill cooldowns do not progress during a pause.
		for (int i=0; i<skillMarks.Length; i++)
		{
			if (skillMarks[i] != null)
				skillMarks[i].Update();
		}
		
		if (SceneManager.hadFinishFuben)//已通关
			return;

		if (fLimitTime > 0.0f)
		{
			if (fFightTime > 0.0f)
			{
				fFightTime -= Time.deltaTime;
				// Reports elapsed time, not remaining time: a limit of 60 with 45 s left sends 15
				// to the EInTime condition. Reaching zero opens the completion GUI with false.
				Control.sceneManager.CheckCondition(EConditionType.EInTime,new double[]{fLimitTime - fFightTime});
				if (fFightTime <= 0.0f)
					ChooseFubenGUI.OpenCompleteFubenGUI (false);
			}
		}
		else
		{
			// Unlimited mode reports the running elapsed time directly.
			fFightTime += Time.deltaTime;
			Control.sceneManager.CheckCondition(EConditionType.EInTime,new double[]{fFightTime});
		}
	}
	
	/// <summary>
	/// Values &lt;= 0 leave the warning hidden.
	/// </summary>
	public float BossWarning
	{
		set {
			fShowBossWarning = value;
		}
	}
	
	/// <summary>
	/// Primes fFightTime to the full limit (or 0 for counting up) and reopens the condition panel,
	/// so it is set when a fight starts.
	/// </summary>
	public float LimitTime
	{
		set { 
			fLimitTime = value;
			if (fLimitTime > 0.0f)
				fFightTime = fLimitTime;
			else
				fFightTime = 0.0f;

			ResetConditionShow();
		}
	}
	
	/// <summary>
	/// Snaps the panel open and restarts the AUTO_HIDE_TIME countdown.
	/// </summary>
	void ResetConditionShow()
	{
		conditionState = ConditionShowState.EShow;
		conditonBgRect.x = showConditionX;
		fAutoHideCondition = AUTO_HIDE_TIME;
	}
	
	/// <summary>
	/// Draws only while shown and inside a dungeon. Later calls paint over earlier ones, so the
	/// warnings and combo number sit above the bars.
	/// </summary>
	public void Draw(){
		if(!gdata.isShow){
			return;
		}
		
		if(!PlayerManager.IsInFuben)
		{
			return;
		}
		DrawPlayerHPMP(PlayerManager.playerFightAttr);
		DrawSkillAndOperateButton(PlayerManager.CurrQuickSkillItems);
		if (PetManager.hadBattlePet)
			DrawPartnerHP(PetManager.pets);
		DrawFubenCondition(Control.sceneManager.CurrCondition);
		DrawBossHp(SceneManager.sceneCore.NearestBoss);
		
		//Boss Warning
		if (fShowBossWarning > 0.0f)
		{
			Color c = GUI.color;
			// Alpha follows cos(realtime * 10), one cycle about every 0.63 s; GUI.color is
			// restored so later draws are not tinted.
			GUI.color = new Color(1.0f,1.0f,1.0f,Mathf.Cos(Time.realtimeSinceStartup*10.0f));
			GUI.DrawTexture(guiRes.rects[30],guiRes.images[30]);
			GUI.color = c;
		}
		
		// Visible for 300 ms of every 1000 ms of system time.
		if (isCloseToDeath && deathWarning != null && Utils.GetSystemMillisecond()%1000 < 300) {
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),deathWarning);
		}
		
		if (battleNumber!=null)
			battleNumber.Draw();
		GUI.DrawTexture(guiRes.rects[58],guiRes.images[58]);
		
		GUI.Label(guiRes.rects[59],String.Format("波数{0}/{1}",SceneManager.sceneCore.iCurrPartition,SceneManager.sceneCore.iEndPartition),CommonText.str16middleStyles[11]);
		
		// Shows remaining or elapsed seconds, depending on LimitTime.
		GUI.Label(guiRes.rects[10],Utils.GetTimeFormat(fFightTime,1),CommonText.str16rightStyles[5]);
		
		if(showAiAndPause)
		{

			// Under AI control, image 47 is drawn and the button ends auto-fight. Otherwise image
			// 49 is drawn, shaking when the record cannot auto-fight, and the button asks to start
			// it.
			if(PlayerManager.playerState!=null)
			{
				if(PlayerManager.playerState.IsAiControl)
				{
					GUI.DrawTexture(guiRes.rects[47],guiRes.images[47]);
					if(GUI.Button(guiRes.rects[5],string.Empty,vipStyle))
					{
						GUIEvent(GUIEventType.END_AUTO);
					}
				}
				else
				{
					if(PlayerManager.currRecord.canAutoFight)
					{
						GUI.DrawTexture(guiRes.rects[49],guiRes.images[49]);
					}
					else
					{
						Graphics.DrawShockTexture(guiRes.rects[49],guiRes.images[49],1.5f,10.0f);
					}
					
					if(GUI.Button(guiRes.rects[5],string.Empty,vipStyle))
					{
						GUIEvent(GUIEventType.OPEN_AUTO);
					}
				}
			}
			if(GUI.Button(guiRes.rects[22],string.Empty,CommonStyle.pauseBtnStyle))
		    {
			    GUIEvent(GUIEventType.PAUSE);
				return ;
		    }
		}
		
	}
		
	/// <summary>
	/// A value of -1 resets the combo; any other value counts one hit and stamps realtime. For
	/// example, hit, hit, hit, -1 reports 1, 2, 3, 0 to the EBattleNumber condition.
	/// </summary>
	public void LocalPlayerHitDelegate(int value)
	{
		if (value != -1)
		{
			iBattleCount++;
			lastHitTime = Time.realtimeSinceStartup;
		}
		else
			iBattleCount = 0;
		
		Control.sceneManager.CheckCondition(EConditionType.EBattleNumber,new double[]{iBattleCount});
		
		battleNumber.ModifyValue(iBattleCount);
	}
	
	public GuiData GetGUIData (){
		return gdata;
	}
	
	public int CurrentClickButton(){
		// Returns PAUSE whatever has been clicked.
		return GUIEventType.PAUSE;
	}
	
	/// <summary>
	/// Gates run in order: filterEvent (-1 accepts every event), any other open GUI, then the guide
	/// manager. The click sound plays before the guide check, so an event blocked there still
	/// sounds; skill presses never sound.
	/// </summary>
	public void GUIEvent(int eventType){
		if(gdata.filterEvent!=-1 && gdata.filterEvent != eventType){
			return ;
		}
		
		if(Control.guiManager.IsHaveOpenGUI())
		{
			return;
		}
		//---------------play sound-------------------
		if(eventType != GUIEventType.SKILL_ATTACK_PRESSED)
		{
			Control.audioManager.PlaySound("ui/anjian",0,0);
		}
		
		if(!Control.myGuideManager.CanTriggerUiEvent())
		{
			return;
		}
		
		SceneManager.isTouchGUIButton = true;
		
		switch (eventType) {
		case GUIEventType.QUIT:
			DeviceInterface.ExitSDK();
			break;
		case GUIEventType.PAUSE:
			Control.guiManager.OpenGUI(new PauseGUI());
			break;
		case GUIEventType.CONDITION:
			// Clicks during a slide are ignored; only the resting states toggle.
			if (conditionState == ConditionShowState.EShow)
				conditionState = ConditionShowState.EShowToClose;
			else if (conditionState == ConditionShowState.EClose)
				conditionState = ConditionShowState.ECloseToShow;
			break;
		case GUIEventType.SKILL_ATTACK_PRESSED:
			// Needs a positive skill ID. State 0 opens a tip showing strGetSkill, a negative state
			// does nothing, and a positive state sends the ID and type to the scene as attack
			// input.
			if (clickSkillID>0) 
			{
				if (clickSkillState==0) {
					Control.guiManager.OpenGUI(new TipsInfoGUI(2,strGetSkill,false,null));
				}else if (clickSkillState<0) {
            		   return;
         		} else {
					SceneManager.sceneCore.ReceiveAttackInput(clickSkillID,clickSkillType);
				}
			}
			break;
		case GUIEventType.VIP:
			break;
		case GUIEventType.OPEN_AUTO:
			// Starts AI control with 200.0f when the record allows it; otherwise opens the VIP
			// gift GUI.
			if(PlayerManager.currRecord.canAutoFight)
			{
				PlayerManager.playerState.StartAiControl(200.0f,null);
			}
			else
			{
				Control.guiManager.OpenGUI(new GiftGUI("战斗界面",StoreManager.VIP_GIFT,false,null,null));
			}
			break;
        case GUIEventType.CHANGE_BATTLE_PET:
            if (iClickIndex == 0)
                return;
            PetManager.ChangeCurrBattlePet(iClickIndex);
            break;
		case GUIEventType.END_AUTO:
			PlayerManager.playerState.EndAiControl();
			break;
		}
		
	}
	
	private void TurnToStore()
	{
		Control.guiManager.OpenGUI(new StoreGUI(EStoreType.EGift));
	}
	
	public void SetFoucs(bool ok){
		gdata.isFocus=ok;
	}
	
	#region Draw private function
	
	/// <summary>
	/// The HP fill is clipped, not stretched. The group width is rect 2 width times the HP ratio
	/// and the texture keeps full width, so a 300 px bar at 750/1000 HP shows its left 225 px.
	/// </summary>
	void DrawPlayerHPMP(CombatPartComponent player)
	{
		if (player == null)
			return;
		
		GUI.DrawTexture(guiRes.rects[1],guiRes.images[1]);//Hp底框
		GUI.DrawTexture(guiRes.rects[3],guiRes.images[3]);//Mp底框
		
		GUI.BeginGroup (new Rect(guiRes.rects[2].x, guiRes.rects[2].y,guiRes.rects[2].width * ((float)player.iCurrHp / (float)player.iMaxHp),guiRes.rects[2].height));
		GUI.DrawTexture(new Rect (0, 0, guiRes.rects[2].width,guiRes.rects[2].height),guiRes.images[2]);//血量
		GUI.EndGroup ();
		GUI.DrawTexture (guiRes.rects[66],guiRes.images[66]);
		GUI.Label(guiRes.rects[4],iShowTotalScroe.ToString(),CommonText.str20leftStyles[0]);//分数
		
		// An invisible button over rect 66 raises VIP, which GUIEvent dispatches to an empty case
		// after its sound and touch flag.
		if(GUI.Button(guiRes.rects[66],string.Empty,GUIStyle.none))
		{
			GUIEvent(GUIEventType.VIP);
			return ;
		}
	}
	
	/// <summary>
	/// Bars empty toward the right edge. Example: a 400 px bar at 25% gives currWidth 100 and x =
	/// left + 300, and the texture is drawn at -300 inside the group so its right quarter stays
	/// visible.
	/// </summary>
	void DrawBossHp(DomeUnitCore boss)
	{
		if (boss == null || boss.CombatPart == null)
			return;
		
		GUI.DrawTexture(guiRes.rects[35],guiRes.images[35]);
			
		float currWidth = guiRes.rects[36].width * ((float)boss.CombatPart.iCurrHp/(float)boss.CombatPart.iMaxHp);
		float x = guiRes.rects[36].x + guiRes.rects[36].width-currWidth;
		
		GUI.BeginGroup (new Rect(x, guiRes.rects[36].y, currWidth, guiRes.rects[36].height));
		GUI.DrawTexture(new Rect (-guiRes.rects[36].width+currWidth, 0, guiRes.rects[36].width, guiRes.rects[36].height),guiRes.images[36]);//anchor is bottom right ,so split x;
		GUI.EndGroup ();
					
		// The armor bar is drawn only for bosses with a positive maximum armor.
		if (boss.CombatPart.iMaxArmor > 0)
		{
			currWidth = guiRes.rects[37].width * ((float)boss.CombatPart.iCurrArmor/(float)boss.CombatPart.iMaxArmor);
			x = guiRes.rects[37].x + guiRes.rects[37].width-currWidth;
			
			GUI.BeginGroup (new Rect(x, guiRes.rects[37].y, currWidth, guiRes.rects[37].height));
			GUI.DrawTexture(new Rect (-guiRes.rects[37].width+currWidth, 0, guiRes.rects[37].width, guiRes.rects[37].height),guiRes.images[37]);//anchor is bottom right ,so split x;
			GUI.EndGroup ();
		}
	}
	
	/// <summary>
	/// Frames and the three icon slots are drawn first. Each pet's icon is a button that records
	/// its index, and dead or unit-less pets are drawn gray. Only pet 0 gets an HP bar, masked
	/// through petHpMark: 80/100 HP gives progress 0.2.
	/// </summary>
	void DrawPartnerHP(System.Collections.Generic.List<BattlePet> pets)
	{
		if (pets == null || pets.Count < 1)
			return;
		
		GUI.DrawTexture(guiRes.rects[40],guiRes.images[40]);
		GUI.DrawTexture (guiRes.rects[50], guiRes.images[50]);
		GUI.DrawTexture(guiRes.rects[41],guiRes.images[41]);
		GUI.DrawTexture (guiRes.rects[51], guiRes.images[50]);//lock head
		GUI.DrawTexture (guiRes.rects[52], guiRes.images[50]);
		
		for( int petI =0; petI < pets.Count; ++ petI)
		{
			if (GUI.Button (petIconRects [petI], string.Empty, GUIStyle.none)) {
				iClickIndex=petI;
				GUIEvent(GUIEventType.CHANGE_BATTLE_PET);
			}
			if (pets[petI].unitCore==null || pets[petI].isDead){
				Graphics.DrawGrayTexture(petIconRect[petI],pets[petI].texPhoto);
			}else {
				GUI.DrawTexture(petIconRect[petI],pets[petI].texPhoto);
			}
			if (petI==0 && pets[0].combatPart != null)
			{
				petHpMark.SetProgress(1.0f-(float)pets[petI].combatPart.iCurrHp/(float)pets[petI].combatPart.iMaxHp);
				GUI.DrawTexture(guiRes.rects[43],guiRes.images[43]);
				UnityEngine.Graphics.DrawTexture(guiRes.rects[42],guiRes.images[42],petHpMark.MarkMaterial);
			}
		}
	}
	
	/// <summary>
	/// The time-limit banner shows whenever a limit is set, even without conditions. At most three
	/// conditions are drawn, one per icon rect, with image 11 when done and 12 when not. Labels and
	/// the tab image 7 appear only in EShow, and the toggle button at rect 60 exists only in the
	/// resting states.
	/// </summary>
	void DrawFubenCondition(BaseCondition[] conditons)
	{
		if (fLimitTime > 0)
		{
			GUI.DrawTexture(guiRes.rects[9] , guiRes.images[9]);
			GUI.DrawTexture(guiRes.rects[28],guiRes.images[28]);
			GUI.Label(guiRes.rects[19], String.Format("{0}秒内未通关",fLimitTime), CommonText.str16leftStyles[7]);
		}
		if (conditons == null)
			return;
		
		switch (conditionState)
		{
			case ConditionShowState.EShow:
			{
				GUI.DrawTexture(guiRes.rects[7],guiRes.images[7]);
				GUI.DrawTexture(conditonBgRect,guiRes.images[18]);
				for (int i=0; i<conditons.Length; i++)
				{
					if (i >= conditionIconRect.Length)
						break;
					
					if (conditons[i].IsDone)
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[11]);
					else
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[12]);
					

					GUI.Label(conditionLabelRect[i],string.Format("{0} {1}",conditons[i].strComplete,conditons[i].strProgress),CommonText.str16leftStyles[5]);
				}
				if (GUI.Button(guiRes.rects[60],string.Empty,GUIStyle.none))
				{
					GUIEvent(GUIEventType.CONDITION);
					return;
				}
				break;
			}
			case ConditionShowState.EClose:
			{
				GUI.DrawTexture(guiRes.rects[60],guiRes.images[60]);
				GUI.DrawTexture(conditonBgRect,guiRes.images[18]);
				for (int i=0; i<conditons.Length; i++)
				{
					if (i >= conditionIconRect.Length)
						break;
					
					if (conditons[i].IsDone)
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[11]);
					else
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[12]);
				}
				if (GUI.Button(guiRes.rects[60],string.Empty,GUIStyle.none))
				{
					GUIEvent(GUIEventType.CONDITION);
					return;
				}
				break;
			}
			case ConditionShowState.ECloseToShow:
			case ConditionShowState.EShowToClose:
			{
				GUI.DrawTexture(conditonBgRect,guiRes.images[18]);
				for (int i=0; i<conditons.Length; i++)
				{
					if (i >= conditionIconRect.Length)
						break;
					
					if (conditons[i].IsDone)
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[11]);
					else
						GUI.DrawTexture(conditionIconRect[i],guiRes.images[12]);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// With attacks disabled, all five slots are drawn regardless of iState, and slots 1-4 are
	/// covered by enableAttackMark's material. Otherwise a slot is drawn only when its iState &gt;=
	/// 0: a background, the button, then the colored icon, or the gray icon through the cooldown
	/// mark's material while it cools.
	/// </summary>
	void DrawSkillAndOperateButton(SkillItem[] quickSkillItems)
	{
			//--------------lock technique------------
			if (!EnabeAttack) 
				{
				skill_buttons [0].Draw (skillButtonRects [0], string.Empty);
				if (skillMarks [0].ColdDown)
						UnityEngine.Graphics.DrawTexture (skillButtonRects [0], guiRes.images [23], skillMarks [0].MarkMaterial);

				for (int i = 1; i < skillButtonRects.Length; i++) {
						skill_buttons [i].Draw (skillButtonRects [i], string.Empty);
						if (quickSkillItems [i].texPicture != null)
								UnityEngine.Graphics.DrawTexture (skillButtonRects [i], quickSkillItems [i].texPicture, enableAttackMark.MarkMaterial);
				}
				return;
			}
			//-------------------------------
			if (quickSkillItems [0].iState>=0) {
				skill_buttons [0].Draw (skillButtonRects [0], string.Empty);
				if (skillMarks[0].ColdDown)
					UnityEngine.Graphics.DrawTexture(skillButtonRects[0],guiRes.images[23],skillMarks[0].MarkMaterial);
			}
			
					for (int i=1; i<skillButtonRects.Length; i++)
					{
						if (i>=quickSkillItems.Length)
							break;
			
						if (quickSkillItems[i].iState>=0)
						{
					GUI.DrawTexture(skillButtonRects[i],guiRes.images[45]);
							skill_buttons[i].Draw(skillButtonRects[i],string.Empty);
							
							if ((skillMarks[i] == null || !skillMarks[i].ColdDown))
							{
								if (quickSkillItems[i].texPicture != null)
									GUI.DrawTexture(skillButtonRects[i],quickSkillItems[i].texPicture);
							}
							else
							{
								if (quickSkillItems[i].texPicture != null)
									UnityEngine.Graphics.DrawTexture(skillButtonRects[i],quickSkillItems[i].grayTexPicture,skillMarks[i].MarkMaterial);
							}
						}
					}
	}
	
	public bool IsDeathWarning
	{
		set {
			this.isCloseToDeath = value;
		}
	}
	
	/// <summary>
	/// Replaces every mark with a fresh one, which clears any running cooldown.
	/// </summary>
	public void ResetSkillCold()
	{
		for (int i=0; i<skillMarks.Length; i++)
		{
			skillMarks[i] = new SkillMark(0.0f,null);
		}	
	}
	
	/// <summary>
	/// Indices 1-4 return their own slot; 0, negative or too-large indices fall back to slot 0.
	/// </summary>
	public Rect GetSkillRect(int index)
	{
		if (index > 0 && index < skillButtonRects.Length)
			return skillButtonRects[index];
		
		return skillButtonRects[0];
	}
	
	/// <summary>
	/// Copies cooldown state into the items up to the shorter of the two arrays, skipping null
	/// items. A slot that is not cooling gets -1 for both progress and time.
	/// </summary>
	public void GetSkillSurColdTime(ref SkillItem[] items)
	{
		if (items == null)
			return;
		
		for (int i=0; i<skillMarks.Length; i++)
		{
			if (i >= items.Length)
				break;
			if (items[i] == null)
				continue;
			
			if (skillMarks[i] == null || !skillMarks[i].ColdDown)
			{
				items[i].fProgress = -1.0f;
				items[i].fColdTime = -1.0f;
			}
			else
			{
				items[i].fProgress = skillMarks[i].fColdDownProgress;
				items[i].fColdTime = skillMarks[i].fDuration;
			}
		}
	}
	
	public void ResetSkillColdTime(SkillItem[] quick)
	{
		if (quick == null)
			return;
		if (SceneManager.sceneCore != null)
			return;
		
		for (int i=0; i<quick.Length; i++)
		{
			if (i >= skillMarks.Length)
				break;
			if (quick[i] == null || quick[i].fColdTime <= 0.0f)
				continue;
		}
	}
	
	/// <summary>
	/// Ignores non-positive times and out-of-range indices, even when type is not 0. Type 0 starts
	/// a cooldown of time seconds; any other type calls EnforceCold, passing true only for -1.
	/// </summary>
	public void ColdSkill(int index,float time,int type=0)
	{
		if (time <= 0)
			return;
		if (skillMarks.Length > index && index >= 0)
		{
			if (type == 0)
				skillMarks[index].SetColdTime(time);
			else
				skillMarks[index].EnforceCold(type == -1);
		}
	}
	#endregion
}
