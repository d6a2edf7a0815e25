// Stand-in for the GameThrive push-notification plugin: calls are recorded in StandIn.Records.Push; no notification arrives.
using System.Collections.Generic;

public static class GameThrive
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationDelegate)
    {
        StandIn.Records.Push.Add("Init " + appId + " " + googleProjectNumber);
    }
}
