/*
 * Tests that boot the game through Launch.Boot and check where it ends: the scene reached,
 * DataBasePing.IsOnline, any window shown, and the server tables read with Server.Query. A player
 * id signs in through the GAME_PLAYER_ID setting, and null leaves the player signed out. Boot
 * returns true in the signed-in runs and false where the boot stops at a window.
 */
using Dordevel;
using UnityEngine;

/// <summary>The boot scene, from FirstLevelLoad.Awake to the load of the next scene.</summary>
public class BootTests
{
    [Fact]
    public void FirstLaunchSignedInLoadsTheTutorialAndSavesToTheCloud()
    {
        var player = Launch.NewPlayerId();
        Assert.True(Launch.Boot(player));
        Assert.Equal("Tutorial", EngineLoop.ActiveScene);
        Assert.True(DataBasePing.IsOnline);

        StaticData.Save();
        SavePrefs.SaveToCloud();
        // GetSaveVersion reads "0" until the upload lands. After that it must match the local
        // SavePrefs.Version.
        Assert.True(EngineLoop.RunUntil(() => Server.Query($"select * from GetSaveVersion('{player}')")[0][0] != "0", 10));
        Assert.Equal(SavePrefs.Version.ToString(), Server.Query($"select * from GetSaveVersion('{player}')")[0][0]);
    }

    [Fact]
    public void ANewerCloudSaveReplacesTheLocalOne()
    {
        var player = Launch.NewPlayerId();
        Assert.True(Launch.Boot(player));
        PlayerInfo.Set(PlayerInfo.Param.Money, 12345);
        StaticData.Save();
        SavePrefs.SaveToCloud();
        Assert.True(EngineLoop.RunUntil(() => Server.Query($"select * from GetSaveVersion('{player}')")[0][0] != "0", 10));

        // The same player on a new device.
        Assert.True(Launch.Boot(player));
        // The money set before the upload comes back from the cloud save.
        Assert.Equal(12345, PlayerInfo.Get(PlayerInfo.Param.Money));
    }

    [Fact]
    public void NotSignedInShowsTheAuthorizationPopupWhereContinuePlaysOffline()
    {
        Assert.False(Launch.Boot(null, seconds: 5));
        var popup = Launch.Find<AutorizationErrorWindow>();
        Assert.True(popup.gameObject.activeSelf);

        popup.Continue();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene != "Load", 30));
        // The popup may have been destroyed with its scene, so Unity's null check guards the read.
        Assert.False(popup != null && popup.gameObject.activeSelf);
        Assert.False(DataBasePing.IsOnline);
    }

    [Fact]
    public void AutorizationRetriesTheSignIn()
    {
        Assert.False(Launch.Boot(null, seconds: 5));
        // Setting the player id before the retry makes the second sign-in succeed.
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", Launch.NewPlayerId());
        Launch.Find<AutorizationErrorWindow>().Autorization();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene != "Load", 30));
        Assert.True(GameCenterManager.Autorized);
    }

    [Fact]
    public void ANewerLockVersionShowsTheLockedUpdateWindowAndStopsTheBoot()
    {
        // The finally block resets the setting, so the boots in other tests are not stopped.
        Server.Query("update settings set value = '9.9.9' where name = 'lock_version'");
        try
        {
            Assert.False(Launch.Boot(Launch.NewPlayerId(), seconds: 5));
            var window = Launch.Find<UpdateAvaible>();
            Assert.True(window.gameObject.activeSelf);
            Assert.Equal(Localizator.s("update_avaible_message"), window.GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
            // A false result here means the boot stayed in Load for the whole 3-second wait.
            Assert.False(EngineLoop.RunUntil(() => EngineLoop.ActiveScene != "Load", 3));
        }
        finally
        {
            Server.Query("update settings set value = '1.2.2' where name = 'lock_version'");
        }
    }

    [Fact]
    public void WithTheServerDownTheBootStillReachesTheNextScene()
    {
        Launch.Fresh(Launch.NewPlayerId());
        // The proxy points at a local port where nothing answers, so the server cannot be reached.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        bool? pinged = null;
        DataBasePing.OnCheck.AddListener(online => pinged = online);
        EngineLoop.LoadScene("Load");
        // The wait needs both the next scene and the ping result, because either may come first.
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene != "Load" && pinged != null, 60));
        Assert.False(pinged);
        Assert.False(DataBasePing.IsOnline);
    }
}
