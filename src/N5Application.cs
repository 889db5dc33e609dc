using UnityEngine;
using LitJson;

/// <summary>
/// Keeps the save data, the inventory and the recent game in PlayerPrefs as JSON, and starts the
/// live-ops config read when the app wakes.
/// </summary>
public class N5Application : MonoBehaviour
{
    const string KEY_SAVE_DATA = "SAVE_DATA";
    const string KEY_INVEN = "SAVE_INVEN";
    const string KEY_GAME_RECENT = "SAVE_GAME_RECENT";

    public static N5Application Static = null;

    public GameSaveData saveData = new GameSaveData();

    void Awake()
    {
        Static = this;

        // N5Data and N5Inven wake before this object, so the saved values go straight into the
        // inventory and the config read can start.
        if (PlayerPrefs.HasKey(KEY_SAVE_DATA))
        {
            saveData = JsonMapper.ToObject<GameSaveData>(PlayerPrefs.GetString(KEY_SAVE_DATA));
        }
        if (PlayerPrefs.HasKey(KEY_INVEN))
        {
            JsonData inven = JsonMapper.ToObject(PlayerPrefs.GetString(KEY_INVEN));
            N5Inven.Static.haveGold = (long)inven["haveGold"];
            N5Inven.Static.haveGem = (int)inven["haveGem"];
            N5Inven.Static.princessLevel = (int)inven["princessLevel"];
            N5Inven.Static.princessExp = (long)inven["princessExp"];
        }

        StartCoroutine(N5Data.Static.LoadGameData());
    }

    void OnDestroy()
    {
        Static = null;
    }

    public void Save()
    {
        PlayerPrefs.SetString(KEY_SAVE_DATA, JsonMapper.ToJson(saveData));

        JsonData inven = new JsonData();
        inven["haveGold"] = N5Inven.Static.haveGold;
        inven["haveGem"] = N5Inven.Static.haveGem;
        inven["princessLevel"] = N5Inven.Static.princessLevel;
        inven["princessExp"] = N5Inven.Static.princessExp;
        PlayerPrefs.SetString(KEY_INVEN, inven.ToJson());

        SaveGameRecent();
    }

    /// <summary>
    /// The recent game: the best line of each challenge tier.
    /// </summary>
    public void SaveGameRecent()
    {
        JsonData recent = new JsonData();
        recent.Add(N5Inven.Static.challengeRecent1);
        recent.Add(N5Inven.Static.challengeRecent2);
        recent.Add(N5Inven.Static.challengeRecent3);
        recent.Add(N5Inven.Static.challengeRecent4);
        recent.Add(N5Inven.Static.challengeRecent5);
        PlayerPrefs.SetString(KEY_GAME_RECENT, recent.ToJson());
        PlayerPrefs.Save();
    }

    public void LoadGaemeRecent()
    {
        if (!PlayerPrefs.HasKey(KEY_GAME_RECENT))
        {
            return;
        }
        JsonData recent = JsonMapper.ToObject(PlayerPrefs.GetString(KEY_GAME_RECENT));
        N5Inven.Static.challengeRecent1 = (int)recent[0];
        N5Inven.Static.challengeRecent2 = (int)recent[1];
        N5Inven.Static.challengeRecent3 = (int)recent[2];
        N5Inven.Static.challengeRecent4 = (int)recent[3];
        N5Inven.Static.challengeRecent5 = (int)recent[4];
    }
}
