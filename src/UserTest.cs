/*
 * At start, writes a GCM registration record with a fixed ID and version code 85 to the GCMInfo
 * file.
 */
using UnityEngine;
using SimpleJSON;

public class UserTest : MonoBehaviour
{

    public UserTest()
    {

    }
    private void Start()
    {
        GCMAgent.RegistrationInfo info = new GCMAgent.RegistrationInfo();
        info.RegisterationID = "DARI_VARI";
        info.VersionCode = 85;
        EzSaverExtension.WriteToFile<GCMAgent.RegistrationInfo>(null, info, "GCMInfo", false);
    }
}
