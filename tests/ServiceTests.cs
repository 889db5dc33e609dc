/*
 * Tests sign-in, the storage permission and pause handling against the simulated platform classes.
 * Sign-in tests give Social a player id and set the config's dictionaryCS for that player, then
 * run simulated time past the sign-in delay. Permission tests reset the AndroidPermission switches
 * and start a fresh scene for each case, and read the master's private flags by reflection.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    const string STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

    /// <summary>
    /// The config gives this player seq 2. A negative argument leaves AS_SEQ_NUMBER unset;
    /// otherwise the value is stored before Awake, so the master can compare it with the configured
    /// seq.
    /// </summary>
    static Scene StartSignIn(int inSavedSeq)
    {
        Social.localPlayerId = "player-1234";
        Dictionary<string, object> cs = new Dictionary<string, object> { { "player-1234", new Dictionary<string, object> { { "seq", 2 } } } };
        string path = LiveOpsTests.WriteConfig(("dictionaryCS", cs));
        return Start((s) =>
        {
            s.config.urlDataConfig = path;
            if (inSavedSeq >= 0)
            {
                PlayerPrefs.SetInt("AS_SEQ_NUMBER", inSavedSeq);
            }
        });
    }

    static bool Flag(N5GameMaster inMaster, string inName)
    {
        return (bool)Private(inMaster, inName);
    }

    [Fact]
    public void SignInAfterTwoAndAHalfSecondsShowsTheNicknameAndTheASButton()
    {
        N5GameMaster master = StartSignIn(-1).gameMaster;

        // Not yet signed in at 2.4 s. By 2.6 s the sign-in is done, and the result, logout,
        // nickname and AS controls are enabled.
        Simulation.Run(2.4f);
        Assert.False(LsGPGS.Static.isLogined);
        Simulation.Run(0.2f);
        Assert.True(LsGPGS.Static.isLogined);
        Assert.True(master.buttonLeaderboardResult.interactable);
        Assert.True(master.buttonLogout.interactable);
        Assert.True(master.buttonSettingNick.gameObject.activeSelf);
        Assert.Equal("player-1234", master.textSettingNick.text);
        Assert.True(master.buttonSettingAS.gameObject.activeSelf);

        // The saved seq equals the configured one: the AS reward was taken already.
        Simulation.Clear();
        master = StartSignIn(2).gameMaster;
        Simulation.Run(2.6f);
        Assert.True(LsGPGS.Static.isLogined);
        Assert.False(master.buttonSettingAS.gameObject.activeSelf);
    }

    [Fact]
    public void RefusedSignInAndStoredLogoutLeaveTheUserSignedOut()
    {
        // With sign-in refused, the user stays signed out and the logout and nickname controls
        // stay off.
        Social.refuseSignIn = true;
        N5GameMaster master = Start().gameMaster;
        Simulation.Run(2.6f);

        Assert.False(LsGPGS.Static.isLogined);
        Assert.False(master.buttonLogout.interactable);
        Assert.False(master.buttonSettingNick.gameObject.activeSelf);

        Simulation.Clear();
        // A stored STATE_LOG_OUT of 1 stops the request itself: in 3 s no "request sign in" line
        // reaches the console.
        Start((s) => PlayerPrefs.SetInt("STATE_LOG_OUT", 1));
        string log = CaptureLog(() => Simulation.Run(3f));
        Assert.False(LsGPGS.Static.isLogined);
        Assert.False(Social.localUser.authenticated);
        Assert.DoesNotContain("request sign in", log);
    }

    [Fact]
    public void StoragePermissionGrantedRefusedOrFailed()
    {
        N5GameMaster master = Fresh();
        AndroidPermission.grantedPermissions.Add(STORAGE);
        // Storage is already granted, so permissionGranted is set.
        master.gameObject.SendMessage("CheckStoragePermission");
        Assert.True(Flag(master, "permissionGranted"));

        master = Fresh();
        // Nothing is granted or refused and the user grants the request, so the result is granted,
        // not denied.
        master.gameObject.SendMessage("CheckStoragePermission");
        Assert.True(Flag(master, "permissionGranted"));
        Assert.False(Flag(master, "permissionDenied"));

        master = Fresh();
        AndroidPermission.refusedPermissions.Add(STORAGE);
        AndroidPermission.userGrants = false;
        // Refused and not granted by the user: the dialog uses strings 10113 and 10112,
        // permissionDenied is set, and the share-permission panel shows until Escape.
        master.gameObject.SendMessage("CheckStoragePermission");
        Assert.Equal(N5Data.Static.GetString(10113), AndroidPermission.dialogTitle);
        Assert.Equal(N5Data.Static.GetString(10112), AndroidPermission.dialogMessage);
        Assert.False(Flag(master, "permissionGranted"));
        Assert.True(Flag(master, "permissionDenied"));
        Assert.True(master.knightSharePermission.activeSelf);
        Simulation.PressKey(KeyCode.Escape);
        Simulation.Frame();
        Assert.False(master.knightSharePermission.activeSelf);

        master = Fresh();
        AndroidPermission.checkFails = true;
        // When the check itself fails, permissionDenied is set and permissionGranted is not.
        master.gameObject.SendMessage("CheckStoragePermission");
        Assert.True(Flag(master, "permissionDenied"));
        Assert.False(Flag(master, "permissionGranted"));
    }

    /// <summary>
    /// Clears the world, the permission switches and the last dialog text, so each case starts from
    /// the same state, then starts a new scene.
    /// </summary>
    static N5GameMaster Fresh()
    {
        Simulation.Clear();
        AndroidPermission.grantedPermissions.Clear();
        AndroidPermission.refusedPermissions.Clear();
        AndroidPermission.userGrants = true;
        AndroidPermission.checkFails = false;
        AndroidPermission.dialogTitle = AndroidPermission.dialogMessage = null;
        return Start().gameMaster;
    }

    [Fact]
    public void AppPauseOpensThePauseMenuOnlyDuringARunningRound()
    {
        N5GameMaster master = Start().gameMaster;
        Assert.Equal(N5GameMaster.GameState.ON_GAME, master.GetState());
        Assert.True(master.buttonPause.gameObject.activeSelf);
        Assert.False(master.pauseRoot.activeSelf);

        // The pause menu opens only when the app pauses (true), while timeScale is not 0 and the
        // state is ON_GAME.
        Simulation.SendMessageToAll("OnApplicationPause", false);
        Assert.False(master.pauseRoot.activeSelf);
        Time.timeScale = 0f;
        Simulation.SendMessageToAll("OnApplicationPause", true);
        Time.timeScale = 1f;
        Assert.False(master.pauseRoot.activeSelf);
        Simulation.SendMessageToAll("OnApplicationPause", true);
        Assert.True(master.pauseRoot.activeSelf);

        master.pauseRoot.SetActive(false);
        master.SetNextState(N5GameMaster.GameState.END);
        Simulation.SendMessageToAll("OnApplicationPause", true);
        Assert.False(master.pauseRoot.activeSelf);
    }
}
