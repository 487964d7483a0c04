/*
 * Runs the start menu as an immediate-mode GUI. Awake builds every layout rect and style once from
 * sizes scaled by guiHelper, Start loads the saved volumes and manifest, and OnGUI draws the page
 * that menuView selects and changes menuView on clicks or Escape. Update turns one-finger drags
 * into scrolling of the leaderboard list, with inertia; it shares scoreScroll and the scroll rects
 * with OnGUI. Picking an unlocked level sets isLoadSceneReq: OnGUI then shows only the loading
 * texture, and LateUpdate loads the "game" scene once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
using Assets.Scripts;

using Hashtable = System.Collections.Hashtable;
using Random = System.Random;


/// <summary>
/// One component holds the menu's state, its layout and its input handling, so all drawing and
/// touch logic below reads the same fields.
/// </summary>
public class Main : MonoBehaviour
{
    


	/// <summary>
	/// Awake copies button, slider and scrollbar styles from guiSkin, and box, label and
	/// plain-button styles from defaultGuiSkin, so both skins must be assigned before Awake runs.
	/// </summary>
	public GUISkin guiSkin, defaultGuiSkin;
	
	/// <summary>
	/// Box_3xTexture, LargeBox and submenuHeadTexture are cast to Texture2D in Awake to become
	/// style backgrounds, so those three must be Texture2D assets or the cast throws.
	/// </summary>
	public Texture
		bgTexture, 
		loadingTexture,
		Box_3xTexture, 
		CloseTexture, 
		submenuHeadTexture, 
		LargeBox, LevelIcon, LevelIconLocked, Star, StarLocked, ButtonYes, ButtonNo,FacebookIcon;

    /// <summary>
    /// Drawn in the avatar column for any leaderboard row that has no decoded picture, that is one
    /// with fewer than six entries.
    /// </summary>
    public Texture2D DefaultAvatar = null;

	/// <summary>
	/// Every pixel size in Awake passes through guiHelper.value, so the whole layout follows
	/// whatever scaling GUIHelper applies.
	/// </summary>
	private GUIHelper guiHelper;

	/// <summary>
	/// All of these are copies made in Awake, so changing a font size or alignment here never
	/// alters the shared skins.
	/// </summary>
	private GUIStyle 
		uiBGStyle, 
		uiButtonStyle, 			//Normal Button
		uiPlainButtonStyle, //Transparent Button
		ui3xBoxStyle, 
        uiSubmenuHeadStyle, 
		uiPlainLabelStyle, 
		uiSmallPlainLabelStyle, 
        uiSmallPlainLabelStyle_score,
		uiMicroPlainLabelStyle, 
		uiHorSliderStyle,  //Horizontal Slider
		uiHorSliderBtnStyle, //The button of the slider
		uiLargeBox,
		uiScrollVer, uiScrollHor, uiLevelLabelStyle, //Level button labels
		uiBlockerStyle, uiMediumPlainLabelStyle;

	/// <summary>
	/// Rects drawn inside a GUI.BeginGroup are relative to that group's origin. The *Group rects
	/// and the close-button rects are in screen coordinates.
	/// </summary>
	Rect 
		scrollViewRect, innerScrollViewRect,

		//Main menu objects
		rectMainMenuGroup,  rectMainMenuBox, 
		rectPlayBtn, 
		rectSettingsBtn,
		rectLeaderBoardBtn,
		rectStoreBtn, 
		rectExitBtn,

		//Settings
		rectSettingsGroup, 
		rectSettingsBox, 
		rectSettingsClose, 
		rectSettingsHeading, 
		rectSettingItem1, rectSettingItem2, rectSettingItem3, 
		rectSettingItem2_1, rectSettingItem2_2, 
		rectSettingItem3_1, rectSettingItem3_2, 
		//Difficuty items in settings page
		rectDiffItem1, rectDiffItem2, rectDiffItem3, 

		//LeaderBoard
		rectLeaderBoardGroup, 
		rectLeaderBoardBox, 
		rectLeaderBoardHead, rectFriendsLBHead, 
		rectLeaderBoardScroll, 
		rectLeaderBoardItem, rectAchievementItem, 
		rectLeaderBoardSubItem_1, rectLeaderBoardSubItem_2, rectLeaderBoardSubItem_3, rectLeaderBoardSubItem_4, 
		rectLeaderBoardClose, 

		//LevelSelect
		rectLevelGroup, rectLevelBox, rectLevelHead, rectLevelClose, 
		rectLevelItem,
		rectLevelItem_star1, rectLevelItem_star2, rectLevelItem_star3;

	/// <summary>
	/// Both are in screen coordinates: bgRect covers the whole screen and btnFacebook is a square
	/// icon in the bottom-left corner.
	/// </summary>
	Rect 
		bgRect, btnFacebook;

	/// <summary>
	/// The popup rects are static, so they are shared by every instance and set by whichever
	/// instance ran Awake last. LeaderBoardConnector draws its login dialog in them too.
	/// </summary>
	public static Rect 
		rectPopupGroup, rectPopupBox, rectPopupContent, rectPopupClose, rectPopupHeading, rectPopupButton_1_1, rectPopupButton_1_2;

	/// <summary>
	/// isLoadSceneReq switches OnGUI to the loading screen. isSceneLoaded makes LateUpdate call
	/// LoadLevel only once.
	/// </summary>
	bool 
		isLoadSceneReq = false, isSceneLoaded = false;

	/// <summary>
	/// _tabTopVar starts as a design value and Awake overwrites it with its scaled value. It is the
	/// height by which the groups extend upward and by which the unselected leaderboard tab is
	/// raised.
	/// </summary>
	int minorPadding, _tabTopVar = 20;
	/// <summary>
	/// Both are set in Awake and set again to the same values in the popup block.
	/// </summary>
	float iconButtonSize, submenuHeadWidth;
	/// <summary>
	/// scoreScroll is shared by the Global and Friends lists, so switching tabs keeps the same
	/// offset. achievementScroll is separate.
	/// </summary>
	Vector2 scoreScroll, achievementScroll;
	/// <summary>
	/// Pixels per second, set when a touch ends. Any nonzero value means inertial scrolling is
	/// still running.
	/// </summary>
	float
		scrollVelocity;

	/// <summary>
	/// Seconds over which the inertial velocity falls linearly to zero.
	/// </summary>
	public float
		inertiaDuration = 1.0f;

    /// <summary>
    /// These are fractions of the main-menu box. For a 675x450 box: button width 540, button height
    /// 76.5, padding 45.
    /// </summary>
    float
		//Menu specific variables
		_menuBtnWidth = 0.8f,
		_menuBtnHeight = 0.17f, //In portion to multiply with the vertical container, as this % is much more than padding, see below, its a different name, check _menuBtn
		_menuBtnPadding = 0.1f,

        timeTouchPhaseEnded;
	
    /// <summary>
    /// Indexed by the stored difficulty, which must be 0, 1 or 2 or the settings page throws
    /// IndexOutOfRangeException.
    /// </summary>
    string[]
		difficultyLevels = new string[] { "EASY", "NORMAL", "HARD" };
	
    /// <summary>
    /// Only Title, Description and RewardCount are read here. The achievements list grows 210
    /// design units taller for each entry.
    /// </summary>
    Achievement[]
		achievements = new Achievement[]
			{
				new Achievement("Score - 3000", "Score 3000 points in a single play.", RewardItem.Star, 1),
				new Achievement("Score - 5000", "Score 5000 points in a single play.", RewardItem.Star, 2),
				new Achievement("Score - 10000", "Score 10000 points in a single play.", RewardItem.Star, 5),
				new Achievement("Score - 12500", "Score 12500 points in a single play.", RewardItem.Star, 10),
				new Achievement("10 Free Distant Hits", "Hit beyond the white line border 6 times in a single play.", RewardItem.Star, 15),
				new Achievement("10 Distant Hits", "Hit beyond the white line border 6 times in a single play continuously.", RewardItem.Star, 25)
			};

	/// <summary>
	/// Both range from 0 to 1. Only musicVolume changes playback here. soundVolume is only shown
	/// and saved.
	/// </summary>
	float
		musicVolume = 0.8f, 
		soundVolume = 0.8f;

	/// <summary>
	/// menuViewAtFrameStart is copied from menuView at the start of every Update.
	/// </summary>
	MenuView menuView, menuViewAtFrameStart;
	
	/// <summary>
	/// The AudioSource volume as found in Awake. Music volume always scales this base, so repeated
	/// slider moves never compound: a base of 0.5 with the slider at 0.8 gives 0.4.
	/// </summary>
	float 
		openingMusicInitVolume;

    /// <summary>
    /// Every rect is computed once here from the screen size at that moment. Later screen size
    /// changes are not picked up.
    /// </summary>
    void Awake()
    {
    	scrollViewRect = new Rect();
		innerScrollViewRect = new Rect();

		//Load from server
		LeaderBoardConnector.Init();

		//UI styles and style elements
		guiHelper = new GUIHelper();
        minorPadding = guiHelper.value(6);
		float thinPadding = guiHelper.value(60);

		iconButtonSize = guiHelper.value(120);
		submenuHeadWidth = guiHelper.value(360);

		//Main menu rectangles
		rectMainMenuGroup = guiHelper.createCenteredRect(guiHelper.value(675), guiHelper.value(450));
		// The box sits at the group origin because rects drawn inside the group are relative to
		// it.
		rectMainMenuBox = new Rect(0, 0, rectMainMenuGroup.width, rectMainMenuGroup.height);


		//Rects for containers

		float w = _menuBtnWidth*rectMainMenuBox.width;
		// Example with a 675x450 box: w = 540, h = 76.5, p = 45, hSlider = 13.5, altP = 22.5.
		float h = _menuBtnHeight*rectMainMenuBox.height;
		float p = _menuBtnPadding*rectMainMenuBox.height;
		float hSlider = p*0.3f;
		float altP = p / 2;

		float sliderHeight = guiHelper.value(34);

		float scoreScrollPadding = guiHelper.value(40);

		float levelScrollPadding = guiHelper.value(40);

		float scrollPadding = guiHelper.value(40);

		// Scaled in place, so this line must run only once per instance.
		_tabTopVar = guiHelper.value(_tabTopVar);



		//Settings page items
		rectSettingsGroup = new Rect(rectMainMenuGroup);
		// The box starts thinPadding below the group top, and the heading at value(10) overlaps
		// its top edge.
		rectSettingsBox = new Rect(0, thinPadding, rectSettingsGroup.width, rectMainMenuGroup.height - thinPadding);
		btnFacebook = new Rect(0f, guiHelper.ScreenHeight - iconButtonSize, iconButtonSize, iconButtonSize);
         
		// This is the gap between main-menu buttons. Android uses 0.5p instead of 0.9p because
		// only there is a fourth button, EXIT, drawn.
		float siVPadding = p*0.9f;


        if (Application.platform == RuntimePlatform.Android)
        {
            siVPadding = p * 0.5f;
        }


		// Each button starts one gap below the previous button's bottom. On Android with p = 45
		// the gap is 22.5: PLAY at y 38.25, SETTINGS at 137.25, LEADERBOARD at 236.25, EXIT at
		// 335.25, ending at 411.75, inside the 450-high box.
		rectPlayBtn = new Rect((rectMainMenuBox.width - w) / 2, siVPadding*1.7f, w, h);
		rectSettingsBtn = new Rect(rectPlayBtn.x, rectPlayBtn.y + rectPlayBtn.height + siVPadding, rectPlayBtn.width, rectPlayBtn.height);
		rectLeaderBoardBtn = new Rect(rectPlayBtn.x, rectSettingsBtn.y + rectSettingsBtn.height + siVPadding, rectPlayBtn.width, rectPlayBtn.height);
		rectStoreBtn = new Rect(rectPlayBtn.x, rectLeaderBoardBtn.y + rectLeaderBoardBtn.height + siVPadding, rectPlayBtn.width, rectPlayBtn.height);
		// EXIT takes the slot below LEADERBOARD, the same rect as rectStoreBtn.
		rectExitBtn = new Rect(rectPlayBtn.x, rectLeaderBoardBtn.y + rectLeaderBoardBtn.height + siVPadding, rectPlayBtn.width, rectPlayBtn.height);
		// In screen coordinates. The icon's left edge sits 0.7 of its width inside the group's
		// right edge, so the remaining 30% hangs outside the corner.
		rectSettingsClose = new Rect(rectSettingsGroup.x + rectSettingsGroup.width - iconButtonSize * 0.7f, rectSettingsGroup.y, iconButtonSize, iconButtonSize);
		// Centred horizontally within the settings group.
		rectSettingsHeading = new Rect((rectSettingsGroup.width - submenuHeadWidth) / 2, guiHelper.value(10), submenuHeadWidth, h * 1.2f);
		// Row 1 is the difficulty button. Rows 2 and 3 are the music and sound rows, stacked with
		// an hSlider gap between them.
		rectSettingItem1 = new Rect((rectSettingsBox.width - w) / 2, p * 2.2f, w, h * 1.3f);

		rectSettingItem2 = new Rect(rectSettingItem1.x, rectSettingItem1.y + rectSettingItem1.height + hSlider, rectSettingItem1.width, rectSettingItem1.height);
		rectSettingItem3 = new Rect(rectSettingItem2.x, rectSettingItem2.y + rectSettingItem2.height + hSlider, rectSettingItem2.width, rectSettingItem2.height);
		// Each volume row splits into a label a third of the row wide and a slider filling the
		// rest. Both are inset by altP from the row's sides. The slider is vertically centred,
		// then nudged 2 up.
		rectSettingItem2_1 = new Rect(rectSettingItem2.x + (altP), rectSettingItem2.y, rectSettingItem2.width / 3, rectSettingItem2.height);
		rectSettingItem2_2 = new Rect(rectSettingItem2_1.x + rectSettingItem2_1.width, rectSettingItem2.y + (rectSettingItem2.height - sliderHeight) / 2 - 2, rectSettingItem2.width - (altP) * 2 - rectSettingItem2_1.width, sliderHeight);
		rectSettingItem3_1 = new Rect(rectSettingItem3.x + (altP), rectSettingItem3.y, rectSettingItem2_1.width, rectSettingItem3.height);
		// Starting from slider 2's y and adding one row height plus hSlider puts slider 3 at the
		// same offset within row 3 that slider 2 has within row 2.
		rectSettingItem3_2 = new Rect(rectSettingItem3_1.x + rectSettingItem3_1.width, rectSettingItem3.height+hSlider+rectSettingItem2_2.y, rectSettingItem2_2.width, rectSettingItem2_2.height);

		//Difficuty items in settings page
		rectDiffItem1 = new Rect((rectMainMenuBox.width - w) / 2, p * 1.5f, w, h);
		// The three difficulty buttons are spaced by p.
		rectDiffItem2 = new Rect(rectDiffItem1.x, rectDiffItem1.y + rectDiffItem1.height + p, rectDiffItem1.width, rectDiffItem1.height);
		rectDiffItem3 = new Rect(rectDiffItem2.x, rectDiffItem2.y + rectDiffItem2.height + p, rectDiffItem2.width, rectDiffItem2.height);


		//Leaderboarc group of items
		rectLeaderBoardGroup = new Rect(scrollPadding, scrollPadding - _tabTopVar, guiHelper.ScreenWidth - scrollPadding * 2, guiHelper.ScreenHeight - scrollPadding * 2 + _tabTopVar * 2);
		// The group spans the screen minus scrollPadding on each side, moved up by _tabTopVar and
		// made 2*_tabTopVar taller. The box starts thinPadding + _tabTopVar down, leaving room
		// above it for a raised tab.
		rectLeaderBoardBox = new Rect(0, thinPadding + _tabTopVar, rectLeaderBoardGroup.width, rectLeaderBoardGroup.height - thinPadding - _tabTopVar);
		float sHeadWidth = submenuHeadWidth * 0.9f;
		// GLOBAL starts at (width - 2*sHeadWidth)/2 and so ends exactly at width/2, where FRIENDS
		// begins. The two tabs meet at the centre.
		rectLeaderBoardHead = new Rect((rectLeaderBoardGroup.width - sHeadWidth * 2) / 2, guiHelper.value(10) + _tabTopVar, sHeadWidth, h * 1.2f);
		rectFriendsLBHead = new Rect(rectLeaderBoardGroup.width / 2, guiHelper.value(10) + _tabTopVar, sHeadWidth, h * 1.2f);
		// The list starts at the tabs' bottom edge, with scoreScrollPadding on both sides and
		// below.
		rectLeaderBoardScroll = new Rect(scoreScrollPadding, rectLeaderBoardHead.yMax, rectLeaderBoardBox.width - scoreScrollPadding * 2, rectLeaderBoardGroup.height - rectLeaderBoardHead.yMax - scoreScrollPadding);
		// Rows are 20 narrower than the scroll area, which always shows a vertical scrollbar.
		rectLeaderBoardItem = new Rect(0, 0, rectLeaderBoardScroll.width-20, guiHelper.value(100));
        rectAchievementItem = new Rect(0, 0, rectLeaderBoardScroll.width - 20, guiHelper.value(200));
		// Row columns: rank 10%, avatar 10% inset by minorPadding top and bottom, name 53% after a
		// 3*minorPadding gap, score 20%. With minorPadding 6 they use 93% of the row plus 26.
		rectLeaderBoardSubItem_1 = new Rect(8, 0, rectLeaderBoardItem.width * 0.1f, rectLeaderBoardItem.height);
		rectLeaderBoardSubItem_2 = new Rect(rectLeaderBoardSubItem_1.xMax, minorPadding, rectLeaderBoardItem.width * 0.1f, rectLeaderBoardItem.height - minorPadding * 2 - 3f);

		rectLeaderBoardSubItem_3 = new Rect(rectLeaderBoardSubItem_2.xMax + minorPadding * 3, 0, rectLeaderBoardItem.width * 0.53f, rectLeaderBoardItem.height);
		rectLeaderBoardSubItem_4 = new Rect(rectLeaderBoardSubItem_3.xMax, 0, rectLeaderBoardItem.width * 0.2f, rectLeaderBoardItem.height);
		rectLeaderBoardClose = new Rect(rectLeaderBoardGroup.x + rectLeaderBoardGroup.width - iconButtonSize * 0.7f, rectLeaderBoardGroup.y, iconButtonSize, iconButtonSize);

		//Level group of items
		rectLevelGroup = new Rect(levelScrollPadding, levelScrollPadding - _tabTopVar, guiHelper.ScreenWidth - levelScrollPadding * 2, guiHelper.ScreenHeight - levelScrollPadding * 2 + _tabTopVar * 2);
		rectLevelBox = new Rect(0, thinPadding + _tabTopVar, rectLevelGroup.width, rectLevelGroup.height - thinPadding - _tabTopVar);
		rectLevelHead = new Rect((rectLevelGroup.width - submenuHeadWidth) / 2, guiHelper.value(10) + _tabTopVar, submenuHeadWidth, h * 1.2f);
		rectLevelClose = new Rect(rectLevelGroup.x + rectLevelGroup.width - iconButtonSize * 0.7f, rectLevelGroup.y, iconButtonSize, iconButtonSize);

		// Only the spacing uses rows and cols. The OnGUI loops use the literals 2 and 5.
		int rows = 2;
		int cols = 5;

		float levelItemSize = guiHelper.value(140);

		// x and y hold the gap between icons, not a position. With an inner width of 1000 and icon
		// size 140: (1000 - 700) / 6 = 50, giving six equal gaps including both edges.
		rectLevelItem = new Rect((rectLevelBox.width - cols * levelItemSize) / (cols + 1), (rectLevelBox.height - rows * levelItemSize) / (rows + 1), levelItemSize, levelItemSize);

		//Styles
		uiBGStyle = new GUIStyle(defaultGuiSkin.box);
		
		// Copied styles. Awake changes font sizes, alignments and backgrounds on these copies
		// below.
		uiButtonStyle = new GUIStyle(guiSkin.button);
		ui3xBoxStyle = new GUIStyle(defaultGuiSkin.box);
		uiSubmenuHeadStyle = new GUIStyle(defaultGuiSkin.label);
		uiPlainButtonStyle = new GUIStyle(defaultGuiSkin.button);
		uiPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiLevelLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiMicroPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiSmallPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiHorSliderStyle = new GUIStyle(guiSkin.horizontalSlider);
		uiHorSliderBtnStyle = new GUIStyle(guiSkin.horizontalSliderThumb);
		uiLargeBox = new GUIStyle(defaultGuiSkin.box);
		uiScrollVer = new GUIStyle(guiSkin.verticalScrollbar);
		uiScrollHor = new GUIStyle(guiSkin.horizontalScrollbar);
		// Drawn full-screen behind the quit popup and handed to LeaderBoardConnector.
		uiBlockerStyle = GUIHelper.SetBackground(defaultGuiSkin.label, 0f, 0f, 0f, 0.5f);

		uiMediumPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);

        // Copied from the small label style so both share its look. It is then aligned right so
        // scores line up at the row's right edge.
        uiSmallPlainLabelStyle_score = new GUIStyle(uiSmallPlainLabelStyle);

        ui3xBoxStyle.normal.background = (Texture2D) Box_3xTexture;
		uiLargeBox.normal.background = (Texture2D) LargeBox;
		uiSubmenuHeadStyle.normal.background = (Texture2D) submenuHeadTexture;
		// Copying the normal text colour into hover and active keeps the tabs and level numbers,
		// which are drawn as buttons, from changing colour under the pointer.
		uiSubmenuHeadStyle.active.textColor = uiSubmenuHeadStyle.hover.textColor = uiSubmenuHeadStyle.normal.textColor;
		uiLevelLabelStyle.active.textColor = uiLevelLabelStyle.hover.textColor = uiLevelLabelStyle.normal.textColor;
		
		
		// A chained assignment gives all four styles the same scaled font size.
		uiButtonStyle.fontSize = uiSubmenuHeadStyle.fontSize = uiPlainLabelStyle.fontSize = uiLevelLabelStyle.fontSize = guiHelper.value(42);
		uiMicroPlainLabelStyle.fontSize = guiHelper.value(30);
		uiMediumPlainLabelStyle.fontSize = guiHelper.value(42);
		uiSmallPlainLabelStyle_score.fontSize = uiSmallPlainLabelStyle.fontSize = guiHelper.value(42);
		uiMicroPlainLabelStyle.alignment = uiPlainLabelStyle.alignment = TextAnchor.MiddleLeft;
		uiLevelLabelStyle.alignment = TextAnchor.MiddleCenter;
		uiSmallPlainLabelStyle.alignment = TextAnchor.MiddleLeft;

        uiSmallPlainLabelStyle_score.alignment = TextAnchor.MiddleRight;

		bgRect = new Rect(0, 0, guiHelper.ScreenWidth, guiHelper.ScreenHeight);
		
		scoreScroll = new Vector2(0, 0);
		achievementScroll = new Vector2(0, 0);

        // Keeps the screen from dimming while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // Needs an AudioSource on this GameObject, since audio is read here and set in Start and
        // OnGUI.
        openingMusicInitVolume = audio.volume;
        
        // Must follow the style setup above, since the connector receives these styles and the
        // yes/no textures for its own dialogs.
        LeaderBoardConnector.GUIInit(ui3xBoxStyle, uiBlockerStyle, uiButtonStyle, uiMediumPlainLabelStyle, ButtonYes, ButtonNo);


        //Yes No dialog
        {
            // The popup group is the same size as the main menu and centred. The fractions below
            // use the group's height, so h = 76.5 and p = 45 here as well.
            rectPopupGroup = guiHelper.createCenteredRect(guiHelper.value(675), guiHelper.value(450));

            iconButtonSize = guiHelper.value(120);
            submenuHeadWidth = guiHelper.value(360);


            //Rects for containers

            w = 0.8f * rectPopupGroup.width;
            h = 0.17f * rectPopupGroup.height;
            p = 0.1f * rectPopupGroup.height;
            hSlider = p * 0.3f;
            float columnSpace = p / 2;


            rectPopupBox = new Rect(0, thinPadding, rectPopupGroup.width, rectPopupGroup.height - thinPadding);

            rectPopupClose = new Rect(rectPopupGroup.x + rectPopupGroup.width - iconButtonSize * 0.7f, rectPopupGroup.y, iconButtonSize, iconButtonSize);
            rectPopupHeading = new Rect((rectPopupGroup.width - submenuHeadWidth) / 2, guiHelper.value(10), submenuHeadWidth, h * 1.2f);

            // The message area is 2h tall and starts 2.2p down. The yes/no buttons sit p below it.
            rectPopupContent = new Rect((rectPopupBox.width - w) / 2, p * 2.2f, w, h * 2.0f);

            float yesNoSize = guiHelper.value(100);
            float centerX = rectPopupBox.x + rectPopupBox.width/2;
            // The buttons sit on either side of the centre line, columnSpace from it. With width
            // 675, centre 337.5, columnSpace 22.5 and size 100: YES at x 215, NO at x 360.
            rectPopupButton_1_1 = new Rect(centerX - yesNoSize - columnSpace, rectPopupContent.yMax + p, yesNoSize, yesNoSize);
            rectPopupButton_1_2 = new Rect(centerX + columnSpace, rectPopupButton_1_1.y, yesNoSize, yesNoSize);

        }        
    }

	/// <summary>
	/// Start runs after Awake, so openingMusicInitVolume is already captured when the saved music
	/// volume is applied.
	/// </summary>
	void Start()
	{
		//Volumes
		musicVolume = Settings.getMusicVolume();
		soundVolume = Settings.getSoundVolume();
		audio.volume = openingMusicInitVolume * musicVolume;

		// The manifest is stored statically. The level page reads it on every draw.
		Settings.manifest = Settings.getManifest();
	}

	/// <summary>
	/// Unity calls OnGUI several times a frame, once per GUI event. A menuView change made by a
	/// click takes effect on the next call.
	/// </summary>
	void OnGUI()
	{
		if(!isLoadSceneReq)
		{
			// Runs before any drawing on every call while no scene load is requested.
			LeaderBoardConnector.ProcessTaskInQueue();

			//Background texture image
			GUI.DrawTexture(bgRect, bgTexture, ScaleMode.StretchToFill);

			// A true result skips all menu pages for this call. Only the background and the
			// connector's own GUI are drawn.
			if (!LeaderBoardConnector.OnGUIFBLogin())
            {
				if (menuView == MenuView.MainMenu)
				{
					GUI.BeginGroup(rectMainMenuGroup);
					GUI.Box(rectMainMenuBox, "", ui3xBoxStyle);

					// Each button only switches menuView. The new page is drawn from the next
					// OnGUI call.
					if (GUIHelper.drawCustomButton(rectPlayBtn, new GUIContent("PLAY"), uiButtonStyle))
					{
						menuView = MenuView.Levels;
					}
					if (GUIHelper.drawCustomButton(rectSettingsBtn, new GUIContent("SETTINGS"), uiButtonStyle))
					{
						menuView = MenuView.Settings;
					}
					if (GUIHelper.drawCustomButton(rectLeaderBoardBtn, new GUIContent("LEADERBOARD"), uiButtonStyle))
					{
						menuView = MenuView.GlobalLeaderBoard;
					}
                    // EXIT is only offered on Android. Elsewhere the quit popup is reached only
                    // through Escape.
                    if (Application.platform == RuntimePlatform.Android)
                    {
					    if (GUIHelper.drawCustomButton(rectExitBtn, new GUIContent("EXIT"), uiButtonStyle))
					    {
					    	menuView = MenuView.QuitConfirm;
					    }
                    }
					GUI.EndGroup();

                    // Escape (the Android back key) on the main menu opens the quit confirmation
                    // and does not quit directly. A key that closed another page earlier in this
                    // frame does not count, as OnGUI runs more than once a frame.
                    if (Input.GetKeyDown(KeyCode.Escape) && menuViewAtFrameStart == MenuView.MainMenu)
                    {
						menuView = MenuView.QuitConfirm;
                    }

					//Facebook button
					if (!FB.IsLoggedIn)
						if (GUI.Button(btnFacebook, new GUIContent(FacebookIcon), uiPlainButtonStyle))
						{
							// Only the connector's flag is set here. The connector's GUI runs in
							// OnGUIFBLogin at the top of OnGUI.
							LeaderBoardConnector.isShowFBLogin = true;
						}
				}
				
				else if (menuView == MenuView.Levels)
				{
					GUI.BeginGroup(rectLevelGroup);

					GUI.Box(rectLevelBox, "", ui3xBoxStyle);
					GUIHelper.drawCustomLabel(rectLevelHead, new GUIContent("SELECT LEVEL"), uiSubmenuHeadStyle);
					// With no manifest, currentLevel stays -1, so only the first icon (count 0) is
					// unlocked. int.Parse throws FormatException if the stored level is not an
					// integer string.
					int currentLevel = -1;
					if(Settings.manifest != null)
						currentLevel = int.Parse(Settings.manifest["level"].ToString());

					int count = 0;
					for (int row = 0; row < 2; row++)
					{
						for (int col = 0; col < 5; col++)
						{
							Rect r = new Rect(rectLevelItem);
							// The right-hand r.x is read before the assignment, so x = gap + (gap
							// + size) * col. With gap 50 and size 140, the columns start at 50,
							// 240, 430, 620 and 810.
							r.x += (r.x + r.width) * col;
							// rectLevelItem.y is relative to the box, so the box top is added.
							// Each row then adds gap + size.
							r.y = rectLevelBox.yMin + r.y + (r.y + r.height) * row;

							GUI.DrawTexture(r, LevelIcon);
							Rect r1 = new Rect(r);
							// The number's rect is nudged 2 left and 4 up from the icon.
							r1.x -= 2f;
							r1.y -= 4f;
							// An icon is locked when count > currentLevel + 1. With currentLevel
							// 2, icons 0 to 3 (labelled 1 to 4) are playable. For locked icons the
							// lock texture is drawn over the number.
							if(count > (currentLevel+1))
							{
								GUIHelper.drawCustomLabel(r1, new GUIContent((count+1).ToString()), uiLevelLabelStyle);
								GUI.DrawTexture(r, LevelIconLocked);
							}
							else
								if (GUIHelper.drawCustomButton(r1, new GUIContent((count+1).ToString()), uiLevelLabelStyle))
								{
									// Stores the zero-based index, so button "3" stores 2. The
									// scene itself loads later, in LateUpdate.
									Settings.setLevel(count);
									isLoadSceneReq = true;
								}
								
							count++;
						}
					}

					GUI.EndGroup();

					GUI.DrawTexture(rectLevelClose, CloseTexture, ScaleMode.StretchToFill);
					// Escape closes this page as well as the close button.
					if (GUI.Button(rectLevelClose, "", uiPlainButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
					{
						menuView = MenuView.MainMenu;
					}
				}

				else if (menuView == MenuView.Settings)
				{
					// Read from Settings on every call, so a change made on the difficulty page
					// shows at once.
					int currentDifficulty = Settings.getDifficulty();
					
					GUI.BeginGroup(rectSettingsGroup);
					GUI.Box(rectSettingsBox, "", ui3xBoxStyle);
					GUIHelper.drawCustomLabel(rectSettingsHeading, new GUIContent("SETTINGS"), uiSubmenuHeadStyle);
					
					if (GUIHelper.drawCustomButton(rectSettingItem1, new GUIContent(difficultyLevels[currentDifficulty]), uiButtonStyle))
					{
						menuView = MenuView.DifficultyLevel;
					}

					//Slider
                    GUI.Label(rectSettingItem2, "", uiButtonStyle);
					GUI.Label(rectSettingItem3, "", uiButtonStyle);
					
					GUIHelper.drawCustomLabel(rectSettingItem2_1, new GUIContent("MUSIC"), uiPlainLabelStyle);
					GUIHelper.drawCustomLabel(rectSettingItem3_1, new GUIContent("SOUND"), uiPlainLabelStyle);
					
					// The sliders change the fields live, and the music volume is applied
					// immediately. Settings saves them only when the page closes below.
					musicVolume = GUI.HorizontalSlider(rectSettingItem2_2, musicVolume, 0, 1, uiHorSliderStyle, uiHorSliderBtnStyle);
					soundVolume = GUI.HorizontalSlider(rectSettingItem3_2, soundVolume, 0, 1, uiHorSliderStyle, uiHorSliderBtnStyle);
                    audio.volume = openingMusicInitVolume * musicVolume;

					GUI.EndGroup();

					GUI.DrawTexture(rectSettingsClose, CloseTexture, ScaleMode.StretchToFill);
					if (GUI.Button(rectSettingsClose, "", uiPlainButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
					{
						menuView = MenuView.MainMenu;
						Settings.setMusicVolume(musicVolume);
						Settings.setSoundVolume(soundVolume);
					}
				}
				
				else if (menuView == MenuView.DifficultyLevel)
				{
					GUI.BeginGroup(rectMainMenuGroup);
					GUI.Box(rectMainMenuBox, "", ui3xBoxStyle);
					
					// This page has no close button or Escape check. Picking a difficulty saves it
					// and returns to Settings.
					if (GUIHelper.drawCustomButton(rectDiffItem1, new GUIContent(difficultyLevels[0]), uiButtonStyle))
					{
						Settings.setDifficulty(0);
						menuView = MenuView.Settings;
					}
					if (GUIHelper.drawCustomButton(rectDiffItem2, new GUIContent(difficultyLevels[1]), uiButtonStyle))
					{
						Settings.setDifficulty(1);
						menuView = MenuView.Settings;
					}
					if (GUIHelper.drawCustomButton(rectDiffItem3, new GUIContent(difficultyLevels[2]), uiButtonStyle))
					{
						Settings.setDifficulty(2);
						menuView = MenuView.Settings;
					}

					GUI.EndGroup();
				}
				
				else if (menuView == MenuView.GlobalLeaderBoard || menuView == MenuView.FriendsLeaderBoard || menuView == MenuView.Achievements)
				{
					GUI.BeginGroup(rectLeaderBoardGroup);
					
					GUI.Box(rectLeaderBoardBox, "", uiLargeBox);

					// Rect is a struct, so these are copies, and shifting them leaves the stored
					// tab rects unchanged.
					Rect r1 = rectLeaderBoardHead;
					Rect r2 = rectFriendsLBHead;
					
					// The tab that is not selected is raised by _tabTopVar. On the Achievements
					// view, neither tab moves.
					if (menuView == MenuView.GlobalLeaderBoard)
					{
						r2.y -= _tabTopVar;
					}
					else if (menuView == MenuView.FriendsLeaderBoard)
					{
						r1.y -= _tabTopVar;
					}

					if (GUIHelper.drawCustomButton(r1, new GUIContent("GLOBAL"), uiSubmenuHeadStyle))
					{
						menuView = MenuView.GlobalLeaderBoard;
					}
					if (GUIHelper.drawCustomButton(r2, new GUIContent("FRIENDS"), uiSubmenuHeadStyle))
					{
						menuView = MenuView.FriendsLeaderBoard;
					}
					
					float itemSpacing = guiHelper.value(10);
					
					if (menuView == MenuView.GlobalLeaderBoard || menuView == MenuView.FriendsLeaderBoard)
					{
						List<List<object>> lbList = new List<List<object>>();
						if (menuView == MenuView.GlobalLeaderBoard)
						{
							lbList = LeaderBoardConnector.GlobalLeaderBoardResult;
						}
						else if (menuView == MenuView.FriendsLeaderBoard)
						{
							lbList = LeaderBoardConnector.FriendsLeaderBoardResult;
						}

						// Each row takes its height plus itemSpacing. Example: 100 + 10 = 110 per
						// row, so 12 rows give 1320. Mathf.Max keeps short lists at the view's
						// height, so they do not scroll.
						int numRows = lbList.Count;
						float subPadding = rectLeaderBoardItem.height + itemSpacing;
						float innerScrollHeight = subPadding * numRows;
						Rect innerRect = new Rect(rectLeaderBoardScroll.x, rectLeaderBoardScroll.y, rectLeaderBoardItem.width, Mathf.Max(rectLeaderBoardScroll.height, innerScrollHeight));

						// Kept so that Update can hit-test touches and find the scroll bounds for
						// inertia.
						scrollViewRect = rectLeaderBoardScroll;
						innerScrollViewRect = innerRect;

						// Both this call and Update's touch handling write scoreScroll.
						scoreScroll = GUI.BeginScrollView(rectLeaderBoardScroll, scoreScroll, innerRect, false, true);
						GUI.BeginGroup(innerRect);
						for (int i = 0; i < numRows; ++i)
						{
							// Row layout as read here: entry 1 is the name, 3 is the score, 4
							// holds image bytes, and 5 holds the decoded texture.
							IList<object> leader = lbList[i];
							float y = subPadding * i;
							Rect r = new Rect(0, y, rectLeaderBoardItem.width, rectLeaderBoardItem.height);
                            GUI.Label(r, new GUIContent(""), uiButtonStyle);
                            GUI.BeginGroup(r);

                            GUIHelper.drawCustomLabel(rectLeaderBoardSubItem_1, new GUIContent((i + 1).ToString()), uiSmallPlainLabelStyle);

                            // A five-entry row is decoded once, and the texture is appended as
                            // entry 5, so later calls reuse it. LoadImage replaces the 100x100
                            // size with the image's own size.
                            if (leader.Count == 5)
                            {
                                Texture2D tex = new Texture2D(100, 100);
                                tex.LoadImage((byte[])leader[4]);
                                leader.Add(tex);
                            }
                            if (leader.Count >= 6)
                            {
                                // Any exception from the cast or the draw is caught, so the name
                                // and score still draw.
                                try
                                {
                                    GUI.DrawTexture(rectLeaderBoardSubItem_2, (Texture)leader[5], ScaleMode.ScaleToFit);
                                }
                                catch
                                { }
                            }
                            else
                            {
                                GUI.DrawTexture(rectLeaderBoardSubItem_2, DefaultAvatar, ScaleMode.ScaleToFit);
                            }

                            GUIHelper.drawCustomLabel(rectLeaderBoardSubItem_3, new GUIContent(leader[1].ToString()), uiSmallPlainLabelStyle);
                            // The score uses the right-aligned copy of the small label style.
                            GUIHelper.drawCustomLabel(rectLeaderBoardSubItem_4, new GUIContent(leader[3].ToString()), uiSmallPlainLabelStyle_score);
							
							GUI.EndGroup();
						}
						GUI.EndGroup();
						GUI.EndScrollView();
					}
					else
					{
						// Each achievement takes 200 + 10. Unlike the score list, the height is
						// the exact total with no minimum.
						float subPadding = rectAchievementItem.height + itemSpacing;
						Rect innerRect = new Rect(rectLeaderBoardScroll.x, rectLeaderBoardScroll.y, rectAchievementItem.width, subPadding * achievements.Length);

						achievementScroll = GUI.BeginScrollView(rectLeaderBoardScroll, achievementScroll, innerRect, false, true);
						GUI.BeginGroup(innerRect);
						if (achievements.Length > 0)
						{
							for (int i = 0; i < achievements.Length; ++i)
							{
								Achievement ach = achievements[i];
								float y = subPadding * i;

								string count = ach.RewardCount + " Stars";
								// The reward text is measured first so the title shrinks to fit
								// beside it. With a row width W, count width c and minorPadding 6:
								// the title is W - c - 24 wide and the count starts at W - c - 12.
								float countWidth = uiPlainLabelStyle.CalcSize(new GUIContent(count)).x;

								Rect r = new Rect(0, y, rectAchievementItem.width, rectAchievementItem.height);
								GUI.Label(r, "", uiButtonStyle);
								GUI.BeginGroup(r);

									Rect subR = new Rect(minorPadding, minorPadding, rectAchievementItem.width - countWidth - minorPadding * 4, uiPlainLabelStyle.fontSize * 1.3f);
									Rect countR = new Rect(rectAchievementItem.width - countWidth - minorPadding * 2, minorPadding, countWidth, subR.height);
									Rect localDescR = new Rect(minorPadding, subR.height + minorPadding, subR.width - minorPadding * 2, r.height);
									// top is the rect's y, so the description fills the rest of
									// the row below the title.
									localDescR.height -= localDescR.top;
									GUIHelper.drawCustomLabel(subR, new GUIContent(ach.Title), uiPlainLabelStyle);
									GUIHelper.drawCustomLabel(countR, new GUIContent(count), uiPlainLabelStyle);
									GUI.Label(localDescR, ach.Description, uiMicroPlainLabelStyle);

								GUI.EndGroup();
							}
						}
						GUI.EndGroup();
						GUI.EndScrollView();
					}

					GUI.EndGroup();
					
					GUI.DrawTexture(rectLeaderBoardClose, CloseTexture, ScaleMode.StretchToFill);
					if (GUI.Button(rectLeaderBoardClose, "", uiPlainButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
					{
						menuView = MenuView.MainMenu;
					}
				}

				else if (menuView == MenuView.Store)
				{
					// The Store page reuses the settings page's rects and close button.
					GUI.BeginGroup(rectSettingsGroup);
					GUI.Box(rectSettingsBox, "", ui3xBoxStyle);
					GUIHelper.drawCustomLabel(rectSettingsHeading, new GUIContent("STORE"), uiSubmenuHeadStyle);
					
					GUI.Label(rectSettingItem2, "UNDER DEVELOPMENT", uiButtonStyle);
					GUI.EndGroup();
					
					GUI.DrawTexture(rectSettingsClose, CloseTexture, ScaleMode.StretchToFill);
					if (GUI.Button(rectSettingsClose, "", uiPlainButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
					{
						menuView = MenuView.MainMenu;
					}
				}
                else if (menuView == MenuView.QuitConfirm)
                {
					// A full-screen label in the blocker style is drawn first, so the popup sits
					// on a dimmed screen.
					GUI.Label(new Rect(0, 0, guiHelper.ScreenWidth, guiHelper.ScreenHeight), "", uiBlockerStyle);
                    GUI.BeginGroup(rectPopupGroup);

                    GUI.Box(rectPopupBox, "", ui3xBoxStyle);

                    GUIHelper.drawCustomLabel(rectPopupContent, new GUIContent("Do you really wanna quit?"), uiButtonStyle);

                    GUI.DrawTexture(rectPopupButton_1_1, ButtonYes, ScaleMode.ScaleToFit);
                    // Transparent buttons lie over the yes/no textures. Application.Quit is
                    // ignored when running in the Unity editor.
                    if (GUI.Button(rectPopupButton_1_1, "", uiMediumPlainLabelStyle))
                    {
                        Application.Quit();
                    }

                    GUI.DrawTexture(rectPopupButton_1_2, ButtonNo, ScaleMode.ScaleToFit);
                    if (GUI.Button(rectPopupButton_1_2, "", uiMediumPlainLabelStyle))
                    {
                        menuView = MenuView.MainMenu;
                    }

                    GUI.EndGroup();
                }
			}
		}
		else
		{
			//Loading Texture
			GUI.DrawTexture(bgRect, loadingTexture, ScaleMode.StretchToFill);
			// The box in the copied default box style is drawn over the loading texture.
			GUI.Box(bgRect, "", uiBGStyle);
		}
	}
    
    /**
     * Determine scrolling by inertia applying a linear deceleration proportional to the average velocity
     */
    void Update()
    {
        // Update runs before OnGUI in each frame, so this snapshot holds the page as it was before
        // this frame's GUI events.
        menuViewAtFrameStart = menuView;
        // Any count other than one, including zero, runs the inertia branch.
        if(Input.touchCount == 1)
        {
            Touch t1 = Input.touches[0];
            bool isScrollViewTouched = IsScrollViewTouched(t1.position);

            // A new touch on the list stops any running inertia.
            if (t1.phase == TouchPhase.Began && isScrollViewTouched)
            {
                // stop any inertia scrolling
                scrollVelocity = 0;
            }
            else if (t1.phase == TouchPhase.Moved && isScrollViewTouched)
            {
				if (menuView == MenuView.GlobalLeaderBoard || menuView == MenuView.FriendsLeaderBoard)
				{
					// The finger's movement is rescaled from the touch's sample interval to the
					// frame time. Moving 30 px over a 0.02 s sample in a 0.016 s frame adds 24.
					// Touch y grows upward, so dragging up increases the scroll offset.
					scoreScroll.y += t1.deltaPosition.y * (Time.deltaTime / t1.deltaTime);
				}
            }
            else if (t1.phase == TouchPhase.Ended)
            {
                // The release speed is truncated to whole pixels per second: a 20 px move over
                // 0.016 s gives 1250. The end time is recorded even for small drags.
                if (Mathf.Abs(t1.deltaPosition.y) >= 10) // ignore small accidental drag
                {
                    scrollVelocity = (int)(t1.deltaPosition.y / t1.deltaTime);
                }
                timeTouchPhaseEnded = Time.time;
            }
        }
        else
        {
            if (scrollVelocity != 0)
            {
                // t runs from 0 at release to 1 after inertiaDuration seconds.
                float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;

                // reverse direction when view reaches top/bottom boundary i.e. scroll position < 0 || > inner view height - scroll view height
                if (scoreScroll.y <= 0 || scoreScroll.y >= innerScrollViewRect.height - scrollViewRect.height)
                {
                    // Flipping the sign at either bound makes the list bounce back instead of
                    // running past it.
                    scrollVelocity = -scrollVelocity;
                }
                // Mathf.Lerp clamps t, so the speed falls linearly to zero. With 1250 px/s at t =
                // 0.5 the speed is 625, which over a 0.016 s frame moves 10 px.
                float frameVelocity = Mathf.Lerp(scrollVelocity, 0, t);
                scoreScroll.y += frameVelocity * Time.deltaTime; // velocity is in pixels/sec

                if (t >= 1.0f)
                    scrollVelocity = 0;  // stop scrolling
            }
        }
    }

    // check if scroll view was touched - returns false if in another scroll view
    private bool IsScrollViewTouched(Vector2 touchPos)
    {
        // Touch positions count y from the bottom of the screen, while GUI rects count it from the
        // top, so y is flipped before the hit test. The scroll rect lies inside the leaderboard
        // group, so the point is made relative to that group too.
        Vector2 pos = new Vector2(touchPos.x - rectLeaderBoardGroup.x, Screen.height - touchPos.y - rectLeaderBoardGroup.y);
        // Only the list's view rect counts, so touches on the tabs or the close button do not
        // scroll it.
        return scrollViewRect.Contains(pos);
    }

    /// <summary>
    /// The request set in OnGUI is acted on here, on a later frame.
    /// </summary>
    void LateUpdate()
    {
        if (isLoadSceneReq && !isSceneLoaded)
        {
            PlayerPrefs.SetInt("DevMode", 0);
			Application.LoadLevel("game");
			// Keeps LoadLevel from being called again on the frames before this object goes away
			// with the old scene.
			isSceneLoaded = true;
        }
    }
}
