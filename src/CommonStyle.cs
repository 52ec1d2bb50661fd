/*
 * Builds and releases the shared Unity IMGUI GUIStyle objects used for buttons, page arrows, a
 * slider and selection grids, and keeps them in public static fields so any drawing code can read
 * them. Each Load* method takes one flag: true creates new GUIStyle instances and fills their
 * backgrounds from textures under the Resources "UI" folder. For text buttons it also takes the
 * text colour from CommonText.textColors, the font and size from CommonFont, and centres the text.
 * False releases textures through Resources.UnloadAsset in most branches and sets the fields back
 * to null. Load runs all thirteen loaders with the same flag, so CommonText, CommonFont and
 * Utils.scaleX must be ready before a true call, and a true call must come before a false one.
 */
using UnityEngine;

public class CommonStyle
{
	/// <summary>
	/// Every style field stays null until its loader runs with true, and most are set back to null
	/// when that loader runs with false, so drawing code must not read a field outside that window.
	/// </summary>
	public static GUIStyle 	orangeSquareBtnStyle;
	public static GUIStyle	blueCircleBtnStyle;
	public static GUIStyle 	blueSquareBtnStyle;
	public static GUIStyle	bigBlueSquareBtnStyle;
	public static GUIStyle 	greenSquareBtnStyle;
	public static GUIStyle 	bigGreenSquareBtnStyle;
	/// <summary>
	/// Filled by LoadSelectionGridStyle, which also sets the onNormal state, so this style and its
	/// right-hand partner can show a selected cell differently from an unselected one.
	/// </summary>
	public static GUIStyle  leftSelecGridBtnStyle;
	public static GUIStyle 	rightSelecGridBtnStyle;
	public static GUIStyle 	buttonGrayStyle;
	public static GUIStyle 	bigGrayBtnStyle;
	
	/// <summary>
	/// Only its active (pressed) background is assigned, so in its normal state the style draws no
	/// background image.
	/// </summary>
	public static GUIStyle 	selectFrameCircle;
	
	public static GUIStyle 	leftPageBtnStyle;
	public static GUIStyle 	rightPageBtnStyle;
	public static GUIStyle 	returnBtnStyle;
	
	public static GUIStyle	circleAddBtnStyle;
	public static GUIStyle  bigSquareAddBtnStyle;
	public static GUIStyle  squareAddBtnStyle;
	public static GUIStyle  squareReduceBtnStyle;
	
	public static GUIStyle	setBtnStyle;
	/// <summary>
	/// Carries only a scaled border and no background, font or colour; it is built and cleared
	/// together with the button styles in LoadButtonStyle.
	/// </summary>
	public static GUIStyle	borderStyle;
	public static GUIStyle	goFightBtnStyle;
	public static GUIStyle  fightAgainBtnStyle;
	public static GUIStyle  closeBtnStyle;
	/// <summary>
	/// Built by LoadSliderBarStyle with a border on the top and bottom edges only.
	/// </summary>
	public static GUIStyle	sliderBarStyle;
	public static GUIStyle 	pauseBtnStyle;
	/// <summary>
	/// Created and released in LoadButtonStyle together with the other text buttons.
	/// </summary>
	public static GUIStyle	loginBtnStle;

	/// <summary>
	/// Set to true at the end of the first LoadButtonStyle(true) call and never set back to false
	/// in this class. It stops a false call from unloading styles that were never built.
	/// </summary>
	private static bool		hadLoadStyle;
	/// <summary>
	/// With true, builds seven text button styles that share one pattern: an up texture for the
	/// normal state and a down texture for the active state, colour textColors[0] in both states,
	/// centred text and the common font at a per-style size. Then it builds borderStyle. With
	/// false, once a load has happened, it releases textures and clears fields.
	/// </summary>
	public static void LoadButtonStyle(bool isload)
	{
		if(isload)
		{
			// The normal and active states get the same text colour, so pressing the button
			// changes only its background image.
			orangeSquareBtnStyle = new GUIStyle();
			orangeSquareBtnStyle.normal.textColor = CommonText.textColors[0];
			// Resources.Load returns null when no asset exists at the path, and the cast then
			// leaves the background null instead of throwing.
			orangeSquareBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_anniucheng_up", typeof(Texture2D));	
			orangeSquareBtnStyle.active.textColor = CommonText.textColors[0];
			orangeSquareBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_anniucheng_down", typeof(Texture2D));
			orangeSquareBtnStyle.alignment = TextAnchor.MiddleCenter;
			orangeSquareBtnStyle.font = CommonFont.commonFont;
			orangeSquareBtnStyle.fontSize = CommonFont.Size24;
			
			// Same pattern as the orange button but with the larger Size30 font.
			bigBlueSquareBtnStyle = new GUIStyle();
			bigBlueSquareBtnStyle.normal.textColor = CommonText.textColors[0];
			bigBlueSquareBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_anniulan_up", typeof(Texture2D));	
			bigBlueSquareBtnStyle.active.textColor = CommonText.textColors[0];
			bigBlueSquareBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_anniulan_down", typeof(Texture2D));
			bigBlueSquareBtnStyle.alignment = TextAnchor.MiddleCenter;
			bigBlueSquareBtnStyle.font = CommonFont.commonFont;
			bigBlueSquareBtnStyle.fontSize = CommonFont.Size30;
			
			blueSquareBtnStyle = new GUIStyle();
			blueSquareBtnStyle.normal.textColor = CommonText.textColors[0];
			blueSquareBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_tgjm_anniuzise_up", typeof(Texture2D));	
			blueSquareBtnStyle.active.textColor = CommonText.textColors[0];
			blueSquareBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_tgjm_anniuzise_down", typeof(Texture2D));
			blueSquareBtnStyle.alignment = TextAnchor.MiddleCenter;
			blueSquareBtnStyle.font = CommonFont.commonFont;
			blueSquareBtnStyle.fontSize = CommonFont.Size18;
				
			// The active texture path does not follow the up/down naming of the normal one, so
			// both paths must be kept in step by hand if the art is renamed.
			blueCircleBtnStyle = new GUIStyle();
			blueCircleBtnStyle.normal.textColor = CommonText.textColors[0];
			blueCircleBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_tgjm_shuangpeijiangli_up", typeof(Texture2D));	
			blueCircleBtnStyle.active.textColor = CommonText.textColors[0];
			blueCircleBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_tgjm_shuangpeijianglizhuangtai_down", typeof(Texture2D));
			blueCircleBtnStyle.alignment = TextAnchor.MiddleCenter;
			blueCircleBtnStyle.font = CommonFont.commonFont;
			blueCircleBtnStyle.fontSize = CommonFont.Size24;
			
			greenSquareBtnStyle = new GUIStyle();
			greenSquareBtnStyle.normal.textColor = CommonText.textColors[0];
			greenSquareBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_anniulv_up", typeof(Texture2D));	
			greenSquareBtnStyle.active.textColor = CommonText.textColors[0];
			greenSquareBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_anniulv_down", typeof(Texture2D));
			greenSquareBtnStyle.alignment = TextAnchor.MiddleCenter;
			greenSquareBtnStyle.font = CommonFont.commonFont;
			greenSquareBtnStyle.fontSize = CommonFont.Size22;
			
			// Uses Size22, the same size as the smaller green button; only the textures differ.
			bigGreenSquareBtnStyle = new GUIStyle();
			bigGreenSquareBtnStyle.normal.textColor = CommonText.textColors[0];
			bigGreenSquareBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_anniulvda_up", typeof(Texture2D));
			bigGreenSquareBtnStyle.active.textColor = CommonText.textColors[0];
			bigGreenSquareBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_anniulvda_down", typeof(Texture2D));
			bigGreenSquareBtnStyle.alignment = TextAnchor.MiddleCenter;
			bigGreenSquareBtnStyle.font = CommonFont.commonFont;
			bigGreenSquareBtnStyle.fontSize = CommonFont.Size22;
			
			
			// Reuses the common text button pattern with its own up/down pair.
			loginBtnStle = new GUIStyle();
			loginBtnStle.normal.textColor = CommonText.textColors[0];
			loginBtnStle.normal.background = (Texture2D)Resources.Load("UI/ui_dljm_beijingtu_up", typeof(Texture2D));	
			loginBtnStle.active.textColor = CommonText.textColors[0];
			loginBtnStle.active.background = (Texture2D)Resources.Load("UI/ui_dljm_beijingtu_down", typeof(Texture2D));
			loginBtnStle.alignment = TextAnchor.MiddleCenter;
			loginBtnStle.font = CommonFont.commonFont;
			loginBtnStle.fontSize = CommonFont.Size22;
			
			
			borderStyle = new GUIStyle();
			// Scales a base of 10 pixels by the screen factor, truncates toward zero, and adds 1
			// so the border stays at least 1 for any non-negative scale. For example, scaleX 1.5
			// gives 15 + 1 = 16, and scaleX 0.05 gives 0 + 1 = 1.
			int offSet = (int)(10*Utils.scaleX)+1;
			// The same value on all four sides keeps that many pixels of each edge unstretched
			// when a background is drawn at a larger size.
			borderStyle.border = new RectOffset(offSet, offSet, offSet, offSet);
			// Set only after every style above exists, so the unload branch below can read all of
			// them.
			hadLoadStyle = true;
		}
		else if(hadLoadStyle)
		{
			// Releases the normal and active textures of the blue circle, orange, big blue, green
			// and login styles, then clears those fields and borderStyle.
			Resources.UnloadAsset(blueCircleBtnStyle.normal.background);
			Resources.UnloadAsset(blueCircleBtnStyle.active.background);

			Resources.UnloadAsset(orangeSquareBtnStyle.normal.background);
			Resources.UnloadAsset(orangeSquareBtnStyle.active.background);

			Resources.UnloadAsset(bigBlueSquareBtnStyle.normal.background);
			Resources.UnloadAsset(bigBlueSquareBtnStyle.active.background);

			Resources.UnloadAsset(greenSquareBtnStyle.normal.background);
			Resources.UnloadAsset(greenSquareBtnStyle.active.background);
			
			Resources.UnloadAsset(loginBtnStle.normal.background);
			Resources.UnloadAsset(loginBtnStle.active.background);

			
			// Nulling after the unload means later reads see null instead of styles that still
			// point at released textures.
			blueCircleBtnStyle = null;
			orangeSquareBtnStyle = null;
			bigBlueSquareBtnStyle = null;
			greenSquareBtnStyle = null;
			borderStyle = null;
			loginBtnStle = null;
		}
	}
	
	/// <summary>
	/// With true, creates the frame style with only a pressed background. With false, releases its
	/// backgrounds and clears the field; that branch has no null check, so a load must come first.
	/// </summary>
	public static void LoadSelectFrameCircle(bool isLoad)
	{
		if(isLoad)
		{
			selectFrameCircle = new GUIStyle();
			selectFrameCircle.active.background = (Texture2D)Resources.Load("UI/ui_zjmanniu_down", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(selectFrameCircle.normal.background);
			Resources.UnloadAsset(selectFrameCircle.active.background);
			selectFrameCircle = null;
		}	
	}
	
	/// <summary>
	/// With true, builds two grey text buttons. buttonGrayStyle loads the same texture for normal
	/// and active, so pressing it shows no visual change, while bigGrayBtnStyle has a separate up
	/// and down pair. With false, only buttonGrayStyle is released and cleared.
	/// </summary>
	public static void LoadButtonGrayStyle(bool isLoad)
	{
		if(isLoad)
		{
			buttonGrayStyle = new GUIStyle();
			buttonGrayStyle.normal.textColor = CommonText.textColors[0];
			buttonGrayStyle.normal.background = (Texture2D)Resources.Load("UI/ui_anniuhui", typeof(Texture2D));	
			buttonGrayStyle.active.textColor = CommonText.textColors[0];
			buttonGrayStyle.active.background = (Texture2D)Resources.Load("UI/ui_anniuhui", typeof(Texture2D));
			buttonGrayStyle.alignment = TextAnchor.MiddleCenter;
			buttonGrayStyle.font = CommonFont.commonFont;
			buttonGrayStyle.fontSize = CommonFont.Size24;
			
			bigGrayBtnStyle = new GUIStyle();
			bigGrayBtnStyle.normal.textColor = CommonText.textColors[0];
			bigGrayBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_sjjm_huiseanniu_up", typeof(Texture2D));	
			bigGrayBtnStyle.active.textColor = CommonText.textColors[0];
			// The path must match the asset name exactly as spelled, because Resources.Load finds
			// assets by exact path.
			bigGrayBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_sjjm_huiseanniu_donw", typeof(Texture2D));
			bigGrayBtnStyle.alignment = TextAnchor.MiddleCenter;
			bigGrayBtnStyle.font = CommonFont.commonFont;
			bigGrayBtnStyle.fontSize = CommonFont.Size24;
			
		}
		else
		{
			Resources.UnloadAsset(buttonGrayStyle.normal.background);
			Resources.UnloadAsset(buttonGrayStyle.active.background);
			buttonGrayStyle = null;
		}
	}
	
	/// <summary>
	/// Background-only style with no font, colour or alignment set, so any text drawn with it uses
	/// GUIStyle defaults. False releases both textures and clears the field, and it reads the field
	/// without a null check.
	/// </summary>
	public static void LoadLeftPageButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			leftPageBtnStyle = new GUIStyle();
			leftPageBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_zuobiaofang_up", typeof(Texture2D));	
			leftPageBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_zuobiaofang_down", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(leftPageBtnStyle.normal.background);
			Resources.UnloadAsset(leftPageBtnStyle.active.background);
			leftPageBtnStyle = null;
		}			
	}
	
	/// <summary>
	/// Mirror of the left page style, with its own up/down textures and the same load-before-unload
	/// rule.
	/// </summary>
	public static void LoadRightPageButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			rightPageBtnStyle = new GUIStyle();
			rightPageBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_youbiaofang_up", typeof(Texture2D));	
			rightPageBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_youbiaofang_down", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(rightPageBtnStyle.normal.background);
			Resources.UnloadAsset(rightPageBtnStyle.active.background);
			rightPageBtnStyle = null;
		}			
	}
	
	/// <summary>
	/// Background-only return button with up/down textures. False releases and clears it, and it
	/// needs an earlier true call.
	/// </summary>
	public static void LoadReturnButtonStyle2(bool isLoad)
	{
		if(isLoad)
		{
			returnBtnStyle = new GUIStyle();
			returnBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_fanhui_up", typeof(Texture2D));	
			returnBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_fanhui_down", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(returnBtnStyle.normal.background);
			Resources.UnloadAsset(returnBtnStyle.active.background);
			returnBtnStyle = null;
		}			
	}
	
	/// <summary>
	/// Builds four background-only styles in one call. With false, releases each style's normal and
	/// active textures in the same order and clears each field right after its own textures.
	/// </summary>
	public static void LoadAddButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			circleAddBtnStyle = new GUIStyle();
			circleAddBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_zjm_jiahaoyuan_up", typeof(Texture2D));	
			circleAddBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_zjm_jiahaoyuan_down", typeof(Texture2D));
			
			bigSquareAddBtnStyle = new GUIStyle();
			bigSquareAddBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_sjjm_zengjia_up", typeof(Texture2D));	
			bigSquareAddBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_sjjm_zengjia_down", typeof(Texture2D));
			
			squareAddBtnStyle = new GUIStyle();
			squareAddBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_zjm_jiahao_up", typeof(Texture2D));	
			squareAddBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_zjm_jiahao_down", typeof(Texture2D));

			squareReduceBtnStyle = new GUIStyle();
			squareReduceBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_sjjm_jian_up", typeof(Texture2D));	
			squareReduceBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_sjjm_jian_down", typeof(Texture2D));
			
		}
		else
		{
			Resources.UnloadAsset(circleAddBtnStyle.normal.background);
			Resources.UnloadAsset(circleAddBtnStyle.active.background);
			circleAddBtnStyle = null;
			
			Resources.UnloadAsset(bigSquareAddBtnStyle.normal.background);
			Resources.UnloadAsset(bigSquareAddBtnStyle.active.background);
			bigSquareAddBtnStyle = null;
			
			Resources.UnloadAsset(squareAddBtnStyle.normal.background);
			Resources.UnloadAsset(squareAddBtnStyle.active.background);
			squareAddBtnStyle = null;
			
			Resources.UnloadAsset(squareReduceBtnStyle.normal.background);
			Resources.UnloadAsset(squareReduceBtnStyle.active.background);
			squareReduceBtnStyle = null;
		}			
	}
	
	/// <summary>
	/// Background-only pause button. False releases both states' textures and clears the field.
	/// </summary>
	public static void LoadPauseButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			pauseBtnStyle = new GUIStyle();
			pauseBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_zhanting_up", typeof(Texture2D));	
			pauseBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_zhanting_down", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(pauseBtnStyle.normal.background);
			Resources.UnloadAsset(pauseBtnStyle.active.background);
			pauseBtnStyle = null;
		}		
	}
	
	/// <summary>
	/// The active texture here differs from the normal one by name, not by an up/down suffix. False
	/// releases both textures and clears the field.
	/// </summary>
	public static void LoadSettingButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			setBtnStyle = new GUIStyle();
			setBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_zjm_shezhi", typeof(Texture2D));	
			setBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_zjm_shezhizhuangtai", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(setBtnStyle.normal.background);
			Resources.UnloadAsset(setBtnStyle.active.background);
			setBtnStyle = null;
		}			
	}
	
	/// <summary>
	/// Background-only close button with a separate pressed texture. False releases and clears it.
	/// </summary>
	public static void LoadCloseButtonStyle(bool isLoad)
	{
		if(isLoad)
		{
			closeBtnStyle = new GUIStyle();
			closeBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_fbjm_guanbi", typeof(Texture2D));	
			closeBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_fbjm_guanbizhuangtai", typeof(Texture2D));
		}
		else
		{
			Resources.UnloadAsset(closeBtnStyle.normal.background);
			Resources.UnloadAsset(closeBtnStyle.active.background);
			closeBtnStyle = null;
		}		
	}
	
	/// <summary>
	/// With true, builds a background-only slider style whose border is scaled on the top and
	/// bottom edges only, so only the vertical ends of the image keep their size when stretched.
	/// With false, it only clears the field and does not call UnloadAsset.
	/// </summary>
	public static void LoadSliderBarStyle(bool isLoad)
	{
		if(isLoad)
		{
			sliderBarStyle = new GUIStyle();
			// Same truncate-then-add-1 rule as borderStyle but from a base of 6. For example,
			// scaleX 1.5 gives 9 + 1 = 10, and scaleX 0.1 gives 0 + 1 = 1.
			int i = (int)(6*Utils.scaleX) + 1;
			sliderBarStyle.border = new RectOffset(0,0,i,i);
			sliderBarStyle.normal.background = (Texture2D)Resources.Load("UI/huandonganniu", typeof(Texture2D));
		}
		else
		{
			sliderBarStyle = null;
		}
	}


	
	/// <summary>
	/// goFightBtnStyle is background-only. fightAgainBtnStyle adds text using textColors[16] in
	/// both states, centred at Size24. False releases both styles' normal and active textures and
	/// clears them.
	/// </summary>
	public static void LoadFightStyle(bool isLoad)
	{
		if(isLoad)
		{
			goFightBtnStyle = new GUIStyle();
			goFightBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_fbjm_go", typeof(Texture2D));	
			goFightBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_fbjm_gozhuangtai", typeof(Texture2D));
			
			fightAgainBtnStyle = new GUIStyle();
			fightAgainBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_fbjm_anniu", typeof(Texture2D));	
			fightAgainBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_fbjm_anniuzhuangtai", typeof(Texture2D));
			fightAgainBtnStyle.normal.textColor = CommonText.textColors[16];
			fightAgainBtnStyle.active.textColor = CommonText.textColors[16];
			fightAgainBtnStyle.alignment = TextAnchor.MiddleCenter;
			fightAgainBtnStyle.font = CommonFont.commonFont;
			fightAgainBtnStyle.fontSize = CommonFont.Size24;
		}
		else
		{
			Resources.UnloadAsset(goFightBtnStyle.normal.background);
			Resources.UnloadAsset(goFightBtnStyle.active.background);
			goFightBtnStyle = null;
			
			Resources.UnloadAsset(fightAgainBtnStyle.normal.background);
			Resources.UnloadAsset(fightAgainBtnStyle.active.background);
			fightAgainBtnStyle = null;
		}		
	}
	
	/// <summary>
	/// Builds two styles for selection grids. Besides normal and active, each sets onNormal, the
	/// Unity state used for the currently selected cell. Unselected cells use textColors[14], and
	/// selected or pressed cells use textColors[0].
	/// </summary>
	public static void LoadSelectionGridStyle(bool isLoad)
	{
		if(isLoad)
		{
			leftSelecGridBtnStyle = new GUIStyle();
			leftSelecGridBtnStyle.normal.textColor = CommonText.textColors[14];
			leftSelecGridBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_tgjm_miseanniu", typeof(Texture2D));	
			leftSelecGridBtnStyle.onNormal.textColor = CommonText.textColors[0];
			// onNormal and active load the same texture path, so a cell being pressed looks like
			// the selected one.
			leftSelecGridBtnStyle.onNormal.background = (Texture2D)Resources.Load("UI/ui_tgjm_miseanniuzhuangtai", typeof(Texture2D));
			leftSelecGridBtnStyle.active.textColor = CommonText.textColors[0];
			leftSelecGridBtnStyle.active.background =  (Texture2D)Resources.Load("UI/ui_tgjm_miseanniuzhuangtai", typeof(Texture2D));
			leftSelecGridBtnStyle.alignment = TextAnchor.MiddleCenter;
			leftSelecGridBtnStyle.font = CommonFont.commonFont;
			leftSelecGridBtnStyle.fontSize = CommonFont.Size24;
			
			rightSelecGridBtnStyle = new GUIStyle();
			rightSelecGridBtnStyle.normal.textColor = CommonText.textColors[14];
			rightSelecGridBtnStyle.normal.background = (Texture2D)Resources.Load("UI/ui_tgjm_denglong1", typeof(Texture2D));	
			rightSelecGridBtnStyle.onNormal.textColor = CommonText.textColors[0];
			rightSelecGridBtnStyle.onNormal.background = (Texture2D)Resources.Load("UI/ui_tgjm_denglong2", typeof(Texture2D));
			rightSelecGridBtnStyle.active.textColor = CommonText.textColors[0];
			rightSelecGridBtnStyle.active.background = (Texture2D)Resources.Load("UI/ui_tgjm_denglong2", typeof(Texture2D));
			rightSelecGridBtnStyle.alignment = TextAnchor.MiddleCenter;
			rightSelecGridBtnStyle.font = CommonFont.commonFont;
			// The font size is scaled directly from the screen factor instead of taken from
			// CommonFont, and the cast truncates. For example, scaleX 0.55 gives 20.9, stored as
			// 20.
			rightSelecGridBtnStyle.fontSize = (int)(Utils.scaleX*38);
		}
		else
		{
			// Releases the normal and active backgrounds of both grid styles and clears the
			// fields.
			Resources.UnloadAsset(leftSelecGridBtnStyle.normal.background);
			Resources.UnloadAsset(leftSelecGridBtnStyle.active.background);
			leftSelecGridBtnStyle = null;
			
			Resources.UnloadAsset(rightSelecGridBtnStyle.normal.background);
			Resources.UnloadAsset(rightSelecGridBtnStyle.active.background);
			rightSelecGridBtnStyle = null;
		}		
	}
	
	/// <summary>
	/// Runs every loader with the same flag in a fixed order. No style depends on another, so the
	/// order matters only because an exception in one loader stops the ones after it. A false call
	/// must follow a true call, because every unload branch except LoadButtonStyle's reads its
	/// fields without a null check.
	/// </summary>
	public static void Load (bool isLoad)
	{
		LoadButtonStyle(isLoad);
		LoadButtonGrayStyle(isLoad);
		LoadLeftPageButtonStyle(isLoad);
		LoadRightPageButtonStyle(isLoad);
		LoadReturnButtonStyle2(isLoad);
		LoadAddButtonStyle(isLoad);
		LoadSelectFrameCircle(isLoad);
		LoadPauseButtonStyle(isLoad);
		LoadSettingButtonStyle(isLoad);
		LoadSliderBarStyle(isLoad);	
		LoadFightStyle(isLoad);
		LoadCloseButtonStyle(isLoad);
		LoadSelectionGridStyle(isLoad);
	}
}
