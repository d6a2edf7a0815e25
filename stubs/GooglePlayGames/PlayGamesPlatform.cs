// Stand-in for Google Play Games' PlayGamesPlatform: sign-in fails unless StandIn.GooglePlay allows it; achievement reports are recorded there.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            StandIn.GooglePlay.SignedIn = StandIn.GooglePlay.SignInSucceeds;
            callback(StandIn.GooglePlay.SignedIn);
        }

        public bool IsAuthenticated()
        {
            return StandIn.GooglePlay.SignedIn;
        }

        public void SignOut()
        {
            StandIn.GooglePlay.SignedIn = false;
        }

        // Reaches Google Play (and is recorded as "id progress") only when signed in.
        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            bool ok = StandIn.GooglePlay.SignedIn;
            if (ok)
            {
                StandIn.GooglePlay.Achievements.Add(achievementId + " " + progress);
            }
            callback(ok);
        }
    }
}
