/*
 * Tests the live-operations config. Each test writes a JSON config and its image files into a
 * temporary folder, sets the scene's urlDataConfig to that path before Awake, and lets Start run
 * the frames in which the config is read. The tests then call the data object's popup methods with
 * the game master's UI objects. They check which roots become active, which PlayerPrefs keys are
 * written and which pages Application.openedURLs records. One test serves the same file over a
 * local HttpListener, so the config path can also be an http address. The last test checks how the
 * back key runs registered close actions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class LiveOpsTests : GameTest
{
    /// <summary>
    /// Each name becomes an isActive key in the config: WriteConfig turns every one off by default,
    /// and ConfigIsReadFromFileAndHttp turns every one on.
    /// </summary>
    static readonly string[] arrayFlag = { "MonthlyEvent", "Popup", "AppLink", "NewArrive01", "NewArrive02", "NewArrive03", "Cross" };

    /// <summary>
    /// Builds a complete config so a test sets only the keys it cares about. Defaults go in first,
    /// then every isActive flag as false, then the caller's pairs. Returns the path of config.json,
    /// whose folder also holds the images, so the image URLs point at real files. RoundTests and
    /// ServiceTests use it too.
    /// </summary>
    internal static string WriteConfig(params (string key, object value)[] inValues)
    {
        string folder = TempFolder();
        foreach (string name in new[] { "event_English.jpg", "applink.png", "cross.png" })
        {
            // The images only need to exist; the assertions check that a texture is assigned, not
            // what it shows.
            File.WriteAllBytes(Path.Combine(folder, name), new byte[4]);
        }
        // popupImageURL is written as a prefix ending in event_, which matches the
        // event_English.jpg file written above.
        Dictionary<string, object> config = new Dictionary<string, object>
        {
            { "dictionaryCS", new Dictionary<string, object>() }, { "popupImageURL", folder + "/event_" },
            { "eventFbTargetURL", "fb://page/event" }, { "eventTargetURL", "https://localhost/event" },
            { "appLinkImageURL", folder + "/applink.png" }, { "crossImageURL", folder + "/cross.png" },
            { "crossTargetURL", "https://localhost/cross" },
        };
        foreach (string flag in arrayFlag)
        {
            config["isActive" + flag] = false;
        }
        // Caller values come last, so they override both the defaults and the false flags; a key
        // passed twice keeps its last value.
        foreach ((string key, object value) in inValues)
        {
            config[key] = value;
        }
        string path = Path.Combine(folder, "config.json");
        File.WriteAllText(path, LitJson.JsonMapper.ToJson(config));
        return path;
    }

    static Scene StartWith(params (string key, object value)[] inValues)
    {
        // The path is set in the beforeAwake hook, before the scene activates, because the tables
        // are read during Start's first two frames.
        return Start((s) => s.config.urlDataConfig = WriteConfig(inValues));
    }

    [Fact]
    public async Task ConfigIsReadFromFileAndHttp()
    {
        // dictionaryCS maps a player id to an object with a seq field; the 3 is read back once
        // from the file and once over HTTP.
        var cs = new Dictionary<string, object> { { "p-1", new Dictionary<string, object> { { "seq", 3 } } } };
        var values = new List<(string, object)> { ("dictionaryCS", cs) };
        foreach (string flag in arrayFlag)
        {
            values.Add(("isActive" + flag, true));
        }
        Scene scene = StartWith(values.ToArray());
        N5DataConfig config = scene.data.GetConfig();

        Assert.True(config.isActiveMonthlyEvent && config.isActivePopup && config.isActiveNewArrive02 && config.isActiveCross);
        Assert.Equal(3, config.dictionaryCS["p-1"].seq);
        Assert.Equal("fb://page/event", config.eventFbTargetURL);
        Assert.NotNull(config.textureAppLink);
        // The app-link texture is already set after Start, while the cross texture needs another
        // 0.1 s of simulated time.
        Simulation.Run(0.1f);
        Assert.NotNull(config.textureCross);

        // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // The server answers every request with these bytes, whatever path is asked for.
        byte[] body = File.ReadAllBytes(scene.config.urlDataConfig);
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // Answers until Stop ends GetContext with an exception.
        Task server = Task.Run(() =>
        {
            while (true)
            {
                http.GetContext().Response.Close(body, true);
            }
        });
        try
        {
            // The second Start reads the config only from the HTTP address. The check goes through
            // N5Data.Static because the local scene variable still holds the cleared scene.
            Simulation.Clear();
            Start((s) => s.config.urlDataConfig = url + "config.json");
            Assert.Equal(3, N5Data.Static.GetConfig().dictionaryCS["p-1"].seq);
        }
        finally
        {
            http.Stop();
            // Waits at most five seconds for the server loop to end, so a loop still blocked in
            // GetContext cannot hold the test open.
            await Task.WhenAny(server, Task.Delay(5000));
        }
    }

    [Fact]
    public void MissingConfigKeepsDefaultsAndLogs()
    {
        // The file is never created, so loading fails: popups stay off, no app-link texture is
        // set, and an error line naming the path reaches the console.
        string path = Path.Combine(TempFolder(), "missing.json");
        string log = CaptureLog(() => Start((s) => s.config.urlDataConfig = path));
        Assert.False(N5Data.Static.GetConfig().isActivePopup);
        Assert.Null(N5Data.Static.GetConfig().textureAppLink);
        Assert.Contains("Error: N5DataConfig.Load - " + path, log);
    }

    [Fact]
    public void EventPopupAndEventPage()
    {
        Scene scene = StartWith(("isActivePopup", true));
        N5GameMaster master = scene.gameMaster;

        // The root shows at once, but the texture is assigned only on the next frame.
        scene.data.PopupEvent(master.rawImagePopup, master.eventPopupRoot);
        Assert.True(master.eventPopupRoot.activeSelf);
        Simulation.Frame();
        Assert.NotNull(master.rawImagePopup.texture);
        Simulation.PressKey(KeyCode.Escape);
        Simulation.Frame();
        Assert.False(master.eventPopupRoot.activeSelf);

        // The first call opens the web event page. Once the Facebook package is listed as
        // installed, the same call opens the fb: link instead.
        scene.data.GotoEventPage();
        AndroidJavaObject.installedPackages.Add("com.facebook.katana");
        scene.data.GotoEventPage();
        Assert.Equal(new[] { "https://localhost/event", "fb://page/event" }, Application.openedURLs);
    }

    [Fact]
    public void AppLinkPopupHiddenFor24Hours()
    {
        Scene scene = StartWith(("isActiveAppLink", true));
        N5GameMaster master = scene.gameMaster;
        Action popup = () => scene.data.PopupApplink(master.imageApplinkPopup, master.rootApplinkPopup);

        popup();
        Assert.True(master.rootApplinkPopup.activeSelf);
        Assert.Same(scene.data.GetConfig().textureAppLink, master.imageApplinkPopup.texture);

        // With the toggle on, the button closes the popup and stores a time under the key, so the
        // next call keeps the popup hidden.
        master.toggleApplinkPopup.isOn = true;
        master.buttonApplinkPopup.onClick.Invoke();
        Assert.False(master.rootApplinkPopup.activeSelf);
        Assert.True(PlayerPrefs.HasKey("_APPLINK_NO_POPUP_24HOURS01"));
        popup();
        Assert.False(master.rootApplinkPopup.activeSelf);

        // Moving the stored time back 25 hours puts it outside the 24-hour window, so the popup
        // shows again.
        PlayerPrefs.SetString("_APPLINK_NO_POPUP_24HOURS01", DateTime.Now.AddHours(-25).ToString());
        popup();
        Assert.True(master.rootApplinkPopup.activeSelf);
    }

    [Fact]
    public void NewArrivePopupsByFlagAndToggle()
    {
        Scene scene = StartWith(("isActiveNewArrive01", true), ("isActiveNewArrive03", true));
        N5GameMaster master = scene.gameMaster;
        GameObject[] popups = master.arrayArrivePopup;

        // Only entries whose isActiveNewArrive flag is on are shown: flags 01 and 03 give true,
        // false, true.
        scene.data.PopupNewArrive(master.rootArrivePopup, popups);
        Assert.Equal(new[] { true, false, true }, Array.ConvertAll(popups, (item) => item.activeSelf));
        Assert.True(master.rootArrivePopup.activeSelf);

        // Only popup 03 has its toggle on, so closing it stores its key and closing 01 stores
        // none. The root hides once no popup is open.
        master.arrayToggleNewArriveNoPopup[2].isOn = true;
        master.ON_CLICK_NEW_ARRIVE_CLOSE03();
        Assert.False(popups[2].activeSelf);
        Assert.True(PlayerPrefs.HasKey("_NEW_ARRIVE_NO_POPUP_24HOURS03"));
        master.ON_CLICK_NEW_ARRIVE_CLOSE01();
        Assert.False(popups[0].activeSelf);
        Assert.False(PlayerPrefs.HasKey("_NEW_ARRIVE_NO_POPUP_24HOURS01"));
        Assert.False(master.rootArrivePopup.activeSelf);

        // On the second call 03 is still inside its 24 hours and stays hidden, while 01, which has
        // no key, shows again.
        scene.data.PopupNewArrive(master.rootArrivePopup, popups);
        Assert.Equal(new[] { true, false, false }, Array.ConvertAll(popups, (item) => item.activeSelf));
        Assert.True(master.rootArrivePopup.activeSelf);
    }

    [Fact]
    public void CrossPopupNeedsImageAndNetwork()
    {
        Scene scene = StartWith(("isActiveCross", true));
        N5GameMaster master = scene.gameMaster;
        Simulation.Run(0.1f);

        // Valid only after the cross texture has loaded and while the network is reachable.
        Assert.True(scene.data.IsValidCrossPopup());
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(scene.data.IsValidCrossPopup());

        master.exitRootWithCross.SetActive(false);
        // PopupCross still activates the root after reachability is lost; the validity check is
        // separate from showing.
        scene.data.PopupCross(master.rawImageCrossPopup, master.exitRootWithCross);
        Assert.True(master.exitRootWithCross.activeSelf);
        Assert.Same(scene.data.GetConfig().textureCross, master.rawImageCrossPopup.texture);
        scene.data.GotoCrossPage();
        Assert.Equal(new[] { "https://localhost/cross" }, Application.openedURLs);
    }

    [Fact]
    public void BackKeyRunsNewestCloseOnce()
    {
        Start();
        List<string> closed = new List<string>();
        foreach (string name in new[] { "a", "b", "c" })
        {
            N5SceneManager.Static.RegisterClose(() => closed.Add(name));
        }

        // The last press finds none left.
        foreach (string order in new[] { "c", "cb", "cba", "cba" })
        {
            // Each press, followed by two frames, runs the newest remaining close action once: c,
            // then b, then a.
            Simulation.PressKey(KeyCode.Escape);
            Simulation.Frame();
            Simulation.Frame();
            Assert.Equal(order, string.Concat(closed));
        }
    }
}
