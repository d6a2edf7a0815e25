// The host's part (what Unity's player would do): builds the splash scene as its scene file would
// hold it, runs frames until the main menu level is loaded, and exits.
using System;
using StandIn;
using UnityEngine;

public static class SplashScene
{
    /// <summary>
    /// The splash scene: SplashController with its AnimatedAlpha child, the scripts that hold the
    /// splash lock, with placeholder objects for VersionCheck's menu fields, the store's start-up
    /// and the analytics object.
    /// </summary>
    public static VersionCheck Build()
    {
        GameObject splash = new GameObject("Splash");
        GameObject logo = new GameObject("Logo");
        logo.transform.parent = splash.transform;
        logo.AddComponent<AnimatedAlpha>();
        splash.AddComponent<SplashController>();

        VersionCheck versionCheck = new GameObject("VersionCheck").AddComponent<VersionCheck>();
        versionCheck.updateMenu = new GameObject("UpdateMenu");
        versionCheck.updateMenu.SetActive(false);
        versionCheck.foreceUpdateMenu = new GameObject("ForceUpdateMenu");
        versionCheck.foreceUpdateMenu.SetActive(false);
        new GameObject("CheckForHasAccount").AddComponent<CheckForHasAccount>();
        new GameObject("PaymentStartUp").AddComponent<PaymentStartUp>();
        GameObject analytics = new GameObject("Analytics");
        analytics.AddComponent<GoogleAnalyticsV4>();
        analytics.AddComponent<UnityAnalyticsIntegration>();
        return versionCheck;
    }
}

public static class Program
{
    // Arguments come in pairs: a server route and the JSON it answers with.
    public static int Main(string[] args)
    {
        GameServer.Start();
        // The device's own folder for the app, which the game reads through its Android bridge.
        Android.Answers["GetInternalDir"] = Application.persistentDataPath;
        for (int i = 0; i + 1 < args.Length; i += 2)
            GameServer.Reply(args[i], args[i + 1]);

        VersionCheck versionCheck = SplashScene.Build();
        for (int frame = 0; frame < 3000; frame++)
        {
            Engine.Frame(1 / 30f);
            if (Application.loadedLevelName == "MainMenu")
            {
                if (PaymentHelper.initialized)
                    Debug.Log("Store started");
                Debug.Log("Loaded level: MainMenu");
                return 0;
            }
            if (versionCheck != null && versionCheck.updateMenu.activeSelf)
            {
                // The player picks "later" on the optional update menu.
                Debug.Log("Update menu shown; pressing Cancel");
                versionCheck.CancelButton();
            }
        }
        if (versionCheck != null && versionCheck.foreceUpdateMenu.activeSelf)
            Debug.Log("Forced update menu shown: the splash stays until the game is updated");
        Debug.Log("Still on the splash: " + Application.loadedLevelName);
        return 1;
    }
}
