/*
 * Runs the splash scene against a scripted game server and checks how the version reply decides
 * between going on to the main menu, offering an optional update or forcing one. With no reply set
 * for the version route the request fails, and the splash still moves on.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    /// <summary>
    /// Route of the version request whose reply each test scripts.
    /// </summary>
    const string VersionRoute = "Highwayracerusers/version";

    [Fact]
    public void Splash_goes_on_to_the_main_menu_when_the_server_fails()
    {
        VersionCheck versionCheck = SplashScene.Build();

        Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
        Assert.True(Sent(VersionRoute) > 0);
        Assert.True(Sent("Highwayracerusers/hasAccount") > 0);
        Assert.False(VersionCheck.isValidVersion);
        Assert.False(versionCheck.updateMenu.activeSelf);
    }

    [Fact]
    public void A_newer_latest_version_shows_the_update_menu_and_holds_the_splash_until_cancel()
    {
        // Latest is above the app's version but min is not, so the update is optional, and time is
        // stored as the daily-awards timestamp.
        GameServer.Reply(VersionRoute, "{\"cafebazaar\":{\"min\":\"1.0\",\"latest\":\"9.0\",\"updatelink\":\"x\",\"time\":1}}");
        VersionCheck versionCheck = SplashScene.Build();

        Assert.True(RunUntil(() => versionCheck.updateMenu.activeSelf));
        Assert.Equal(1, DailyAwards._timeStamp);
        // 200 frames show that the splash waits on the update menu instead of loading the main
        // menu.
        Frames(200);
        Assert.NotEqual("MainMenu", Application.loadedLevelName);

        versionCheck.CancelButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
    }

    [Fact]
    public void A_higher_min_version_forces_the_update_and_keeps_the_splash()
    {
        // A min above the app's version forces the update, and updatelink is the address
        // GoForUpdate opens.
        GameServer.Reply(VersionRoute, "{\"cafebazaar\":{\"min\":\"9.0\",\"latest\":\"9.0\",\"updatelink\":\"market://x\",\"time\":1}}");
        VersionCheck versionCheck = SplashScene.Build();

        Assert.True(RunUntil(() => versionCheck.foreceUpdateMenu.activeSelf));
        Frames(300);
        Assert.NotEqual("MainMenu", Application.loadedLevelName);

        versionCheck.GoForUpdate();
        Assert.Contains("OpenURL: market://x", Engine.Log);
    }
}
