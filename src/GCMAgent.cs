using UnityEngine;

/// <summary>
/// Keeps the device's push (GCM) registration in the "GCMInfo" save file and registers again when
/// there is none or the app's version code has changed since.
/// </summary>
public static class GCMAgent
{
    public class RegistrationInfo
    {
        public string RegisterationID;
        public int VersionCode;
    }

    public static void RefreshTokenValidation()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        RegistrationInfo info = EzSaverExtension.ReadFromFile<RegistrationInfo>(null, "GCMInfo");
        int versionCode = AndroidHelper.Instance.GetVersionCode();
        if (string.IsNullOrEmpty(info.RegisterationID) || info.VersionCode != versionCode)
        {
            info.RegisterationID = AndroidHelper.Instance.RegisterGoogleMessageCloud();
            info.VersionCode = versionCode;
            EzSaverExtension.WriteToFile<RegistrationInfo>(null, info, "GCMInfo", false);
        }
    }
}
