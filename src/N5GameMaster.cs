/*
 * Acts as the game's central controller, holding references to every scene and UI object the game
 * uses and the counters for one play session. Awake registers the controller with LsEventListener
 * for a set of named game events, saves the starting scale of several labels, finds N5SpellManager
 * and N5EnemyForce on the same GameObject and publishes the instance through Static. Stage, wave
 * and line are stored in CSecureVar<int> holders and read or written only through the
 * currentStage, currentWave and currentLine properties. StartGame finds the player, sets all three
 * counters to 1, calls Reset and then moves the state machine from its GameState into ON_GAME.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelvovel.Yacca;

using UnityEngine.UI;
using UnityEngine.Advertisements;
using LitJson;

using PelvovelGuard;

using Stores;
using Stores.Amazon;
using Stores.Security;


public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    /// <summary>
    /// Both flags start false.
    /// </summary>
    private bool gameStarted = false;
    private bool newRecord = false;

    /// <summary>
    /// Per-stage tallies: a gold total, a mob kill count and a boss-kill flag, all starting at zero
    /// or false.
    /// </summary>
    private int stageGoldSum = 0;
    private int stageMobKillCount = 0;
    private bool stageOccurBossKill = false;

    /// <summary>
    /// Plain int counters, all starting at zero.
    /// </summary>
    private int tipProgress = 0;
    private int adWatchRewardCurrent = 0;
    private int princessHP = 0;
    private int playerShotCount = 0;
    private int tipClearCount = 0;

    /// <summary>
    /// Both flags start true, so both skills are usable in the first wave until something clears
    /// them.
    /// </summary>
    private bool canSkillMeteoPerWave = true;
    private bool canSkillSpearPerWave = true;
    private bool haveReachedFinalWave = false;
    private bool forceBreakAlert = false;
    private bool enableGuideKnightManage = false;

    /// <summary>
    /// There are two separate flags rather than one bool, so a request with no answer yet shows as
    /// both being false. A granted request sets one and a denied request sets the other.
    /// </summary>
    private bool permissionGranted = false;
    private bool permissionDenied = false;
    /// <summary>
    /// Handle for the Android permission check.
    /// </summary>
    private AndroidPermission permissionCheck;

    /// <summary>
    /// Gold additions to be shown, one entry per amount. The list is created here and is never
    /// null.
    /// </summary>
    private List<N5UIDigitEffect.AddGoldData> listAddGold = new List<N5UIDigitEffect.AddGoldData>();
    /// <summary>
    /// Knight ids as ints, kept in an empty list from construction onward.
    /// </summary>
    private List<int> listNewKnightId = new List<int>();

    /// <summary>
    /// Pointer tracking state: pressed and clicked flags, whether aiming has begun, a float that
    /// builds up from 0, and the press, current, previous, release and delta positions in
    /// world-space Vector3 form.
    /// </summary>
    private bool onPressed = false;
    private bool onClicked = false;
    private bool aimStarted = false;
    private float lockAccum = 0f;
    private Vector3 clickPosition;
    private Vector3 movePosition;
    private Vector3 movePositionPrev;
    private Vector3 releasePosition;
    private Vector3 positionDelata;


    /// <summary>
    /// Hidden from the Inspector because StartGame fills it at run time, taking it from the
    /// children of transformSpawnPlayer. Until StartGame runs it is null.
    /// </summary>
    [HideInInspector]
    public N5UnitPlayer playerScript;

    /// <summary>
    /// Filled in Awake by GetComponent on this same GameObject. If N5EnemyForce is not on this
    /// object, the field stays null.
    /// </summary>
    [HideInInspector]
    public N5EnemyForce enemyForce;

    /// <summary>
    /// Inspector-set references and switches, all serialized by Unity because they are public.
    /// </summary>
    public bool testFxMode;
	public Transform transformSpawnPlayer;
	public Transform transformGold;
	public GameObject objectSmokeRoot;
	public GameObject objectSpearMark;

    public int currentTileSet;
    /// <summary>
    /// Awake moves every entry to local position zero. A null slot in this array would throw there
    /// and stop the rest of Awake.
    /// </summary>
    public GameObject [] arrayLevelGrahpic;
    public Texture [] arrayLevelFoothold;

    public Transform[] arrayTransformCannon;

    N5SpellManager spellManager;

    OrbitCamera orbitCamera;


    //////////////////////////// Text

public UnityEngine.UI.Text textVersion;
	public UnityEngine.UI.Text textGold;
	public UnityEngine.UI.Text textHave;
    public UnityEngine.UI.Text textHaveSlash;
    public UnityEngine.UI.Text textHaveMax;
    public UnityEngine.UI.Image imageGameLogo;
    public UnityEngine.UI.Image imageGameLogoKorean;
    public UnityEngine.UI.Image imageGameLogoJapan;
    public UnityEngine.UI.Image imageGameLogoTileChange;
    public UnityEngine.UI.Image imageGameLogoKoreanTileChange;
    public UnityEngine.UI.Image imageGameLogoJapanTileChange;
    public UnityEngine.UI.Image imageAppLink;
    public UnityEngine.UI.Image imageAppLinkKorean;
    public UnityEngine.UI.Image imageTileChange;

    public GameObject tileChangeBonus;


	public UnityEngine.UI.Image imageGoldBG;
	public UnityEngine.UI.Text textBest;
	public UnityEngine.UI.Text textPrincessLevel;
	public UnityEngine.UI.Text textPrincessLevelStart;
	public UnityEngine.UI.Text textExpCurrent;
	public UnityEngine.UI.Text textExpTarget;
	public UnityEngine.UI.Text textWave;
    public UnityEngine.UI.Text textLine;
    public UnityEngine.UI.Text textWaveLineCurrent;
    public UnityEngine.UI.Text textWaveLineEnd;
    public UnityEngine.UI.Text textStageQMode;

    public UnityEngine.UI.Text textTimeLineRemain;
    public GameObject rootTimeLineText;
    public GameObject rootWaveNormal;
    public GameObject rootWaveQuick;
    public GameObject rootChallenge;

    public UnityEngine.UI.Text textQuickReqRevel1;
    public UnityEngine.UI.Text textQuickReqRevel2;
    public UnityEngine.UI.Text textQuickReqRevel3;
    public UnityEngine.UI.Text textQuickReqRevel4;
    public UnityEngine.UI.Text textQuickReqRevel5;
    public UnityEngine.UI.Text textQuickKnightMax1;
    public UnityEngine.UI.Text textQuickKnightMax2;
    public UnityEngine.UI.Text textQuickKnightMax3;
    public UnityEngine.UI.Text textQuickKnightMax4;
    public UnityEngine.UI.Text textQuickKnightMax5;



    public UnityEngine.UI.Button buttonQuickChallenge1;
    public UnityEngine.UI.Button buttonQuickChallenge2;
    public UnityEngine.UI.Button buttonQuickChallenge3;
    public UnityEngine.UI.Button buttonQuickChallenge4;
    public UnityEngine.UI.Button buttonQuickChallenge5;

    public GameObject rootChallengeCost;
    public UnityEngine.UI.Button buttonChallengeCostGem;
    public UnityEngine.UI.Text textChallengeCostGem;
    public UnityEngine.UI.Text textChallengeCostTime;
    public UnityEngine.UI.Button buttonQuickChallengeRecall;

    /// <summary>
    /// The field is static, so it is shared by all instances and keeps its value when a new
    /// N5GameMaster is created. RefreshUIQuickMode reads it to choose which wave panel to show. It
    /// defaults to NORMAL.
    /// </summary>
    public static GameMode gameMode = GameMode.NORMAL;

    public UnityEngine.UI.Image imageGaugeExp;
	public UnityEngine.UI.Image imageReady;
	public UnityEngine.UI.Image imageGameStart;
	public UnityEngine.UI.Image imageGameOver;
	public UnityEngine.UI.Image imageMsgGood;
	public UnityEngine.UI.Image imageMsgNice;
	public UnityEngine.UI.Image imageWarningMobApproach;

    public UnityEngine.UI.Button buttonPause;
    public UnityEngine.UI.Button buttonAppLink;
    public UnityEngine.UI.Image imageAdWatchRewardBG;
    public UnityEngine.UI.Text textAdWatchReward;
    public UnityEngine.UI.Button buttonSkill1;
	public UnityEngine.UI.Text textSkill1;
    public UnityEngine.UI.Text textSkillPower1;
    public UnityEngine.UI.Button buttonSkill2;
	public UnityEngine.UI.Text textSkill2;
    public UnityEngine.UI.Text textSkillPower2;
    public UnityEngine.UI.Button buttonSkill3;
    public UnityEngine.UI.Text textSkill3;
    public UnityEngine.UI.Text textSkillPower3;

    public GameObject tipSkill1;
    public GameObject tipSkill2;
    public GameObject tipSkill3;

    public GameObject tipKnightManage;
    public GameObject tipKnightUpgrade;
    public GameObject tipKnightUpgrade1;

    public UnityEngine.UI.Text textKnightManagePower;
    public UnityEngine.UI.Text textKnightNew;
    public GameObject tipKnightManageRemove;

    public UnityEngine.UI.ScrollRect scrollRectKnightManage;

    public UnityEngine.UI.Image imageKnightManage0;
    public UnityEngine.UI.Image imageKnightManage1;
    public UnityEngine.UI.Image imageKnightManage2;



    public GameObject eventPopupRoot;
    public UnityEngine.UI.RawImage rawImagePopup;
    public UnityEngine.UI.RawImage rawImageCrossPopup;


    public GameObject rootArrivePopup;
    public GameObject[] arrayArrivePopup;
    public UnityEngine.UI.Toggle[] arrayToggleNewArriveNoPopup;


    public GameObject rootApplinkPopup;
    public UnityEngine.UI.RawImage imageApplinkPopup;
    public UnityEngine.UI.Button buttonApplinkPopup;
    public UnityEngine.UI.Toggle toggleApplinkPopup;


    public UnityEngine.UI.Image[] arrayTipOnClear;
    public ParticleSystem particleLevelup;

    public GameObject startRoot;
	public GameObject gameRoot;

	public GameObject pauseRoot;
	public GameObject reviewRoot;
	public GameObject shareRoot;
	public GameObject storeGemRoot;
	public GameObject storeGoldRoot;
	public GameObject exitRoot;
	public GameObject exitRootWithCross;

	public GameObject topRoot;
	public GameObject bottomRoot;

	public GameObject prefabCanvasPlay;

	public GameObject princessRoot;
	public GameObject canvasRestart;

	public GameObject reviewIcon;
	public GameObject reviewOK;
	public UnityEngine.UI.Text textReviewMessage;

	public Transform scoreRoot;

	public RectTransform canvasRoot;

	public GameObject canvasSetting;
	public GameObject canvasLanguage;
	public UnityEngine.UI.Button buttonLogout;
	public UnityEngine.UI.Button buttonLeaderboardResult;
	public UnityEngine.UI.Button buttonContinue;
	public UnityEngine.UI.Button buttonDatabakcup;
	public UnityEngine.UI.Button buttonDataRestore;
	public UnityEngine.UI.Button buttonSettingClose;
	public GameObject backupMessageRoot;
	public GameObject backupWarnRoot;
	public UnityEngine.UI.Text textBackupMessage;
	public UnityEngine.UI.Button buttonSettingNick;
	public UnityEngine.UI.Text textSettingNick;
	public UnityEngine.UI.Button buttonSettingAS;
	public GameObject rootSettingASMessage;
	public UnityEngine.UI.Toggle toggleBGM_On;
	public UnityEngine.UI.Toggle toggleBGM_Off;
	public UnityEngine.UI.Toggle toggleFxSound_On;
	public UnityEngine.UI.Toggle toggleFxSound_Off;
	public UnityEngine.UI.Toggle toggleQuality_High;
	public UnityEngine.UI.Toggle toggleQuality_Low;
	public UnityEngine.UI.Dropdown dropDownLanguage;


	public GameObject tipShoot;
	public GameObject tipRecall;
	public UnityEngine.UI.Text textPricessHP;
	public UnityEngine.UI.Text textPricessHPMax;
	public UnityEngine.UI.Image imagePricessHP;
	public UnityEngine.UI.Image imageMobMoveTimer;
	public UnityEngine.UI.Image imageTimerMark;
	public UnityEngine.UI.Image imageTimerMarkRed;
	public GameObject objectTimerHurryUp;

	public GameObject clearRoot;
	public UnityEngine.UI.Image imageClearTitleEng;
	public UnityEngine.UI.Image imageClearTitleKor;
	public UnityEngine.UI.Image imageClearTitleJap;
	public UnityEngine.UI.Text textClearStageNo;
	public UnityEngine.UI.Text textClearBestScore;
	public UnityEngine.UI.Image imageClearNewRecord;
	public UnityEngine.UI.Image imageClearShareIconGoogle;
	public UnityEngine.UI.Image imageClearShareIconApple;
	public UnityEngine.UI.Button buttonClearNext;
	public UnityEngine.UI.Button buttonClearOK;
	public UnityEngine.UI.Text textClearMessage;
	public UnityEngine.UI.Text textClearFailMessage;
	public UnityEngine.UI.Text textClearAdRewardGem;
	public UnityEngine.UI.Button buttonClearWatchAd;
	public UnityEngine.UI.Text textClearReward;

	public GameObject resultRoot;
	public UnityEngine.UI.Text textResultStageNo;
	public UnityEngine.UI.Text textResultStageNoBest;
	public UnityEngine.UI.Image imageResultNewRecord;
	public UnityEngine.UI.Image imageResultShareIconGoogle;
	public UnityEngine.UI.Image imageResultShareIconApple;

	public GameObject bossAlertRoot;
	public UnityEngine.UI.Image imageBossAlert;

	public GameObject levelupRoot;

	public UnityEngine.UI.Text textLevelupNext;

	public UnityEngine.UI.Text textLevelupValueSkill1;
	public UnityEngine.UI.Text textLevelupValueSkill1Next;
	public UnityEngine.UI.Image imageLevelupValueSkill1Arrow;

	public UnityEngine.UI.Text textLevelupValueSkill2;
	public UnityEngine.UI.Text textLevelupValueSkill2Next;
	public UnityEngine.UI.Image imageLevelupValueSkill2Arrow;

    public UnityEngine.UI.Text textLevelupHave;
    public UnityEngine.UI.Text textLevelupHaveMax;

    public UnityEngine.UI.Text textLevelupHealth;

	public UnityEngine.UI.Text textLevelupDesc1;
	public UnityEngine.UI.Text textLevelupDesc2;
	public UnityEngine.UI.Text textLevelupDesc3;
	public UnityEngine.UI.Text textLevelupDesc4;

	public GameObject rootLevelupUnlock;
	public UnityEngine.UI.Image imageLevelupUnlockBlack;
	public UnityEngine.UI.Image imageLevelupUnlockKnight;

	public GameObject tipObject;
	public UnityEngine.UI.Image imagetipFinger;
	public UnityEngine.UI.Image imagetipTouch;
	public UnityEngine.UI.Image imagetipDrag;
	public UnityEngine.UI.Image imagetipFire;

	public GameObject knightObject;

	public UnityEngine.UI.Button buttonKnightManage;
	public UnityEngine.UI.Button buttonKnightManageDelete;

	public UnityEngine.UI.Text textKnightPower;
	public UnityEngine.UI.Text textKnightNumber;
	public UnityEngine.UI.Text textKnightNumberTotal;

	public GameObject rootKnightView;
    public GameObject rootCannonballView;
	public GameObject knightContents;
	public GameObject knightTemplate;
    public GameObject cannonBallContents;
    public GameObject cannonBallTemplate;
    public GameObject knightTemplateSpecial;
	public GameObject knightArriveTip;

    public Button[] arrayButtonCannonSlot;
    public Image[] arrayImageCannonSlot;

    public Sprite spriteCannonOccufied;
    public Sprite spriteCannonEmpty;
    public GameObject cannonBuyConfirm;

    public UnityEngine.UI.Image imageKnightManageHeroIcon;
    public UnityEngine.UI.Image imageKnightManageCannonIcon;

    public UnityEngine.UI.Text textCannonNonActiveMessage;
    public UnityEngine.UI.Text textCannonBuyPrice;

	public UnityEngine.UI.Image knightArriveIcon;
	public UnityEngine.UI.Text knightArrivePower;

	public GameObject knightSharePermission;

	public GameObject knightSpecialDetail;
	public UnityEngine.UI.Text textKnightSpecialDetailName;
	public UnityEngine.UI.Text textKnightSpecialDetail;
    public UnityEngine.UI.Text textKnightSpecialDetail2;

    public UnityEngine.UI.Text textKnightSpecialDetailPower;
	public UnityEngine.UI.Text textKnightSpecialDetailPowerUp;
	public UnityEngine.UI.Image imageKnightSpecialDetailLevel;
	public UnityEngine.UI.Image imageKnightSpecialDetailPowerup;
	public UnityEngine.UI.Image imageKnightSpecialDetail;


	public N5UIDialogUpgrade dialogUpgrade;

	public RectTransform transformKnightSpecialDetail;
	public UnityEngine.UI.Toggle toggleJoinWar;

	public UnityEngine.UI.Text textHaveGem;
	public UnityEngine.UI.Text textHaveGold;
	public UnityEngine.UI.Text textHaveGemInGame;
	public UnityEngine.UI.Text textHaveGoldInGame;
	public UnityEngine.UI.Text textKnightManageGoldHave;
	public UnityEngine.UI.Text textKnightManageGemHave;

	public UnityEngine.UI.Button buttonShopGem;
	public UnityEngine.UI.Button buttonWatchAd;
	public UnityEngine.UI.Text textWatchAdReward;
	public UnityEngine.UI.Text textWatchAdRewardInGame;

	public UnityEngine.UI.Button buttonStoreGemWatchAd;
	public UnityEngine.UI.Image imageStoreGemWatchAd;


	public UnityEngine.UI.Text textStoreGemHaveGem;
	public UnityEngine.UI.Text textStoreGemHaveGold;
	public UnityEngine.UI.Text textStoreGemNumberFree;
	public UnityEngine.UI.Text textStoreGemNumber0;
	public UnityEngine.UI.Text textStoreGemNumber1;
	public UnityEngine.UI.Text textStoreGemNumber2;
	public UnityEngine.UI.Text textStoreGemNumber3;
	public UnityEngine.UI.Text textStoreGemPrice0;
	public UnityEngine.UI.Text textStoreGemPrice1;
	public UnityEngine.UI.Text textStoreGemPrice2;
	public UnityEngine.UI.Text textStoreGemPrice3;
	public UnityEngine.UI.Text textStoreGemAdRemainTime;

	public GameObject objectStoreGemFrontLayer;

	public UnityEngine.UI.Button buttonStoreGoldWatchAd;
	public UnityEngine.UI.Image imageStoreGoldWatchAd;


	public UnityEngine.UI.Text textStoreGoldHaveGem;
	public UnityEngine.UI.Text textStoreGoldHaveGold;
	public UnityEngine.UI.Text textStoreGoldNumberFree;
	public UnityEngine.UI.Text textStoreGoldChangeGold0;
	public UnityEngine.UI.Text textStoreGoldChangeGold1;
	public UnityEngine.UI.Text textStoreGoldChangeGold2;
	public UnityEngine.UI.Text textStoreGoldChangeGold3;
	public UnityEngine.UI.Text textStoreGoldUseGem0;
	public UnityEngine.UI.Text textStoreGoldUseGem1;
	public UnityEngine.UI.Text textStoreGoldUseGem2;
	public UnityEngine.UI.Text textStoreGoldUseGem3;
	public UnityEngine.UI.Button buttonStoreGoldChangeGold0;
	public UnityEngine.UI.Button buttonStoreGoldChangeGold1;
	public UnityEngine.UI.Button buttonStoreGoldChangeGold2;
	public UnityEngine.UI.Button buttonStoreGoldChangeGold3;
	public UnityEngine.UI.Image imageStoreGoldChangeGold0;
	public UnityEngine.UI.Image imageStoreGoldChangeGold1;
	public UnityEngine.UI.Image imageStoreGoldChangeGold2;
	public UnityEngine.UI.Image imageStoreGoldChangeGold3;

	public UnityEngine.UI.Text textStoreGoldAdRemainTime;


	public GameObject objectStoreMessage;


    public GameObject objectMonthlySaleStartCenter;
    public GameObject objectMonthlySaleStoreTop;
    public GameObject[] arrayObjectMonthlySaleAdd;

    public GameObject rootGuideKnightManage;
    public GameObject rootGuideSkillMetho;
    public GameObject rootGuideSkillSpear;
    public GameObject rootGuideKnightManageButton;
    public GameObject rootGuideCannonManage;
    public GameObject rootGuideCannonPurchase;
    public GameObject rootGuideCannonUpgrade;

	public GameObject rootGC;
    public Animator animGCStart;
    public Animator animGCEnd;
    public UnityEngine.UI.Image imageGCKnight;
    public UnityEngine.UI.Text textGCKnightPower;
    public UnityEngine.UI.Text textGCKnightCost;
    public Animator animGetSpecial;
    public UnityEngine.UI.Image imageGetSpecialKnightIcon;
    public UnityEngine.UI.Text textGetSpecialName;
    public UnityEngine.UI.Text textGetSpecialAttack;
    public UnityEngine.UI.Text textGetSpecialDesc;
    public UnityEngine.UI.Text textGetSpecialDesc2;
    public Animator animUpgradeDone;
    public UnityEngine.UI.Image imageUpgradeDoneIcon;
    public UnityEngine.UI.Image imageSecondArrow;
    public UnityEngine.UI.Image imageStarBefore;
    public UnityEngine.UI.Image imageStarAfter;
    public UnityEngine.UI.Text textUpgradeDoneTitle;
    public UnityEngine.UI.Text textUpgradeDoneAttackPrev;
    public UnityEngine.UI.Text textUpgradeDoneAttack;
    public UnityEngine.UI.Text textUpgradeDoneDescPrev;
    public UnityEngine.UI.Text textUpgradeDoneDesc;
    public UnityEngine.UI.Text textUpgradeDoneDesc2Prev;
    public UnityEngine.UI.Text textUpgradeDoneDesc2;
    public UnityEngine.UI.Button buttonCloseUpgradeDone;

    public UnityEngine.UI.Image imageBackupIOS;
    public UnityEngine.UI.Image imageBackupAndroid;
    public UnityEngine.UI.Image imageRestoreIOS;
    public UnityEngine.UI.Image imageRestoreAndroid;
    public UnityEngine.UI.Button buttonLeaderBoardIOS;
    public UnityEngine.UI.Button buttonLeaderBoardAndroid;
    public UnityEngine.UI.Button buttonAchievementIOS;
    public UnityEngine.UI.Button buttonAchievementAndroid;


    public UnityEngine.UI.Toggle toggleKnightDisplayNormal;
    public UnityEngine.UI.Toggle toggleKnightDisplaySpecial;
    public UnityEngine.UI.Toggle toggleKnightDisplayCannon;

    public UnityEngine.UI.Text textKnightDisplayNormalNewArrive;
    public UnityEngine.UI.Text textKnightDisplaySpecialNewArrive;

    /// <summary>
    /// Which knight list is shown; it starts on NORMAL.
    /// </summary>
    private KnightDisplay knightDisplay= KnightDisplay.NORMAL;

    

    /// <summary>
    /// Kept out of the Inspector and starts at 0.
    /// </summary>
    [HideInInspector]
    public int quickModeStartStage = 0;
    /// <summary>
    /// The 30 here is only the initializer. A value saved in the scene or prefab takes its place
    /// when the object loads.
    /// </summary>
    public int quickModeMaxKnight = 30;

    /// <summary>
    /// A value of -1 marks that no knight or cannon slot has been picked yet, since it matches no
    /// valid index or id.
    /// </summary>
    int kinghtGetRecentID = -1;
    int cannonRecentSelected = -1;

    /// <summary>
    /// Totals for the knight manage screen, all starting at 0.
    /// </summary>
    int knightPowerOnManage = 0;
    int knightNumberOnManage = 0;
    int knightStrongestOnManage=0;

	/// <summary>
	/// Awake saves the scales of the gold, have, wave and ad-reward labels here before play starts,
	/// so each label's resting scale is kept.
	/// </summary>
	Vector3 originalLocalScaleGold;
	Vector3 originalLocalScaleAttack;
	Vector3 originalLocalScaleWave;
	Vector3 originalLocalScaleAlert;
    Vector3 originalLocalScaleAdReward;

    /// <summary>
    /// Set at the end of Awake. If more than one instance wakes, the last one to do so is the one
    /// stored.
    /// </summary>
    public static N5GameMaster Static;


    /// <summary>
    /// UI state flags, all starting false.
    /// </summary>
    bool onMessage = false;
	bool onFireballMark = false;
    bool needUpdateSkillButton = false;

    bool haveAdWatch = false;
    bool needGobackStore = false;

    bool onArrangeKnightItem = false;

    /// <summary>
    /// Stage, wave and line are held in CSecureVar&lt;int&gt; objects and are only reached through
    /// the matching properties below. Code should use those properties rather than plain ints so
    /// every access goes through Value.
    /// </summary>
    PelvovelGuard.CSecureVar<int> secureCurrentStage = new PelvovelGuard.CSecureVar<int>();
    PelvovelGuard.CSecureVar<int> secureCurrentWave = new PelvovelGuard.CSecureVar<int>();
    PelvovelGuard.CSecureVar<int> secureCurrentLine = new PelvovelGuard.CSecureVar<int>();


    /// <summary>
    /// The challenge gem requirement starts at 1.
    /// </summary>
    int recentChallengeRequireGem = 1;

    /// <summary>
    /// Ad-watch counter starting at 0.
    /// </summary>
    int watchAdCount = 0;

    /// <summary>
    /// There are four separate slots, one for each popup kind (level-up, knight manage, ad popup
    /// and shop). Saving one of them never overwrites another.
    /// </summary>
    float timeScaleOldLevelup;
    float timeScaleOldKnightManage;
    float timeScaleOldAdPopup;
    float timeScaleOldShop;

    /// <summary>
    /// Working collections created at construction, so they are empty rather than null.
    /// dicKnightHaveIDReserve has the same int-to-int shape as dicKnightHaveID. dicListItemKnight
    /// maps an int key to its list-item component.
    /// </summary>
    List<GameObject> listFireballMarkTemp = new List<GameObject>();
    List<int> listKnightHaveID = new List<int>();
    Dictionary<int, int> dicKnightHaveID = new Dictionary<int, int>();
    Dictionary<int, int> dicKnightHaveIDReserve = new Dictionary<int, int>();
    Dictionary<int, N5UIListItemKnight> dicListItemKnight = new Dictionary<int, N5UIListItemKnight>();
    List<N5UIListItemCannonball> listListItemCannonball = new List<N5UIListItemCannonball>();

    private void Awake()
	{
		
		// The label shows a fixed literal rather than a value read from the build, so it changes
		// only when this line is edited.
		textVersion.text = "v9.2 (102)";
	    // Every level graphic is set to local origin. Each one then sits exactly on its parent's
	    // position, wherever it was left in the editor.
	    foreach (var item in arrayLevelGrahpic)
	    {
		    item.transform.localPosition = Vector3.zero;
	    }


        // The app-link button starts hidden.
        buttonAppLink.gameObject.SetActive(false);

        // Each call registers this controller for one event name. Code that raises these names
        // reaches this object only after Awake has run, so events raised earlier are not seen
        // here.
        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);
		LsEventListener.AddListener("EVENT_KILL_ENEMY_BOSS", this);

		LsEventListener.AddListener("EVENT_REFRESH_UI", this);
		LsEventListener.AddListener("EVENT_END_OF_GAME", this);


		LsEventListener.AddListener("EVENT_ADD_GOLD", this);
		LsEventListener.AddListener("EVENT_ADD_GEM", this);

		LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);
		LsEventListener.AddListener("EVENT_NEXT_STAGE", this);
		LsEventListener.AddListener("EVENT_NEXT_WAVE", this);

		LsEventListener.AddListener("EVENT_START_GAME", this);
		LsEventListener.AddListener("EVENT_GOTO_IDLE", this);
		LsEventListener.AddListener("EVENT_ALL_CLEAR", this);

		LsEventListener.AddListener("EVENT_UI_MSG_NICE", this);
		LsEventListener.AddListener("EVENT_UI_MSG_GOOD", this);

		LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
		LsEventListener.AddListener("EVENT_SET_DAMAGE", this);
        LsEventListener.AddListener("EVENT_RECOVER_HP", this);
        LsEventListener.AddListener("EVENT_UI_SET_MOBMOVE_TIMER", this);
		LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
		LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_ARRIVE", this);
		LsEventListener.AddListener("EVENT_SPELL_START", this);
		LsEventListener.AddListener("EVENT_SPELL_END", this);
        LsEventListener.AddListener("EVENT_ADD_EXP", this);

        LsEventListener.AddListener("EVENT_UI_MSG_BOSS_ALERT", this);

        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_TEXTURE", this);
        LsEventListener.AddListener("EVENT_DISPLAY_RECALL_TIP", this);
        LsEventListener.AddListener("EVENT_STORE_INITIALIZED", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GOLD", this);
        LsEventListener.AddListener("EVENT_UI_EXIT", this);


        LsEventListener.AddListener("EVENT_BACKUP_SAVE", this);
        LsEventListener.AddListener("EVENT_BACKUP_LOAD", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM_FAIL", this);
        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT", this);

        LsEventListener.AddListener("EVENT_OPEN_STORE_GOLD", this);
        LsEventListener.AddListener("EVENT_OPEN_STORE_GEM", this);

        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT_CLOSE", this);
        LsEventListener.AddListener("EVENT_PLACE_CANNON", this);

        LsEventListener.AddListener("EVENT_UI_KNIGHT_MANAGE_POWER", this);

        // These scales must be read before anything rescales the labels. Otherwise a changed scale
        // would be saved as the resting one. Each label reference must be assigned, or this step
        // throws.
        originalLocalScaleGold = textGold.transform.localScale;
        originalLocalScaleAttack = textHave.transform.localScale;
        originalLocalScaleWave = textWave.transform.localScale;
        originalLocalScaleAdReward = textAdWatchReward.transform.localScale;


        // Both components are looked up on this GameObject only, not on its children.
        spellManager = base.gameObject.GetComponent<N5SpellManager>();
		enemyForce = base.gameObject.GetComponent<N5EnemyForce>();

		// Button listeners are added once here. UnityEvent.AddListener adds again on each call, so
		// running this twice would fire the handler twice per click.
		RegisterButtonEvent();

        // Static is assigned last. Code that reads N5GameMaster.Static while the earlier steps run
        // still sees null or an older instance.
        Static = this;
    }

    /// <summary>
    /// IDLE is before a round, ON_GAME during it and END once it is over.
    /// </summary>
    public enum GameState
    {
        IDLE,
        ON_GAME,
        END,
    }

    /// <summary>
    /// Each get and set goes straight through secureCurrentStage.Value. For example, currentStage =
    /// 1 stores 1 in the holder, and the next read returns that 1.
    /// </summary>
    public int currentStage
    {
        get { return secureCurrentStage.Value; }
        set { secureCurrentStage.Value = value; }
    }

    /// <summary>
    /// Same pattern as currentStage, backed by secureCurrentWave.
    /// </summary>
    public int currentWave
    {
        get { return secureCurrentWave.Value; }
        set { secureCurrentWave.Value = value; }
    }

    /// <summary>
    /// Same pattern as currentStage, backed by secureCurrentLine.
    /// </summary>
    public int currentLine
    {
        get { return secureCurrentLine.Value; }
        set { secureCurrentLine.Value = value; }
    }

    /// <summary>
    /// Only the app-link popup's button is wired up here, to ON_CLICK_APPLINK_CLOSE.
    /// </summary>
    private void RegisterButtonEvent()
    {
        buttonApplinkPopup.onClick.AddListener(ON_CLICK_APPLINK_CLOSE);
    }

    /// <summary>
    /// The player reference is fetched again on every start, so a player respawned under
    /// transformSpawnPlayer is picked up. GetComponentInChildren also checks the spawn transform's
    /// own object. It returns null if no active N5UnitPlayer is found.
    /// </summary>
    public void StartGame()
    {
        playerScript = transformSpawnPlayer.GetComponentInChildren<N5UnitPlayer>();

        // The counters are set before Reset, so the labels it refreshes show the first stage.
        currentStage = 1;
        currentWave = 1;
        currentLine = 1;
        Reset();

        // The state changes only after Reset, so whatever runs on entering ON_GAME sees counters
        // and UI that have already been reset.
        SetNextState(GameState.ON_GAME);
    }

    /// <summary>
    /// NORMAL shows only the normal wave panel and QUICK shows only the quick one. Any other
    /// gameMode value hides both, because each SetActive compares against a single mode.
    /// </summary>
    private void RefreshUIQuickMode()
    {
        rootWaveNormal.SetActive(gameMode == GameMode.NORMAL);
        rootWaveQuick.SetActive(gameMode == GameMode.QUICK);
    }

    /// <summary>
    /// A round starts with its popups and tips hidden.
    /// </summary>
    private void InitUIControl()
    {
        resultRoot.SetActive(false);
        pauseRoot.SetActive(false);
        reviewRoot.SetActive(false);
        shareRoot.SetActive(false);
        knightSharePermission.SetActive(false);
        tipKnightManage.SetActive(false);
        rootGuideKnightManageButton.SetActive(false);
        knightArriveTip.SetActive(false);
        textKnightNew.gameObject.SetActive(false);
    }
}
