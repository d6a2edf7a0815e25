/// <summary>
/// Keeps the last knockout league table across levels.
/// </summary>
public class KnockoutLeague
{
    static KnockoutLeague instance;

    public static KnockoutLeague Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new KnockoutLeague();
            }
            return instance;
        }
    }

    public LeagueTable leagueTable;
}

/// <summary>
/// The server's league table (Leagues/getknockoutleague): seconds remaining, the league, and the
/// 15 matches of the bracket, index 0 the final.
/// </summary>
public class LeagueTable
{
    public int remaining;
    public LeagueInfo League;
    public Knockout[] Knockout;

    public class LeagueInfo
    {
        public string id;
    }
}

/// <summary>
/// One bracket match; a record is empty until that side has raced. A user is null until drawn.
/// </summary>
public class Knockout
{
    public string home_record;
    public string away_record;
    public string home_team_id;
    public string away_team_id;
    public User HomeUser;
    public User AwayUser;

    /// <summary>
    /// state "3" is a bot; type "0" is passed to the card as its bot flag.
    /// </summary>
    public class User
    {
        public string username;
        public string nickname;
        public string avatar;
        public string carmodel;
        public string state;
        public string type;
    }
}
