/*
 * Draws the overhead information for one unit with Unity's immediate-mode GUI: the name, VIP icon,
 * camp duty, guild row, titles, pet master line, a health bar, floating prompt messages and a chat
 * bubble. Init creates a child object at head height whose world position anchors all of these.
 * Init must run before Updated. Updated refreshes visibility from the camera and distance,
 * recomputes every rectangle, advances the prompts and the bubble, and samples health. OnGUI then
 * calls Draw, which only paints the rectangles that Updated has already computed. One shared
 * GUIStyle serves every label, so each font size change is set back to Size20 after use.
 */
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 头顶文字显示Component
	/// </summary>
	public sealed class DrawComponent : DomeComponent, DomeSceneUpdateEvent,
		DomeSceneRenderUIEvent
	{
		#region 内型定义

		/// <summary>
		/// One title row above the name. It shows a strip of icons side by side when any icon
		/// loaded, and otherwise its text. tex and strIcon are parallel arrays filled by
		/// ModifyTitleInfo. rect is sized there and then positioned every frame by ModifyNameRect.
		/// </summary>
		public class Title
		{
			public Rect rect;
			public string strName;
			public Texture2D [] tex;
			public string []strIcon;

			public Title() { }

			/// <summary>
			/// Releases each loaded icon through Resource.FreeIcon, using its name, and clears the
			/// slot. A second call therefore frees nothing, and slots that never loaded are
			/// skipped.
			/// </summary>
			public void Free()
			{
				if (tex != null)
				{
					for (int i = 0; i < tex.Length; i++)
					{
						if (tex[i] != null)
						{
							tex[i] = null;
							Resource.FreeIcon(strIcon[i]);
						}
					}
				}
			}

			/// <summary>
			/// Icons are laid out left to right inside a group at rect, each using its own scaled
			/// width and rect's height. Null slots take no space: icons 40 and 20 wide at scale 1
			/// fill x 0..60. When tex is null or empty, the name is drawn as shadowed text instead.
			/// </summary>
			public void Draw(Color color, GUIStyle style)
			{
				if (tex != null && tex.Length > 0)
				{
					GUI.BeginGroup(rect);
					Rect r = new Rect(0, 0, 0, rect.height);
					for (int i = 0; i < tex.Length; i++)
					{
						if (tex[i] == null) continue;
						r.width = tex[i].width * Utils.imageScaleX;
						GUI.DrawTexture(r, tex[i]);
						r.x += r.width;
					}
					GUI.EndGroup();
				}
				else
				{
					DrawLabel(strName, rect, color, style);
				}
			}
		}

		#endregion

		#region 变量定义

		/// <summary>
		/// Serves both as the default bubble duration in UpdateMonsterChat and as the minimum
		/// vertical gap between consecutive prompts in CalculateMsgInitPos.
		/// </summary>
		private const float PROMPT_INTERVAL = 3f;
		private GUIStyle myNameStyle;					//用来画人物名字的样式
		/// <summary>
		/// Size of promptToShow. AddPromptMsg drops a message when all slots are taken.
		/// </summary>
		private static int MAX_PROMPT = 5;				//连击说话提示最大数量

		/// <summary>
		/// Child of the unit's transform, created by Init. Its world position is projected every
		/// frame, and while it is null Updated returns at once.
		/// </summary>
		private GameObject headCube;					//头部用来定位

		private bool isHeadVisibleToCamera = false;

		private Color myNameColor = Color.cyan;
		//帮会名字颜色
		private Color guildNameColor = Color.cyan;

		//称号颜色
		private Color titleNameColor = Color.cyan;

		//职业阵营颜色
		private Color campNameColor = Color.cyan;

		//宠物头衔颜色
		private Color petTitleColor = Color.cyan;

		//职业军衔
		private string strCampDuty;

		//玩家阵容
		private byte bProfessionCamp = 0;
		//是否是自己的盟友
		private bool isFriendToLocalPlayer = false;

		//血条信息
		private Rect myNameRect;
		private Rect myCampDutyRect;
		/// <summary>
		/// Fixed 27 by 31 size, with both axes scaled by imageScaleX. Only x and y are changed
		/// later.
		/// </summary>
		private Rect rectCampIcon = new Rect(0, 0, 27 * Utils.imageScaleX, 31 * Utils.imageScaleX);
		/// <summary>
		/// Horizontal center of the name block, recomputed in ModifyNameRect. The duty, guild,
		/// title, master and health bar rectangles all center on it.
		/// </summary>
		private float fCenterX = 0f;						//文字对齐辅助量
		private string strName;					//玩家名字
		private Rect myHpRectBg;						//血条背景
		private Rect myHpRect;							//血条
		/// <summary>
		/// Squared distance taken from SqrDisWithLocalPlayer, so every limit it is compared with is
		/// squared as well.
		/// </summary>
		private float fDistWithLocalPlayer = 0;			//离当前玩家的距离
		/// <summary>
		/// Health fraction clamped to 0..1. It sets how much of the fill width DrawHpRect shows.
		/// </summary>
		private float fHp = 0f;							//血条显示
		private bool isOnlyShowName = false;			//是否只是显示名字
		private bool isShowName = true;					//是否显示名字
		private bool isShowHp = true;					//是否显示血条		
		//飘字信息内存
		private PromptMsg[] promptToShow;
		/// <summary>
		/// Slot of the most recently placed non-combat prompt, or -1. The next prompt is spaced
		/// against this one.
		/// </summary>
		private int iLastPromptIndex = -1;

		private MsgBubble msgBubble;					//聊天气泡

		private EUnitType unitType;						//物件类型

		private Texture2D vipTex;					//Vip Tex

		private Texture2D guildTex;					//名字前面显示的图标
		private string strGuildTex;					//工会图标名字
		private string strGuildName;					//工会名		
		private Rect myGuildTexRect;					//图标显示
		private Rect myGuildNameRect;					//名字显示
		private Rect vipRect;							//Vip的位置

		//宠物的主人
		private string strMyMaster = null;
		private Rect myMasterNameRect;

		/// <summary>
		/// Stored in reverse input order, so titles[0] is stacked lowest, nearest the name, and the
		/// first input title ends up on top.
		/// </summary>
		private Title[] titles = null;


		private bool isDeath = false;						// 死亡不显示名称，血条等
		private float fControllerHeight = 0f;				// 控制器高度
		#endregion

		#region 接口定义

		/// <summary>
		/// Registers itself with DomeComponentMeta on construction. Deactivated unregisters it.
		/// </summary>
		public DrawComponent()
		{
			myNameStyle = new GUIStyle();
			myNameStyle.font = CommonFont.commonFont;
			myNameStyle.fontSize = CommonFont.Size20;
			myNameStyle.normal.textColor = Color.black;
			DomeComponentMeta.RegistryObject(this);
		}

		/// <summary>
		/// Returns the guild icon and all title icons taken through Resource.GetIcon, then
		/// unregisters.
		/// </summary>
		public override void Deactivated()
		{
			base.Deactivated();

			if (guildTex != null)
			{
				Resource.FreeIcon(strGuildTex);
			}

			if (titles != null)
			{
				foreach (Title t in titles)
				{
					t.Free();
				}
			}

			DomeComponentMeta.UnRegistryObject(this);
		}

		/// <summary>
		/// Copies display settings from the unit. With no unit or transform it returns before
		/// headCube exists, which keeps Updated inactive.
		/// </summary>
		public void Init(DomeUnitCore unit)
		{
			if (unit == null || unit.Transform == null)
			{
				isHeadVisibleToCamera = false;
				return;
			}

			// Uses height 2 when there is no controller. The anchor is then offset by -0.8 on a
			// mount, +0.8 with wings, or +0.2 otherwise: controller height 1.8 on a mount puts it
			// at 1.0.
			fControllerHeight = unit.Controller != null ? unit.Controller.height : 2.0f;

			strName = unit.strName;
			headCube = new GameObject();
			headCube.name = "HeadCube";
			headCube.transform.parent = unit.Transform;
			headCube.transform.localPosition = new Vector3(0, fControllerHeight, 0);

			isOnlyShowName = unit.isOnlyShowName;
			petTitleColor = unit.petTitleColor;
			myNameColor = unit.myNameColor;
			guildNameColor = unit.guildNameColor;
			titleNameColor = unit.titleNameColor;
			campNameColor = unit.campNameColor;
			bProfessionCamp = unit.bProfessionCamp;
			strCampDuty = unit.strCampDuty;
			isShowName = unit.isShowName;
			isShowHp = unit.isShowHp;

			// A unit counts as a friend when there is no local player. Otherwise it is a friend
			// only if its bCamp matches, and this choice selects the fill texture in DrawHpRect.
			isFriendToLocalPlayer = true;
			if (DomeSceneCore.Instance.LocalPlayerUnit != null)
			{
				isFriendToLocalPlayer = unit.bCamp == DomeSceneCore.Instance.LocalPlayerUnit.bCamp;
			}

			if (unit.HasMount)
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight - 0.8f, 0);
			}
			else if (unit.HasWing)
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight + 0.8f, 0);
			}
			else
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight + 0.2f, 0);
			}

			unitType = unit.uType;
			// 非玩家和BOSS怪物头顶不出现血条
			if (unitType == EUnitType.EMonster && unit.iSmallType >= (int)EMonsterType.EBOSS)
			{
				isShowHp = false;
			}

			// Must be allocated before Updated, AddPromptMsg or Draw index the slots.
			promptToShow = new PromptMsg[MAX_PROMPT];

			ModifyVipLevel(unit.bVipLevel);

			ModifyGuildInfo(unit.strGuildName, unit.strGuildDuty, unit.strGuildFlagIcon);

			ModifyTitleInfo(unit.strTitleName, unit.strTitleIcon);

			myHpRectBg = new Rect();
			myHpRect = new Rect();

			// Bar sizes come from the textures: index 0 is the background and index 1 the fill.
			// The index 1 size is also used when DrawHpRect draws index 2 for friends.
			if (CommonTexture2.militaryHpTexture[0] != null)
			{
				myHpRectBg.width = CommonTexture2.militaryHpTexture[0].width * Utils.imageScaleX;
				myHpRectBg.height = CommonTexture2.militaryHpTexture[0].height * Utils.imageScaleY;

				myHpRect.width = CommonTexture2.militaryHpTexture[1].width * Utils.imageScaleX;
				myHpRect.height = CommonTexture2.militaryHpTexture[1].height * Utils.imageScaleY;
			}
		}

		// 乘上或者下马
		public void SetMount(bool up)
		{
			// All offsets are relative to the fControllerHeight stored by Init. When dismounting,
			// the wing height is used if Entity.Wing exists.
			if (up)
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight - 0.8f, 0);
			}
			else
			{
				if (Entity.Wing != null)
				{
					SetWing(true);
				}
				else
				{
					headCube.transform.localPosition = new Vector3(0, fControllerHeight + 0.2f, 0);
				}
			}
		}

		public void SetWing(bool up)
		{
			if (up)
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight + 0.8f, 0);
			}
			else
			{
				headCube.transform.localPosition = new Vector3(0, fControllerHeight + 0.2f, 0);
			}
		}

		public void ModifyName(string name)
		{
			strName = name;
		}

		public void ModifyMasterName(string name)
		{
			// Ignores empty names and non-pet units. isNormalPet chooses between the two localised
			// formats passed through T._.
			if (name == null || name == string.Empty) return;

			if (unitType == EUnitType.EPet)
			{
				strMyMaster = string.Format(T._("{0}的宠物"), name);
				if (!((DomeUnitCore)Entity).isNormalPet)
				{
					strMyMaster = string.Format(T._("{0}的变异宠物"), name);
				}
			}
		}

		public void ModifyGuildInfo(string name, string duty, string icon)
		{
			// An icon already loaded under a different name is released before the new one is
			// taken.
			if (strGuildTex != null && strGuildTex != icon)
			{
				if (guildTex != null)
				{
					Resource.FreeIcon(strGuildTex);
					guildTex = null;
				}
			}

			// Without a guild neither the name nor its row is kept.
			if (name == null || name == string.Empty)
			{
				strGuildName = string.Empty;
				myGuildNameRect = new Rect(0, 0, 0, 0);
				return;
			}

			// Joins name and duty with a space. The resulting text is measured in GetStringRect
			// for its size only.
			strGuildName = string.Format("{0} {1}", name, duty);

			strGuildTex = icon;
			if (icon != null && icon != string.Empty)
			{
				guildTex = Resource.GetIcon(icon, 60, 60, false, false);
				if (guildTex != null)
				{
					// The icon rect is 57 scaled per axis and truncated to an int. Its position is
					// set in ModifyNameRect.
					myGuildTexRect.width = (int)(57 * Utils.imageScaleX);
					myGuildTexRect.height = (int)(57 * Utils.imageScaleY);
				}
			}

			// Projected from the world origin only to get the size. ModifyNameRect overwrites x
			// and y every frame.
			myGuildNameRect = GetStringRect(strGuildName, Camera.main, Vector3.zero, myNameStyle);
		}

		public void ModifyProfessionCamp(byte camp, string duty)
		{
			bProfessionCamp = camp;
			strCampDuty = duty;
		}

		public void ModifyVipLevel(int level)
		{
			// Levels beyond the table clamp to its last icon, so level 20 with 10 icons shows
			// index 9. Zero or a negative level leaves the current icon unchanged.
			if (level <= 0) return;

			level = Mathf.Clamp(level, 0, CommonTexture2.VipIcon.Length - 1);
			vipTex = CommonTexture2.VipIcon[level];
			if (vipTex != null)
			{
				vipRect.width = vipTex.width * Utils.imageScaleX;
				vipRect.height = vipTex.height * Utils.imageScaleY;
			}
		}

		public void ModifyTitleInfo(string[] names, string[] icons)
		{
			// Frees all previous titles first, so a null or empty list clears them.
			if (titles != null && titles.Length > 0)
			{
				foreach (Title t in titles)
				{
					t.Free();
				}
				titles = null;
			}

			if (names == null || names.Length < 1) return;

			// Reverses both arrays in place, which changes the caller's arrays. icons must be
			// non-null whenever names has entries.
			System.Array.Reverse(names);
			System.Array.Reverse(icons);

			titles = new Title[names.Length];

			for (int i = 0; i < names.Length; i++)
			{
				titles[i] = new Title();
				// Pipes are removed from the text. In icons they separate the several icon names
				// that make up one title.
				titles[i].strName = names[i].Replace("|", string.Empty);
				titles[i].rect = GetStringRect(titles[i].strName, Camera.main, Vector3.zero, myNameStyle);

				if (icons.Length > i)
				{
					string[] s = icons[i].Split('|');
					if (s == null || s.Length < 1) continue;

					titles[i].strIcon = new string[s.Length];
					titles[i].tex = new Texture2D[s.Length];

					float fw = 0;
					float fh = 0;

					for (int j = 0; j < s.Length; j++)
					{
						titles[i].strIcon[j] = s[j];
						if (titles[i].strIcon[j] != null && titles[i].strIcon[j] != string.Empty)
						{
							titles[i].tex[j] = Resource.GetIcon(titles[i].strIcon[j], 60, 60, false, false);
							if (titles[i].tex[j] != null)
							{
								fw += titles[i].tex[j].width * Utils.imageScaleX;
								fh = titles[i].tex[j].height * Utils.imageScaleY;
							}
						}
					}
					// When at least one icon loaded, rect takes the summed icon width and the
					// height of the last loaded icon: two 60-wide icons at scale 1 give width 120.
					// Otherwise tex is dropped so that Draw shows the text.
					if (fw > 0)
					{
						titles[i].rect.width = fw;
						titles[i].rect.height = fh; 
					}
					else
					{
						titles[i].tex = null;
					}
				}
			}
		}

		/// <summary>
		/// 人物头顶信息绘画入口
		/// </summary>
		public void Draw()
		{
			// Paints only, using positions from the last Updated. Prompts and the bubble are still
			// drawn for a dead unit.
			if (!isHeadVisibleToCamera) return;

			if (!isDeath)
			{
				if (isShowName)
					DrawName();
				if (isShowHp)
					DrawHpRect();
			}

			DrawPromptMsg();
			//气泡绘制
			if (msgBubble != null)
			{
				msgBubble.Draw(myNameRect);
			}
		}

		public bool IsDeath
		{
			set { isDeath = value; }
		}

		public void Updated(DomeSceneCore scene)
		{
			if (headCube == null) return;	//如果没有创建headcube则返回
			// Runs before the visibility check, so the nearest-boss state also changes for units
			// that are off screen. The flag is true beyond UI_BOSS_DIS.
			fDistWithLocalPlayer = ((DomeUnitCore)Entity).SqrDisWithLocalPlayer;
			// BOSS进入UI_BOSS_DIS内成为最近的BOSS（血条、镜头），离开后不再是
			scene.ModifyNearestBoss((DomeUnitCore)Entity, fDistWithLocalPlayer > DomeSceneCore.UI_BOSS_DIS * DomeSceneCore.UI_BOSS_DIS);
			IsHeadVisibleToCamera();
			if (!isHeadVisibleToCamera) return;	//如果Camerar不能看来就返回了

			// The order matters here. The name rect and fCenterX must be current before prompts
			// are repositioned and the health bar rect is built from them.
			ModifyNameRect();

			//聊天气泡动作
			if (msgBubble != null)
			{
				msgBubble.Action();
			}

			//每次都要检查提示动作
			for (int i = 0; i < MAX_PROMPT; i++)
			{
				if (promptToShow[i] != null)
				{
					// MSG_DIE frees the slot and clears it as the last prompt. MSG_MODIFY reruns
					// placement against the current name rect.
					int iRst = promptToShow[i].Action();
					if (iRst == PromptMsg.MSG_DIE)
					{
						promptToShow[i] = null;
						if (iLastPromptIndex == i)
						{
							iLastPromptIndex = -1;
						}
					}
					else if (iRst == PromptMsg.MSG_MODIFY)
					{
						CalculateMsgInitPos(promptToShow[i], i);
					}
				}
			}

			//更新血条显示
			if (isShowHp)
			{
				ModifyHpRect();
			}
		}

		public void OnGUI(DomeSceneCore scene)
		{
			Draw();
		}

		// 增加飘血字任务
		public void AddPromptMsg(PromptMsg msg)
		{
			//寻找可以用的msg内存块来进行显示
			for (int i = 0; i < MAX_PROMPT; i++)
			{
				// Takes the first empty slot. A message waiting to begin is placed only once
				// Updated sees MSG_MODIFY from it.
				if (promptToShow[i] == null)
				{
					promptToShow[i] = msg;

					//如果模式不是消息队列就立即显示
					if (promptToShow[i].state != PromptMsg.MSG_WAIT_TO_BEGIN)
					{
						CalculateMsgInitPos(promptToShow[i], i);
					}

					break;
				}
			}
		}

		#endregion

		#region 内部函数

		/// <summary>
		/// 判断传入的头顶位置是否可被摄像机看到
		/// </summary>
		bool IsVisibleFromCamera(Vector3 position, Camera camera)
		{
			// A point is visible when it is in front of the camera and strictly inside the 0..1
			// viewport on both axes. A point exactly on an edge counts as hidden.
			if (camera == null) return false;

			Vector3 viewPosition = camera.WorldToViewportPoint(position);
			if (viewPosition.z > 0.0f && viewPosition.x > 0.0f && viewPosition.x < 1.0f && viewPosition.y > 0.0f && viewPosition.y < 1.0f)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 根据传入的字符串返回坐标信息
		/// </summary>
		Rect GetStringRect(string name, Camera cam, Vector3 position, GUIStyle style)
		{
			// Divides by gui_scale and flips y, because screen y grows upward while GUI y grows
			// downward. The rect is centered on x with its bottom at the point: screen height 720,
			// projected y 100, text height 20 and scale 1 give y 600.
			if (cam == null || name == null)
				return new Rect(0, 0, 0, 0);

			Vector2 size = style.CalcSize(new GUIContent(name));
			Vector3 vPos = cam.WorldToScreenPoint(position);
			vPos.x = vPos.x / GUIManager.gui_scale.x;
			vPos.y = (Screen.height - vPos.y - size.y) / GUIManager.gui_scale.y;

			return new Rect(vPos.x - size.x / 2, vPos.y, size.x, size.y);
		}

		void IsHeadVisibleToCamera()
		{
			// The local player's own head always counts as visible, whatever the camera or
			// distance.
			if (Entity.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				isHeadVisibleToCamera = true;
			}
			else
			{
				isHeadVisibleToCamera = headCube != null && IsVisibleFromCamera(headCube.transform.position, Camera.main);
				if (isHeadVisibleToCamera)
				{
					// Both limits apply, so the smaller of UI_HIDE_DIS and HIDE_ROLE_DIS decides.
					isHeadVisibleToCamera = fDistWithLocalPlayer <= DomeSceneCore.UI_HIDE_DIS * DomeSceneCore.UI_HIDE_DIS && fDistWithLocalPlayer <= DomeSceneCore.HIDE_ROLE_DIS * DomeSceneCore.HIDE_ROLE_DIS;
				}
			}
		}

		#endregion

		public void UpdateMonsterChat(string content, float remain_time = PROMPT_INTERVAL)
		{
			// Reuses a single bubble, so a new message replaces the previous one, shown in red.
			if (msgBubble == null)
			{
				msgBubble = new MsgBubble();
			}
			msgBubble.InitAttr(content, Color.red, remain_time);

		}

		//计算称号区域
		private void ModifyNameRect()
		{
			// Builds the layout upward from the name: duty, then guild, then titles, each centered
			// on fCenterX. A VIP icon shifts the name right by half the icon's width and sits on
			// its left, so the pair stays centered.
			myNameRect = GetStringRect(strName, Camera.main, headCube.transform.position, myNameStyle);
			fCenterX = myNameRect.x + myNameRect.width * 0.5f;

			//准备绘制顺序
			//当前玩家名字和称号
			//其他玩家名字和帮会和称号以及职业身份
			
			if (!isShowName) return;
			if (unitType == EUnitType.EPlayer || unitType == EUnitType.EPet)
			{
				if (vipTex)
				{
					myNameRect.x += vipRect.width * 0.5f;
					vipRect.y = myNameRect.y + (myNameRect.height - vipRect.height) * 0.5f;
					vipRect.x = myNameRect.x - vipRect.width;
					fCenterX = vipRect.x + (vipRect.width + myNameRect.width) * 0.5f;
				}

				//职业阵营图片
				if (bProfessionCamp != 0)
				{
					rectCampIcon.y = myNameRect.y + (myNameRect.height - rectCampIcon.height) * 0.5f;
					rectCampIcon.x = myNameRect.x + myNameRect.width;
				}

				if (strCampDuty != null && strCampDuty != string.Empty)
				{
					// Measured at the origin for its size only, then centered on fCenterX directly
					// above the name.
					myCampDutyRect = GetStringRect(strCampDuty, Camera.main, Vector3.zero, myNameStyle);
					myCampDutyRect.x = fCenterX - myCampDutyRect.width * 0.5f;
					myCampDutyRect.y = myNameRect.y - myCampDutyRect.height;
				}
				else
				{
					myCampDutyRect = new Rect(0, 0, 0, 0);
				}

				if (strGuildName != string.Empty)
				{
					myGuildNameRect.x = fCenterX - myGuildNameRect.width * 0.5f;
					myGuildNameRect.y = myNameRect.y - myGuildNameRect.height - myCampDutyRect.height;

					if (guildTex)
					{
						myGuildNameRect.x += myGuildTexRect.width * 0.5f;
						myGuildTexRect.y = myGuildNameRect.y + (myGuildNameRect.height - myGuildTexRect.height) * 0.5f;
						myGuildTexRect.x = myGuildNameRect.x - myGuildTexRect.width;
					}

					
				}

				if (!isOnlyShowName && titles != null)
				{
					// Titles start above the duty line. The guild row adds to the offset only when
					// it has height, which is zero after ModifyGuildInfo received no guild.
					float fy = myNameRect.y - myCampDutyRect.height;
					if (myGuildNameRect.height > 0)
					{
						fy = fy - myGuildNameRect.height;
					}

					for (int i = 0; i < titles.Length; i++)
					{
						titles[i].rect.x = fCenterX - titles[i].rect.width * 0.5f;
						titles[i].rect.y = fy - titles[i].rect.height;
						fy = titles[i].rect.y;
					}
				}
			}

			//如果是宠物的话
			if (strMyMaster != null && strMyMaster != string.Empty)
			{
				// The master line is measured at size 18 and placed above the name and the guild
				// row. The style is then set back to 20.
				myNameStyle.fontSize = CommonFont.Size18;
				myMasterNameRect = GetStringRect(strMyMaster, Camera.main, headCube.transform.position, myNameStyle);
				myMasterNameRect.x = fCenterX - myMasterNameRect.width * 0.5f;
				myMasterNameRect.y = myNameRect.y - myGuildNameRect.height - myMasterNameRect.height;
				myNameStyle.fontSize = CommonFont.Size20;
			}
		}

		//记算血条box
		private void ModifyHpRect()
		{
			// The background sits just under the name, centered on fCenterX, and the fill is
			// centered inside it. fHp keeps its last value when there is no CombatPart.
			myHpRectBg.y = myNameRect.y + myNameRect.height;
			myHpRectBg.x = fCenterX - myHpRectBg.width * 0.5f;

			myHpRect.x = myHpRectBg.x + (myHpRectBg.width - myHpRect.width) * 0.5f;
			myHpRect.y = myHpRectBg.y + (myHpRectBg.height - myHpRect.height) * 0.5f;

			//更新Hp;
			if (Entity.CombatPart != null)
			{
				// For example, 250 of 1000 hp gives 0.25, so a quarter of the fill width shows.
				fHp = (float)Entity.CombatPart.iCurrHp / (float)Entity.CombatPart.iMaxHp;
				fHp = Mathf.Clamp(fHp, 0, 1f);
			}
		}

		//显示玩家信息
		private void DrawName()
		{
			//除了玩家都使用另一套字体描述
			if (unitType != EUnitType.EPlayer)
			{
				myNameStyle.fontSize = CommonFont.Size18;
			}
			DrawLabel(strName, myNameRect, myNameColor, myNameStyle);
			myNameStyle.fontSize = CommonFont.Size20;

			if (strMyMaster != null && strMyMaster != string.Empty)
			{
				myNameStyle.fontSize = CommonFont.Size16;
				DrawLabel(strMyMaster, myMasterNameRect, petTitleColor, myNameStyle);
				myNameStyle.fontSize = CommonFont.Size20;
			}

			// Units that are neither players nor pets stop after the name and the master line.
			if (unitType != EUnitType.EPlayer && unitType != EUnitType.EPet)
			{
				return;
			}

			//绘制Vip
			if (vipTex) GUI.DrawTexture(vipRect, vipTex);

			//绘制职业阵容
			if (strCampDuty != null && strCampDuty != string.Empty)
			{
				myNameStyle.fontSize = CommonFont.Size18;
				DrawLabel(strCampDuty, myCampDutyRect, campNameColor, myNameStyle);
				myNameStyle.fontSize = CommonFont.Size20;
			}

			//显示工会信息
			if (strGuildName != null && strGuildName != string.Empty)
			{
				if (guildTex)
				{
					GUI.DrawTexture(myGuildTexRect,guildTex);
				}
				DrawLabel(strGuildName, myGuildNameRect, guildNameColor, myNameStyle);
			}


			//显示阵营信息
			if (bProfessionCamp != 0)
			{
				// bProfessionCamp indexes CampIcon directly, and 0 means no camp.
				GUI.DrawTexture(rectCampIcon, CommonTexture2.CampIcon[bProfessionCamp]);
			}

			//显示其它的头衔
			if (!isOnlyShowName && titles != null)
			{
				for (int i = 0; i < titles.Length; i++)
				{
					titles[i].Draw(titleNameColor, myNameStyle);
				}
			}
		}

		//绘制血条
		private void DrawHpRect()
		{
			// The group is clipped to fHp of the fill width while the texture is drawn at full
			// width, so the bar is cut off rather than squeezed.
			GUI.DrawTexture(myHpRectBg, CommonTexture2.militaryHpTexture[0]);
			GUI.BeginGroup(new Rect(myHpRect.x, myHpRect.y, fHp * myHpRect.width, myHpRect.height), string.Empty);
			GUI.DrawTexture(new Rect(0, 0, myHpRect.width, myHpRect.height), isFriendToLocalPlayer ?
				CommonTexture2.militaryHpTexture[2] : CommonTexture2.militaryHpTexture[1]);
			GUI.EndGroup();
		}

		//绘制飘字信息
		private void DrawPromptMsg()
		{
			for (int i = 0; i < MAX_PROMPT; i++)
			{
				if (promptToShow[i] == null) continue;
				promptToShow[i].Draw();
			}//for loop
		}

		//计算出预备状态的位置
		private void CalculateMsgInitPos(PromptMsg msg, int i)
		{
			// The message places itself from the name rect and the bar height. If it then reports
			// MSG_INACTIVE, its slot is freed. Combat messages never take part in the spacing.
			Rect r = msg.CalculatePos(myNameRect, myHpRectBg.height);
			if (msg.state == PromptMsg.MSG_INACTIVE)
			{
				promptToShow[i] = null;
				return;
			}

			if (msg.msgType == EMsgType.ECombat) return;

			if (iLastPromptIndex != -1 && promptToShow[iLastPromptIndex] != null)
			{
				// When the new top lies less than PROMPT_INTERVAL below the last prompt's bottom,
				// the shortfall is passed to every other live prompt: a gap of 1 passes 2.
				float dif = r.y - promptToShow[iLastPromptIndex].Bottom;
				if (dif < PROMPT_INTERVAL)
				{
					IncreasePromptMsg(PROMPT_INTERVAL - dif, i);
				}
			}

			iLastPromptIndex = i;
		}

		private void IncreasePromptMsg(float dif, int index)
		{
			for (int i = 0; i < MAX_PROMPT; i++)
			{
				if (i == index || promptToShow[i] == null) continue;
				promptToShow[i].PosY = dif;
			}
		}

		/// <summary>
		/// Draws a black copy one pixel right and down, then draws the text in colour c on top, and
		/// restores the style's colour. It is static so Title can use it.
		/// </summary>
		public static void DrawLabel(string name, Rect rect, Color c, GUIStyle s)
		{
			Color oldcolor = s.normal.textColor;
			s.normal.textColor = Color.black;
			GUI.Label(new Rect(rect.x + 1, rect.y + 1, rect.width, rect.height), name, s);

			s.normal.textColor = c;
			GUI.Label(new Rect(rect.x, rect.y, rect.width, rect.height), name, s);
			s.normal.textColor = oldcolor;
		}

	}
}
