using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The stage table. Load only parses the rows; N5Data.CoroutineRead turns them into the stage,
/// wave and quick tables held here. In GameMode.QUICK the lookups read the quick tables.
/// </summary>
public class N5CSVParserStage : N5CSVParser
{
    public enum Wave_Type
    {
        NORMAL,
    }

    public class Data
    {
        public int level;
        public int theme;
        public int type;
        public int startSpawnCount;
        public string prefab;
        public int normal_min;
        public int normal_max;
        public int normalHp;
        public string prefabBoss;
        public int boss_level;
        public string prefabBossMini;
        public int bossmini_level;
        public string add_Knights_Prefab;
        public int addKnightSpawnPercent;
        public int addKnightSpecialSpawnPercent;
        public int addKnightHp;
        public int jump_gold;
        public int waveNo;
        public float lineDuration;
        public string boss_image;
        public int waveReward;
        public int bombCount;
        public string bombPrefab;

        public Data()
        {
        }

        public Data(Data inData)
        {
            foreach (System.Reflection.FieldInfo field in typeof(Data).GetFields())
            {
                field.SetValue(this, field.GetValue(inData));
            }
        }
    }

    public bool readDone = false;
    public Dictionary<int, Data> dicData = new Dictionary<int, Data>();
    public Dictionary<int, List<int>> dicWave = new Dictionary<int, List<int>>();
    public Dictionary<int, Data> dicDataQuick = new Dictionary<int, Data>();
    public Dictionary<int, List<int>> dicWaveQuick = new Dictionary<int, List<int>>();

    /// <summary>
    /// Parses the whole file before the first yield, so the rows are there as soon as the
    /// coroutine is started.
    /// </summary>
    public IEnumerator Load()
    {
        LoadTable("stage");
        yield break;
    }

    public Data GetData(int inStage)
    {
        Data data;
        (N5GameMaster.gameMode == GameMode.QUICK ? dicDataQuick : dicData).TryGetValue(inStage, out data);
        return data;
    }

    /// <summary>
    /// The stages of a wave in read order; an empty list for an unknown wave.
    /// </summary>
    public List<int> GetWaveList(int inWave)
    {
        List<int> list;
        if ((N5GameMaster.gameMode == GameMode.QUICK ? dicWaveQuick : dicWave).TryGetValue(inWave, out list))
        {
            return list;
        }
        return new List<int>();
    }

    public int GetFinalWaveNumber()
    {
        Dictionary<int, List<int>> dic = (N5GameMaster.gameMode == GameMode.QUICK) ? dicWaveQuick : dicWave;
        return (dic.Count > 0) ? dic.Keys.Max() : 0;
    }
}
