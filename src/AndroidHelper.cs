/*
 * Wraps a native Android plugin behind a lazily created singleton. The constructor looks up
 * Unity's current activity and two Java bridge classes once. Each method then forwards its
 * arguments, with that activity in front, to a static Java method and returns whatever it gives
 * back. The Java fields are set only on Android, so several methods return early, or return false
 * or null, on other platforms.
 */
using UnityEngine;

public class AndroidHelper  {
	
	AndroidJavaObject activity;
	AndroidJavaClass pluginClass;
	AndroidJavaClass googleClass;
	
	/// <summary>
	/// Private, so the only way to get an instance is through Instance. Off Android it returns
	/// before any Java lookup, which leaves activity, pluginClass and googleClass null.
	/// </summary>
	private AndroidHelper()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass = new AndroidJavaClass("com.zenvotor.androidhelpers.Bridge");
		googleClass = new AndroidJavaClass ("com.zenvotor.androidhelpers.GCMBridge");


	}
	static AndroidHelper instance = null;
	
	/// <summary>
	/// Builds the helper the first time it is read, so the Java class lookups happen then rather
	/// than when the type loads.
	/// </summary>
	public static AndroidHelper Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new AndroidHelper();
			}
			return instance;
		}
	}
	
	public AndroidJavaObject GetCurrentActivity()
	{
		return activity;
	}
	
	public void Toast(string message)
	{

		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		// Android UI work belongs on the activity's UI thread. The plugin call is therefore
		// wrapped in a runnable and posted there, instead of being made from Unity's thread.
		activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                                               {                                                  
            pluginClass.CallStatic("Toast", activity, message);
        } ));
	}
	
	public void Viberate()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		pluginClass.CallStatic ("Viberate", activity);
	}
	
	public void ShowNotification(string Title,string Message,int id =1)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		pluginClass.CallStatic ("ShowNotification", activity,Title, Message, id);
	}
	
	public void StartAlarm(string Title,string Content)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		pluginClass.CallStatic("StartAlarm",activity,Title,Content);
	}
	
	public bool IsAppInstalled(string Uri)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return false;
		}
		
		// Returns the Java boolean for the given URI unchanged. Off Android it answers false
		// without asking the plugin.
		return pluginClass.CallStatic<bool>("appInstalledOrNot",activity,Uri);
	}
	
	public string GetCertificateCode()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return null;
		}
		
		return pluginClass.CallStatic<string>("GetCertificate",activity);
	}
	
	public void RestartApp(int delay)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		pluginClass.CallStatic ("Restart", activity, delay);
	}
	
	public int GetVersionCode()
	{
		return pluginClass.CallStatic<int> ("GetVersionCode", activity);
	}
	
	public string GetPackageName()
	{
		return pluginClass.CallStatic<string> ("GetPackageName", activity);
	}
	
	public string GetInternalDir()
	{
		return pluginClass.CallStatic<string> ("GetInternalDir", activity);
	}
	
	public string GetExternalDir()
	{
		return pluginClass.CallStatic<string> ("GetExternalDir", activity);
	}
	
	public bool IsInternetAvailable()
	{
		// The managed check runs first and short-circuits. When it reports no connection, the Java
		// call is skipped and false is returned.
		if (!HttpWebRequestSender.IsInternetAvailable)
		{
			return false;
		}
		return pluginClass.CallStatic<bool> ("IsInternetAvailable",activity);
	}
	
	
	/// <summary>
	/// Goes through the second bridge class, googleClass, instead of pluginClass, as does
	/// RegisterGoogleMessageCloud.
	/// </summary>
	public bool IsGooglePlayAvailable()
	{
		return googleClass.CallStatic<bool> ("CheckGPService", activity);
	}
	
	public string RegisterGoogleMessageCloud()
	{
		return googleClass.CallStatic<string> ("Register", activity ,"YOUR_GCM_PROJECT_NUMBER");
	}

	public void UpdateLastTimePlayed()
	{
		pluginClass.CallStatic ("UpdateLastTimePlayed",activity);
	}

	public void ShareImage(string path)
    {
        pluginClass.CallStatic("ShareImage", activity,path);
    }


	/// <summary>
	/// Preferences are addressed by a file name plus a key. Ints and strings each have a separate
	/// write and read pair on the plugin.
	/// </summary>
	public void PutIntPrefrences(string FileName, string key, int value )
	{
		pluginClass.CallStatic ("PutIntPrefrences", activity , FileName, key, value);
	}
	
	public int ReadIntPrefrences(string FileName ,string key)
	{
		return pluginClass.CallStatic<int>("ReadIntPrefrences",activity, FileName, key);
	}
	
	public void PutStringPrefrences(string FileName, string key, string value )
	{
		pluginClass.CallStatic ("PutStringPrefrences", activity , FileName, key, value);
	}
	
	public string ReadStringPrefrences(string FileName ,string key)
	{
		return pluginClass.CallStatic<string>("ReadStringPrefrences",activity, FileName, key);
	}




	/// <summary>
	/// Passes the URI, the intent action and the extras string to the plugin as given.
	/// </summary>
	public void ImplicitIntent(string Uri,string IntentAction,string extras)
	{
		pluginClass.CallStatic ("ImplicitIntent",activity,Uri,IntentAction,extras);
	}




	
}
