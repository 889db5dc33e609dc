/*
 * Holds the game's data tables as a scene singleton and answers lookups from the rest of the game.
 * Awake publishes the instance through N5Data.Static, creates the config object and one CSV parser
 * per table, starts the stage parser's Load as a coroutine and calls Load directly on the others.
 * CoroutineReadData then turns the stage parser's raw pages into Data records and the wave and
 * quick-mode indexes built from them. LoadGameData loads the config that the event, app-link,
 * new-arrive and cross-promotion popups read. Knight power and skill lookups add an upgrade
 * percent, read from the upgrade table, to a base value from the knight table.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class N5Data : MonoBehaviour
{
    /// <summary>
    /// Config read by the popup methods; LoadGameData runs its Load coroutine and starts its cross
    /// image download.
    /// </summary>
    private N5DataConfig dataConfig = null;
    private N5CSVParserStage dataStageTable = null;
    /// <summary>
    /// Last stage record that GetStageDataFrom or GetWaveFromStage found. Both methods return it in
    /// place of a stage that has no record, so it stays null until one lookup succeeds.
    /// </summary>
    private N5CSVParserStage.Data dataStageTableRecent = null;
    private N5CSVParserLevel dataLevelTable = null;
    private N5CSVParserLanguage dataLanguage = null;
    /// <summary>
    /// The enum name of this value is used in two places: as the column read from the language
    /// table, and as the suffix of the event popup image path.
    /// </summary>
    public SystemLanguage languageSelected = SystemLanguage.English;
    private N5CSVParserKnight dataKnightTable = null;
    private N5CSVParserBoss dataBossTable = null;
    private N5CSVParserPet dataPetTable = null;
    private N5CSVParserUpgrade dataUpgradeTable = null;

    // Singleton
    public static N5Data Static = null;
    /// <summary>
    /// Static is assigned before any table is created. The stage parser's Load runs as a coroutine
    /// on this behaviour, so it may still be running when Awake returns; the other parsers' Load
    /// calls are made directly.
    /// </summary>
    void Awake()
    {
        Static = this;

        this.dataConfig = new N5DataConfig();

        this.dataStageTable = new N5CSVParserStage();
        StartCoroutine(this.dataStageTable.Load());
        this.dataUpgradeTable = new N5CSVParserUpgrade();
        this.dataUpgradeTable.Load();
        this.dataLevelTable = new N5CSVParserLevel();
        this.dataLevelTable.Load();
        this.dataLanguage = new N5CSVParserLanguage();
        this.dataLanguage.Load();
        this.dataKnightTable = new N5CSVParserKnight();
        this.dataKnightTable.Load();
        this.dataBossTable = new N5CSVParserBoss();
        this.dataBossTable.Load();
        this.dataPetTable = new N5CSVParserPet();
        this.dataPetTable.Load();
    }
    /// <summary>
    /// Clears the singleton when this object goes away, so later reads of N5Data.Static get null.
    /// </summary>
    void OnDestroy()
    {
        Static = null;
    }

    //----------------------------------------
    // 모듈 - 게임 데이터를 읽는다.
    //----------------------------------------
    public IEnumerator CoroutineReadData(bool immediately = false)
    {
        // Passing immediately as true converts the whole stage table without yielding inside the
        // loop. Otherwise the conversion yields one frame every 1000 rows and broadcasts its
        // progress.
        yield return StartCoroutine(this.CoroutineRead(this.dataStageTable, immediately));
    }

    //----------------------------------------
    // 이하 table 처리 코루틴 함수 모음
    //----------------------------------------
    IEnumerator CoroutineRead(N5CSVParserStage parser, bool immediately)
    {
        // Returns at once when the tables were already built. readDone is set only after the last
        // row has been handled.
        if (parser.readDone)
        {
            yield break;
        }

        Debug.LogWarning("Read Stage Data.");

        // Quick-mode stages are renumbered 1, 2, 3 and so on in the order rows are read, whatever
        // their real stage numbers are.
        int levelQuick = 1;
        List <int> listStageQuick = new List<int>();

        int readCount = 0;
        // Each page key must be numeric text, and every column parsed below must hold a valid
        // number. Otherwise int.Parse or float.Parse throws and the coroutine stops before
        // readDone is set.
        foreach (string aKey in parser.GetPageAll().Keys)
        {
            int aKeyINT = int.Parse(aKey);

            N5CSVParserStage.Data stageData = new N5CSVParserStage.Data();
            // The Stage column, not the page key, becomes the record's level and its key in
            // dicData and dicWave.
            stageData.level = int.Parse(parser.GetString(aKeyINT, "Stage"));
            stageData.theme = int.Parse(parser.GetString(aKeyINT, "theme"));
            stageData.type = int.Parse(parser.GetString(aKeyINT, "stage_type"));
            stageData.startSpawnCount = int.Parse(parser.GetString(aKeyINT, "formation"));
            stageData.prefab = parser.GetString(aKeyINT, "prefab");
            stageData.normal_min = int.Parse(parser.GetString(aKeyINT, "normal_mob_min"));
            stageData.normal_max = int.Parse(parser.GetString(aKeyINT, "normal_mob_max"));
            stageData.normalHp = int.Parse(parser.GetString(aKeyINT, "normal_hp"));
            stageData.prefabBoss = parser.GetString(aKeyINT, "prefab_boss");
            stageData.boss_level = int.Parse(parser.GetString(aKeyINT, "boss_level"));
            stageData.prefabBossMini = parser.GetString(aKeyINT, "prefab_boss_mini");
            stageData.bossmini_level = int.Parse(parser.GetString(aKeyINT, "boss_mini_level"));
            stageData.add_Knights_Prefab = parser.GetString(aKeyINT, "add_Knights_Prefab");
            stageData.addKnightSpawnPercent = int.Parse(parser.GetString(aKeyINT, "add_Knights_spwan"));
            stageData.addKnightSpecialSpawnPercent = int.Parse(parser.GetString(aKeyINT, "add_Knights_Type"));
            stageData.addKnightHp = int.Parse(parser.GetString(aKeyINT, "add_knight_hp"));
            stageData.jump_gold = int.Parse(parser.GetString(aKeyINT, "jump_gold"));
            stageData.waveNo = int.Parse(parser.GetString(aKeyINT, "wave"));
            // float.Parse uses the current culture, so the decimal separator in Move_Duration has
            // to match the device locale.
            stageData.lineDuration = float.Parse(parser.GetString(aKeyINT, "Move_Duration"));
            stageData.boss_image = parser.GetString(aKeyINT, "Boss_Image");
            stageData.waveReward = int.Parse(parser.GetString(aKeyINT, "reward"));
            stageData.bombCount = int.Parse(parser.GetString(aKeyINT, "bomb_mob"));
            stageData.bombPrefab = parser.GetString(aKeyINT, "bomb_prefab");

            // Data Table
            if (parser.dicData.ContainsKey(stageData.level) == false)
            {
                // For a repeated level, the first row is kept. Later rows with that level are
                // logged and left out of dicData, but they still go through the wave and
                // quick-mode steps below.
                parser.dicData.Add(stageData.level, stageData);
            }
            else
            {
                Debug.LogError("N5CSVParserStage.Load - Redundant stage : " + stageData.level);
            }

            // Wave Table
            List<int> listStage = null;
            // dicWave maps a wave number to the stage levels in that wave, in the order the rows
            // are read. A wave's list is created the first time that wave appears.
            if (parser.dicWave.ContainsKey(stageData.waveNo) == false)
            {
                listStage = new List<int>();
                parser.dicWave.Add(stageData.waveNo, listStage);
            }
            else
            {
                listStage = parser.dicWave[stageData.waveNo];
            }
            // Each level is listed at most once per wave. GetStartStageFromWave takes the first
            // entry, and GetWaveLength takes the first and last.
            if (listStage.Contains(stageData.level))
            {
                Debug.LogError("Wave data already contains stage - " + stageData.waveNo + " - " + stageData.level);
            }
            else
            {
                listStage.Add(stageData.level);
            }

            // QuickStage
            if (181 <= stageData.level)
            {
                // From stage 181 on, a stage joins quick mode if its level is a multiple of
                // N5Config.Static.quickModeSkipStage or if its boss or mini-boss level is above
                // zero. For example, with a skip value of 5, stage 185 qualifies, while stage 186
                // needs a boss. A skip value of zero makes the modulo throw DivideByZeroException.
                if ((stageData.level % N5Config.Static.quickModeSkipStage == 0) || (stageData.boss_level > 0) || (stageData.bossmini_level > 0))
                {
                    // The quick record is built from stageData through the Data constructor that
                    // takes a record. Only its level is then replaced with the next quick number.
                    N5CSVParserStage.Data stageDataQuick = new N5CSVParserStage.Data(stageData);
                    stageDataQuick.level = levelQuick;
                    parser.dicDataQuick.Add(stageDataQuick.level, stageDataQuick);

                    listStageQuick.Add(stageDataQuick.level);

                    // 증가
                    levelQuick += 1;
                }

                
            }

            // 한번에 로딩
            if (immediately == false)
            {
                // readCount counts the rows read. On every 1000th row the coroutine waits one
                // frame and then broadcasts the fraction done; for example, row 3000 of 12000
                // sends 0.25.
                if ((++readCount % 1000) == 0)
                {
                    yield return null;
                    LsEventListener.Broadcast("EVENT_READ_TABLE", (float)readCount / parser.GetPageAll().Count);
                }
            }
        }
        // The final 1.0 is broadcast in both modes, so listeners get a completion value even when
        // immediately is true or the row count is not a multiple of 1000.
        LsEventListener.Broadcast("EVENT_READ_TABLE", 1.0f);
        yield return null;

        // All quick stages go into a single wave numbered 1. The readDone guard at the top keeps
        // this Add from running a second time for the same parser.
        parser.dicWaveQuick.Add(1, listStageQuick);

        parser.readDone = true;
    }

    // --------------------------------------------------------------------------------
    // 이벤트
    // --------------------------------------------------------------------------------
    public void PopupEvent(RawImage targetImage, GameObject objectPopup)
    {
        // The popup object is switched on here straight away. CoroutinePopupImage switches it on
        // again, sets its texture and registers its close handler only after a successful
        // download.
        if (this.dataConfig.isActivePopup)
        {
            string popupURL = this.dataConfig.popupImageURL + N5Data.Static.languageSelected.ToString();

            StartCoroutine(this.CoroutinePopupImage(targetImage, popupURL, objectPopup));

            objectPopup.SetActive(true);
        }
    }
    // --------------------------------------------------------------------------------


    // --------------------------------------------------------------------------------
    // AppLink 처리
    // --------------------------------------------------------------------------------
    public void PopupApplink(RawImage targetImage, GameObject objectPopup)
    {
        // The app-link popup needs the config flag and a non-null textureAppLink; the check below
        // can only turn it off.
        bool isActive = this.dataConfig.isActiveAppLink && (this.dataConfig.textureAppLink != null);

        System.DateTime Clickdate; 
        // PlayerPrefs.GetString returns an empty string when the key is absent. In that case no
        // time limit applies, and only the config decides.
        string Clickdata = PlayerPrefs.GetString("_APPLINK_NO_POPUP_24HOURS01");
        if (Clickdata != string.Empty)
        {
            // DateTime.Parse reads the stored text with the current culture and throws on text it
            // cannot read. The popup stays hidden until more than N5Const._TIME_SECONDS_24HOURS
            // seconds have passed since that stored local time.
            Clickdate = System.DateTime.Parse(Clickdata);
            System.TimeSpan elapsed = System.DateTime.Now - Clickdate;
            isActive &= (elapsed.TotalSeconds > N5Const._TIME_SECONDS_24HOURS);

            Debug.Log("_APPLINK_NO_POPUP_24HOURS01 - " + elapsed.TotalSeconds + "("+N5Const._TIME_SECONDS_24HOURS+") - " + Clickdate);
        }

        if (isActive)
        {
            // The close handler is registered with the scene manager before the popup is shown.
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_APPLINK_CLOSE);

            targetImage.texture = this.dataConfig.textureAppLink;

            objectPopup.SetActive(true);
        }
    }
    // --------------------------------------------------------------------------------


    // --------------------------------------------------------------------------------
    // New Arrive
    // --------------------------------------------------------------------------------
    public void PopupNewArrive(GameObject objectNewArrivePopupRoot, GameObject[] arrayNewArrivePopup)
    {
        bool isActive = false;
        string Clickdata = null;

        // Every entry is hidden first. Then popups 03, 02 and 01 are each checked on their own, so
        // any number of them can end up showing together under the shared root.
        for(int i=0;i<arrayNewArrivePopup.Length;i++){
            arrayNewArrivePopup[i].SetActive(false);
        }

        // 03
        isActive = this.dataConfig.isActiveNewArrive03;

        // Each popup has its own PlayerPrefs key. The same elapsed-time rule as the app-link popup
        // applies to each key separately.
        Clickdata = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS03");
        if (Clickdata != string.Empty)
        {
            System.DateTime Clickdate = System.DateTime.Parse(Clickdata);
            System.TimeSpan elapsed = System.DateTime.Now - Clickdate;
            isActive &= (elapsed.TotalSeconds > N5Const._TIME_SECONDS_24HOURS);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS03 - " + elapsed.TotalSeconds + "(" + N5Const._TIME_SECONDS_24HOURS + ") - " + Clickdate);
        }

        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE03);

            // Popup 03 uses array index 2, 02 uses index 1 and 01 uses index 0, so the array needs
            // at least three entries.
            arrayNewArrivePopup[2].SetActive(true);
            // Whichever popup is shown first switches the root on. This method never switches the
            // root off.
            if (objectNewArrivePopupRoot.activeSelf == false) objectNewArrivePopupRoot.SetActive(true);
        }
        // 02
        isActive = this.dataConfig.isActiveNewArrive02;

        Clickdata = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS02");
        if (Clickdata != string.Empty)
        {
            System.DateTime Clickdate = System.DateTime.Parse(Clickdata);
            System.TimeSpan elapsed = System.DateTime.Now - Clickdate;
            isActive &= (elapsed.TotalSeconds > N5Const._TIME_SECONDS_24HOURS);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS02 - " + elapsed.TotalSeconds + "(" + N5Const._TIME_SECONDS_24HOURS + ") - " + Clickdate);
        }

        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE02);

            arrayNewArrivePopup[1].SetActive(true);
            if (objectNewArrivePopupRoot.activeSelf == false) objectNewArrivePopupRoot.SetActive(true);
        }

        // 01
        isActive = this.dataConfig.isActiveNewArrive01;

        Clickdata = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS01");
        if (Clickdata != string.Empty)
        {
            System.DateTime Clickdate = System.DateTime.Parse(Clickdata);
            System.TimeSpan elapsed = System.DateTime.Now - Clickdate;
            isActive &= (elapsed.TotalSeconds > N5Const._TIME_SECONDS_24HOURS);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS01 - " + elapsed.TotalSeconds + "(" + N5Const._TIME_SECONDS_24HOURS + ") - " + Clickdate);
        }

        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE01);

            arrayNewArrivePopup[0].SetActive(true);
            if (objectNewArrivePopupRoot.activeSelf == false) objectNewArrivePopupRoot.SetActive(true);
        }
    }
    // --------------------------------------------------------------------------------


    // --------------------------------------------------------------------------------
    // 이벤트 팝업
    // --------------------------------------------------------------------------------
    IEnumerator CoroutinePopupImage(RawImage targetImage, string imageURL, GameObject objectPopup)
    {
        // The path is the config's popupImageURL followed by the language's enum name and .jpg;
        // for English it ends in English.jpg.
        string imagePath = this.dataConfig.popupImageURL + N5Data.Static.languageSelected.ToString() + ".jpg";

        // GET 프로토콜
        float timeStart = Time.realtimeSinceStartup;
        WWW www = new WWW(imagePath);
        // Polls the request once per frame and gives up after 5 seconds. Time.realtimeSinceStartup
        // keeps counting while Time.timeScale is zero, so the timeout also applies when the game
        // is paused.
        while (!www.isDone)
        {
            if (Time.realtimeSinceStartup - timeStart > 5.0f)
            {
                www.Dispose();
                yield break;
            }
            yield return null;
        }

        // Only a request with no error sets the texture, shows the popup and registers its close
        // handler. On error, or after the timeout, the popup's state is left as PopupEvent set it.
        if (string.IsNullOrEmpty(www.error))
        {
            targetImage.texture = www.texture;

            objectPopup.SetActive(true);

            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
        }
        www.Dispose();
    }

    public void GotoEventPage()
    {
        // Chooses eventFbTargetURL when an app with the package name below is installed, and
        // eventTargetURL otherwise. The check goes through AndroidJavaClass, which works only in
        // an Android player.
        if (CheckPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL(this.dataConfig.eventFbTargetURL);
        }
        else
        {
            Application.OpenURL(this.dataConfig.eventTargetURL);
        }
    }
    // --------------------------------------------------------------------------------


    // --------------------------------------------------------------------------------
    // 크로스 프로모션 팝업
    // --------------------------------------------------------------------------------
    public bool IsValidCrossPopup()
    {
        // True only when the config enables cross-promotion, its texture has been downloaded, and
        // the device reports some network reachability.
        return (this.dataConfig.isActiveCross && (this.dataConfig.textureCross != null) && (Application.internetReachability != NetworkReachability.NotReachable));
    }

    public void PopupCross(RawImage targetImage, GameObject objectPopup)
    {
        // This method makes no checks of its own; IsValidCrossPopup holds the conditions for
        // showing this popup.
        targetImage.texture = this.dataConfig.textureCross;

        objectPopup.SetActive(true);
    }

    public void GotoCrossPage()
    {
        Application.OpenURL(this.dataConfig.crossTargetURL);
    }
    // --------------------------------------------------------------------------------

    private bool CheckPackageAppIsPresent(string package)
    {

        // Asks the current activity's PackageManager for getInstalledPackages(0). It then compares
        // each packageName to the argument exactly and returns true on the first match.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int appCount = appList.Call<int>("size");
        for (int i = 0; i < appCount; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
            string packageNew = appInfo.Get<string>("packageName");

            if (packageNew.CompareTo(package) == 0) { return true; }
        }

        return false;
    }

    // --------------------------------------------------------------------------------
    // 스테이지 데이터
    // --------------------------------------------------------------------------------
    public N5CSVParserStage.Data GetStageDataFrom(int stageNo)
    {
        N5CSVParserStage.Data data = null;

        // If stageNo has no record, the last stage found is returned instead. For example, asking
        // for 500 after 499 was found returns 499's record; before any lookup succeeds, the result
        // is null.
        data = this.dataStageTable.GetData(stageNo);

        if (data == null)
        {
            data = this.dataStageTableRecent;
        }
        else
        {
            this.dataStageTableRecent = data;
        }

        return data;
    }

    // --------------------------------------------------------------------------------
    // 웨이브 데이터
    // --------------------------------------------------------------------------------
    public int GetWaveFromStage(int stageNo)
    {
        N5CSVParserStage.Data data = null;

        // Shares the fallback with GetStageDataFrom and updates it the same way. If no stage has
        // ever been found, data is null and reading waveNo throws NullReferenceException.
        data = this.dataStageTable.GetData(stageNo);

        if (data == null)
        {
            data = this.dataStageTableRecent;
        }
        else
        {
            this.dataStageTableRecent = data;
        }

        return data.waveNo;
    }

    // --------------------------------------------------------------------------------
    // Load Game Data
    // --------------------------------------------------------------------------------
    public IEnumerator LoadGameData()
    {
        // Waits for the config load to finish but only starts the cross image download.
        // textureCross can therefore still be null when this coroutine ends, which
        // IsValidCrossPopup checks for.
        yield return StartCoroutine(this.dataConfig.Load());

        StartCoroutine(this.dataConfig.DownloadCrossImage());
    }

    // --------------------------------------------------------------------------------
    // 데이터 - 웨이브
    // --------------------------------------------------------------------------------
    public int GetFinalWaveNumber()
    {
        return this.dataStageTable.GetFinalWaveNumber();
    }
    public int GetStartSpawnCount(int waveNo)
    {
        // Wave values below are read from the wave's first listed stage. When that stage has no
        // record, this one gives 1, the reward gives 1, the theme 0, the type the enum value 0,
        // the bomb count 0 and the bomb prefab null.
        int returnValue = 1;
        int stageNo = this.GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.startSpawnCount;
        }else
        {
            returnValue = 1;
        }
        return returnValue;
    }
    public int GetWaveReward(int waveNo)
    {
        int returnValue = 1;
        int stageNo = this.GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;

        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.waveReward;
        }else
        {
            returnValue = 1;
        }

        return returnValue;
    }
    public int GetWaveTheme(int waveNo)
    {
        int returnValue = 0;
        int stageNo = this.GetStartStageFromWave(waveNo);

        N5CSVParserStage.Data stageData = null;

        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.theme;
        }else
        {
            returnValue = 0;
        }

        return returnValue;
    }
    public N5CSVParserStage.Wave_Type GetWaveType(int waveNo)
    {
        int returnValue = 0;
        int stageNo = this.GetStartStageFromWave(waveNo);

        N5CSVParserStage.Data stageData = null;

        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.type;
        }
        
        return (N5CSVParserStage.Wave_Type)returnValue;
    }
    public int GetBombCountByWave(int waveNo)
    {
        int returnValue = 0;
        int stageNo = this.GetStartStageFromWave(waveNo);

        N5CSVParserStage.Data stageData = null;

        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.bombCount;
        }
        
        return returnValue;
    }
    public string GetBombPrefabName(int waveNo)
    {
        string returnValue = null;
        int stageNo = this.GetStartStageFromWave(waveNo);

        N5CSVParserStage.Data stageData = null;

        stageData = this.dataStageTable.GetData(stageNo);
        if (stageData != null)
        {
            returnValue = stageData.bombPrefab;
        }

        return returnValue;
    }
    public int GetStartStageFromWave(int waveNo)
    {
        // Returns the first stage read for the wave. A list with no entries is logged, and then
        // list[0] throws ArgumentOutOfRangeException.
        List<int> list = this.dataStageTable.GetWaveList(waveNo);
        if (list.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }
        return list[0];
    }
    public int GetWaveLength(int waveNo)
    {
        List<int> list = this.dataStageTable.GetWaveList(waveNo);
        if (list.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }
        // Counts from the first to the last listed level, inclusive. For example, a wave listing
        // 21 through 30 gives 30 - 21 + 1 = 10; a level missing from the middle of the list is
        // still counted.
        return list[list.Count - 1] - list[0] + 1;
    }
    public bool IsThereStageInWave(int waveNo, int stageNo)
    {
        List<int> list = this.dataStageTable.GetWaveList(waveNo);
        if (list.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo + " - " + stageNo);
        }
        // Only membership is tested, so a stage inside the first-to-last span that is not listed
        // returns false.
        return list.Contains(stageNo);
    }

    public N5DataConfig GetConfig()
    {
        return this.dataConfig;
    }
    public long GetExpFromLevelTable(int inLevel)
    {
        // A null result from the level table becomes -1, and text that is not a number makes
        // long.Parse throw. exp is read as long; the other level columns below are read as int
        // with the same -1 rule.
        string textValue = this.dataLevelTable.GetString(inLevel, "exp");
        return (textValue != null) ? long.Parse(textValue) : -1;
    }
    public int GetHpFromLevelTable(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "HP");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetPowerFromLevelTable_Skill1(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_1_Power");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetCostFromLevelTable_Skill1(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_1_Cost");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetPowerFromLevelTable_Skill2(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_2_Power");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetCostFromLevelTable_Skill2(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_2_Cost");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetPowerFromLevelTable_Skill3(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_3_Power");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetCostFromLevelTable_Skill3(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "skill_3_Cost");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetAdRewardLevelTable(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "ad_reward");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetMaxKnightLevelTable(int inLevel)
    {
        string textValue = this.dataLevelTable.GetString(inLevel, "Knight_Max");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }

    //--------------------------------------------------
    // Upgrade
    //--------------------------------------------------
    public int GetUpgradeMax(int inId)
    {
        // The upgrade id here is the value from a knight's Upgrade column; a null cell gives -1.
        string textValue = this.dataUpgradeTable.GetString(inId, "max_upgrade");
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetUpgradePower(int inId, int inLevel)
    {
        // Level 0 and below mean no upgrade and return 0 without a lookup. Otherwise the column is
        // p_ plus a two-digit level: level 7 reads p_07, and level 12 reads p_12.
        if (inLevel < 1) return 0;

        string textValue = this.dataUpgradeTable.GetString(inId, "p_" + string.Format("{0:D2}", inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetUpgradeSkillValue_P1(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        // Skill upgrade columns use the level without padding, so level 7 reads s1_p1_l7 and level
        // 12 reads s1_p1_l12.
        string textValue = this.dataUpgradeTable.GetString(inId, "s1_p1_l" + string.Format("{0}", inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }    
    public int GetUpgradeSkillValue_P2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string textValue = this.dataUpgradeTable.GetString(inId, "s1_p2_l" + string.Format("{0}", inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetUpgradeSkillValue_P1_2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string textValue = this.dataUpgradeTable.GetString(inId, "s2_p1_l" + string.Format("{0}", inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }
    public int GetUpgradeSkillValue_P2_2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string textValue = this.dataUpgradeTable.GetString(inId, "s2_p2_l" + string.Format("{0}", inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }

    public int GetUpgradeCost(int inId, int inLevel)
    {
        // Unlike the power and skill readers, this one has no level guard. Level 0 reads cost_00,
        // and level 5 reads cost_05.
        string textValue = this.dataUpgradeTable.GetString(inId, "cost_"+string.Format("{0:D2}",inLevel));
        return (textValue != null) ? int.Parse(textValue) : -1;
    }

    //--------------------------------------------------
    // UI
    //--------------------------------------------------
    public string GetString(int inID)
    {
        // The column is the enum name of the selected language, so English reads the column named
        // English.
        return this.dataLanguage.GetString(inID, languageSelected.ToString());
    }
    public string GetString(int inID, params System.Object[] args)
    {
        string textData = this.GetString(inID);

        // args fill the {0}, {1} placeholders in the localized text. string.Format throws if the
        // text is null or refers to an index beyond args.
        textData = string.Format(textData, args);

        return textData;
    }
    public string GetStringWithSkillValue1(int knightId, int inLevel)
    {
        // Shows the level-0 value, followed by the gain at inLevel in brackets when there is one.
        // For example, 100 at level 0 and 115 at level 3 gives 100(+15); no gain, or a loss, shows
        // only 100. The three methods below work the same way for the other skill values.
        int preValue = GetSkillValue1(knightId, 0);
        int newValue = GetSkillValue1(knightId, inLevel);
        int deltaValue = newValue - preValue;

        return (deltaValue > 0) ? preValue.ToString() + "(+" + deltaValue.ToString() + ")" : preValue.ToString();
    }
    public string GetStringWithSkillValue2(int knightId, int inLevel)
    {
        int preValue = GetSkillValue2(knightId, 0);
        int newValue = GetSkillValue2(knightId, inLevel);
        int deltaValue = newValue - preValue;

        return (deltaValue > 0) ? preValue.ToString() + "(+" + deltaValue.ToString() + ")" : preValue.ToString();
    }
    public string GetStringWithSkillValue1_2(int knightId, int inLevel)
    {
        int preValue = GetSkillValue1_2(knightId, 0);
        int newValue = GetSkillValue1_2(knightId, inLevel);
        int deltaValue = newValue - preValue;

        return (deltaValue > 0) ? preValue.ToString() + "(+" + deltaValue.ToString() + ")" : preValue.ToString();
    }
    public string GetStringWithSkillValue2_2(int knightId, int inLevel)
    {
        int preValue = GetSkillValue2_2(knightId, 0);
        int newValue = GetSkillValue2_2(knightId, inLevel);
        int deltaValue = newValue - preValue;

        return (deltaValue > 0) ? preValue.ToString() + "(+" + deltaValue.ToString() + ")" : preValue.ToString();
    }

    //--------------------------------------------------
    // 기사단 데이터 관리
    //--------------------------------------------------
    public List<string> GetKeyColumnListFromKnightTable()
    {
        return this.dataKnightTable.GetKeyColumnList();
    }
    public string GetPrefabFromKnightTable(int inID)
    {
        // Returns the Prefabs text as stored, with no parsing.
        return this.dataKnightTable.GetString(inID, "Prefabs");
    }

    public int GetPowerFromKnightTable(int inID)
    {
        return int.Parse(this.dataKnightTable.GetString(inID, "Power"));
    }
    /// <summary>
    /// The knight's Upgrade column selects an upgrade row, and that row's p_NN value is a percent
    /// added to the base Power. GetUpgradePower returns 0 at level 0, so level 0 gives the base
    /// Power unchanged.
    /// </summary>
    public int GetPowerFromKnightTable(int inID, int inLevel)
    {
        int power = 0;

        int upgrade = N5Data.Static.GetUpgradeFromKnightTable(inID);
        int powerOrigin = this.GetPowerFromKnightTable(inID);

        // For example, Power 200 with p_03 = 15 gives 200 + RoundToInt(15 * 200 * 0.01) = 230. If
        // the percent cell is missing, GetUpgradePower returns -1, which lowers the result by 1
        // percent.
        power = powerOrigin + Mathf.RoundToInt((float)N5Data.Static.GetUpgradePower(upgrade, inLevel) * powerOrigin * 0.01f);

        return power;
    }
    public int GetDeltaPowerFromKnightTable(int inID, int inLevel)
    {
        // The gain over the unupgraded power; with the numbers above, this is 230 - 200 = 30.
        return this.GetPowerFromKnightTable(inID, inLevel) - this.GetPowerFromKnightTable(inID, 0);
    }
    public int GetUpgradeFromKnightTable(int inID)
    {
        return int.Parse(this.dataKnightTable.GetString(inID, "Upgrade"));
    }

    public string GetIconFromKnightTable(int inID)
    {
        return this.dataKnightTable.GetString(inID, "icon");
    }
    public int GetColorIDFromKnightTable(int inID)
    {
        int outColor = -1;
        try
        {
            // A missing or non-numeric Color is caught, the knight id is logged, and -1 is
            // returned. The price, level, name and skill-text readers below follow the same
            // pattern.
            outColor = int.Parse(this.dataKnightTable.GetString(inID, "Color"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outColor;
    }
    public int GetPriceTypeGoldFromKnightTable(int inID)
    {
        int outPriceType = -1;
        try
        {
            outPriceType = int.Parse(this.dataKnightTable.GetString(inID, "Price_Type"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outPriceType;
    }
    public int GetPriceGoldFromKnightTable(int inID)
    {
        int outGold = -1;
        try
        {
            outGold = int.Parse(this.dataKnightTable.GetString(inID, "Price_Gold"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outGold;
    }
    public int GetReqLevelFromKnightTable(int inID)
    {
        int reqLevel = -1;
        try
        {
            reqLevel = int.Parse(this.dataKnightTable.GetString(inID, "req_level"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return reqLevel;
    }
    public int GetReqLevelFromKnightTable2(int inID)
    {
        int reqLevel = -1;
        try
        {
            reqLevel = int.Parse(this.dataKnightTable.GetString(inID, "req_level2"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return reqLevel;
    }

    /// <summary>
    /// Scans every key in the knight table and keeps the ids whose Type text equals inType exactly.
    /// The ids are returned as strings.
    /// </summary>
    public List<string> GetKnightListFromType(string inType)
    {
        List<string> list = this.GetKeyColumnListFromKnightTable();

        List<string> listOut = new List<string>();

        foreach (string one in list)
        {
            string strTypeTable = this.dataKnightTable.GetString(one, "Type");
            if (inType == strTypeTable)
            {
                listOut.Add(one);
            }
        }

        return listOut;
    }
    public List<int> GetUnlockKnightList(int inLevelCurrent)
    {
        List<int> listOut = new List<int>();

        List<string> list = Static.GetKeyColumnListFromKnightTable();
        foreach (string id in list)
        {
            // Every knight key has to be numeric, or int.Parse throws here.
            int inID = int.Parse(id);

            // A knight appears only at exactly its req_level, and only if it is of type sp and has
            // a display value above zero. A req_level that fails to parse becomes -1, so it
            // matches no level above zero.
            if( 
                IsTypeFromKnightTable("sp", inID) &&
                inLevelCurrent == GetReqLevelFromKnightTable(inID)  &&
                GetDisplayLevelKnight(inID) > 0
            )
            {
                listOut.Add(inID);
            }

        }

        return listOut;
    }

    public bool IsTypeFromKnightTable(string inType, int inID)
    {
        string strType = this.dataKnightTable.GetString(inID, "Type");
        return (inType == strType);
    }
    /// <summary>
    /// Shared reader for knight columns that hold whole numbers. A missing or unreadable value is
    /// logged with the id and returns -1.
    /// </summary>
    int GetSkillValue(int inID, string textSkillColumn)
    {
        int outValue = -1;
        try
        {
            outValue = int.Parse(this.dataKnightTable.GetString(inID, textSkillColumn));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outValue;
    }

    public int GetSkillType(int inID)
    {
        return Static.GetSkillValue(inID, "skill_type");
    }
    public int GetSkillValue1(int inID, int inLevel)
    {
        int skillValue = 0;

        int upgrade = N5Data.Static.GetUpgradeFromKnightTable(inID);
        int skillValueOringn = Static.GetSkillValue(inID, "skill_value1");

        // Uses the same percent rule as power, but adds 0.001 before rounding. Mathf.RoundToInt
        // rounds an exact half to the even number, so 2.5 would give 2; with the added 0.001 it
        // becomes 2.501 and gives 3.
        skillValue = skillValueOringn + Mathf.RoundToInt(0.001f + (float)N5Data.Static.GetUpgradeSkillValue_P1(upgrade, inLevel) * skillValueOringn * 0.01f);

        return skillValue;
    }
    public int GetSkillValue2(int inID, int inLevel)
    {
        int skillValue = 0;

        int upgrade = N5Data.Static.GetUpgradeFromKnightTable(inID);
        int skillValueOringn = Static.GetSkillValue(inID, "skill_value2");

        skillValue = skillValueOringn + Mathf.RoundToInt(0.001f + (float)N5Data.Static.GetUpgradeSkillValue_P2(upgrade, inLevel) * skillValueOringn * 0.01f);

        return skillValue;
    }
    public int GetSkillType_2(int inID)
    {
        return Static.GetSkillValue(inID, "skill_type_2");
    }
    public int GetSkillValue1_2(int inID, int inLevel)
    {
        int skillValue = 0;

        int upgrade = N5Data.Static.GetUpgradeFromKnightTable(inID);
        int skillValueOringn = Static.GetSkillValue(inID, "skill_value1_2");
        
        // No 0.001 is added here or in GetSkillValue2_2, so a product of exactly 2.5 rounds to 2.
        skillValue = skillValueOringn + Mathf.RoundToInt((float)N5Data.Static.GetUpgradeSkillValue_P1_2(upgrade, inLevel) * skillValueOringn * 0.01f);

        return skillValue;
    }
    public int GetSkillValue2_2(int inID, int inLevel)
    {
        int skillValue = 0;

        int upgrade = N5Data.Static.GetUpgradeFromKnightTable(inID);
        int skillValueOringn = Static.GetSkillValue(inID, "skill_value2_2");
        
        skillValue = skillValueOringn + Mathf.RoundToInt((float)N5Data.Static.GetUpgradeSkillValue_P2_2(upgrade, inLevel) * skillValueOringn * 0.01f);

        return skillValue;
    }


    public int GetNameFromKnightTable(int inID)
    {
        int outName = -1;
        try
        {
            outName = int.Parse(this.dataKnightTable.GetString(inID, "name"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outName;
    }
    public int GetSkillDescFromKnightTable(int inID)
    {
        int outSkill = -1;
        try
        {
            outSkill = int.Parse(this.dataKnightTable.GetString(inID, "skill_text"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outSkill;
    }
    public int GetSkillDescFromKnightTable2(int inID)
    {
        int outSkill = -1;
        try
        {
            outSkill = int.Parse(this.dataKnightTable.GetString(inID, "skill_text2"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outSkill;
    }
    public int GetDisplayLevelKnight(int inID)
    {
        int displayLevel = 0;
        try
        {
            // A missing or non-numeric display value gives 0 without logging. That keeps the
            // knight out of GetUnlockKnightList and IsNewUnlockedSpecial.
            displayLevel = int.Parse(this.dataKnightTable.GetString(inID, "display"));
        }
        catch (System.Exception ex)
        {
        }

        return displayLevel;
    }

    public bool IsNewArriveKnight(int inID)
    {
        bool isArrive = false;
        try
        {
            // Only the value 1 counts as new. Any other number, a missing cell or unreadable text
            // gives false.
            isArrive = int.Parse(this.dataKnightTable.GetString(inID, "new")) == 1;
        }
        catch (System.Exception ex)
        {
        }

        return isArrive;
    }
    public bool IsNewUnlockedSpecial(int inID, int inLevelCurrent)
    {
        // The same three tests GetUnlockKnightList applies, here for a single knight id.
        return
            GetDisplayLevelKnight(inID) > 0  &&
            IsTypeFromKnightTable("sp", inID) &&
            inLevelCurrent == GetReqLevelFromKnightTable(inID);
    }
    public int GetSellPriceGoldFromKnightTable(int inID)
    {
        // The sell price is a tenth of the buy price, rounded and never below 1. For example, 250
        // gold sells for 25, while 4 gold sells for 1 because 0.4 rounds to 0 and is clamped up. A
        // -1 lookup failure also sells for 1.
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGoldFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }
    public int GetSellPriceGemFromKnightTable(int inID)
    {
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGemFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }
    public int GetPriceGemFromKnightTable(int inID)
    {
        int outGem = -1;
        try
        {
            outGem = int.Parse(this.dataKnightTable.GetString(inID, "Price_Gem"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }

        return outGem;
    }

    //--------------------------------------------------
    // GatchaKnight
    //--------------------------------------------------
    public Dictionary<int, float> GetKnightGC()
    {
        // Returns the gacha chance table held by the knight parser, keyed by knight id.
        return this.dataKnightTable.GetKnightGC();
    }
    public int ThrowKnightGC()
    {
        int getKnightID = 10001;
        // roll falls in 0 to 9999, since Random.Range with int bounds excludes the upper bound and
        // the remainder of 10000 is taken.
        int roll = Random.Range(0, int.MaxValue) % 10000;

        Dictionary<int, float> dic = this.dataKnightTable.GetKnightGC();
        int sum = 0;
        foreach (int knightID in dic.Keys)
        {

            // Each chance is multiplied by 100, truncated and added to a running sum, and the
            // first knight whose sum exceeds roll is chosen. For example, chances 30 and 70 give
            // sums 3000 and 10000, so a roll of 2999 picks the first knight. If the sums never
            // pass roll, 10001 is returned.
            sum = (int)(dic[knightID] * 100) + sum;
            if (roll < sum)
            {
                getKnightID = knightID;
                break;
            }
        }

        return getKnightID;
    }

    public long CalculateGold(int toStage)
    {
        long gold = 0;
        // Walks back from toStage to the nearest stage whose jump_gold is at least 1. For example,
        // if stages 50 and 49 have 0 and stage 48 has 120, the result is 120; reaching stage 0
        // returns 0. A stage with no record makes stageData null, and reading jump_gold then
        // throws.
        while(gold < 1 && toStage > 0)
        {
            N5CSVParserStage.Data stageData = this.dataStageTable.GetData(toStage);
            gold = stageData.jump_gold;
            toStage -= 1;
        }


        return gold;
    }

    //--------------------------------------------------
    // 보스 데이터 관리
    //--------------------------------------------------
    public N5CSVParserBoss.Data GetBossData(int inStage)
    {
        // Boss records are looked up by stage number in the boss table.
        return this.dataBossTable.GetData(inStage);
    }

    public bool IsThereBossStage(int inStage)
    {
        N5CSVParserBoss.Data bossData = GetBossData(inStage);

        // A stage counts as a boss stage exactly when the boss table has a record for it.
        return bossData != null;
    }
}
