/// <summary>
/// The server time given with the version check, for the daily award.
/// </summary>
public class DailyAwards
{
    public static long _timeStamp;
    public static bool GotFromServer;
}
