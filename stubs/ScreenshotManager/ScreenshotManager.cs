// Stand-in for the ScreenshotManager plugin: nothing is drawn, so no image is written; the save is recorded in StandIn.Records.Screenshots and reported finished.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static event Action<string> ScreenshotFinishedSaving;

    public static IEnumerator Save(string fileName, string albumName, bool callback)
    {
        yield return new WaitForEndOfFrame();
        string path = Path.Combine(Application.persistentDataPath, albumName, fileName + ".png");
        StandIn.Records.Screenshots.Add(path);
        if (callback && ScreenshotFinishedSaving != null)
        {
            ScreenshotFinishedSaving(path);
        }
    }
}
