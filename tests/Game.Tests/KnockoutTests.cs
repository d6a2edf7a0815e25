/*
 * Tests the knockout league flow end to end: choosing a league against the player's cash, signing
 * up and counting down, filling the fifteen-card bracket from a stubbed league table, sending the
 * race record, polling on the wait level until both records decide win, lose or league win, and
 * the xp level arithmetic. Helpers build every scene object a screen reads, and canned server
 * replies are registered before the screen that asks for them is built. The table is a JSON list
 * of 15 match slots indexed like the cards, so a match placed at index i is what card i shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

public class KnockoutTests : GameTest
{
    /// <summary>
    /// Both the bracket screen and the wait level read the table from this route, so each test
    /// registers its reply here before building either screen.
    /// </summary>
    const string LeagueRoute = "Leagues/getknockoutleague";

    static UILabel Label(string name = "Label")
    {
        return new GameObject(name).AddComponent<UILabel>();
    }

    /// <summary>
    /// Leaves the total at exactly cash whatever it was: from a start t, adding cash + 1 gives t +
    /// cash + 1, and withdrawing total - cash takes t + 1 back off. The extra 1 keeps that
    /// withdrawal above zero even when t is 0.
    /// </summary>
    static void SetCash(float cash)
    {
        ScoreManager.Instance.IncUserClassicCash(cash + 1);
        ScoreManager.Instance.ClassicCashWithdrawing(ScoreManager.Instance.userTotalClassicCash - cash);
    }

    static string Me
    {
        get { return GameManager.Instance.UserName; }
    }

    /// <summary>
    /// A null name gives an empty JSON array rather than a user object, which is how an undrawn
    /// side of a slot is sent; the car model is the name plus "-car", which the bracket test reads
    /// back.
    /// </summary>
    static string User(string name)
    {
        if (name == null)
            return "[]";
        return "{\"username\":\"" + name + "\",\"nickname\":\"" + name + "\",\"avatar\":\"1\",\"carmodel\":\"" + name + "-car\",\"state\":\"1\",\"type\":\"1\"}";
    }

    /// <summary>
    /// Records default to the empty string, which the wait level tests use to mean the race has not
    /// been run yet.
    /// </summary>
    static string Match(string home, string away, string homeRecord = "", string awayRecord = "")
    {
        return "{\"home_record\":\"" + homeRecord + "\",\"away_record\":\"" + awayRecord + "\",\"home_team_id\":\"\",\"away_team_id\":\"\",\"HomeUser\":" + User(home) + ",\"AwayUser\":" + User(away) + "}";
    }

    // The league table as the server sends it: the first round (7-14) drawn, the given matches
    // in their places, the rest empty.
    static string Table(int remaining, Dictionary<int, string> matches)
    {
        // For Table(124, {9: m}) slots 0-6 are empty, slots 7, 8 and 10-14 hold "h7" v "a7" and so
        // on, and slot 9 holds m.
        IEnumerable<string> knockout = Enumerable.Range(0, 15).Select(i =>
            matches.ContainsKey(i) ? matches[i] : i >= 7 ? Match("h" + i, "a" + i) : Match(null, null));
        return "{\"remaining\":" + remaining + ",\"League\":{\"id\":\"2\"},\"Knockout\":[" + string.Join(",", knockout) + "]}";
    }

    /// <summary>
    /// Two textures, so an avatar value of "1" can be checked to pick Avatars[1].
    /// </summary>
    static AvatarDB Avatars()
    {
        AvatarDB avatars = new GameObject("AvatarDB").AddComponent<AvatarDB>();
        avatars.Avatars = new[] { new Texture2D(), new Texture2D() };
        return avatars;
    }

    /// <summary>
    /// Fills every field the card logic reads; the left win marker starts with its sprite and
    /// PassAnim disabled so a test can see the card switch them on.
    /// </summary>
    static KnockoutCardLogic Card(int index)
    {
        KnockoutCardLogic card = new GameObject("Card" + index).AddComponent<KnockoutCardLogic>();
        card.CardIndex = index;
        card.LeftUserIcon = new GameObject("Icon").AddComponent<UITexture>();
        card.LeftUserName = Label();
        card.RightUserName = Label();
        card.LeftUserCar = Label();
        card.RightUserRecord = Label();
        card.LeftUserWin = new GameObject("Win");
        card.LeftUserWin.AddComponent<UISprite>().enabled = false;
        card.LeftUserWin.AddComponent<PassAnim>().enabled = false;
        card.RightUserWin = new GameObject("Win");
        card.SelectSprite = new GameObject("Select").AddComponent<UISprite>();
        card.LeftButton = new GameObject("Add");
        card.RightButton = new GameObject("Add");
        return card;
    }

    static KnockoutCardLogic[] Bracket()
    {
        Countdown();
        Avatars();
        // Cards are built for indexes 0-14 so that card i matches table slot i.
        KnockoutCardLogic[] cards = Enumerable.Range(0, 15).Select(Card).ToArray();
        new GameObject("KnockoutTree").AddComponent<KnockoutTreeMenu>();
        return cards;
    }

    /// <summary>
    /// The screen stays inactive while its fields are set and is activated last, since Unity runs
    /// the components' start-up only on activation and they must find the fields already filled.
    /// </summary>
    static KnockoutWaitForNextRunMenu WaitLevel()
    {
        Countdown();
        Avatars();
        XpAndLevel(new GameObject("Xp"));
        GameObject bar = new GameObject("XpBar");
        bar.AddComponent<AudioSource>();
        bar.AddComponent<KnockoutXpProgress>().xpProgress = bar.AddComponent<UIProgressBar>();
        GameObject screen = new GameObject("KnockoutWaitForNextRun");
        screen.SetActive(false);
        KnockoutWaitForNextRunMenu menu = screen.AddComponent<KnockoutWaitForNextRunMenu>();
        menu.knockoutCard = Card(0);
        menu.AvatarsObject = new GameObject("Avatars");
        menu.winUI = new GameObject("Win");
        menu.loseUI = new GameObject("Lose");
        menu.winLeageUI = new GameObject("WinLeague");
        screen.SetActive(true);
        return menu;
    }

    static CountdownAnimation Countdown()
    {
        GameObject countdown = new GameObject("Countdown");
        countdown.AddComponent<UILabel>();
        return countdown.AddComponent<CountdownAnimation>();
    }

    static KnockoutXpAndLevel XpAndLevel(GameObject on)
    {
        KnockoutXpAndLevel xp = on.AddComponent<KnockoutXpAndLevel>();
        xp.CashLabel = Label();
        xp.xpLable = Label();
        xp.levelLabel = Label();
        return xp;
    }

    [Fact]
    public void A_league_is_taken_only_when_the_cash_covers_its_price()
    {
        // With 2000 the league 3 button must open the not-enough-money popup (alpha 1) and load
        // nothing, while league 2 goes ahead.
        SetCash(2000);
        GameObject root = new GameObject("KnockoutLeagueSelector");
        KnockoutLeagueSelectorMenu menu = root.AddComponent<KnockoutLeagueSelectorMenu>();
        GameObject popup = new GameObject("NotEnoughMoney");
        popup.AddComponent<UIPanel>();
        popup.AddComponent<NotEnoughMoneyPopup>();
        popup.transform.parent = root.transform;

        menu.LeagueType3Button();
        Frames(2);
        Assert.Equal(1f, popup.GetComponent<UIPanel>().alpha);
        Assert.NotEqual("KnockoutLeagueCountdown", Application.loadedLevelName);

        menu.LeagueType2Button();
        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutLeagueCountdown"));
        Assert.Equal("2", GameManager.Instance.KnockoutLeagueType);
        // The reward label shows the league 2 prize with a thousands separator.
        Assert.Equal("32,000", Label().gameObject.AddComponent<KnockoutRewardMoneyLabel>().GetComponent<UILabel>().text);
    }

    [Fact]
    public void Signing_up_takes_the_fee_counts_down_and_loads_the_bracket()
    {
        // 6000 less the league 3 fee leaves the 1000 the cash label must show, so the fee is 5000.
        SetCash(6000);
        GameManager.Instance.KnockoutLeagueType = "3";
        GameServer.Reply("Highwayracerusers/makereadyuserknockout", "{\"response\":\"2\"}");
        GameServer.Reply("Highwayracerusers/onlineUserKnockout", "{\"data\":\"1234\"}");
        Countdown();
        GameObject screen = new GameObject("KnockoutLeagueCountdown");
        screen.SetActive(false);
        KnockoutXpAndLevel xp = XpAndLevel(screen);
        screen.AddComponent<KnockoutLeagueCountdownMenu>();
        UILabel count = Label("Online");
        count.transform.parent = screen.transform;
        GetOnlineKnockoutUsers online = count.gameObject.AddComponent<GetOnlineKnockoutUsers>();
        online.Title = Label("Title");
        screen.SetActive(true);

        Assert.True(RunUntil(() => ScoreManager.Instance.userTotalClassicCash == 1000));
        Assert.Equal("1,000", xp.CashLabel.text);
        Assert.True(online.Title.enabled);
        // The online count "1234" from the server is shown as "1,234".
        Assert.Equal("1,234", count.text);
        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutTree"));
    }

    [Fact]
    public void The_bracket_fills_the_cards_marks_the_players_match_and_counts_down_to_the_race()
    {
        GameManager.Instance.KnockoutLeagueType = "1";
        // Slot 9 puts the player against Ali, so card 9 alone must turn green; slot 10 has records
        // 900 for home and 800 for away, so only the left win marker must show.
        GameServer.Reply(LeagueRoute, Table(124, new Dictionary<int, string> { { 9, Match("Ali", Me) }, { 10, Match("h10", "a10", "900", "800") } }));
        KnockoutCardLogic[] cards = Bracket();

        Assert.True(RunUntil(() => cards[9].SelectSprite.color.Equals(Color.green)));
        Assert.Equal("Ali", cards[9].LeftUserName.text);
        Assert.Equal("Ali-car", cards[9].LeftUserCar.text);
        Assert.Same(UnityEngine.Object.FindObjectOfType<AvatarDB>().Avatars[1], cards[9].LeftUserIcon.mainTexture);
        Assert.Equal("800", cards[10].RightUserRecord.text);
        Assert.False(cards[10].RightUserWin.activeSelf);
        Transform passed = cards[10].LeftUserWin.transform;
        Assert.True(RunUntil(() => passed.localScale.x == 1 && passed.GetComponent<UISprite>().enabled));
        Assert.NotEqual("TestLevel", Application.loadedLevelName);
        // Slot 3 is undrawn, so its card shows an empty name.
        Assert.Equal("", cards[3].LeftUserName.text);
        Assert.Equal(1, cards.Count(c => c.SelectSprite.color.Equals(Color.green)));

        // Once the countdown ends the race level loads with location 2 and one-way traffic.
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel"));
        Assert.Equal(2, GameManager.Instance.locationIndex);
        Assert.False(GameManager.Instance.IsTowWayGame);
    }

    [Fact]
    public void A_bracket_without_the_player_marks_no_card_until_a_later_table_has_the_player()
    {
        int replies = 0;
        // In the first table slot 3 has only a home side; the reply counter serves it once and the
        // table with the player afterwards, so a card may turn green only after a later poll.
        string halfDrawn = Table(300, new Dictionary<int, string> { { 3, Match("h7", null) } });
        string withMe = Table(300, new Dictionary<int, string> { { 3, Match("h7", Me) } });
        GameServer.Reply(LeagueRoute, body => replies++ == 0 ? halfDrawn : withMe);
        KnockoutCardLogic[] cards = Bracket();

        Assert.True(RunUntil(() => cards[3].SelectSprite.color.Equals(Color.green)));
        Assert.Equal(1, cards.Count(c => c.SelectSprite.color.Equals(Color.green)));
    }

    [Fact]
    public void The_race_end_sends_the_record_then_the_wait_level_polls_until_the_match_is_won()
    {
        const string Key = "0123456789abcdef";
        // Removing the stored key makes the client fetch it through getKey, whose reply fixes the
        // key used to seal the record.
        HashData.Instance.removeKey();
        GameServer.Reply("Highwayracerusers/getKey", "{\"key\":\"" + Key + "\"}");
        GameManager.Instance.gameMode = GameMode.KnockOut;
        ScoreManager.Instance.currentClassicStat.TotalScore = 1234;
        // Pausing and then cancelling the save-me screen is what ends the knockout race here.
        GameManager.Instance.Pause();
        new GameObject("SaveMeUI").AddComponent<SaveMeMenu>().CancelSave();

        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutWaitForNextRun" && Sent("Leagues/submitrecord") == 1));
        // The submitted body is a JSON object with "enc" (base64 cipher text) and "iv"; it is
        // opened with AES-CBC, the key and the iv each taken as UTF-8 bytes, and must read
        // username=<player>&record=1234.
        Dictionary<string, string> sealedBody = JsonConvert.DeserializeObject<Dictionary<string, string>>(GameServer.Requests.Last(r => r.Route == "Leagues/submitrecord").Body);
        Aes aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(Key);
        Assert.Equal("username=" + Me + "&record=1234", Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(sealedBody["enc"]), Encoding.UTF8.GetBytes(sealedBody["iv"]))));

        float xp = ScoreManager.Instance.userTotalKnockoutXp;
        int polls = 0;
        // The first two polls get an empty away record and later ones "900", so the win can show
        // only after at least three polls.
        GameServer.Reply(LeagueRoute, body => Table(22, new Dictionary<int, string> { { 9, Match(Me, "Ali", "1234", polls++ < 2 ? "" : "900") } }));
        KnockoutWaitForNextRunMenu menu = WaitLevel();

        Assert.True(RunUntil(() => menu.winUI.activeSelf));
        Assert.True(polls > 2);
        Assert.False(menu.AvatarsObject.activeSelf);
        Assert.Equal("900", menu.knockoutCard.RightUserRecord.text);
        Assert.Equal(xp + 50, ScoreManager.Instance.userTotalKnockoutXp);
        float level = KnockoutLevelCalculator.GetCurrentLevel(xp + 50);
        // The bar must fill to the xp within the level over that level's size, both taken from the
        // new total.
        float filled = KnockoutLevelCalculator.GetCurrentXp(xp + 50) / KnockoutLevelCalculator.GetMaxXpOfLevel(level);
        UIProgressBar bar = UnityEngine.Object.FindObjectOfType<KnockoutXpProgress>().xpProgress;
        Assert.True(RunUntil(() => bar.value == filled));
        // The level label uses the "#,0" format.
        Assert.Equal(level.ToString("#,0"), UnityEngine.Object.FindObjectOfType<KnockoutXpAndLevel>().levelLabel.text);

        menu.GotoKnockoutTree();
        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutTree"));
    }

    [Fact]
    public void A_failed_poll_is_followed_by_another_until_the_result_comes()
    {
        // Every poll gets an away record of "", so the result is never decided by this reply.
        GameServer.Reply(LeagueRoute, Table(25, new Dictionary<int, string> { { 9, Match(Me, "Ali", "1234", "") } }));
        KnockoutWaitForNextRunMenu menu = WaitLevel();
        Assert.True(RunUntil(() => Sent(LeagueRoute) == 1));
        Frames(10);
        // With no reply registered the next polls fail; the screen must still send two more, and
        // the win shows once a decided table is served again.
        GameServer.Clear();

        Assert.True(RunUntil(() => Sent(LeagueRoute) == 3, 1200));
        GameServer.Reply(LeagueRoute, Table(25, new Dictionary<int, string> { { 9, Match(Me, "Ali", "1234", "900") } }));
        Assert.True(RunUntil(() => menu.winUI.activeSelf));
    }

    /// <summary>
    /// Rows: home 500 beats 400 in a first round slot (9) for 50 xp; the same in slot 4 gives 100
    /// xp; as away the player loses to a higher home record; equal records are a loss; as away in
    /// slot 0 with 500 over 400 the league is won for 200 xp and 16000 cash in league 1.
    /// </summary>
    [Theory]
    [InlineData(9, true, "500", "400", "Win", 50, 0)]
    [InlineData(4, true, "500", "400", "Win", 100, 0)]
    [InlineData(9, false, "500", "400", "Lose", 0, 0)]
    [InlineData(9, true, "500", "500", "Lose", 0, 0)]
    [InlineData(0, false, "400", "500", "WinLeague", 200, 16000)]
    public void The_two_records_decide_win_lose_or_league_win_and_its_prize(int index, bool home, string homeRecord, string awayRecord, string shown, float xpGained, float cashGained)
    {
        GameManager.Instance.KnockoutLeagueType = "1";
        float xp = ScoreManager.Instance.userTotalKnockoutXp;
        float cash = ScoreManager.Instance.userTotalClassicCash;
        GameServer.Reply(LeagueRoute, Table(100, new Dictionary<int, string> { { index, Match(home ? Me : "Ali", home ? "Ali" : Me, homeRecord, awayRecord) } }));
        KnockoutWaitForNextRunMenu menu = WaitLevel();

        GameObject[] results = { menu.winUI, menu.loseUI, menu.winLeageUI };
        Assert.True(RunUntil(() => results.Any(ui => ui.activeSelf)));
        // The wait of a few frames checks that no second result panel comes up after the first.
        Frames(5);
        Assert.Equal(new[] { shown }, results.Where(ui => ui.activeSelf).Select(ui => ui.name));
        Assert.Equal(xp + xpGained, ScoreManager.Instance.userTotalKnockoutXp);
        Assert.Equal(cash + cashGained, ScoreManager.Instance.userTotalClassicCash);
    }

    [Fact]
    public void The_wait_level_shows_nothing_when_the_player_is_not_in_the_table()
    {
        GameServer.Reply(LeagueRoute, Table(100, new Dictionary<int, string>()));
        KnockoutWaitForNextRunMenu menu = WaitLevel();

        Assert.True(RunUntil(() => Sent(LeagueRoute) == 1));
        // With the player in no slot, sixty frames must pass without an exception in the log and
        // without any result panel.
        Frames(60);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
        Assert.False(menu.winUI.activeSelf || menu.loseUI.activeSelf || menu.winLeageUI.activeSelf);
    }

    /// <summary>
    /// Level n spans 100n xp: totals 0-99 are level 1 (size 100), 100-299 level 2 (size 200), and
    /// 350 is 50 into level 3, whose size is 300.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 0, 100)]
    [InlineData(99, 1, 99, 100)]
    [InlineData(100, 2, 0, 200)]
    [InlineData(350, 3, 50, 300)]
    public void Knockout_xp_fills_levels_of_100_more_xp_each(float totalXp, float level, float xpInLevel, float levelXp)
    {
        Assert.Equal(level, KnockoutLevelCalculator.GetCurrentLevel(totalXp));
        Assert.Equal(xpInLevel, KnockoutLevelCalculator.GetCurrentXp(totalXp));
        Assert.Equal(levelXp, KnockoutLevelCalculator.GetMaxXpOfLevel(level));
    }
}
