/*
 * Runs one level of a strike game. OnBaseClick starts a strike, a timed animation lifts the gilli,
 * a TryFlyHit call inside a short window hits it, and physics carries it until it stops. The
 * strike then costs a life or adds the distance travelled to the score. Update moves the strike
 * through GilliState by time elapsed since the strike began. OnGUI draws the HUD and dialogs,
 * advances the Complete and ShowMessage states on timers, and carries out scene changes. Replay
 * and next level reset this component in place through VirtualLoadLevel, while going home loads
 * scene 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class GilliPlayer : MonoBehaviour
{

	public GameObject game;
	public GameObject mainCamera;
	public GameObject startButton;
	
	public GUISkin defaultGuiSkin;
	public GUISkin guiSkin;
	
	public GameObject gilli;
	/// <summary>
	/// startFlow takes one hit off this count at the start of each strike. Awake copies the
	/// inspector value into maxHits so that VirtualLoadLevel can restore it and the HUD can show
	/// "left/max".
	/// </summary>
	public int hitsRemaining = 50;
	/// <summary>
	/// Awake copies this into initalLives. UpdateStatus takes one off for each failed strike, and
	/// the saved figure for lives lost is initalLives - livesRemaining.
	/// </summary>
	public int livesRemaining = 5;
	/// <summary>
	/// timeBetweenHits and timeForMessage are the seconds OnGUI waits before Complete becomes
	/// ShowMessage and before ShowMessage resets the strike. Both count as 0 when the strike ended
	/// with gilliHitState still Idle.
	/// </summary>
	public int timeBetweenHits = 2;
	public int timeForMessage = 1;
	
	public Texture barBgTexture;
	public Texture barFillTexture;
	
	public Texture helpGreenBar;
	public Texture helpSwipeDir;
	
	public Texture ButtonTexture;
	
	public Texture ButtonHomeTexture;
	public Texture ButtonMuteTexture;
	public Texture ButtonUnMuteTexture;
	
	public Texture ButtonMenuTexture;
	public Texture ButtonReplayTexture;
	public Texture ButtonNextLevel;
	public Texture ButtonPlayLevel;
	
	public Texture ButtonPause;
	public Texture ButtonResume;
	
	public Texture ButtonYes;
	public Texture ButtonNo;
		
	public Texture BlackLabelBg;
	
	public Texture CloseTexture;
	public Texture Box_3xTexture;
	public Texture submenuHeadTexture;

	public Texture SceneChangeBg;
	
	// Variables
	private GAFMovieClip playerAnimation;
	private GAFMovieClip pegionAnimation;
	private GUIHelper guiHelper;
	
	/// <summary>
	/// These two map the gilli's local height to hitBarValue in Update: min((y - 0.6) / 3, 1). For
	/// example, y = 2.1 gives 0.5, and any y of 3.6 or more fills the bar.
	/// </summary>
	private float gilliOnFloorVal = 0.6f;
	private float gilliFirstMoveMagnitude = 3f;
	private float minUpDir = 0.2f;
	private float maxUpDir = 0.6f;
	/// <summary>
	/// Seconds after flowStartTime at which Update moves OnHitGround to OnAir, OnAir to
	/// PerfectTime, PerfectTime to Hit or Missed, and Hit to the launch. The hit window is
	/// therefore 1.05 s to 1.47 s, which is 0.42 s.
	/// </summary>
	private float[] animationTiming = new float[] {0.83f, 1.05f, 1.47f, 1.49f};
	private int padding = 10;
	private float buttonSize = 0.2f;
	/// <summary>
	/// OnGroundHit applies the ground values once per strike. FlyHit picks a random launch speed
	/// scale between minFlyHitForce and maxFlyHitForce and adds flyHitTorque.
	/// </summary>
	private float groundHitForce = 450f;
	private float groundHitTorque = 10f;
	private float minFlyHitForce = 20f;
	private float maxFlyHitForce = 66f;
	private float flyHitTorque = 60f;
	/// <summary>
	/// resumeGame, VirtualLoadLevel and Update restore this value after any timeScale of 0.
	/// </summary>
	private float initTimeScale = 1f;
	/// <summary>
	/// Only the first callout raises the font material's render queue by 100. Later callouts keep
	/// the raised value instead of adding again.
	/// </summary>
	private bool isFirstCallout = true;
	
	//UI Settings
	private GUIStyle uiButtonStyle;
	private GUIStyle uiWoodLabelStyle;
	private GUIStyle uiPlainButtonStyle;
	private GUIStyle uiPlainLabelStyle;
	private GUIStyle uiMediumPlainLabelStyle;
	private GUIStyle uiBigPlainLabelStyle;
	private GUIStyle uiBlackLabelStyle;
	
	private GUIStyle hitBarBGStyle;
	private GUIStyle hitBarFillStyle;
	private GUIStyle emptyBoxStyle;
	private GUIStyle uiPlainRightStyle;
	private GUIStyle uiSubmenuHeadStyle;
	private GUIStyle ui3xBoxStyle;
	private GUIStyle uiBlockerStyle;
	
	private Rect rectStrikeBar;
	private Rect rectBtnHome;
	private Rect rectBtnPause;
	private Rect rectBtnNextLevel;
	private Rect rectBtnMute;
	
	private Rect rectHits;
	private Rect rectScore;
	private Rect rectLife;
	private Rect rectLevel;
	private Rect rectTarget;
	
	private Rect rectHitsLabel;
	private Rect rectScoreLabel;
	private Rect rectLifeLabel;
	private Rect rectLevelLabel;
	private Rect rectTargetLabel;
	
	private Rect rectHitsDisplay;
	private Rect rectScoreDisplay;
	private Rect rectLifeDisplay;
	private Rect rectLevelDisplay;
	private Rect rectTargetDisplay;
	
	private Rect rectHelpGreenBar;
	private Rect rectHelpSwipe;
	
	private Rect rectPopupGroup;
	private Rect rectPopupBox;
	private Rect rectResultClose;
	private Rect rectPopupHeading;
	private Rect rectWonItem1;
	private Rect rectWonItem2;
	private Rect rectWonItem3;
	private Rect rectWonItem1_1;
	private Rect rectWonItem1_2;
	private Rect rectWonItem2_1;
	private Rect rectWonItem2_2;
	private Rect rectWonItem3_1;
	private Rect rectWonItem3_2;
	private Rect rectPopupButton_2_1;
	private Rect rectPopupButton_2_2;
	private Rect rectPopupButton_2_3;
	private Rect rectPopupContent;
	private Rect rectPopupButton_1_1;
	private Rect rectPopupButton_1_2;
	private Rect rectFull;
	
	// State Variables
	private GilliState prevState;
	/// <summary>
	/// Comparisons such as state &gt; PerfectTime and state &gt;= ShowMessage depend on the
	/// declared order of GilliState, so reordering that enum changes which branches run.
	/// </summary>
	private GilliState state;
	/// <summary>
	/// Idle at the start of a strike, TriedToHit after an accepted TryFlyHit, and Hit after FlyHit
	/// launches. SetOutState can overwrite it, for example with Catch.
	/// </summary>
	private GilliHitState gilliHitState;
	private float hitBarValue;
	/// <summary>
	/// Mirrors the last setBoundaryState argument, so Update turns the blockers on only once per
	/// landing.
	/// </summary>
	private bool boundaryState;
	public GameOrganizer gameOrg;
	private TapBase tBase;
	private GameObject[] opponentPlayers;
	private GAFMovieClip[] loopAnimations;
	public GameObject possibleCatcher;
	private float hitAngle;
	/// <summary>
	/// Taken from Time.time, which is scaled time. The strike timeline therefore stops while
	/// timeScale is 0, whether from pause or from the first-run help.
	/// </summary>
	private float flowStartTime;
	private int score;
	/// <summary>
	/// Holds the Time.time at which the strike entered Complete, and later ShowMessage. OnGUI
	/// measures both of its delays from it.
	/// </summary>
	private float _deltaTime;
	private float _catchTime;
	private Rigidbody gilliRB;
	private Vector3 gilliInitPos;
	private Quaternion gilliInitAngle;
	private GameObject pegions;
	private Vector3 pegionInitPos;
	private CameraControl cameraControl;
	private bool isFirstRun;
	private int distanceTravelled;
	private bool isMute;
	public bool isPaused;
	private bool isShowGotoMenu;
	/// <summary>
	/// pauseGame saves the gilli's velocity and the pan state here, and resumeGame puts them back.
	/// </summary>
	private Vector3 gilliVelocityAtPause;
	private bool panStateAtPause;
	
	private AudioSource[] aud_gilli;
	/// <summary>
	/// Makes sure the catcher's catch clip is started only once per strike; resetStrike clears it.
	/// </summary>
	private bool isCatched;
	/// <summary>
	/// Inspector volumes before the saved music and sound settings scale them.
	/// </summary>
	private float[] initVolumes;
	
	private Vector3 initCamPos;
	
	private int maxHits;
	private int initalLives;
	
	/// <summary>
	/// isFinalSaveTriggered makes the result save run once per result screen. isSaveNow is the
	/// one-shot that performs it.
	/// </summary>
	private bool isFinalSaveTriggered;
	private bool isSaveNow;
	public bool isStopGillyFlySound;
	
	/// <summary>
	/// Switches the win popup from the score table to the short view with menu, replay and next
	/// buttons.
	/// </summary>
	private bool isShortScoreDisplayed;
	/// <summary>
	/// A request handled at the top of the next OnGUI. sceneToLoad 0 loads scene 0, and 1 resets
	/// this scene in place.
	/// </summary>
	private bool isSceneChangeTriggered;
	private int sceneToLoad;
	
	private int currentLevel;
	private int targetScore;
	private int garbageCollectedAt;
	/// <summary>
	/// Awake does not initialise garbageCollectedAt, so the first forced collection happens 10000
	/// frames after the count starts at 0, and after that every 10000 frames.
	/// </summary>
	private int garbageCollectionTime = 10000;
	
	/// <summary>
	/// isGotoNextLevelScreen shows the confirmation dialog. isGotoNextLevel, once confirmed, makes
	/// OnGUI show the result popup instead of the HUD.
	/// </summary>
	private bool isGotoNextLevel;
	private bool isGotoNextLevelScreen;
	/// <summary>
	/// One entry for each aud_gilli index, filled by pauseResumeAudio when pausing and read when
	/// resuming.
	/// </summary>
	private List<bool> playingAudios = new List<bool>();
	
	/// <summary>
	/// Caches components, builds every GUI style and Rect once from the screen size, applies the
	/// saved mute and volume settings, and reads the level's target score.
	/// </summary>
	private void Awake()
	{
		currentLevel = Settings.getLevel();
		initalLives = livesRemaining;
		
		playerAnimation = gameObject.GetComponentInChildren<GAFMovieClip>();
		pegions = GameObject.Find("PegionAnim");
		if(pegions != null)
		{
			pegionAnimation = pegions.GetComponent<GAFMovieClip>();
		}
		gilliRB = gilli.GetComponent<Rigidbody>();
		gameOrg = game.GetComponent<GameOrganizer>();
		cameraControl = mainCamera.GetComponent<CameraControl>();
		tBase = startButton.GetComponent<TapBase>();
		aud_gilli = mainCamera.GetComponents<AudioSource>();
		
		guiHelper = new GUIHelper();
		
		gilliInitPos = gilli.transform.localPosition;
		gilliInitAngle = gilli.transform.localRotation;
		
		if(pegions != null)
			pegionInitPos = pegions.transform.localPosition;
		
		// padding is replaced by its scaled value before any Rect below uses it.
		padding = guiHelper.value(padding);
		
		// The strike bar scales with the short edge.
		float minDim = Mathf.Min(guiHelper.ScreenWidth,guiHelper.ScreenHeight);
		float strikeBarHeight = minDim * buttonSize;
		// strikeBarHeight is only a size unit. The bar's width is a quarter of it, and the help
		// images use 1.5 and 2 times it. With a short edge of 720, the unit is 144 and the width
		// is 36.
		float strikeBarWidth = strikeBarHeight * 0.25f;
		float strikeBarTopPadding = strikeBarWidth + padding + guiHelper.value(100);
		// The bar sits padding away from the right edge and runs from strikeBarTopPadding down to
		// 2 * padding above the bottom.
		rectStrikeBar = new Rect(guiHelper.ScreenWidth - strikeBarWidth - padding,
			strikeBarTopPadding,strikeBarWidth,guiHelper.ScreenHeight - strikeBarTopPadding - padding*2);
		
		emptyBoxStyle = new GUIStyle(defaultGuiSkin.box);
		hitBarBGStyle = new GUIStyle(defaultGuiSkin.box);
		hitBarFillStyle = new GUIStyle(defaultGuiSkin.box);
		hitBarBGStyle.normal.background = barBgTexture as Texture2D;
		hitBarFillStyle.normal.background = barFillTexture as Texture2D;
		
		uiButtonStyle = new GUIStyle(guiSkin.button);
		uiWoodLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiPlainButtonStyle = new GUIStyle(defaultGuiSkin.button);
		uiPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiMediumPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiBigPlainLabelStyle = new GUIStyle(defaultGuiSkin.label);
		uiBlackLabelStyle = new GUIStyle(defaultGuiSkin.label);
		// A half-transparent black label drawn over the whole screen behind each modal dialog.
		uiBlockerStyle = GUIHelper.SetBackground(defaultGuiSkin.label, 0f, 0f, 0f, 0.5f);
		
		uiWoodLabelStyle.normal.background = ButtonTexture as Texture2D;
		uiPlainLabelStyle.fontSize = uiBlackLabelStyle.fontSize = guiHelper.value(30);
		// Wide screens get the smaller font. For example, 1280x720 has a ratio of 1.78 and uses
		// 26, while 1024x1024 has a ratio of 1 and keeps 30.
		if ((float)Screen.width / Screen.height >= (1.2f))
			uiPlainLabelStyle.fontSize = uiBlackLabelStyle.fontSize = guiHelper.value(26);
		uiBigPlainLabelStyle.fontSize = guiHelper.value(58);
		uiBlackLabelStyle.normal.background = BlackLabelBg as Texture2D;
		uiPlainLabelStyle.alignment = TextAnchor.MiddleLeft;
		uiBlackLabelStyle.alignment = TextAnchor.MiddleCenter;
		
		float btnY = guiHelper.value(60);
		float btnHomeSize = guiHelper.value(120);
		float resultTitleWidth = guiHelper.value(360);
		// Every popup Rect below is relative to this group because it is drawn inside
		// GUI.BeginGroup. rectResultClose is the exception: it is drawn outside the group, so it
		// adds the group's x and y itself.
		rectPopupGroup = guiHelper.createCenteredRect(guiHelper.value(675),guiHelper.value(450));
		float resultItemWidth = 0.8f * rectPopupGroup.width;
		float resultItemHeight = 0.17f * rectPopupGroup.height;
		float heightPad = 0.1f * rectPopupGroup.height;
		float itemPad = heightPad * 0.3f;
		float sidePad = guiHelper.value(20);
		
		rectFull = new Rect(0f,0f,guiHelper.ScreenWidth,guiHelper.ScreenHeight);
		// The box starts btnY below the group's top, leaving room for the heading above it.
		rectPopupBox = new Rect(0f,btnY,rectPopupGroup.width,rectPopupGroup.height - btnY);
		rectResultClose = new Rect(rectPopupGroup.x+rectPopupGroup.width - btnHomeSize * 0.7f,
			rectPopupGroup.y, btnHomeSize, btnHomeSize);
		rectPopupHeading = new Rect((rectPopupGroup.width - resultTitleWidth)/2, guiHelper.value(10), resultTitleWidth, resultItemHeight * 1.2f);
		
		// Three result rows are stacked with an itemPad gap. Each row is split into a label column
		// one third of the row wide, inset by sidePad, and a value column filling the rest.
		rectWonItem1 = new Rect((rectPopupBox.width - resultItemWidth) /2,heightPad * 2.2f, resultItemWidth, resultItemHeight * 1.3f);
		rectWonItem2 = new Rect(rectWonItem1.x,rectWonItem1.y + rectWonItem1.height + itemPad,rectWonItem1.width,rectWonItem1.height);
		rectWonItem3 = new Rect(rectWonItem2.x,rectWonItem2.y + rectWonItem2.height + itemPad,rectWonItem2.width,rectWonItem2.height);
		rectWonItem1_1 = new Rect(rectWonItem1.x + sidePad,rectWonItem1.y,rectWonItem1.width/3f,rectWonItem1.height);
		rectWonItem1_2 = new Rect(rectWonItem1_1.x + rectWonItem1_1.width,
			rectWonItem1.y,rectWonItem1.width - sidePad * 2f - 3f - rectWonItem1_1.width,rectWonItem2.height);
		rectWonItem2_1 = new Rect(rectWonItem2.x + sidePad,rectWonItem2.y,rectWonItem1_1.width,rectWonItem2.height);
		rectWonItem2_2 = new Rect(rectWonItem2_1.x + rectWonItem2_1.width,
			rectWonItem2_1.y,rectWonItem1_2.width,rectWonItem1_2.height);
		rectWonItem3_1 = new Rect(rectWonItem3.x + sidePad,rectWonItem3.y,rectWonItem2_1.width,rectWonItem3.height);
		rectWonItem3_2 = new Rect(rectWonItem3_1.x + rectWonItem3_1.width,
			rectWonItem3_1.y,rectWonItem2_2.width,rectWonItem2_2.height);
		
		rectPopupContent = new Rect((rectPopupBox.width - resultItemWidth) /2,heightPad * 2.2f, resultItemWidth, resultItemHeight * 2f);
		
		float popupBtnWidth = guiHelper.value(100);
		float midPop = rectPopupBox.x + rectPopupBox.width/2f;
		
		// The _1_x pair sits on either side of midPop with a gap of heightPad. The _2_x trio
		// centres its middle button on midPop.
		rectPopupButton_1_1 = new Rect(midPop - popupBtnWidth - (heightPad/2f),
			rectPopupContent.yMax + heightPad,popupBtnWidth,popupBtnWidth);
		rectPopupButton_1_2 = new Rect(midPop + (heightPad/2f),
			rectPopupButton_1_1.y,popupBtnWidth,popupBtnWidth);
		rectPopupButton_2_1 = new Rect(midPop - popupBtnWidth*1.5f - heightPad,
			rectPopupContent.yMax+heightPad,popupBtnWidth,popupBtnWidth);
		rectPopupButton_2_2 = new Rect(midPop - popupBtnWidth/2f,
			rectPopupContent.yMax+heightPad,popupBtnWidth,popupBtnWidth);
		rectPopupButton_2_3 = new Rect(midPop + popupBtnWidth/2f + heightPad,
			rectPopupContent.yMax+heightPad,popupBtnWidth,popupBtnWidth);
		
		uiPlainRightStyle = new GUIStyle(uiPlainLabelStyle);
		uiSubmenuHeadStyle = new GUIStyle(defaultGuiSkin.label);
		ui3xBoxStyle = new GUIStyle(defaultGuiSkin.box);
		
		uiPlainRightStyle.alignment = TextAnchor.MiddleRight;
		ui3xBoxStyle.normal.background = Box_3xTexture as Texture2D;
		uiSubmenuHeadStyle.normal.background = submenuHeadTexture as Texture2D;
		uiButtonStyle.fontSize = uiSubmenuHeadStyle.fontSize = uiPlainRightStyle.fontSize = uiMediumPlainLabelStyle.fontSize = guiHelper.value(42);
		
		// The earlier 120 value sized only rectResultClose. The HUD buttons from here on use 80.
		btnHomeSize = guiHelper.value(80);
		
		float btnSmallHeight = guiHelper.value(70);
		float btnPadding = guiHelper.value(10);
		
		rectBtnHome = new Rect(btnPadding,btnPadding,btnHomeSize,btnHomeSize);
		rectBtnPause = new Rect(rectBtnHome.x,rectBtnHome.y + btnHomeSize + btnPadding,rectBtnHome.width,rectBtnHome.height);
		rectBtnMute = new Rect(guiHelper.ScreenWidth - btnHomeSize - btnPadding,btnPadding,btnHomeSize,btnHomeSize);
		
		float fieldsY = guiHelper.value(30);
		// The three top fields share the width left between the home column and the mute column,
		// each a third of it minus a fieldsY gap.
		float fieldStartWidth = guiHelper.ScreenWidth - (btnHomeSize + btnPadding) * 2f;
		float fieldWidth = fieldStartWidth/3f - fieldsY;
		
		rectScore = new Rect(rectBtnHome.xMax + btnPadding,fieldsY * 0.5f, fieldWidth, btnSmallHeight);
		rectLife = new Rect(rectScore.xMax + fieldsY, rectScore.y, fieldWidth, btnSmallHeight);
		rectHits = new Rect(rectLife.xMax + fieldsY, rectScore.y, fieldWidth, btnSmallHeight);
		
		float fieldsXBot = fieldsY * 0.2f;
		
		// The level field sits above the target field in the bottom-left corner.
		rectLevel = new Rect(fieldsXBot,guiHelper.ScreenHeight - (btnSmallHeight + fieldsXBot)*2f,fieldWidth * 0.5f, btnSmallHeight);
		rectTarget = new Rect(fieldsXBot,guiHelper.ScreenHeight - btnSmallHeight - fieldsXBot,fieldWidth * 1.25f, btnSmallHeight);
		
		float cpad = guiHelper.value(10);
		// Every HUD label uses the measured width of "SCORE" plus cpad, so the value boxes line
		// up.
		float maxLabelWidth = uiPlainLabelStyle.CalcSize(new GUIContent("SCORE")).x + cpad;
		
		rectScoreLabel = new Rect(rectScore.x + cpad,rectScore.y,maxLabelWidth,rectScore.height);
		rectLifeLabel = new Rect(rectLife.x + cpad,rectLife.y,maxLabelWidth,rectLife.height);
		rectHitsLabel = new Rect(rectHits.x + cpad,rectHits.y,maxLabelWidth,rectHits.height);
		rectLevelLabel = new Rect(rectLevel.x + cpad,rectLevel.y,maxLabelWidth * 0.5f,rectLevel.height);
		rectTargetLabel = new Rect(rectTarget.x + cpad,rectTarget.y,maxLabelWidth * 1.2f,rectTarget.height);
		
		// Each value box fills the rest of its field, starting cpad from the top and made 2 * cpad
		// + 2 shorter than the field.
		rectScoreDisplay = new Rect(rectScoreLabel.xMax,rectScoreLabel.y + cpad,rectScore.xMax - rectScoreLabel.xMax - cpad,rectScoreLabel.height - cpad * 2f - 2f);
		rectLifeDisplay = new Rect(rectLifeLabel.xMax,rectScoreDisplay.y,rectScoreDisplay.width,rectScoreDisplay.height);
		rectHitsDisplay = new Rect(rectHitsLabel.xMax,rectScoreDisplay.y,rectScoreDisplay.width,rectScoreDisplay.height);
		rectLevelDisplay = new Rect(rectLevelLabel.xMax,rectLevel.y + cpad,rectLevel.xMax - rectLevelLabel.xMax - cpad,rectLevelLabel.height - cpad * 2f - 2f);
		rectTargetDisplay = new Rect(rectTargetLabel.xMax,rectTarget.y + cpad,rectTarget.xMax - rectTargetLabel.xMax - cpad,rectTargetLabel.height - cpad * 2f - 2f);
		
		// The next-level button sits above the level field, one button height plus two paddings
		// higher.
		rectBtnNextLevel = new Rect(rectBtnHome.x,rectLevelDisplay.yMin - (btnHomeSize + btnPadding*2f),rectBtnHome.width,rectBtnHome.height);
		
		float strikeBarHelpSize = strikeBarHeight * 1.5f;
		rectHelpGreenBar = new Rect(rectStrikeBar.xMin - strikeBarHelpSize,
			rectStrikeBar.yMin,strikeBarHelpSize,strikeBarHelpSize);
		
		strikeBarHelpSize = strikeBarHeight * 2f;
		rectHelpSwipe = new Rect((guiHelper.ScreenWidth - strikeBarHelpSize)/2f,
			(guiHelper.ScreenHeight - strikeBarHelpSize)/2f,strikeBarHelpSize,strikeBarHelpSize);
		
		// The pigeon clip's stop event decides whether the pigeons return to their start or are
		// moved away.
		pegionAnimation.on_stop_play += pegionAnimation_on_stop_play;
		
		isMute = Settings.getIsMute();
		initVolumes = new float[aud_gilli.Length];
		// Sources 0 to 2 are scaled by the music volume and the rest by the sound volume. For
		// example, an inspector volume of 0.8 with a setting of 0.5 becomes 0.4. FlyHit and
		// StopGilliFlySound index sources 3 and 4 directly, so the camera needs at least five.
		for(int i=0;i<aud_gilli.Length;i++)
		{
			AudioSource source = aud_gilli[i];
			initVolumes[i] = source.volume;
			if(isMute)
			{
				source.mute = isMute;
			}
			
			float vol = 1f;
			if(i < 3)
				vol = Settings.getMusicVolume();
			else
				vol = Settings.getSoundVolume();
			
			source.volume = initVolumes[i] * vol;
		}
		
		maxHits = hitsRemaining;
		
		// Update's try/catch around each entry tolerates objects whose clip could not be used.
		GameObject[] allObjects = GameObject.FindGameObjectsWithTag("LoopAnimation");
		loopAnimations = new GAFMovieClip[allObjects.Length];
		for(int i=0;i<allObjects.Length;i++)
		{
			try
			{
				loopAnimations[i] = allObjects[i].GetComponent<GAFMovieClip>();
			}
			catch
			{}
		}
		
		// The fixed camera focus used at start, at each strike start and at each reset.
		initCamPos = new Vector3(-96.17535f,0.7687279f,-81.91481f);
		
		// Level indices start at 0; the HUD shows currentLevel + 1.
		targetScore = Settings.levelTargetScores[currentLevel];
		
		// Time.timeScale is global and keeps its value across scene loads. It can still be 0 here
		// if the scene was left from a paused dialog.
		Time.timeScale = initTimeScale;
	}

	/// <summary>
	/// When the pigeon clip stops, the pigeons go back to their start position if no strike is
	/// running. Otherwise they are parked at (-1000, -1000, -1000).
	/// </summary>
	private void pegionAnimation_on_stop_play (GAFMovieClip _Clip)
	{
		if(state == GilliState.Ready)
		{
			pegions.transform.localPosition = pegionInitPos;
		}
		else
		{
			pegions.transform.localPosition = new Vector3(-1000f,-1000f,-1000f);
		}
	}

	/// <summary>
	/// Collects the tagged opponents, resets their animations and turns the landing blockers off.
	/// </summary>
	void Start ()
	{
		opponentPlayers = GameObject.FindGameObjectsWithTag("OpponentPlayer");
		cameraControl.FocusPoint(initCamPos);
		opponentAnimation("allstop");
		setBoundaryState(false);
		
		isFirstRun = Settings.getIsFirstRun();
	}
	
	/// <summary>
	/// true asks OnGUI to load scene 0. false opens the go-home confirmation and pauses, and does
	/// nothing while that dialog is already open.
	/// </summary>
	private void gotoMenu(bool isConfirmed)
	{
		if(isConfirmed)
		{
			isSceneChangeTriggered = true;
			sceneToLoad = 0;
		}
		else if(!isShowGotoMenu)
		{
			isShowGotoMenu = true;
			pauseGame();
		}
	}
	
	/// <summary>
	/// The saved level only goes up while currentLevel is below 9, so from the last level the
	/// in-place reload replays level 9. VirtualLoadLevel reads the new level back from Settings.
	/// </summary>
	private void gotoNextLevel()
	{
		isSceneChangeTriggered = true;
		sceneToLoad = 1;
		
		isGotoNextLevel = false;
		isGotoNextLevelScreen = false;
		
		if(currentLevel < 9)
		{
			Settings.setLevel(currentLevel+1);
		}
	}
	
	void OnGUI()
	{
		if(isSceneChangeTriggered)
		{
			// sceneToLoad 1 does not load a scene. VirtualLoadLevel resets everything and clears
			// the flag, so the rest of this same call draws normally.
			if(sceneToLoad != 1)
			{
				Application.LoadLevel(sceneToLoad);
			}
			else
			{
				VirtualLoadLevel();
			}
		}
		
		if(!isSceneChangeTriggered)
		{
			// While the game is still on, the HUD and the pause, home and next-level dialogs are
			// drawn. When lives run out, hits run out and the last strike is over, or the
			// next-level jump is confirmed, the result popup is drawn instead.
			if(livesRemaining > 0 && (hitsRemaining > 0 || state != GilliState.Ready) && !isGotoNextLevel)
			{
				GUI.BeginGroup(rectStrikeBar);
				GUI.Box(new Rect(0,0,rectStrikeBar.width, rectStrikeBar.height), string.Empty, hitBarBGStyle);
				// The inner group starts (height - barHeight) down and the fill box is shifted up
				// by the same amount, so only its bottom part shows. For a bar 400 high at 0.25,
				// the group starts at 300 and shows the bottom 100 pixels.
				float barHeight = rectStrikeBar.height * hitBarValue;
				GUI.BeginGroup(new Rect(0f,(rectStrikeBar.height-barHeight),rectStrikeBar.width,rectStrikeBar.height));
				GUI.Box(new Rect(0f,-(rectStrikeBar.height-barHeight),rectStrikeBar.width,rectStrikeBar.height), string.Empty, hitBarFillStyle);
				GUI.EndGroup();
				GUI.EndGroup();
				
				GUI.DrawTexture(rectBtnHome,ButtonHomeTexture,ScaleMode.ScaleToFit);
				// Each texture is drawn first, and an empty button on the same Rect acts as its
				// click area.
				if(GUI.Button(rectBtnHome, string.Empty, uiPlainButtonStyle))
				{
					// The home and mute buttons are ignored while paused. The pause button needs
					// no check because pauseGame does nothing when already paused.
					if(!isPaused)
					{
						gotoMenu(false);
					}
				}
				
				GUI.DrawTexture(rectBtnMute,isMute ? ButtonMuteTexture : ButtonUnMuteTexture,ScaleMode.ScaleToFit);
				if(GUI.Button(rectBtnMute, string.Empty, uiPlainButtonStyle))
				{
					if(!isPaused)
					{
						isMute = !isMute;
						Settings.setIsMute(isMute);
						foreach(AudioSource source in aud_gilli)
						{
							source.mute = isMute;
						}
					}
				}
				
				GUI.DrawTexture(rectBtnPause,ButtonPause,ScaleMode.ScaleToFit);
				if(GUI.Button(rectBtnPause, string.Empty, uiPlainButtonStyle))
				{
					pauseGame();
				}
				
				// The next-level button appears only once the target is reached and the level
				// index is below 9.
				int leftScore = targetScore - score;
				
				if(leftScore <= 0 && currentLevel < 9)
				{
					GUI.DrawTexture(rectBtnNextLevel,ButtonNextLevel,ScaleMode.ScaleToFit);
					if(GUI.Button(rectBtnNextLevel, string.Empty, uiPlainButtonStyle))
					{
						pauseGame();
						isGotoNextLevelScreen = true;
					}
				}
				
				GUI.Box(rectScore,string.Empty,uiWoodLabelStyle);
				GUI.Box(rectLife,string.Empty,uiWoodLabelStyle);
				GUI.Box(rectHits,string.Empty,uiWoodLabelStyle);
				GUI.Box(rectLevel,string.Empty,uiWoodLabelStyle);
				GUI.Box(rectTarget,string.Empty,uiWoodLabelStyle);
				
				GUIHelper.drawCustomLabel(rectScoreLabel,new GUIContent("SCORE"),uiPlainLabelStyle);
				GUIHelper.drawCustomLabel(rectLifeLabel,new GUIContent("LIFE"),uiPlainLabelStyle);
				GUIHelper.drawCustomLabel(rectHitsLabel,new GUIContent("HITS"),uiPlainLabelStyle);
				GUIHelper.drawCustomLabel(rectLevelLabel,new GUIContent("Lv."),uiPlainLabelStyle);
				GUIHelper.drawCustomLabel(rectTargetLabel,new GUIContent("TARGET"),uiPlainLabelStyle);
				
				GUI.Label(rectScoreDisplay,score.ToString(),uiBlackLabelStyle);
				GUI.Label(rectLifeDisplay,livesRemaining.ToString(),uiBlackLabelStyle);
				GUI.Label(rectHitsDisplay,hitsRemaining + "/" + maxHits,uiBlackLabelStyle);
				GUI.Label(rectLevelDisplay,(currentLevel + 1).ToString(),uiBlackLabelStyle);
				GUI.Label(rectTargetDisplay,leftScore > 0 ? leftScore.ToString() : "WON",uiBlackLabelStyle);
				
				// During the first run, the game freezes when the bar passes 0.85 in the hit
				// window. Update restores initTimeScale as soon as gilliHitState leaves Idle, so
				// the freeze lasts until a hit is attempted.
				if(isFirstRun && state == GilliState.PerfectTime && hitBarValue > 0.85f && gilliHitState == GilliHitState.Idle)
				{
					Time.timeScale = 0f;
					
					GUI.DrawTexture(rectHelpGreenBar,helpGreenBar,ScaleMode.StretchToFill);
					GUI.DrawTexture(rectHelpSwipe,helpSwipeDir,ScaleMode.StretchToFill);
				}
				
				// Only one modal shows at a time, with next level first, then go home, then pause.
				if(isGotoNextLevelScreen)
				{
					GUI.Label(new Rect(0f,0f,guiHelper.ScreenWidth,guiHelper.ScreenHeight),string.Empty,uiBlockerStyle);
					GUI.BeginGroup(rectPopupGroup);
					
					GUI.Box(rectPopupBox,string.Empty,ui3xBoxStyle);
					
					GUIHelper.drawCustomLabel(rectPopupContent,new GUIContent("Wanna go next Level?\r\nCurrent level ends..."),uiButtonStyle);
					
					GUI.DrawTexture(rectPopupButton_1_1,ButtonYes,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_1, string.Empty, uiMediumPlainLabelStyle))
					{
						// On the next OnGUI the HUD condition fails, and the result popup is drawn
						// while the game is still paused.
						isGotoNextLevel = true;
					}
					
					GUI.DrawTexture(rectPopupButton_1_2,ButtonNo,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_2, string.Empty, uiMediumPlainLabelStyle))
					{
						isGotoNextLevelScreen = false;
						resumeGame();
					}
					
					GUI.EndGroup();
				}
				else if(isShowGotoMenu)
				{
					GUI.Label(new Rect(0f,0f,guiHelper.ScreenWidth,guiHelper.ScreenHeight),string.Empty,uiBlockerStyle);
					GUI.BeginGroup(rectPopupGroup);
					
					GUI.Box(rectPopupBox,string.Empty,ui3xBoxStyle);
					
					GUIHelper.drawCustomLabel(rectPopupContent,new GUIContent("Do you wanna go home?"),uiButtonStyle);
					
					GUI.DrawTexture(rectPopupButton_1_1,ButtonYes,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_1, string.Empty, uiMediumPlainLabelStyle))
					{
						gotoMenu(true);
					}
					
					GUI.DrawTexture(rectPopupButton_1_2,ButtonNo,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_2, string.Empty, uiMediumPlainLabelStyle))
					{
						isShowGotoMenu = false;
						resumeGame();
					}
					
					GUI.EndGroup();
				}
				else if(isPaused)
				{
					GUI.Label(new Rect(0f,0f,guiHelper.ScreenWidth,guiHelper.ScreenHeight),string.Empty,uiBlockerStyle);
					GUI.BeginGroup(rectPopupGroup);
					
					GUI.Box(rectPopupBox,string.Empty,ui3xBoxStyle);
					
					GUIHelper.drawCustomLabel(rectPopupContent,new GUIContent("GAME PAUSED"),uiButtonStyle);
					
					GUI.DrawTexture(rectPopupButton_1_1,ButtonMenuTexture,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_1, string.Empty, uiMediumPlainLabelStyle))
					{
						gotoMenu(false);
					}
					
					GUI.DrawTexture(rectPopupButton_1_2,ButtonResume,ScaleMode.ScaleToFit);
					if(GUI.Button(rectPopupButton_1_2, string.Empty, uiMediumPlainLabelStyle))
					{
						resumeGame();
					}
					
					GUI.EndGroup();
				}
			}
			else
			{
				// On the first result frame without a Facebook login, this only raises the login
				// flag and skips the popup. The save below still runs, so from the next frame
				// isFinalSaveTriggered is set and the popup draws.
				if(!isFinalSaveTriggered && !FB.IsLoggedIn && !LeaderBoardConnector.isShowFBLogin)
				{
					LeaderBoardConnector.isShowFBLogin = true;
				}
				else
				{
					GUI.Label(new Rect(0f,0f,guiHelper.ScreenWidth,guiHelper.ScreenHeight),string.Empty,uiBlockerStyle);
					
					gameOrg.isPanAndZoom = false;
					
					// Settings.isWon alone decides between win and loss from the score and level.
					bool isWon = Settings.isWon(score,currentLevel);
					
					GUI.BeginGroup(rectPopupGroup);
					
					GUI.Box(rectPopupBox,string.Empty,ui3xBoxStyle);
					
					GUIHelper.drawCustomLabel(rectPopupHeading,new GUIContent(isWon ? "YOU WIN" : "YOU LOSE"),uiSubmenuHeadStyle);
					
					if(isWon)
					{
						// On the first view the win popup shows the score table. The close button
						// switches it to the short view.
						if(!isShortScoreDisplayed)
						{
							GUI.Label(rectWonItem1,string.Empty,uiButtonStyle);
							GUI.Label(rectWonItem2,string.Empty,uiButtonStyle);
							GUI.Label(rectWonItem3,string.Empty,uiButtonStyle);
							
							GUIHelper.drawCustomLabel(rectWonItem1_1,new GUIContent("SCORE"),uiMediumPlainLabelStyle);
							GUIHelper.drawCustomLabel(rectWonItem2_1,new GUIContent("LIFE"),uiMediumPlainLabelStyle);
							GUIHelper.drawCustomLabel(rectWonItem3_1,new GUIContent("HITS"),uiMediumPlainLabelStyle);
							
							GUIHelper.drawCustomLabel(rectWonItem1_2,new GUIContent(score.ToString()),uiPlainRightStyle);
							GUIHelper.drawCustomLabel(rectWonItem2_2,new GUIContent(livesRemaining.ToString()),uiPlainRightStyle);
							GUIHelper.drawCustomLabel(rectWonItem3_2,new GUIContent(hitsRemaining.ToString()),uiPlainRightStyle);
						}
						else
						{
							GUIHelper.drawCustomLabel(rectPopupContent,new GUIContent("LEVEL UP +1"),uiButtonStyle);
							
							GUI.DrawTexture(rectPopupButton_2_1,ButtonMenuTexture,ScaleMode.ScaleToFit);
							if(GUI.Button(rectPopupButton_2_1, string.Empty, uiMediumPlainLabelStyle))
							{
								gotoMenu(true);
							}
							
							GUI.DrawTexture(rectPopupButton_2_2,ButtonReplayTexture,ScaleMode.ScaleToFit);
							if(GUI.Button(rectPopupButton_2_2, string.Empty, uiMediumPlainLabelStyle))
							{
								resetGame();
							}
							
							GUI.DrawTexture(rectPopupButton_2_3,ButtonNextLevel,ScaleMode.ScaleToFit);
							if(GUI.Button(rectPopupButton_2_3, string.Empty, uiMediumPlainLabelStyle))
							{
								gotoNextLevel();
							}
						}
					}
					else
					{
						GUIHelper.drawCustomLabel(rectPopupContent,new GUIContent("TRY AGAIN"),uiButtonStyle);
						
						GUI.DrawTexture(rectPopupButton_1_1,ButtonMenuTexture,ScaleMode.ScaleToFit);
						if(GUI.Button(rectPopupButton_1_1, string.Empty, uiMediumPlainLabelStyle))
						{
							gotoMenu(true);
						}
						
						GUI.DrawTexture(rectPopupButton_1_2,ButtonReplayTexture,ScaleMode.ScaleToFit);
						if(GUI.Button(rectPopupButton_1_2, string.Empty, uiMediumPlainLabelStyle))
						{
							resetGame();
						}
					}
					
					GUI.EndGroup();
					
					// Drawn outside the group in screen coordinates. On a loss it goes home. On a
					// win, the first press shows the short view and the second goes to the next
					// level.
					GUI.DrawTexture(rectResultClose,CloseTexture,ScaleMode.StretchToFill);
					if(GUI.Button(rectResultClose, string.Empty, uiPlainButtonStyle))
					{
						if(!isWon)
						{
							gotoMenu(true);
						}
						else
						{
							if(!isShortScoreDisplayed)
							{
								isShortScoreDisplayed = true;
							}
							else
							{
								gotoNextLevel();
							}
						}
					}
				}
				
				if(!isFinalSaveTriggered)
				{
					isSaveNow = true;
					isFinalSaveTriggered = true;
				}
				
				if(isSaveNow)
				{
					// The level is read again from Settings before saving, together with the score
					// and lives lost.
					currentLevel = Settings.getLevel();
					Settings.setManifest(currentLevel,score,(initalLives - livesRemaining));
					isSaveNow = false;
				}
			}
			
			// The state changes before UpdateStatus runs. Because OnGUI can run several times per
			// frame, this keeps a strike from being counted twice. The delays use scaled
			// Time.time, so they also stop during a pause.
			if (state == GilliState.Complete) 
			{
				int time = timeBetweenHits;
				if(gilliHitState == GilliHitState.Idle)
				{
					time = 0;
				}
				
				if (Time.time - _deltaTime > time) 
				{
					state = GilliState.ShowMessage;
					_deltaTime = Time.time;
					
					UpdateStatus();
				}
			} 
			else if(state == GilliState.ShowMessage)
			{
				int time = timeForMessage;
				if(gilliHitState == GilliHitState.Idle)
				{
					time = 0;
				}
				if (Time.time - _deltaTime > time) 
				{
					// resetStrike returns the state to Ready, which lets the next OnBaseClick
					// start a strike.
					resetStrike();
				}
			}
		}
		
		if(isSceneChangeTriggered)
		{
			// Drawn last, over everything, while a LoadLevel is pending.
			GUI.DrawTexture(rectFull,SceneChangeBg,ScaleMode.StretchToFill);
		}
	}
	
	/// <summary>
	/// When pausing, it records which sources were playing and pauses them. When resuming, it plays
	/// again only the recorded ones.
	/// </summary>
	private void pauseResumeAudio(bool isPausing)
	{
		// The snapshot is taken only on the change from running to paused, so a second pause
		// request keeps the original list.
		if(isPausing && !isPaused)
		{
			playingAudios.Clear();
		}
		
		for(int i=0;i<aud_gilli.Length;i++)
		{
			AudioSource source = aud_gilli[i];
			
			if(isPausing && !isPaused)
			{
				if(source.isPlaying)
				{
					playingAudios.Add(true);
					source.Pause();
				}
				else
				{
					playingAudios.Add(false);
				}
			}
			else if(!isPausing)
			{
				// A list shorter than aud_gilli makes the lookup throw; the catch skips that
				// source.
				try
				{
					if(playingAudios[i])
					{
						source.Play();
					}
				}
				catch{}
			}
		}
	}
	
	/// <summary>
	/// pauseResumeAudio runs before isPaused is set because it checks !isPaused. Update skips all
	/// strike logic while paused, so the zero velocity set here does not end the strike.
	/// </summary>
	private void pauseGame()
	{
		if(!isPaused)
		{
			pauseResumeAudio(true);
			
			Time.timeScale = 0f;
			isPaused = true;
			
			gilliVelocityAtPause = gilli.rigidbody.velocity;
			panStateAtPause = gameOrg.isPanAndZoom;
			
			gameOrg.isPanAndZoom = false;
			
			gilli.rigidbody.velocity = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Also closes the next-level dialog. The audio helper's resume branch ignores isPaused, so
	/// setting isPaused to false first is harmless.
	/// </summary>
	private void resumeGame()
	{
		if(isPaused)
		{
			Time.timeScale = initTimeScale;
			isPaused = false;
			
			isGotoNextLevel = false;
			isGotoNextLevelScreen = false;
			
			gameOrg.isPanAndZoom = panStateAtPause;
			
			gilli.rigidbody.velocity = gilliVelocityAtPause;
			
			pauseResumeAudio(false);
		}
	}

	/// <summary>
	/// Hides the base animation and turns the blockers off even when startFlow then refuses to
	/// start because a strike is running or no lives or hits are left.
	/// </summary>
	public void OnBaseClick()
	{
		tBase.setAnimation(false);
		setBoundaryState(false);
		startFlow();
	}
	
	void Update ()
	{
		if(!isPaused)
		{
			// Brings time back from the first-run help freeze once a hit attempt is made.
			if(gilliHitState != GilliHitState.Idle)
			{
				Time.timeScale = initTimeScale;
			}
			// The else-if chain allows at most one timed transition per frame.
			float flowTime = Time.time - flowStartTime;
			if(state == GilliState.OnHitGround && flowTime > animationTiming[0])
			{
				OnGroundHit();
			}
			else if(state == GilliState.OnAir && flowTime > animationTiming[1])
			{
				OnPerfectSyncStart();
			}
			else if(state == GilliState.PerfectTime && flowTime > animationTiming[2])
			{
				OnPerfectSyncEnd();
			}
			else if(state == GilliState.Hit  && flowTime > animationTiming[3])
			{
				FlyHit();
			}
			
			// Half a second after CatchNow, the gilli is hidden and stopped. The zero velocity
			// then lets the check below mark the strike Complete.
			if(gilliHitState == GilliHitState.Catch && Time.time - _catchTime > 0.5f && gilliHitState != GilliHitState.Idle)
			{
				gilli.renderer.enabled = false;
				gilli.rigidbody.velocity = Vector3.zero;
				isStopGillyFlySound = true;
			}
			
			if(isStopGillyFlySound)
			{
				StopGilliFlySound();
			}
			
			// The catch clip is started once per strike, and only if it is not already playing.
			if(gilliHitState == GilliHitState.Catch && possibleCatcher != null && !isCatched)
			{
				GameObject catchAnim = possibleCatcher.transform.GetChild(1).gameObject;
				
				GAFMovieClip catchClip = catchAnim.GetComponent<GAFMovieClip>();
				
				if(!catchClip.isPlaying())
					catchClip.gotoAndPlay(0);
				isCatched = true;
			}
			
			// Pan and zoom are turned back on once the strike reaches ShowMessage or later;
			// startFlow turned them off.
			if(state >= GilliState.ShowMessage && !gameOrg.isPanAndZoom)
			{
				gameOrg.isPanAndZoom = true;
				gameOrg.cameraControl.resetBoundaries();
			}
			
			Vector3 _calloutPos = gilli.transform.position;
			
			// The strike is considered in flight from after PerfectTime until Complete. It ends
			// when the velocity is exactly the zero vector.
			if(state > GilliState.PerfectTime && state < GilliState.Complete)
			{
				if(Vector3.Distance(gilli.rigidbody.velocity, Vector3.zero) <= 0f)
				{
					state = GilliState.Complete;
					_deltaTime = Time.time;
					
					// A strike that ends with gilliHitState still Idle gets no callout and no
					// zoom.
					if(gilliHitState != GilliHitState.Idle)
					{
						GameObject callout = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ScoreCallout"));
						
						if(gilliHitState != GilliHitState.Catch)
						{
							callout.transform.position = new Vector3(gilli.transform.position.x,1.5f,gilli.transform.position.z);
						}
						else
						{
							// A catch callout is placed at the catcher at height 12, and the
							// camera point is shifted 12 further along z.
							callout.transform.position = new Vector3(possibleCatcher.transform.position.x,12f,possibleCatcher.transform.position.z);
							_calloutPos = callout.transform.position + new Vector3(0f,0f,12f);
						}
						
						callout.name = "ScoreCallout";
						
						string text = string.Empty;
						
						if(gilliHitState == GilliHitState.Hit)
						{
							// The distance from the start position is truncated to an int, so 23.7
							// becomes 23. UpdateStatus adds it to the score later, when OnGUI's
							// Complete timer runs out.
							distanceTravelled = (int)Vector3.Distance(gilli.transform.localPosition,gilliInitPos);
							text = distanceTravelled.ToString();
						}
						else if(gilliHitState == GilliHitState.Idle)
						{
							text = "Oh!";
						}
						else if(gilliHitState == GilliHitState.Catch)
						{
							text = "Got it!";
						}
						else if(gilliHitState == GilliHitState.GilliMissing)
						{
							text = "Out!";
						}
						
						// If the DistanceDisplay object is missing, only the text is skipped.
						try
						{
							TextMesh _calloutText = GameObject.Find("DistanceDisplay").GetComponent<TextMesh>();
					
							_calloutText.text = text;
							if(isFirstCallout)
								_calloutText.font.material.renderQueue = _calloutText.font.material.renderQueue + 100;
							isFirstCallout = false;
						}
						catch
						{}
						
						cameraControl.zoomIn(_calloutPos);
					}
				}
				
				// While in flight the camera follows the gilli, or the catch point, every frame.
				cameraControl.FocusPoint(_calloutPos);
				
				if(!boundaryState)
				{
					setBoundaryState(true);
				}
			}
			
			// Compared with prevState, so the camera zooms out only once, on the frame the strike
			// enters Hit.
			if(prevState != GilliState.Hit && state == GilliState.Hit)
			{
				cameraControl.zoomOut();
			}
			
			// The bar only rises before a hit attempt. After TryFlyHit it stays at its last value.
			if(state > GilliState.Ready && state < GilliState.Complete && gilliHitState == GilliHitState.Idle)
			{
				hitBarValue = Mathf.Min((gilli.transform.localPosition.y - gilliOnFloorVal)/gilliFirstMoveMagnitude,1f);
			}
			
			prevState = state;
			
			// Looping clips are restarted whenever they stop. Exceptions from any entry are
			// swallowed.
			foreach(GAFMovieClip clip in loopAnimations)
			{
				try
				{
					if(!clip.isPlaying())
						clip.play();
				}
				catch
				{}
			}
		}
		
		// Escape works even while paused. When paused it closes the home dialog and resumes;
		// otherwise it opens the home dialog.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(isPaused)
			{
				isShowGotoMenu = false;
				resumeGame();
			}
			else
			{
				gotoMenu(false);
			}
		}
		
		if(Time.frameCount - garbageCollectedAt >= garbageCollectionTime)
		{
			garbageCollectedAt = Time.frameCount;
			System.GC.Collect();
		}
	}
	
	public void FlyPegions()
	{
		pegionAnimation.play();
	}
	
	/// <summary>
	/// The hit is used up at the start, so with 1 left the last strike starts and the count shows
	/// 0. The result screen waits until the state is back to Ready.
	/// </summary>
	private void startFlow()
	{
		if(state == GilliState.Ready && livesRemaining > 0 && hitsRemaining > 0)
		{
			state = GilliState.OnHitGround;
			gilliHitState = GilliHitState.Idle;
			hitsRemaining--;
			flowStartTime = Time.time;
			
			pegionAnimation.gotoAndStop(0);
			
			possibleCatcher = null;
			opponentAnimation("allstop");
			playerAnimation.gotoAndPlay(0);
			gameOrg.isPanAndZoom = false;
			
			cameraControl.FocusPoint(initCamPos);
			cameraControl.zoomIn(initCamPos);
		}
	}
	
	/// <summary>
	/// Each opponent's children are expected in this order: 0 the idle clip, 1 the catch clip, 2
	/// the catch area, 3 the catch target. Only "allstop" has an effect, and opponents without an
	/// idle clip are skipped.
	/// </summary>
	private void opponentAnimation(string state)
	{
		foreach(GameObject obj in opponentPlayers)
		{
			GameObject idleAnim = obj.transform.GetChild(0).gameObject;
			GameObject catchAnim = obj.transform.GetChild(1).gameObject;
			
			GAFMovieClip idleClip = idleAnim.GetComponent<GAFMovieClip>();
			GAFMovieClip catchClip = catchAnim.GetComponent<GAFMovieClip>();
			
			if(idleClip != null)
			{
				if(state == "allstop")
				{
					catchClip.enabled = false;
					idleClip.enabled = true;
					
					catchClip.gotoAndStop(0);
					idleClip.gotoAndPlay(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Accepted once per strike, only in the PerfectTime window. FlyHit passes the angle to
	/// Mathf.Cos and Mathf.Sin, so it is in radians.
	/// </summary>
	public void TryFlyHit(float angle)
	{
		if(state == GilliState.PerfectTime && gilliHitState == GilliHitState.Idle)
		{
			hitAngle = angle;
			gilliHitState = GilliHitState.TriedToHit;
		}
	}
	
	public float getHitAngle()
	{
		return hitAngle;
	}
	
	/// <summary>
	/// Example: an angle of 0 gives direction (-1, upDir, 0); with upDir 0.4 and force 50, the
	/// velocity is (-50, 20, 0). The direction is not normalised, so the speed is a bit more than
	/// the chosen force.
	/// </summary>
	private void FlyHit()
	{
		if(gilliHitState == GilliHitState.TriedToHit && state == GilliState.Hit)
		{
			aud_gilli[3].Play();
			aud_gilli[4].Play();
			isStopGillyFlySound = false;
			
			gilliHitState = GilliHitState.Hit;
			
			float flyHitForce = Random.Range(minFlyHitForce,maxFlyHitForce);
			float upDir = Random.Range(minUpDir,maxUpDir);
			
			float xDir = - Mathf.Cos(hitAngle);
			float zDir = - Mathf.Sin(hitAngle);
			
			gilliRB.velocity = new Vector3(xDir,upDir,zDir) * flyHitForce;
			
			// The landing point is predicted from the random velocity. The first opponent whose
			// catch area lies within its x scale of that point, measured only horizontally,
			// becomes the catcher. The velocity is then replaced so the gilli reaches that
			// catcher's child 3.
			Vector3 _castedPoint = GilliLandingPoint(gilli.transform.position,gilliRB.velocity);
			
			foreach(GameObject obj in opponentPlayers)
			{
				GameObject catchArea = obj.transform.GetChild(2).gameObject;
				
				Vector3 playerPos = catchArea.transform.position;
				playerPos.y = _castedPoint.y;
				
				if(Vector3.Distance(playerPos,_castedPoint) < catchArea.transform.lossyScale.x)
				{
					possibleCatcher = obj;
					break;
				}
			}
			
			if(possibleCatcher != null)
			{
				gilliRB.velocity = ForceToReachTarget(possibleCatcher.transform.GetChild(3).transform,
					gilli.transform,45f);
			}
			
			gilliRB.AddTorque((Vector3.left + Vector3.forward) * flyHitTorque);
		}
	}
	
	/// <summary>
	/// Returns the launch velocity at the given elevation that reaches the target under
	/// Physics.gravity: v = sqrt(d * g / sin 2a). At 45 degrees, a horizontal distance of 20 and a
	/// height difference of -2 give d = 18 and v = sqrt(18 * 9.81) = 13.3, directed along
	/// (horizontal, up) in equal parts.
	/// </summary>
	private Vector3 ForceToReachTarget(Transform target,Transform gilli, float angle)
	{
       Vector3 dir = target.position - gilli.position;  // get target direction
        float h = dir.y;  // get height difference
        dir.y = 0;  // retain only the horizontal direction
        float dist = dir.magnitude ;  // get horizontal distance

        float a = angle * Mathf.Deg2Rad;  // convert angle to radians
        dir.y = dist * Mathf.Tan(a);  // set dir to the elevation angle
        dist += h / Mathf.Tan(a);  // correct for small height differences

        // calculate the velocity magnitude
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
	}
	
	/// <summary>
	/// Steps the path one unit at a time from the start, bending it by gravity and bouncing it off
	/// colliders, until a ray hits the collider named BGGround. It returns that hit point.
	/// </summary>
	private Vector3 GilliLandingPoint(Vector3 GilliPosition, Vector3 GilliVelocity)
	{
		Vector3 _point = GilliPosition;
		Vector3 _direction = GilliVelocity;
		float _length = 1f;
		bool _stop = false;
		while (!_stop)
		{
			float _sqrMag = _direction.sqrMagnitude;
			// 1 / speed is the time needed to cover one unit. Gravity is therefore added for each
			// unit of path, and a miss moves the point one unit along the direction. A zero
			// direction gives 0.
			float _f = _sqrMag != 0 ? 1 / _direction.magnitude : 0;
			
			_direction += Physics.gravity * _f;
			
			RaycastHit hi;
			if (Physics.Raycast(_point, _direction, out hi, _length))
			{
				// The loop exits only on a BGGround hit; every other hit continues the path.
				if(hi.collider != null && hi.collider.name == "BGGround")
				{
					_stop = true;
				}
					
				_point += _direction.normalized * hi.distance;
				
				// On a hit, the gravity added for the unused part of the step is removed and the
				// direction is reflected off the surface, so the bounce continues from the hit
				// point.
				_direction -= Physics.gravity * (_length - hi.distance) / _direction.magnitude;
				_direction = Vector3.Reflect(_direction, hi.normal);
			}
			else
			{
				_point += _direction * _f;
			}
		}
		return _point;
	}
	
	/// <summary>
	/// Does nothing when FlyHit found no catcher. Otherwise it swaps the catcher to its catch clip
	/// and starts the 0.5 s timer Update uses to hide the gilli.
	/// </summary>
	public void CatchNow()
	{
		if(possibleCatcher != null)
		{
			GameObject idleAnim = possibleCatcher.transform.GetChild(0).gameObject;
			GameObject catchAnim = possibleCatcher.transform.GetChild(1).gameObject;
			
			GAFMovieClip idleClip = idleAnim.GetComponent<GAFMovieClip>();
			GAFMovieClip catchClip = catchAnim.GetComponent<GAFMovieClip>();
			
			catchClip.enabled = true;
			idleClip.enabled = false;
			
			catchClip.gotoAndPlay(0);
			
			_catchTime = Time.time;
			
			SetOutState((int)GilliHitState.Catch);
		}
	}
	
	/// <summary>
	/// The int is cast straight to GilliHitState, so callers must pass a valid enum value. CatchNow
	/// passes Catch, which UpdateStatus counts as a lost life.
	/// </summary>
	public void SetOutState(int state)
	{
		gilliHitState = (GilliHitState)state;
	}
	
	/// <summary>
	/// Runs once per strike, from OnGUI. Idle, Catch and GilliMissing cost a life and Hit adds the
	/// distance; any other hit state changes nothing.
	/// </summary>
	private void UpdateStatus()
	{
		if(gilliHitState == GilliHitState.Idle || gilliHitState == GilliHitState.Catch || gilliHitState == GilliHitState.GilliMissing)
		{
			livesRemaining--;
		}
		else if(gilliHitState == GilliHitState.Hit)
		{
			score += distanceTravelled;
		}
	}
	
	/// <summary>
	/// Stops source 4 and clears the request flag that Update polls each frame.
	/// </summary>
	public void StopGilliFlySound()
	{
		isStopGillyFlySound = false;
		aud_gilli[4].Stop();
	}
	
	/// <summary>
	/// Only raises the request; OnGUI then runs VirtualLoadLevel.
	/// </summary>
	private void resetGame()
	{
		isSceneChangeTriggered = true;
		sceneToLoad = 1;
	}
	
	/// <summary>
	/// resumeGame runs first to restore time and audio, and resetStrike then returns the strike to
	/// Ready. The scene-change flag is cleared only at the end, after the counters, flags, level
	/// and target are reset from Settings.
	/// </summary>
	private void VirtualLoadLevel()
	{
		resumeGame();
		resetStrike();
		
		gameOrg.LoadLevel(false);
		
		hitsRemaining = maxHits;
		livesRemaining = initalLives;
		
		isFinalSaveTriggered = false;
		isSaveNow = false;
		
		isGotoNextLevel = false;
		isGotoNextLevelScreen = false;
		isShowGotoMenu = false;
		isStopGillyFlySound = false;
		isShortScoreDisplayed = false;
		
		score = 0;
		
		currentLevel = Settings.getLevel();
		targetScore = Settings.levelTargetScores[currentLevel];
		
		Time.timeScale = initTimeScale;
		
		opponentAnimation("allstop");
		cameraControl.FocusPoint(initCamPos);
		setBoundaryState(false);
		
		isSceneChangeTriggered = false;
		cameraControl.SetDragZoomFalse();
	}
	
	/// <summary>
	/// Returns the gilli, pigeons, camera and animations to their start for the next strike. It is
	/// also the only place that clears the first-run help and saves that to Settings.
	/// </summary>
	private void resetStrike()
	{
		try
		{
			Destroy(GameObject.Find("ScoreCallout"));
		}
		catch {}
		
		isStopGillyFlySound = false;
		gilli.renderer.enabled = true;
		
		isFirstRun = false;
		Settings.setIsFirstRun(false);
		
		hitBarValue = 0f;
		state = GilliState.Ready;
		gilliHitState = GilliHitState.Idle;
		distanceTravelled = 0;
		gilli.transform.localPosition = gilliInitPos;
		gilli.transform.localRotation = gilliInitAngle;
		cameraControl.FocusPoint(initCamPos);
		pegions.transform.localPosition = pegionInitPos;
		playerAnimation.gotoAndStop(0);
		pegionAnimation.gotoAndStop(0);
		tBase.setAnimation(true);
		setBoundaryState(false);
		possibleCatcher = null;
		_deltaTime = 0f;
		_catchTime = 0f;
		isCatched = false;
	}
	
	/// <summary>
	/// Turns the colliders of every child of BlockerSet on or off, and of Car1_Sprite if it exists.
	/// They are on only while a hit strike is landing.
	/// </summary>
	private void setBoundaryState(bool state)
	{
		boundaryState = state;
		GameObject blockerParent = GameObject.Find("BlockerSet");
		for(int i=0;i<blockerParent.transform.childCount;i++)
		{
			blockerParent.transform.GetChild(i).gameObject.collider.enabled = state;
		}
		
		try
		{
			GameObject carSprite = GameObject.Find("Car1_Sprite");
			if(carSprite != null)
			{
				carSprite.collider.enabled = state;
			}
		}
		catch{}
	}
	
	/// <summary>
	/// Plays source 3 and gives the gilli the upward force and spin that lift it into the hit
	/// window.
	/// </summary>
	private void OnGroundHit()
	{
		aud_gilli[3].Play();
		
		state = GilliState.OnAir;
		gilliRB.AddForce(Vector3.up * groundHitForce);
		gilliRB.AddTorque((Vector3.left + Vector3.forward) * groundHitTorque);
	}
	
	private void OnPerfectSyncStart()
	{
		state = GilliState.PerfectTime;
	}
	
	/// <summary>
	/// Without an accepted hit attempt the strike becomes Missed. It then finishes with
	/// gilliHitState Idle, which costs a life in UpdateStatus.
	/// </summary>
	private void OnPerfectSyncEnd()
	{
		if(gilliHitState == GilliHitState.TriedToHit && state == GilliState.PerfectTime)
			state = GilliState.Hit;
		else
			state = GilliState.Missed;
	}
}
