/*
 * Runs the game scene's lifecycle and responds to in-game events. Start sets up the UI for the
 * current language and platform, starts the game, schedules sign-in and wires the permission
 * callbacks. During play the EVENT_ methods react to kills, knight arrivals, damage, gold, gems
 * and experience. Rewards travel as pooled flying UI objects, and their arrival callbacks change
 * the inventory and call EVENT_REFRESH_UI, which redraws the counters from N5Inven.Static,
 * N5Data.Static and princessHP. When HP reaches zero, EVENT_END_OF_GAME enters the END state and
 * shows results, scored per challenge tier in quick mode and against the best wave otherwise.
 */
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Analytics;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    /// <summary>
    /// Unity runs this Start as a coroutine. The steps that matter are ordered: every logo and
    /// title is hidden before the matching language set is shown; StartGame runs before sign-in is
    /// scheduled; and the permission callbacks are wired before anything calls
    /// CheckStoragePermission.
    /// </summary>
    IEnumerator Start()
    {
        // Saved data is read in a separate coroutine, so it may not have finished when the lines
        // below read N5Data.Static.
        StartCoroutine(N5Data.Static.CoroutineReadData(true));
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        orbitCamera._y = N5Config.Static.startCameraIdleAngle;

        // The result-screen leaderboard button starts enabled only if a login already exists.
        // LoginCallback updates it later.
        buttonLeaderboardResult.interactable = LsGPGS.Static.isLogined;
        imageGameLogo.gameObject.SetActive(false);
        imageGameLogoKorean.gameObject.SetActive(false);
        imageGameLogoJapan.gameObject.SetActive(false);
        // All language variants start hidden. Exactly one set is re-enabled below, by
        // languageSelected.
        imageGameLogoTileChange.gameObject.SetActive(false);
        imageGameLogoKoreanTileChange.gameObject.SetActive(false);
        imageGameLogoJapanTileChange.gameObject.SetActive(false);
        imageClearTitleEng.gameObject.SetActive(false);
        imageClearTitleKor.gameObject.SetActive(false);
        imageClearTitleJap.gameObject.SetActive(false);
        imageAppLinkKorean.gameObject.SetActive(false);
        imageAppLink.gameObject.SetActive(false);
        bool isAndroid = (Application.platform == RuntimePlatform.Android);
        // Backup, restore, leaderboard and achievement images all switch by platform.
        imageBackupIOS.gameObject.SetActive(!isAndroid);
        imageBackupAndroid.gameObject.SetActive(isAndroid);
        imageRestoreIOS.gameObject.SetActive(!isAndroid);
        imageRestoreAndroid.gameObject.SetActive(isAndroid);
        buttonLeaderBoardIOS.gameObject.SetActive(!isAndroid);
        buttonLeaderBoardAndroid.gameObject.SetActive(isAndroid);
        buttonAchievementIOS.gameObject.SetActive(!isAndroid);
        buttonAchievementAndroid.gameObject.SetActive(isAndroid);

        RefreshUIQuickMode();

        // The monthly sale objects are shown only while the config flag is on. The bonus labels
        // are filled only when there are exactly four of them, one per store gem product; with any
        // other count the objects show without their text being set.
        if (N5Data.Static.GetConfig().isActiveMonthlyEvent)
        {
            objectMonthlySaleStartCenter.SetActive(true);
            objectMonthlySaleStoreTop.SetActive(true);
            for (int i = 0; i < arrayObjectMonthlySaleAdd.Length; i++)
            {
                arrayObjectMonthlySaleAdd[i].SetActive(true);
            }
            if (arrayObjectMonthlySaleAdd.Length == 4)
            {
                Text textAdd;
                textAdd = arrayObjectMonthlySaleAdd[0].GetComponent<Text>();
                // For example, a monthly add value of 20 makes the label read "(+20)".
                textAdd.text = "(+" + N5Config.Static.storeGemNumberProduct0_MonthlyAdd.ToString() + ")";
                textAdd = arrayObjectMonthlySaleAdd[1].GetComponent<Text>();
                textAdd.text = "(+" + N5Config.Static.storeGemNumberProduct1_MonthlyAdd.ToString() + ")";
                textAdd = arrayObjectMonthlySaleAdd[2].GetComponent<Text>();
                textAdd.text = "(+" + N5Config.Static.storeGemNumberProduct2_MonthlyAdd.ToString() + ")";
                textAdd = arrayObjectMonthlySaleAdd[3].GetComponent<Text>();
                textAdd.text = "(+" + N5Config.Static.storeGemNumberProduct3_MonthlyAdd.ToString() + ")";
            }
        }

        // Korean and Japanese get their own logo, clear title and tile-change logo. Any other
        // language falls back to the English set. Japanese shares imageAppLink with the default
        // case.
        if (N5Data.Static.languageSelected == SystemLanguage.Korean)
        {
            imageGameLogoKorean.gameObject.SetActive(true);
            imageClearTitleKor.gameObject.SetActive(true);
            imageGameLogoKoreanTileChange.gameObject.SetActive(true);
            imageAppLinkKorean.gameObject.SetActive(true);
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
        {
            imageGameLogoJapan.gameObject.SetActive(true);
            imageClearTitleJap.gameObject.SetActive(true);
            imageGameLogoJapanTileChange.gameObject.SetActive(true);
            imageAppLink.gameObject.SetActive(true);
        }
        else
        {
            imageGameLogo.gameObject.SetActive(true);
            imageClearTitleEng.gameObject.SetActive(true);
            imageGameLogoTileChange.gameObject.SetActive(true);
            imageAppLink.gameObject.SetActive(true);
        }

        // Initialization happens before the sign-in coroutine scheduled below, which waits 2.5
        // seconds before using it.
        LsGPGS.Static.Initialize();
        
        // In testFxMode the scene is set up but the game itself is not started.
        if (!testFxMode)
        {
            StartGame();
        }

        // Auto sign-in is skipped once "STATE_LOG_OUT" holds 1 or more. A missing key reads as 0,
        // so a fresh install tries to log in.
        bool tryLogin = PlayerPrefs.GetInt("STATE_LOG_OUT", 0) < 1;

        if(tryLogin)
        {
        // This starts by name and must match the method name Signin exactly.
        StartCoroutine("Signin");
        }

        // Frees assets and memory left from the previous scene before play continues.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // check permission
        permissionCheck = new AndroidPermission();
        // Each permission check ends in one of these five callbacks. They set permissionGranted or
        // permissionDenied, or show the explanation dialog or the permission panel.
        permissionCheck.Init();
        permissionCheck.OnCheckExplainAction = OnCheckExplain;
        permissionCheck.OnCheckNonExplainAction = OnCheckNonExplain;
        permissionCheck.OnCheckAlreadyAction = OnCheckAlready;
        permissionCheck.OnCheckFailedAction = OnCheckFailed;
        permissionCheck.OnResultAction = OnRequestResult;

        // Stops the button highlight effects for the three skills, so none shows at the start.
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
        yield return null;
    }

    /// <summary>
    /// Request code 0 here matches the code passed on by OnCheckNonExplain and OnCheckExplain.
    /// </summary>
    void CheckStoragePermission()
    {
        permissionCheck.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE", 0);
    }

    /// <summary>
    /// The platform needs no rationale for this permission, so the request goes straight to the
    /// system prompt.
    /// </summary>
    public void OnCheckNonExplain(CheckEventArgs args)
    {
        Debug.LogWarning("OnCheckNonExplain" + args.permission);
        permissionCheck.RequestPermission(args.permission, 0);
    }

    public void OnCheckExplain(CheckEventArgs args)
    {
        Debug.LogWarning("CheckDenied Permission - ");
        Debug.LogWarning("OnCheckExplain - " + args.permission);
        // Shows a dialog whose two texts come from string-table entries 10113 and 10112 before the
        // permission is requested again.
        permissionCheck.ShowDialog(args.permission, 0, N5Data.Static.GetString(10113), N5Data.Static.GetString(10112));
        Debug.LogWarning("OnCheckExplain - " + args.permission);
    }

    public void OnCheckAlready(CheckEventArgs args)
    {
        Debug.LogWarning("OnCheckAlready - " + args.permission);
        // The permission was held before any request, so no prompt is shown.
        permissionGranted = true;
    }

    public void OnCheckFailed(ErrorEventArgs args)
    {
        Debug.LogWarning("OnCheckFailed - " + args.permission);
        permissionDenied = true;
    }
    
    /// <summary>
    /// permissionGranted becomes true only if the storage permission is in the granted list. Other
    /// granted permissions are only logged.
    /// </summary>
    public void OnRequestResult(ResultEventArgs args)
    {
        Debug.LogWarning("OnRequestResult - " + args.requestCode);
        Debug.LogWarning("Denied -----------");
        foreach (string denied in args.denined)
        {
            Debug.LogWarning(denied);
        }

        Debug.LogWarning("Granted -----------");
        foreach (string granted in args.granted)
        {
            if (granted == "android.permission.WRITE_EXTERNAL_STORAGE")
            {
                permissionGranted = true;                
            }
            Debug.LogWarning(granted);
        }

        // If the flag is still false, including when it was never set by an earlier check, the
        // storage permission counts as denied. The knight permission panel then opens, with its
        // close handler registered on the scene manager.
        if (!permissionGranted)
        {
            permissionDenied = true;
            knightSharePermission.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
        }        
    }

    void Update()
    {

    }

    void OnDestroy()
    {
        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        Static = null;
    }

    /// <summary>
    /// The pause menu opens on backgrounding only when all of these hold: the game is in play, the
    /// pause button is visible, the menu is not already open, and time is running. This avoids
    /// stacking the menu over other paused screens.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (GetState() == GameState.ON_GAME && pauseStatus && buttonPause.gameObject.activeSelf && !pauseRoot.activeSelf && Time.timeScale > 0.0f)
        {
            pauseRoot.SetActive(true);
        }
    }

    /// <summary>
    /// The 2.5 second delay gives LsGPGS.Static.Initialize, called earlier in Start, time before
    /// the login. If a login already exists, nothing is requested.
    /// </summary>
    IEnumerator Signin()
    {
        yield return new WaitForSeconds(2.5f);
        if (!LsGPGS.Static.isLogined)
        {
            Debug.Log("- request sign in...");
            LsGPGS.Static.Login((success) =>
            {
                LoginCallback(success);
            });
        }
    }

    /// <summary>
    /// Both buttons follow the login result. The settings nickname and the AS button need a
    /// non-empty user id longer than three characters.
    /// </summary>
    public void LoginCallback(bool success)
    {
        Debug.Log(Social.localUser.id);
        Debug.Log(Social.localUser.userName);
        buttonLeaderboardResult.interactable = success;
        buttonLogout.interactable = success;
        bool haveTableSetting = false;
        Debug.Log(-1);
        if (success && !string.IsNullOrEmpty(Social.localUser.id) && Social.localUser.id.Length > 3)
        {
            buttonSettingNick.gameObject.SetActive(true);
            textSettingNick.text = Social.localUser.id;
            
            N5DataConfig config = N5Data.Static.GetConfig();
            Debug.Log(0);
            if (config != null)
            {
                Debug.Log(1);
                // The AS button shows when the config holds an entry for this user whose seq is
                // positive and differs from the stored "AS_SEQ_NUMBER". For example, seq 3 with
                // nothing stored (-1) shows it, and seq 3 with 3 stored does not.
                if (config.dictionaryCS.ContainsKey(Social.localUser.id))
                {
                    int haveNumber = config.dictionaryCS[Social.localUser.id].seq;
                    int savedNumber  = EncryptedPlayerPrefs.GetInt("AS_SEQ_NUMBER", -1);
                    Debug.Log(haveNumber);
                    Debug.Log(savedNumber);
                    if (haveNumber > 0 && haveNumber != savedNumber)
                    {
                        buttonSettingAS.gameObject.SetActive(true);
                        haveTableSetting = true;
                    }                    
                }
            }
        }
        // This covers a failed login, a short id, a missing config and an already matched seq. The
        // Unity object check guards a destroyed or unassigned button.
        if(!haveTableSetting && buttonSettingAS)
        {
            buttonSettingAS.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns a run to its starting values. The inventory is reset before the HP line reads
    /// princessLevel, so HP starts full for the reset level.
    /// </summary>
    private void Reset()
    {
        N5Application.Static.LoadGaemeRecent();
        gameStarted = false;
        newRecord = false;
        canSkillMeteoPerWave = true;
        canSkillSpearPerWave = true;
        haveReachedFinalWave = false;
        stageGoldSum = 0;
        tipProgress = 0;
        playerShotCount = 0;
        adWatchRewardCurrent = 0;

        N5Inven.Static.Reset();
        playerScript.Reset();
        enemyForce.Reset();

        // Passing 0 adds no experience but recomputes the experience gauge and refreshes the UI
        // for the reset inventory.
        CallbackFlytoAddExp(0);
        princessHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        listNewKnightId.Clear();

        InitUIControl();
        EVENT_REFRESH_UI();        
    }

    /// <summary>
    /// Shows the normal-mode result. newRecord must already be set by EVENT_END_OF_GAME, which also
    /// raises saveData.maxWave before this saves it.
    /// </summary>
    private void ProcessGameResult()
    {
        if (N5Application.Static)
        {
            GameSaveData data = N5Application.Static.saveData;
            resultRoot.SetActive(true);
            imageResultNewRecord.gameObject.SetActive(false);
            imageResultShareIconGoogle.gameObject.SetActive(true);
            imageResultShareIconApple.gameObject.SetActive(false);
            textResultStageNo.text = currentWave.ToString();
            // A best wave below 1, as on a first run, is shown as "1".
            textResultStageNoBest.text = (data.maxWave < 1) ? "1" : data.maxWave.ToString();
            if (newRecord)
            {
                LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
            }
            imageResultNewRecord.gameObject.SetActive(newRecord);
            N5Application.Static.Save();
        }
    }

    /// <summary>
    /// Sends one analytics event whose "stage" parameter holds the given value.
    /// </summary>
    private void SendUnitCustomEventChallenge(string subject, int inValue)
    {
        Analytics.CustomEvent(subject, new Dictionary<string, object>
        {   
            { "stage" , inValue }
        });
    }

    /// <summary>
    /// Each of the five challenge tiers keeps its own best line in N5Inven.Static. The tier is
    /// chosen by matching quickModeStartStage against four configured start stages, and any other
    /// value falls to the fifth slot.
    /// </summary>
    private void ProcessGameResultChallenge()
    {
        if (N5Application.Static)
        {
            GameSaveData data = N5Application.Static.saveData;
            resultRoot.SetActive(true);
            imageResultNewRecord.gameObject.SetActive(false);
            imageResultShareIconGoogle.gameObject.SetActive(true);
            imageResultShareIconApple.gameObject.SetActive(false);
            int compareValue = 1;
            // This local, not the field of the same name, decides the new-record effect and the
            // best value shown below.
            bool newRecord = false;
            if (quickModeStartStage == N5Config.Static.quickModeStartStage1)
            {
                compareValue = N5Inven.Static.challengeRecent1;
                newRecord = currentLine > compareValue;
                if (newRecord)
                {
                    // An analytics event is sent only when the new record enters a higher band of
                    // ten. For example, an old best of 19 and a new line of 27 give 2 > 1, and the
                    // event reports stage 20. An old best of 23 gives 2 > 2, which is false, so
                    // nothing is sent.
                    bool requestAnalysis = (currentLine / 10) > (N5Inven.Static.challengeRecent1 / 10);
                    if (LsGPGS.Static)
                    {
                        // The score is reported only while the LsGPGS instance exists. The stored
                        // record still updates without it.
                        LsGPGS.Static.ReportScoreChallengeNewbie(currentLine);
                    }
                    N5Inven.Static.challengeRecent1 = currentLine;
                    if (requestAnalysis)
                    {
                        SendUnitCustomEventChallenge("challenge_newbie", (currentLine / 10) * 10);
                    }   
                }
            }
            else if (quickModeStartStage == N5Config.Static.quickModeStartStage2)
            {
                compareValue = N5Inven.Static.challengeRecent2;
                newRecord = currentLine > compareValue;
                if (newRecord)
                {
                    bool requestAnalysis = (currentLine / 10) > (N5Inven.Static.challengeRecent2 / 10);
                    if (LsGPGS.Static)
                    {
                        LsGPGS.Static.ReportScoreChallengeBronze(currentLine);
                    }
                    N5Inven.Static.challengeRecent2 = currentLine;
                    if (requestAnalysis)
                    {
                        SendUnitCustomEventChallenge("challenge_bronze", (currentLine / 10) * 10);
                    }   
                }
            }
            else if (quickModeStartStage == N5Config.Static.quickModeStartStage3)
            {
                compareValue = N5Inven.Static.challengeRecent3;
                newRecord = currentLine > compareValue;
                if (newRecord)
                {
                    bool requestAnalysis = (currentLine / 10) > (N5Inven.Static.challengeRecent3 / 10);
                    if (LsGPGS.Static)
                    {
                        LsGPGS.Static.ReportScoreChallengeSilver(currentLine);
                    }
                    N5Inven.Static.challengeRecent3 = currentLine;
                    if (requestAnalysis)
                    {
                        SendUnitCustomEventChallenge("challenge_silver", (currentLine / 10) * 10);
                    }   
                }
            }
            else if (quickModeStartStage == N5Config.Static.quickModeStartStage4)
            {
                compareValue = N5Inven.Static.challengeRecent4;
                newRecord = currentLine > compareValue;
                if (newRecord)
                {
                    bool requestAnalysis = (currentLine / 10) > (N5Inven.Static.challengeRecent4 / 10);
                    if (LsGPGS.Static)
                    {
                        LsGPGS.Static.ReportScoreChallengeGold(currentLine);
                    }
                    N5Inven.Static.challengeRecent4 = currentLine;
                    if (requestAnalysis)
                    {
                        SendUnitCustomEventChallenge("challenge_gold", (currentLine / 10) * 10);
                    }   
                }
            }
            else
            {
                compareValue = N5Inven.Static.challengeRecent5;
                newRecord = currentLine > compareValue;
                if (newRecord)
                {
                    bool requestAnalysis = (currentLine / 10) > (N5Inven.Static.challengeRecent5 / 10);
                    if (LsGPGS.Static)
                    {
                        LsGPGS.Static.ReportScoreChallengeStar(currentLine);
                    }
                    N5Inven.Static.challengeRecent5 = currentLine;
                    if (requestAnalysis)
                    {
                        // The fifth slot reports its score as "challenge_diamond".
                        SendUnitCustomEventChallenge("challenge_diamond", (currentLine / 10) * 10);
                    }                    
                }
            }

            if (newRecord)
            {
                LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
            }
            textResultStageNo.text = currentLine.ToString();
            // Without a new record, the stored best stays on screen. With one, it is the line just
            // reached.
            int displayValue = newRecord ? currentLine : compareValue;
            textResultStageNoBest.text = (displayValue < 1) ? "1" : displayValue.ToString();
            imageResultNewRecord.gameObject.SetActive(newRecord);
            // Challenge results are stored with SaveGameRecent, not the full Save used in normal
            // mode.
            N5Application.Static.SaveGameRecent();
        }
    }

    /// <summary>
    /// Opens the review prompt half a second later, with message 10026, and registers the close
    /// handler that hides it again.
    /// </summary>
    IEnumerator CoroutineReview()
    {
        yield return new WaitForSeconds(0.5f);
        reviewRoot.SetActive(true);
        reviewIcon.SetActive(false);
        reviewOK.SetActive(false);
        reviewIcon.SetActive(true);
        textReviewMessage.text = N5Data.Static.GetString(10026);
        N5SceneManager.Static.RegisterClose(ON_CLICK_REVIEW_NEXTTIME);
    }

    /// <summary>
    /// Opens the share prompt after half a second. Closing it goes through ON_CLICK_INVITE_NO.
    /// </summary>
    IEnumerator CoroutineShare()
    {
        yield return new WaitForSeconds(0.5f);
        shareRoot.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_INVITE_NO);
    }

    /// <summary>
    /// A normal kill sends one small gold flight with needGoldPlus true and counts toward the stage
    /// kill total.
    /// </summary>
    private void EVENT_KILL_ENEMY(N5UnitBlock inMob)
    {
        FlyGold(inMob, false, true);
        stageMobKillCount++;
    }

    /// <summary>
    /// A boss kill counts as one kill like any other. It also marks that a boss fell this stage and
    /// starts a delayed burst of gold.
    /// </summary>
    private void EVENT_KILL_ENEMY_BOSS(N5UnitBlock inMob, float inDelay)
    {
        StartCoroutine(CoroutineKillBoss(inMob, inDelay));
        stageMobKillCount++;
        stageOccurBossKill = true;
    }

    public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
    {
        FlytoUnitAdd(inPosition, tableId);
    }

    /// <summary>
    /// The first spell cast hides the shooting tip if it is still showing.
    /// </summary>
    private void EVENT_SPELL_START(N5Spell.Type inType)
    {
        if(tipShoot.activeSelf)
        {
            tipShoot.SetActive(false);
        }
    }
    private void EVENT_SPELL_END(N5Spell.Type inType)
    {
        // The skill buttons are flagged for refresh, not redrawn here.
        needUpdateSkillButton = true;
    }

    /// <summary>
    /// The store counts as full only when the owned knights exceed the level's maximum. For
    /// example, with a maximum of 10, having 11 is full and having 10 is not.
    /// </summary>
    private void EVENT_SPAWN_KNIGHT_ARRIVE(int inTableId, bool isNew)
    {
        int haveKnight = N5Inven.Static.GetHaveKnight();
        int maxCashStore = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        bool storeFull = haveKnight > maxCashStore;

        GameSaveData saveData = N5Application.Static.saveData;
        if (storeFull)
        {
            // Each showing of the tip increments the saved display counter and saves straight
            // away.
            if (saveData.tipKnightManageDisplay < N5Config.Static.displayKnightManageTipCount && !tipKnightManage.activeSelf)
            {
                tipKnightManage.SetActive(true);
                saveData.tipKnightManageDisplay++;
                N5Application.Static.Save();
            }

            if (saveData.tipKnightManageDisplay > N5Config.Static.displayKnightManageTipCount && !tipKnightManage.activeSelf)
            {
                tipKnightManage.SetActive(true);
                saveData.tipKnightManageDisplay++;
                N5Application.Static.Save();
            }

            // The guide button is shown only while the player is idle or aiming, and the aim is
            // cancelled when it appears. In any other state enableGuideKnightManage is set
            // instead, and the counter still advances.
            if (saveData.guideUseKnightManageDisplay < N5Config.Static.displayKnightManageUseGuideCount)
            {
                // anim 중일때 카메라 무빙하면 ObjectSpawnKnight 객체가 이상해지는 버그 발생, 애니 끝날때까지 키활성화 함수 발동 시키기
                if (playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE || playerScript.GetState() == N5UnitPlayer.PlayerState.AIM)
                {
                    rootGuideKnightManageButton.SetActive(true);
                    playerScript.CancelAim();
                }
                else
                {
                    enableGuideKnightManage = true;
                }

                saveData.guideUseKnightManageDisplay++;
                N5Application.Static.Save();
            }
        }
        else if (tipKnightManage.activeSelf)
        {
            tipKnightManage.SetActive(false);
        }

        PlayEffectTextScale(originalLocalScaleAttack, textHave, 1.35f);
        PlayEffectTextScale(Vector3.one, textKnightManagePower, 1.35f);
        // Each table id triggers the arrival tip at most once between resets, because
        // listNewKnightId is cleared only in Reset.
        if (isNew && !listNewKnightId.Contains(inTableId))
        {
            if (!textKnightNew.gameObject.activeSelf)
            {
                textKnightNew.gameObject.SetActive(true);
            }
            listNewKnightId.Add(inTableId);
            // Started by name, so the string must match the coroutine's method name.
            StartCoroutine("CoroutineKnightArriveTip", inTableId);
        }
        EVENT_REFRESH_UI();
    }

    /// <summary>
    /// The tip slides in, stays for 3.5 seconds, slides back over one second and hides. A second
    /// arrival during that time starts another copy on the same tip, which restarts the tween and
    /// replaces the icon and power.
    /// </summary>
    private IEnumerator CoroutineKnightArriveTip(int tableId)
    {
        knightArriveTip.SetActive(true);
        TweenPosition tweenPosition = knightArriveTip.GetComponent<TweenPosition>();
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();
        // The icon is loaded from Resources under Sprites/knight using the knight table's icon
        // name. SetNativeSize then sizes the image to that sprite.
        var iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(tableId);
        Sprite knightSprite = Resources.Load<Sprite>(iconPath);
        knightArriveIcon.sprite = knightSprite;
        knightArriveIcon.SetNativeSize();
        knightArrivePower.text = N5Data.Static.GetPowerFromKnightTable(tableId).ToString();
        yield return new WaitForSeconds(3.5f);
        tweenPosition.PlayReverse();
        yield return new WaitForSeconds(1.0f);
        knightArriveTip.SetActive(false);
    }

    /// <summary>
    /// After the given delay, nine large gold flights leave 0.1 seconds apart. Only the last passes
    /// needGoldPlus true. Each call adds its own kill reward to stageGoldSum, so the stage sum
    /// grows by nine rewards.
    /// </summary>
    private IEnumerator CoroutineKillBoss(N5UnitBlock inMob, float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, true);
    }

    /// <summary>
    /// The reward comes from the mob's level and type with the current stage and wave. It is added
    /// to stageGoldSum here, while the pooled "SCORE_N" object flies from the mob's projected
    /// screen point to the gold counter over 0.85 seconds.
    /// </summary>
    private void FlyGold(N5UnitBlock inMob, bool isBig, bool needGoldPlus)
    {
        int incomeGold = N5Inven.Static.GetKillPoint(inMob.GetLevel(), inMob.typeMob, currentStage, currentWave);
        GameObject go = LsObjectPool.Static.Take("SCORE_N");
        go.SetActive(true);
        // Passing false keeps the pooled object's local layout under scoreRoot. The world position
        // is then set explicitly.
        go.transform.SetParent(scoreRoot, false);
        N5UIScore ctlMove = go.GetComponent<N5UIScore>();
        Vector3 pos = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inMob.transform.position);
        go.transform.position = pos;
        stageGoldSum += incomeGold;
        ctlMove.FlyTo(incomeGold, pos, transformGold.position, isBig, needGoldPlus, 0.85f);
    }

    /// <summary>
    /// This overload flies a fixed amount from any world point and does not add to stageGoldSum.
    /// </summary>
    private void FlyGold(int inGold, Vector3 fromPosition, bool isBig, bool needGoldPlus)
    {
        GameObject go = LsObjectPool.Static.Take("SCORE_N");
        go.SetActive(true);
        go.transform.SetParent(scoreRoot, false);
        N5UIScore ctlMove = go.GetComponent<N5UIScore>();
        Vector3 pos = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, fromPosition);
        go.transform.position = pos;
        ctlMove.FlyTo(inGold, pos, transformGold.position, isBig, needGoldPlus, 0.85f);
    }

    /// <summary>
    /// The "ADD_UNIT" flight ends at the knight count label. Only on arrival does
    /// CallbackFlytoAddUnit add the knight to the inventory, so the count changes when the icon
    /// lands.
    /// </summary>
    private void FlytoUnitAdd(Vector3 inFrom, int unitTableID)
    {
        GameObject go = LsObjectPool.Static.Take("ADD_UNIT");
        go.SetActive(true);
        go.transform.SetParent(scoreRoot, false);
        N5UIFlyto flyto = go.GetComponent<N5UIFlyto>();

        flyto.Fly(textHave.transform.position, inFrom, 1.0f, 2.0f, CallbackFlytoAddUnit, unitTableID);
    }

    private void CallbackFlytoAddUnit(int inParam)
    {
        PlayEffectTextScale(originalLocalScaleAttack, textHave, 1.35f);
        N5Inven.Static.AddUnitInGame(inParam);
        EVENT_REFRESH_UI();
    }

    /// <summary>
    /// The label shows the amount, such as "+15". The experience is added by CallbackFlytoAddExp
    /// when the flight reaches the experience text.
    /// </summary>
    private void FlytoAddExp(Vector3 inFrom, int inExp)
    {
        GameObject go = LsObjectPool.Static.Take("AD_DIGIT");
        go.SetActive(true);
        go.transform.SetParent(scoreRoot, false);
        N5UIFlyto flyto = go.GetComponent<N5UIFlyto>();
        flyto.textFly.text = "+" + inExp.ToString();
        Vector3 newPosForFlyto = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inFrom);        
        flyto.Fly(textExpCurrent.transform.position, newPosForFlyto, 1.0f, 2.0f, CallbackFlytoAddExp, inExp);
    }    

    /// <summary>
    /// The gauge fills between the previous level's threshold and the current one. For example,
    /// with thresholds of 100 for level 2 and 250 for level 3, a level 3 princess at 175 experience
    /// shows (175 - 100) / (250 - 100) = 0.5. At level 1 the lower bound is 0.
    /// </summary>
    private void CallbackFlytoAddExp(int inParam)
    {
        int haveLevel = N5Inven.Static.princessLevel;
        long currentExp = N5Inven.Static.princessExp;
        long maxExp = N5Data.Static.GetExpFromLevelTable(haveLevel);
        long nextMaxExp = N5Data.Static.GetExpFromLevelTable(haveLevel + 1);
        long before = 0;
        if (haveLevel > 1)
        {
            before = N5Data.Static.GetExpFromLevelTable(haveLevel - 1);
        }
        N5Inven.Static.princessExp += inParam;
        // The cast makes the numerator a float, so the division is floating point and not long
        // division.
        imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - before) / (maxExp - before);
        PlayEffectTextScale(Vector3.one, textExpCurrent, 1.35f);
        EVENT_REFRESH_UI();
    }

    private void RefreshExpGauge()
    {
    }

    /// <summary>
    /// Sets the ad-watch reward for the current princess level and shows it in scaled form.
    /// </summary>
    private void CallbackFlytoAdWatch(int inParam)
    {        
        haveAdWatch = true;
        adWatchRewardCurrent = N5Inven.Static.GetWatchAdReward(N5Inven.Static.princessLevel);
        SetDigitWithScaling(adWatchRewardCurrent, textAdWatchReward);
        PlayEffectTextScale(originalLocalScaleAdReward, textAdWatchReward, 1.35f);
    }

    public static void SetDigitWithScaling(long inDigit, Text textTarget)
    {
        // Each quotient is nonzero only once the value reaches its unit, so the first nonzero
        // check from the largest down picks the suffix: 1,234,567 gives millions = 1 and prints
        // "1.2M", while 999 prints "999" unchanged.
        long thousands = inDigit / 1000;
        long millions = inDigit / 1000000;
        long billions = inDigit / 1000000000;
        long trillions = inDigit / 1000000000000;
        if (trillions > 0)
        {
            float divTrillions = (float)inDigit / 1000000000000;
            textTarget.text = string.Format("{0:F1}T", divTrillions);
        }
        else if (billions > 0)
        {
            float divBillions = (float)inDigit / 1000000000;
            textTarget.text = string.Format("{0:F1}B", divBillions);
        }
        else if (millions > 0)
        {
            float divMillions = (float)inDigit / 1000000;
            textTarget.text = string.Format("{0:F1}M", divMillions);
        }
        else if (thousands > 0)
        {
            float divThousands = (float)inDigit / 1000;
            textTarget.text = string.Format("{0:F1}K", divThousands);
        }
        else
        {
            textTarget.text = inDigit.ToString();
        }
    }

    /// <summary>
    /// Uses the same suffix rules as the Text overload but returns the string. For example, 1500
    /// gives "1.5K" and 2,500,000,000 gives "2.5B". F1 formats with the current culture's decimal
    /// separator.
    /// </summary>
    public static void SetDigitWithScaling(long inDigit, out string outText)
    {
        long thousands = inDigit / 1000;
        long millions = inDigit / 1000000;
        long billions = inDigit / 1000000000;
        long trillions = inDigit / 1000000000000;
        if (trillions > 0)
        {
            float divTrillions = (float)inDigit / 1000000000000;
            outText = string.Format("{0:F1}T", divTrillions);
        }
        else if (billions > 0)
        {
            float divBillions = (float)inDigit / 1000000000;
            outText = string.Format("{0:F1}B", divBillions);
        }
        else if (millions > 0)
        {
            float divMillions = (float)inDigit / 1000000;
            outText = string.Format("{0:F1}M", divMillions);
        }
        else if (thousands > 0)
        {
            float divThousands = (float)inDigit / 1000;
            outText = string.Format("{0:F1}K", divThousands);
        }
        else
        {
            outText = inDigit.ToString();
        }
    }

    /// <summary>
    /// Gold is added only when needGoldPlus is true. The label, effect and sound play either way,
    /// and only a real addition is queued in listAddGold for the digit effect.
    /// </summary>
    public void EVENT_ADD_GOLD(int addGold, bool isBig, bool needGoldPlus)
    {
        if (needGoldPlus)
        {
            N5Inven.Static.haveGold += addGold;
        }
        SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
        PlayEffectTextScale(originalLocalScaleGold, textGold, 2.5f);
        needUpdateSkillButton = true;
        LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.GAIN_GOLD);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
        if (needGoldPlus)
        {
            listAddGold.Add(new N5UIDigitEffect.AddGoldData(isBig, addGold));
        }
    }

    /// <summary>
    /// Gems are saved at once. The label is set to the final total and then replayed from the old
    /// total by CoruotineEffectAddGem.
    /// </summary>
    public void EVENT_ADD_GEM(int addGem)
    {
        N5Inven.Static.haveGem += addGem;
        N5Application.Static.Save();
        SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem);
        EVENT_REFRESH_UI();
        // The string must match the coroutine's name as spelled, "CoruotineEffectAddGem".
        StartCoroutine("CoruotineEffectAddGem", addGem);
        needUpdateSkillButton = true;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
    }

    /// <summary>
    /// StartCoroutine runs CoroutineAddHp up to its yield break before returning, so princessHP is
    /// already lowered and clamped when the zero check below reads it. The END state check prevents
    /// a second end-of-game broadcast.
    /// </summary>
    private void EVENT_SET_DAMAGE(int inDamage)
    {
        StopCoroutine("CoroutineAddHp");
        StartCoroutine("CoroutineAddHp", -inDamage);
        if (m_State != GameState.END && princessHP == 0)
        {
            LsEventListener.Broadcast("EVENT_END_OF_GAME");
        }

        GameObject go = LsObjectPool.Static.Take("DIGIT_EFFECT_RED");
        go.SetActive(true);
        go.transform.SetParent(textPricessHP.transform, false);
        go.transform.localPosition = Vector3.zero;
        N5UIDigitEffect ctlDigit = go.GetComponent<N5UIDigitEffect>();
        SetDigitWithScaling(inDamage, ctlDigit.textDigit);
        // The red digit shows the scaled damage with a leading minus. For example, 1500 damage
        // shows "-1.5K".
        ctlDigit.textDigit.text = ctlDigit.textDigit.text.Insert(0, "-");
        ctlDigit.StartEffect(false);
    }

    /// <summary>
    /// Redraws every counter from current state. The HP bar is HP over the level's maximum, so 320
    /// of 500 fills 0.64.
    /// </summary>
    private void EVENT_REFRESH_UI()
    {
        int haveLevel = N5Inven.Static.princessLevel;
        int maxHP = N5Data.Static.GetHpFromLevelTable(haveLevel);
        SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
        SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem);
        textPrincessLevel.text = haveLevel.ToString();
        textExpCurrent.text = N5Inven.Static.princessExp.ToString();
        textExpTarget.text = N5Data.Static.GetExpFromLevelTable(haveLevel).ToString();
        textPricessHP.text = princessHP.ToString();
        textPricessHPMax.text = maxHP.ToString();
        imagePricessHP.fillAmount = (float)princessHP / maxHP;
        textWave.text = currentWave.ToString();
        textHave.text = N5Inven.Static.GetHaveKnight().ToString();
        textHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(haveLevel).ToString();
    }

    private void PlayEffectTextScale(Vector3 inScale, Text inText, float inFactor)
    {
        // Each call starts its own coroutine. Overlapping calls on one label run side by side, and
        // the last one to finish sets the final scale.
        StartCoroutine(CoroutineEffectTextScale(inScale, inText, inFactor));
    }

    private IEnumerator CoroutineEffectTextScale(Vector3 inScale, Text inText, float inFactor)
    {
        // The label jumps to the factor and eases back to its own scale in a quarter second.
        const float duration = 0.25f;
        for (float timeAccum = 0.0f; timeAccum < duration; timeAccum += Time.deltaTime)
        {
            // With a factor of 1.35, the scale is 1.35 at the start and about 1.175 halfway, at
            // 0.125 seconds.
            inText.transform.localScale = inScale * Mathf.Lerp(inFactor, 1.0f, timeAccum / duration);
            yield return null;
        }
        inText.transform.localScale = inScale;
    }

    private IEnumerator CoroutineAddHp(int inDelta)
    {
        // HP changes at once, within 0 and the level's maximum, so a caller reads the new value
        // straight after starting this.
        int maxHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        princessHP = Mathf.Clamp(princessHP + inDelta, 0, maxHP);
        EVENT_REFRESH_UI();
        yield break;
    }

    private IEnumerator CoruotineEffectAddGem(int inGem)
    {
        // The gem label counts up to the new total over half a second.
        const float duration = 0.5f;
        // The total has already been raised by EVENT_ADD_GEM, so haveGem - inGem is the old value.
        // For example, with a total of 150 after adding 50, the label reads 125 at 0.25 seconds.
        long haveGem = N5Inven.Static.haveGem;
        for (float timeAccum = 0.0f; timeAccum < duration; timeAccum += Time.deltaTime)
        {
            SetDigitWithScaling(haveGem - inGem + (long)(inGem * timeAccum / duration), textHaveGem);
            yield return null;
        }
        SetDigitWithScaling(haveGem, textHaveGem);
        PlayEffectTextScale(Vector3.one, textHaveGem, 1.35f);
    }

    /// <summary>
    /// The END state is set first. Quick mode scores per challenge tier, and normal mode raises
    /// maxWave before ProcessGameResult shows and saves it.
    /// </summary>
    private void EVENT_END_OF_GAME()
    {
        SetNextState(GameState.END);
        if (gameMode == GameMode.QUICK)
        {
            ProcessGameResultChallenge();
        }
        else
        {
            GameSaveData data = N5Application.Static.saveData;
            newRecord = currentWave > data.maxWave;
            if (newRecord)
            {
                data.maxWave = currentWave;
            }
            ProcessGameResult();
        }
    }

    /// <summary>
    /// Experience is credited when the flight lands, not at this call.
    /// </summary>
    private void EVENT_ADD_EXP(Vector3 inFrom, int inExp)
    {
        FlytoAddExp(inFrom, inExp);
    }

    public void ON_CLICK_KNIGHT_PERMISSION_CLOSE()
    {
        knightSharePermission.SetActive(false);
    }

    public void ON_CLICK_REVIEW_NEXTTIME()
    {
        reviewRoot.SetActive(false);
    }

    public void ON_CLICK_INVITE_NO()
    {
        shareRoot.SetActive(false);
    }

    public void ON_CLICK_GOTO_EVENT_PAGE_CLOSE()
    {
        eventPopupRoot.SetActive(false);
    }

    /// <summary>
    /// The popup closes either way. The timestamp is written only with the toggle on.
    /// </summary>
    public void ON_CLICK_APPLINK_CLOSE()
    {
        rootApplinkPopup.SetActive(false);
        // With the toggle on, N5Data.PopupApplink keeps the popup hidden for 24 hours from now.
        if (toggleApplinkPopup.isOn)
        {
            PlayerPrefs.SetString("_APPLINK_NO_POPUP_24HOURS01", DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// Popup 01 maps to index 0.
    /// </summary>
    public void ON_CLICK_NEW_ARRIVE_CLOSE01()
    {
        CloseNewArrive(0);
    }

    /// <summary>
    /// Popup 02 maps to index 1.
    /// </summary>
    public void ON_CLICK_NEW_ARRIVE_CLOSE02()
    {
        CloseNewArrive(1);
    }

    /// <summary>
    /// Popup 03 maps to index 2.
    /// </summary>
    public void ON_CLICK_NEW_ARRIVE_CLOSE03()
    {
        CloseNewArrive(2);
    }

    /// <summary>
    /// Popups 01..03 are indexes 0..2. The root goes once none of them is left.
    /// </summary>
    private void CloseNewArrive(int inIndex)
    {
        arrayArrivePopup[inIndex].SetActive(false);
        if (arrayToggleNewArriveNoPopup[inIndex].isOn)
        {
            // The key ends in 01, 02 or 03, following the popup index.
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS0" + (inIndex + 1), DateTime.Now.ToString());
        }
        if (!Array.Exists(arrayArrivePopup, item => item.activeSelf))
        {
            rootArrivePopup.SetActive(false);
        }
    }

    /// <summary>
    /// Heals to the level's full HP at a gold cost per point. For example, a maximum of 500, 320 HP
    /// and a cost of 2 heal 180 points for 360 gold. The HP change is clamped and applied at once
    /// by CoroutineAddHp.
    /// </summary>
    private void EVENT_RECOVER_HP()
    {
        int healHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
        N5Inven.Static.haveGold -= (N5Inven.Static.GetSpellCostHeal() * healHP);
        StopCoroutine("CoroutineAddHp");
        StartCoroutine("CoroutineAddHp", healHP);
    }
}
