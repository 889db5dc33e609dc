/*
 * Tests the game master's round lifecycle: start-up labels, the camera, and the logos and buttons
 * chosen by language and platform. It also covers resetting a round, damage and healing, the
 * end-of-game result and records, save and load, and prompts closed with the back key. Each test
 * builds the scene through Start, sometimes setting the platform, language or config before Awake.
 * It then drives the master by direct calls or LsEventListener broadcasts. Challenge tests switch
 * the static gameMode to QUICK, and the base constructor sets it back to NORMAL before the next
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void StartUpSetsLabelsCameraLogoAndPlatformButtons()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;
        // Default platform and language show the English images and iOS buttons, and without the
        // monthly event flag the sale extras stay hidden.
        Simulation.Frame();

        Assert.Equal("v9.2 (102)", master.textVersion.text);
        Assert.Equal(Vector3.zero, master.arrayLevelGrahpic[1].transform.localPosition);
        Assert.False(master.buttonAppLink.gameObject.activeSelf);
        // The orbit camera's _y of 30 degrees shows up as the main camera's pitch.
        Assert.Equal(30.0f, scene.orbitCamera._y);
        Assert.Equal(30.0f, scene.mainCamera.transform.eulerAngles.x, 3);
        Assert.True(master.imageGameLogo.gameObject.activeSelf);
        Assert.True(master.imageClearTitleEng.gameObject.activeSelf);
        Assert.False(master.imageClearTitleJap.gameObject.activeSelf);
        Assert.False(master.imageGameLogoKorean.gameObject.activeSelf);
        Assert.True(master.buttonLeaderBoardIOS.gameObject.activeSelf);
        Assert.True(master.imageBackupIOS.gameObject.activeSelf);
        Assert.False(master.arrayObjectMonthlySaleAdd[0].activeSelf);
    }

    [Fact]
    public void StartUpByLanguagePlatformAndMonthlyEvent()
    {
        // The platform is set before Start so the Android buttons are chosen; Korean is set in the
        // beforeAwake hook for the same reason.
        Application.platform = RuntimePlatform.Android;
        N5GameMaster master = Start((s) =>
        {
            s.data.languageSelected = SystemLanguage.Korean;
            s.config.urlDataConfig = LiveOpsTests.WriteConfig(("isActiveMonthlyEvent", true));
        }).gameMaster;

        Assert.True(master.imageGameLogoKorean.gameObject.activeSelf);
        Assert.True(master.imageAppLinkKorean.gameObject.activeSelf);
        Assert.False(master.imageClearTitleJap.gameObject.activeSelf);
        Assert.False(master.imageGameLogo.gameObject.activeSelf);
        Assert.True(master.buttonLeaderBoardAndroid.gameObject.activeSelf);
        Assert.False(master.buttonAchievementIOS.gameObject.activeSelf);
        Assert.True(master.imageBackupAndroid.gameObject.activeSelf);
        Assert.False(master.imageRestoreIOS.gameObject.activeSelf);
        // With the monthly event on, the sale extras show bonus amounts, such as (+10) on the
        // first and (+150) on the fourth.
        Assert.True(master.objectMonthlySaleStartCenter.activeSelf);
        Assert.Equal("(+10)", master.arrayObjectMonthlySaleAdd[0].GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("(+150)", master.arrayObjectMonthlySaleAdd[3].GetComponent<UnityEngine.UI.Text>().text);

        Simulation.Clear();
        // A second scene set to Japanese shows the Japanese logo and clear title in place of the
        // English ones.
        master = Start((s) => s.data.languageSelected = SystemLanguage.Japanese).gameMaster;
        Assert.True(master.imageGameLogoJapan.gameObject.activeSelf);
        Assert.True(master.imageClearTitleJap.gameObject.activeSelf);
        Assert.False(master.imageClearTitleEng.gameObject.activeSelf);
    }

    [Fact]
    public void StartGameResetsTheRound()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;
        // Saves a challenge record of 5, then sets memory to 0; finding 5 after StartGame shows
        // that StartGame reloads the saved record.
        scene.inven.challengeRecent1 = 5;
        scene.application.SaveGameRecent();
        scene.inven.challengeRecent1 = 0;
        scene.inven.AddUnitInGame(10001);
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", 4);
        master.resultRoot.SetActive(true);
        master.SetNextState(N5GameMaster.GameState.END);

        // Besides the record, StartGame clears the knights, refills HP to 10, sets wave 1, hides
        // the result and arrival tip, and returns the state from END to ON_GAME.
        master.StartGame();

        Assert.Equal(N5GameMaster.GameState.ON_GAME, master.GetState());
        Assert.Equal(5, scene.inven.challengeRecent1);
        Assert.Equal(0, scene.inven.GetHaveKnight());
        Assert.Equal("0", master.textHave.text);
        Assert.Equal("10", master.textPricessHP.text);
        Assert.Equal(1.0f, master.imagePricessHP.fillAmount);
        Assert.Equal("1", master.textWave.text);
        Assert.False(master.resultRoot.activeSelf);
        Assert.False(master.knightArriveTip.activeSelf);
    }

    [Fact]
    public void DamageShowsADigitEndsTheGameAtZeroAndHealCostsGold()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;

        // 3 damage out of 10 HP leaves 7 and a 0.7 fill, and a digit effect under the label shows
        // -3.
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", 3);
        Assert.Equal("7", master.textPricessHP.text);
        Assert.Equal(0.7f, master.imagePricessHP.fillAmount, 3);
        Assert.Equal("-3", master.textPricessHP.GetComponentInChildren<N5UIDigitEffect>().textDigit.text);

        // Heal costs 5 gold a point at level 1.
        scene.inven.haveGold = 100;
        // Healing the 3 lost points costs 3 × 5 = 15 gold, leaving 85, and restores HP to 10.
        LsEventListener.Broadcast("EVENT_RECOVER_HP");
        Assert.Equal(85, scene.inven.haveGold);
        Assert.Equal("10", master.textPricessHP.text);

        // Damage beyond zero clamps HP to 0. One digit under the label shows 1500 scaled as -1.5K,
        // and the game ends with the result shown.
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", 1500);
        Assert.Equal("0", master.textPricessHP.text);
        Assert.Contains(master.textPricessHP.transform.Cast<Transform>(), (item) => item.GetComponent<N5UIDigitEffect>().textDigit.text == "-1.5K");
        Assert.Equal(N5GameMaster.GameState.END, master.GetState());
        Assert.True(master.resultRoot.activeSelf);
    }

    [Fact]
    public void EndOfGameShowsTheResultAndSavesTheBestWave()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;
        // Wave 4 beats the saved best of 2, so both labels show 4, the new-record image appears
        // and SAVE_DATA stores maxWave 4.
        scene.application.saveData.maxWave = 2;
        master.currentWave = 4;

        LsEventListener.Broadcast("EVENT_END_OF_GAME");

        Assert.Equal(N5GameMaster.GameState.END, master.GetState());
        Assert.Equal("4", master.textResultStageNo.text);
        Assert.Equal("4", master.textResultStageNoBest.text);
        Assert.True(master.imageResultNewRecord.gameObject.activeSelf);
        Assert.Contains("\"maxWave\":4", PlayerPrefs.GetString("SAVE_DATA"));

        // Not beaten, and a best below 1 shows as 1.
        scene.application.saveData.maxWave = 0;
        master.currentWave = 0;
        LsEventListener.Broadcast("EVENT_END_OF_GAME");
        Assert.Equal("1", master.textResultStageNoBest.text);
        Assert.False(master.imageResultNewRecord.gameObject.activeSelf);
    }

    [Fact]
    public void ChallengeResultRecordsReportsAndSendsAnalyticsByTier()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;
        // Quick mode started from the second tier's stage writes the result to challengeRecent2
        // and reports to the bronze leaderboard. The user is authenticated first so the report can
        // be checked.
        N5GameMaster.gameMode = GameMode.QUICK;
        Social.localUser.Authenticate((success) => { });
        master.quickModeStartStage = scene.config.quickModeStartStage2;
        scene.inven.challengeRecent2 = 27;

        // 31 beats 27, so it counts as a record. It is reported, saved in SAVE_GAME_RECENT and
        // logged as analytics with stage 30, the tens bracket of 31.
        master.currentLine = 31;
        LsEventListener.Broadcast("EVENT_END_OF_GAME");
        Assert.Equal(31, scene.inven.challengeRecent2);
        Assert.Equal("31", master.textResultStageNoBest.text);
        Assert.True(master.imageResultNewRecord.gameObject.activeSelf);
        Assert.Contains(new KeyValuePair<string, long>("leaderboard_challenge_bronze", 31), Social.reportedScores);
        Assert.Equal("challenge_bronze", AnalyticsEvents.Last().Key);
        Assert.Equal(30, AnalyticsEvents.Last().Value["stage"]);
        Assert.Contains("31", PlayerPrefs.GetString("SAVE_GAME_RECENT"));

        // 31 to 38 stays in its tens bracket: a record without analytics; equal is no record.
        master.currentLine = 38;
        LsEventListener.Broadcast("EVENT_END_OF_GAME");
        // 38 adds a reported score but no analytics event. Sending 38 again reports nothing and
        // shows no record image, so two scores are reported in all.
        Assert.Single(AnalyticsEvents);
        LsEventListener.Broadcast("EVENT_END_OF_GAME");
        Assert.False(master.imageResultNewRecord.gameObject.activeSelf);
        Assert.Equal(2, Social.reportedScores.Count);

        // A start outside the four tiers is the fifth.
        master.quickModeStartStage = 999;
        master.currentLine = 12;
        // Stage 12 in the fifth tier is stored in challengeRecent5 and logged as
        // challenge_diamond.
        LsEventListener.Broadcast("EVENT_END_OF_GAME");
        Assert.Equal(12, scene.inven.challengeRecent5);
        Assert.Equal("challenge_diamond", AnalyticsEvents.Last().Key);
    }

    /// <summary>
    /// The events list kept by the Analytics class in use, read newest last.
    /// </summary>
    static List<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents
    {
        get { return UnityEngine.Analytics.Analytics.events; }
    }

    [Fact]
    public void SavedValuesComeBackInAFreshApplication()
    {
        Scene scene = Start();
        // A gold value beyond the int range checks that the save keeps 64-bit amounts.
        scene.inven.haveGold = 1234567890123;
        scene.inven.haveGem = 42;
        scene.inven.princessLevel = 3;
        scene.inven.princessExp = 321;
        scene.application.saveData.maxWave = 7;
        scene.application.saveData.tipKnightManageDisplay = 2;
        scene.application.saveData.guideUseKnightManageDisplay = 1;
        scene.application.Save();
        scene.inven.challengeRecent4 = 44;
        scene.application.SaveGameRecent();
        // Memory is zeroed, so the asserts pass only if loading restores the values. A new
        // N5Application fills the shared inventory and its own saveData, and LoadGaemeRecent
        // brings back the challenge record.
        scene.inven.haveGold = scene.inven.haveGem = scene.inven.challengeRecent4 = 0;

        N5Application fresh = new GameObject("Fresh").AddComponent<N5Application>();
        fresh.LoadGaemeRecent();

        Assert.Equal(1234567890123, scene.inven.haveGold);
        Assert.Equal(42, scene.inven.haveGem);
        Assert.Equal(3, scene.inven.princessLevel);
        Assert.Equal(321, scene.inven.princessExp);
        Assert.Equal(7, fresh.saveData.maxWave);
        Assert.Equal(2, fresh.saveData.tipKnightManageDisplay);
        Assert.Equal(1, fresh.saveData.guideUseKnightManageDisplay);
        Assert.Equal(44, scene.inven.challengeRecent4);
    }

    [Fact]
    public void ReviewAndSharePromptsShowAndCloseWithTheBackKey()
    {
        N5GameMaster master = Start().gameMaster;

        // Both prompts are started by coroutine name, and both are shown within 0.6 s.
        master.StartCoroutine("CoroutineReview");
        master.StartCoroutine("CoroutineShare");
        Simulation.Run(0.6f);
        Assert.True(master.reviewRoot.activeSelf);
        Assert.True(master.shareRoot.activeSelf);
        Assert.Equal(N5Data.Static.GetString(10026), master.textReviewMessage.text);

        // The share prompt registered last closes first.
        Simulation.PressKey(KeyCode.Escape);
        Simulation.Frame();
        Assert.False(master.shareRoot.activeSelf);
        Assert.True(master.reviewRoot.activeSelf);
        // The second press closes the remaining prompt.
        Simulation.PressKey(KeyCode.Escape);
        Simulation.Frame();
        Assert.False(master.reviewRoot.activeSelf);
    }
}
