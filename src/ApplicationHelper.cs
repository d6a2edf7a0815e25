/*
 * Restarts the app through the Android helper when running on Android; on every other platform the
 * call throws NotImplementedException.
 */
using UnityEngine;

public static class ApplicationHelper
{
    //http://answers.unity3d.com/questions/608110/need-help-with-scripting-restart-the-game.html
    public static void RestartApp()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.Instance.RestartApp(1000);
        }
        else
        {
            throw new System.NotImplementedException();
        }
    }
}
