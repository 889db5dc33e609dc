/*
 * Checks the game's data tables as N5Data exposes them once Start has loaded them. Most facts take
 * scene.data and compare values from the stage, wave, quick, level, upgrade, string and knight
 * tables, including the answers for missing keys. The load fact hooks into Start to add a progress
 * listener and a copied stage row before the read, and captures the log. It then checks the
 * duplicate warning, the built tables, the progress events, and that a second read sends no more
 * progress. The gacha fact samples 4000 draws against the stated odds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    /// <summary>
    /// It registers in Awake, so it must exist before loading starts. That is why the load fact
    /// creates it inside Start's second callback.
    /// </summary>
    class TableListener : MonoBehaviour
    {
        public List<float> listProgress = new List<float>();

        void Awake()
        {
            LsEventListener.AddListener("EVENT_READ_TABLE", this);
        }

        void EVENT_READ_TABLE(float inProgress)
        {
            listProgress.Add(inProgress);
        }
    }

    static N5CSVParserStage StageTable(Scene inScene)
    {
        // Private reads the field named dataStageTable from the data object, because the test
        // needs the parser itself, not N5Data's queries.
        return (N5CSVParserStage)Private(inScene.data, "dataStageTable");
    }

    [Fact]
    public void TableLoadBuildsStageWaveAndQuickTablesOnce()
    {
        TableListener listener = null;
        Scene scene = null;
        // CaptureLog returns what was logged during Start, so the redundant-stage warning can be
        // checked afterwards.
        string log = CaptureLog(() => scene = Start(null, (s) =>
        {
            listener = new GameObject("Listener").AddComponent<TableListener>();
            // A second row for stage 3 under another key.
            var page = StageTable(s).GetPageAll();
            // The row is a new dictionary copied from stage 3's row, so the two keys hold separate
            // but equal rows.
            page.Add("99", new Dictionary<string, string>(page["3"]));
        }));
        N5CSVParserStage table = StageTable(scene);

        Assert.True(table.readDone);
        Assert.Contains("Redundant stage : 3", log);
        Assert.Equal(18, table.dicData.Count);
        // Wave 1 holds stages 1 to 4.
        Assert.Equal(new[] { 1, 2, 3, 4 }, table.dicWave[1]);
        // Quick: from 181, the multiples of 5 and the boss and mini boss stages, renumbered.
        Assert.Equal(new[] { 1, 2, 3, 4 }, table.dicWaveQuick[1]);
        Assert.Equal(new[] { 130, 140, 155, 165 }, table.dicDataQuick.Values.Select(item => item.normalHp));
        // The last progress event reports 1.0, the end of the load.
        Assert.Equal(1.0f, listener.listProgress.Last());

        int count = listener.listProgress.Count;
        // A second read, started by hand and given one frame, adds no progress events, so the
        // tables are read only once.
        scene.data.StartCoroutine(scene.data.CoroutineReadData());
        Simulation.Frame();
        Assert.Equal(count, listener.listProgress.Count);
    }

    [Fact]
    public void WaveAndStageQueriesReadTheStageTable()
    {
        N5Data data = Start().data;

        Assert.Equal(3, data.GetFinalWaveNumber());
        Assert.Equal(3, data.GetStartSpawnCount(2));
        Assert.Equal(30, data.GetWaveReward(3));
        Assert.Equal(1, data.GetWaveTheme(2));
        Assert.Equal((N5CSVParserStage.Wave_Type)1, data.GetWaveType(2));
        Assert.Equal(2, data.GetBombCountByWave(3));
        Assert.Equal("Bomb_01", data.GetBombPrefabName(2));
        // Wave 3 starts at stage 181 and has 10 stages, 181 to 190. That is why stage 185 maps to
        // wave 3 and stage 188 holds Boss_02.
        Assert.Equal(181, data.GetStartStageFromWave(3));
        Assert.Equal(10, data.GetWaveLength(3));
        // Wave 1 has stages 1 to 4, so stage 4 is in it and stage 5 is not.
        Assert.True(data.IsThereStageInWave(1, 4));
        Assert.False(data.IsThereStageInWave(1, 5));
        Assert.Equal(3, data.GetWaveFromStage(185));
        Assert.True(data.IsThereBossStage(4));
        Assert.False(data.IsThereBossStage(5));
        Assert.Equal("Boss_02", data.GetBossData(188).prefab);
    }

    [Fact]
    public void UnknownStageFallsBackAndGoldStepsBackToAJumpGold()
    {
        N5Data data = Start().data;

        // The first lookup of 999 gives null. After stage 6 has been read, the same key yields
        // stage 6's data, so this fallback depends on the previous successful lookup.
        Assert.Null(data.GetStageDataFrom(999));
        Assert.Equal(6, data.GetStageDataFrom(6).level);
        Assert.Equal(6, data.GetStageDataFrom(999).level);
        Assert.Equal(2, data.GetWaveFromStage(998));
        // Stages 6 to 8 have no jump gold, stage 5 has 20.
        Assert.Equal(20, data.CalculateGold(8));
        Assert.Equal(15, data.CalculateGold(4));
        Assert.Equal(10, data.CalculateGold(1));
    }

    [Fact]
    public void QuickModeQueriesReadTheQuickTables()
    {
        N5Data data = Start().data;
        // The game mode is a static field, so this switch changes what every later N5Data query in
        // this fact reads.
        N5GameMaster.gameMode = GameMode.QUICK;

        Assert.Equal(1, data.GetFinalWaveNumber());
        Assert.Equal(4, data.GetWaveLength(1));
        Assert.Equal(1, data.GetStartStageFromWave(1));
        // Quick stage 3 is stage 188, the same Boss_02 stage seen in normal mode.
        Assert.Equal("Boss_02", data.GetStageDataFrom(3).prefabBoss);
        // Quick stage 3 (stage 188) has no jump gold; quick stage 2 (stage 185) has 130.
        Assert.Equal(130, data.CalculateGold(3));
    }

    [Fact]
    public void LevelTableValuesAndMissingLevel()
    {
        N5Data data = Start().data;

        Assert.Equal(250, data.GetExpFromLevelTable(2));
        Assert.Equal(15, data.GetHpFromLevelTable(3));
        Assert.Equal(60, data.GetPowerFromLevelTable_Skill1(2));
        Assert.Equal(140, data.GetCostFromLevelTable_Skill1(3));
        Assert.Equal(45, data.GetPowerFromLevelTable_Skill2(4));
        Assert.Equal(230, data.GetCostFromLevelTable_Skill2(5));
        Assert.Equal(1, data.GetPowerFromLevelTable_Skill3(1));
        Assert.Equal(9, data.GetCostFromLevelTable_Skill3(5));
        Assert.Equal(120, data.GetAdRewardLevelTable(5));
        Assert.Equal(5, data.GetMaxKnightLevelTable(1));
        // A level missing from the table yields -1 instead of throwing.
        Assert.Equal(-1, data.GetExpFromLevelTable(9));
        Assert.Equal(-1, data.GetHpFromLevelTable(9));
    }

    [Fact]
    public void UpgradeTableValuesAndLevelZero()
    {
        N5Data data = Start().data;

        Assert.Equal(3, data.GetUpgradeMax(1));
        Assert.Equal(15, data.GetUpgradePower(1, 3));
        Assert.Equal(25, data.GetUpgradeSkillValue_P1(1, 3));
        Assert.Equal(15, data.GetUpgradeSkillValue_P2(1, 3));
        Assert.Equal(45, data.GetUpgradeSkillValue_P1_2(2, 3));
        Assert.Equal(30, data.GetUpgradeSkillValue_P2_2(2, 3));
        // Level 0 still has a cost (100), but its power and skill values are 0. Level 4, past the
        // maximum of 3, gives -1.
        Assert.Equal(100, data.GetUpgradeCost(1, 0));
        Assert.Equal(0, data.GetUpgradePower(1, 0));
        Assert.Equal(0, data.GetUpgradeSkillValue_P1(1, 0));
        Assert.Equal(-1, data.GetUpgradePower(1, 4));
    }

    [Fact]
    public void StringsInTheSelectedLanguageAndFormatted()
    {
        N5Data data = Start().data;

        Assert.Equal("Permission", data.GetString(10113));
        Assert.Equal("Enjoying the battle? Please leave us a review, it helps a lot!", data.GetString(10026));
        // The extra arguments fill the placeholders of string 20103 in order: 3 blocks, then 40
        // damage.
        Assert.Equal("Strikes 3 blocks for 40 damage.", data.GetString(20103, 3, 40));
        // Changing languageSelected takes effect on the next GetString, with no reload.
        data.languageSelected = SystemLanguage.Korean;
        Assert.Equal("권한", data.GetString(10113));
    }

    [Fact]
    public void KnightTableValues()
    {
        N5Data data = Start().data;

        Assert.Equal("Knight_01", data.GetPrefabFromKnightTable(10001));
        Assert.Equal(230, data.GetPowerFromKnightTable(10001, 3));
        Assert.Equal(30, data.GetDeltaPowerFromKnightTable(10001, 3));
        Assert.Equal("icon_knight_02", data.GetIconFromKnightTable(10002));
        Assert.Equal(1, data.GetColorIDFromKnightTable(10002));
        Assert.Equal(1, data.GetPriceTypeGoldFromKnightTable(10003));
        Assert.Equal(40, data.GetPriceGoldFromKnightTable(10002));
        Assert.Equal(30, data.GetPriceGemFromKnightTable(10003));
        Assert.Equal(2, data.GetReqLevelFromKnightTable(10003));
        Assert.Equal(3, data.GetReqLevelFromKnightTable2(10003));
        // Knight ids come back as strings here, unlike the int ids used elsewhere.
        Assert.Equal(new List<string> { "10003", "10004" }, data.GetKnightListFromType("sp"));
        Assert.Equal(20004, data.GetNameFromKnightTable(10004));
        Assert.Equal(20103, data.GetSkillDescFromKnightTable(10003));
        Assert.Equal(20104, data.GetSkillDescFromKnightTable2(10003));
        Assert.Equal(2, data.GetSkillType(10003));
        Assert.Equal(3, data.GetSkillType_2(10004));
        // Knight 10002 counts as newly arrived and 10001 does not.
        Assert.True(data.IsNewArriveKnight(10002));
        Assert.False(data.IsNewArriveKnight(10001));
    }

    [Fact]
    public void KnightRulesRoundingUnlocksAndBadCells()
    {
        N5Data data = Start().data;

        // 10% of the price, rounded, at least 1: 15 gives 2, 4 gives 1.
        Assert.Equal(2, data.GetSellPriceGoldFromKnightTable(10001));
        Assert.Equal(1, data.GetSellPriceGemFromKnightTable(10004));
        // Only "sp" knights shown (display > 0) whose level is exactly the one reached.
        Assert.Equal(new List<int> { 10003 }, data.GetUnlockKnightList(2));
        Assert.Empty(data.GetUnlockKnightList(3));
        Assert.True(data.IsNewUnlockedSpecial(10003, 2));
        Assert.False(data.IsNewUnlockedSpecial(10004, 3));
        // A bonus of exactly 2.5: nudged up for skill values 1 and 2, to even for the second skill.
        Assert.Equal(13, data.GetSkillValue1(10001, 3));
        Assert.Equal("10(+3)", data.GetStringWithSkillValue1(10001, 3));
        Assert.Equal("10(+2)", data.GetStringWithSkillValue1_2(10001, 3));
        Assert.Equal("10", data.GetStringWithSkillValue2(10001, 0));
        // An unknown knight gives display level 0.
        Assert.Equal(0, data.GetDisplayLevelKnight(99999));

        int color = 0;
        // An unknown knight id yields color -1 and a log line that names the id.
        string log = CaptureLog(() => color = data.GetColorIDFromKnightTable(99999));
        Assert.Equal(-1, color);
        Assert.Contains("99999", log);
    }

    [Fact]
    public void GachaFollowsTheOddsAndFallsBackTo10001()
    {
        N5Data data = Start().data;

        Dictionary<int, int> count = new Dictionary<int, int> { { 10001, 0 }, { 10002, 0 }, { 10003, 0 } };
        for (int index = 0; index < 4000; index++)
        {
            count[data.ThrowKnightGC()]++;
        }

        // Odds 30.5% and 20%; the other 49.5% of rolls pass their total.
        Assert.InRange(count[10002] / 4000.0, 0.27, 0.34);
        Assert.InRange(count[10003] / 4000.0, 0.17, 0.23);
        Assert.InRange(count[10001] / 4000.0, 0.46, 0.53);
    }
}
