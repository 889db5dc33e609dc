/*
 * Tests how rewards reach the inventory. Kill, gold, gem, experience and knight events are sent
 * through LsEventListener.Broadcast, and most are credited only after their flying effect lands in
 * simulated time. Assertions read the inventory, the wallet and gauge labels, PlayerPrefs and the
 * save data. The last tests call a private ad-watch callback through reflection and check the
 * number-scaling helper used by the labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests : GameTest
{
    /// <summary>
    /// Builds a block on its own object, outside the scene; its level sets the gold a kill pays.
    /// </summary>
    static N5UnitBlock Block(int inLevel)
    {
        N5UnitBlock block = new GameObject("Block").AddComponent<N5UnitBlock>();
        block.level = inLevel;
        block.transform.position = new Vector3(0, 2, 30);
        return block;
    }

    [Fact]
    public void KillGoldFliesThenIsCreditedOnce()
    {
        Scene scene = Start();
        N5UnitBlock block = Block(2);

        // Level 2 at stage 1 (jump gold 10).
        LsEventListener.Broadcast("EVENT_KILL_ENEMY", block);
        // Nothing is credited when the event is sent; the gold lands within a second and adds 2 ×
        // 10 = 20.
        Assert.Equal(0, scene.inven.haveGold);
        Simulation.Run(1.0f);
        Assert.Equal(20, scene.inven.haveGold);
        Assert.Equal("20", scene.gameMaster.textGold.text);

        // Nine bursts from 0.2 s, 0.1 s apart, each flying 0.85 s; only the last credits.
        LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", block, 0.2f);
        // The nine bursts start at 0.2, 0.3 … 1.0 s, so the last one lands at 1.0 + 0.85 = 1.85 s.
        // Gold is still 20 at 1.5 s and 40 at 2.0 s.
        Simulation.Run(1.5f);
        Assert.Equal(20, scene.inven.haveGold);
        Simulation.Run(0.5f);
        Assert.Equal(40, scene.inven.haveGold);
    }

    [Fact]
    public void AddGoldAndGemUpdateWalletLabelsAndSave()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;

        // The final true adds the amount; the label shows 1,234,567 scaled as 1.2M.
        LsEventListener.Broadcast("EVENT_ADD_GOLD", 1234567, false, true);
        Assert.Equal(1234567, scene.inven.haveGold);
        Assert.Equal("1.2M", master.textGold.text);
        // Without needGoldPlus only the display is refreshed.
        LsEventListener.Broadcast("EVENT_ADD_GOLD", 5, true, false);
        Assert.Equal(1234567, scene.inven.haveGold);

        // The new gem total is written to SAVE_INVEN as JSON straight away.
        LsEventListener.Broadcast("EVENT_ADD_GEM", 100);
        Assert.Equal(100, scene.inven.haveGem);
        Assert.Contains("\"haveGem\":100", PlayerPrefs.GetString("SAVE_INVEN"));
        // The gem label counts the gain of 100 up from the old total.
        Assert.Equal("0", master.textHaveGem.text);
        // After 0.6 s of counting, the label reaches the new total.
        Simulation.Run(0.6f);
        Assert.Equal("100", master.textHaveGem.text);
    }

    [Fact]
    public void ExpFliesThenFillsTheGauge()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;

        // Experience is credited only after about a second of flight; 50 out of level 1's 100
        // fills the gauge halfway.
        LsEventListener.Broadcast("EVENT_ADD_EXP", Vector3.zero, 50);
        Assert.Equal(0, scene.inven.princessExp);
        Simulation.Run(1.1f);

        // Level 1 runs from 0 to 100 exp.
        Assert.Equal(50, scene.inven.princessExp);
        Assert.Equal(0.5f, master.imageGaugeExp.fillAmount, 3);
        Assert.Equal("50", master.textExpCurrent.text);
    }

    [Fact]
    public void KnightInTheFieldFliesThenArrives()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;

        // Knight 10002 flies in for about a second before the count rises, and its arrival tip
        // shows power 300.
        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", Vector3.zero, 10002);
        Assert.Equal(0, scene.inven.GetHaveKnight());
        Simulation.Run(1.1f);

        Assert.Equal(1, scene.inven.GetHaveKnight());
        Assert.Equal("1", master.textHave.text);
        Assert.True(master.knightArriveTip.activeSelf);
        Assert.Equal("300", master.knightArrivePower.text);
    }

    [Fact]
    public void KnightArrivalTipsAndTheManageGuidePastTheMaximum()
    {
        Scene scene = Start();
        N5GameMaster master = scene.gameMaster;

        // Adding directly skips the flight: the tip and the NEW label show at once, and the tip is
        // hidden again by 4.6 s.
        scene.inven.AddUnitInGame(10001);
        Assert.True(master.knightArriveTip.activeSelf);
        Assert.Equal("200", master.knightArrivePower.text);
        Assert.True(master.textKnightNew.gameObject.activeSelf);
        Simulation.Run(4.6f);
        Assert.False(master.knightArriveTip.activeSelf);

        // Level 1 holds 5 knights; the sixth is one too many.
        for (int index = 0; index < 4; index++)
        {
            scene.inven.AddUnitInGame(10001);
        }
        // At five knights, the limit, the manage tip stays hidden, and so does the arrival tip.
        Assert.False(master.tipKnightManage.activeSelf);
        Assert.False(master.knightArriveTip.activeSelf);
        // The sixth knight shows the manage tip and its guide, and records each display as 1 in
        // the save data.
        scene.inven.AddUnitInGame(10001);
        Assert.True(master.tipKnightManage.activeSelf);
        Assert.True(master.rootGuideKnightManageButton.activeSelf);
        Assert.Equal(1, scene.application.saveData.tipKnightManageDisplay);
        Assert.Equal(1, scene.application.saveData.guideUseKnightManageDisplay);
    }

    [Fact]
    public void AdWatchRewardOfTheLevel()
    {
        Scene scene = Start();

        // The callback is private, so it is invoked by reflection; the reward label shows 50 at
        // princess level 1 and 120 at level 5.
        Private(scene.gameMaster, "CallbackFlytoAdWatch", 0);
        Assert.Equal("50", scene.gameMaster.textAdWatchReward.text);
        scene.inven.princessLevel = 5;
        Private(scene.gameMaster, "CallbackFlytoAdWatch", 0);
        Assert.Equal("120", scene.gameMaster.textAdWatchReward.text);
    }

    [Fact]
    public void NumberLabelsScaleToTheirUnit()
    {
        // Values under 1000 show whole; larger ones get one decimal and K, M, B or T. -5000 shows
        // whole, so negatives are not scaled. Both overloads must give the same text.
        long[] arrayDigit = { 999, 1234, 1234567, 1500000000, 2000000000000, -5000 };
        string[] arrayText = { "999", "1.2K", "1.2M", "1.5B", "2.0T", "-5000" };
        Text text = new GameObject("Text").AddComponent<Text>();
        for (int index = 0; index < arrayDigit.Length; index++)
        {
            string outText;
            N5GameMaster.SetDigitWithScaling(arrayDigit[index], text);
            N5GameMaster.SetDigitWithScaling(arrayDigit[index], out outText);
            Assert.Equal(arrayText[index], text.text);
            Assert.Equal(arrayText[index], outText);
        }
    }
}
