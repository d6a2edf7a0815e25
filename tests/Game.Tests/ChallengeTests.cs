/*
 * Drives the challenge feature end to end against a scripted game server: creating a match with
 * friends, the match list with its accept, reject, claim, submit, rematch and close actions, the
 * end-of-race screen that submits the record, and the live ranking during a challenge race. Each
 * test first queues server replies per route, then builds the scene objects by hand with the
 * static helpers, wiring every UI field the component reads before it starts. It then drives the
 * component through its public handlers. RunUntil and Frames advance the engine until asynchronous
 * requests finish. Assertions read back labels, active roots, the cash balance and how many
 * requests each route received.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from the server key reply queued in the constructor, so encrypted request
/// bodies can be read back with that key.
/// </summary>
public class ChallengeTests : GameTest
{
    /// <summary>
    /// Routes are matched exactly as the game sends them, including their mixed capitalisation, so
    /// a reply queued under a differently cased route would never be served.
    /// </summary>
    const string FriendsRoute = "friends/getFriends";
    const string CreateRoute = "matches/create";
    const string MatchesRoute = "matches/getMatches";
    const string AcceptRoute = "participants/acceptMatch";
    const string ClaimRoute = "matches/claimAward";
    const string SubmitRoute = "Matchrecords/submitrecord";
    const string MatchByIdRoute = "matches/getMatchById";

    /// <summary>
    /// Any request that fetches the encryption key receives this fixed key; the nickname test
    /// decrypts submitted bodies with the same bytes.
    /// </summary>
    public ChallengeTests()
    {
        GameServer.Reply("Highwayracerusers/getKey", "{\"key\":\"0123456789abcdef\"}");
    }

    /// <summary>
    /// Creates a fresh GameObject per widget so each component can be found or deactivated on its
    /// own; an optional parent puts it under another object's transform.
    /// </summary>
    static T Widget<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Withdrawing the whole current balance before adding makes the balance exactly equal to
    /// value, whatever earlier tests left behind; for example Cash(500) then reads 500 even if 5000
    /// was there before.
    /// </summary>
    static void Cash(float value)
    {
        ScoreManager.Instance.ClassicCashWithdrawing(ScoreManager.Instance.userTotalClassicCash);
        ScoreManager.Instance.IncUserClassicCash(value);
    }

    /// <summary>
    /// Sets the signed-in player's id, which the menus compare against creator ids and participant
    /// user_ids; passing -1 makes the creation menu fetch the id from the server first.
    /// </summary>
    static void Me(long id)
    {
        UserManager.Instance.userProfile.UserID = id;
        UserManager.Instance.userProfile.NickName = "Sara";
        UserManager.Instance.userProfile.Avatar = "1";
    }

    /// <summary>
    /// Three empty texture slots are enough for the avatar keys used here, which are only ever "1"
    /// and "2".
    /// </summary>
    static AvatarDB Avatars()
    {
        AvatarDB db = Widget<AvatarDB>("AvatarDB");
        db.Avatars = new Texture2D[3];
        return db;
    }

    /// <summary>
    /// Both localize targets are children, so tests can read which message key the popup was given.
    /// </summary>
    static InformivePopUp Informive()
    {
        InformivePopUp popup = Widget<InformivePopUp>("InformivePopUp");
        popup.LocalizeProperty = Widget<UILocalize>("Info", popup.gameObject);
        popup.ButtonLocalize = Widget<UILocalize>("Button", popup.gameObject);
        return popup;
    }

    /// <summary>
    /// The UIPanel is added first on the same object, because the tests read that panel's alpha to
    /// tell whether the popup is showing.
    /// </summary>
    static NotEnoughMoneyPopup MoneyPopup()
    {
        return Widget<UIPanel>("NotEnoughMoney").gameObject.AddComponent<NotEnoughMoneyPopup>();
    }

    /// <summary>
    /// Each option uses the same text for its localization key and its value, so the value a
    /// component reads after toggling is the literal listed here.
    /// </summary>
    static ToggleableString Toggle(ToggleableString.Type type, GameObject parent, params string[] values)
    {
        ToggleableString toggle = Widget<ToggleableString>(type.ToString(), parent);
        toggle.type = type;
        toggle.Label = toggle.gameObject.AddComponent<UILabel>();
        // Options are in toggle order: the first value is the current one, and one OnButton call
        // moves to the second, as the creation test does with "1000" to "2000".
        toggle.Options = Array.ConvertAll(values, v => new ToggleableString.KeyValueString { LocalizationKey = v, Value = v });
        return toggle;
    }

    // The options of a challenge, as the creation screen and each card show them.
    static void Options(GameObject parent)
    {
        // With a null parent the toggles sit at the scene root, where the creation menu finds
        // them; the list scene puts a copy under each card prefab instead.
        Toggle(ToggleableString.Type.EntranceFee, parent, "1000", "2000");
        Toggle(ToggleableString.Type.DayNight, parent, "Day", "Night");
        Toggle(ToggleableString.Type.Location, parent, "Desert", "City");
        Toggle(ToggleableString.Type.MatchDuration, parent, "60", "120");
        Toggle(ToggleableString.Type.RecordDuration, parent, "3600", "86400");
        Toggle(ToggleableString.Type.TrafficDensity, parent, "1", "2");
        Toggle(ToggleableString.Type.TwoWay, parent, "false", "true");
        Toggle(ToggleableString.Type.Open, parent, "false", "true");
    }

    /// <summary>
    /// Returns the first toggle of that type in the whole scene, so it is only unambiguous where a
    /// single set of options exists, as in the creation scene.
    /// </summary>
    static ToggleableString Option(ToggleableString.Type type)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<ToggleableString>(), t => t.type == type);
    }

    /// <summary>
    /// State 1 marks a friend who can be chosen; friends sent with state 0 get no row, as the tests
    /// show when 11 and 12 are sent but only one row appears.
    /// </summary>
    static string Friend(long id, int state)
    {
        return "{\"id\":" + id + ",\"state\":" + state + ",\"avatar\":\"2\",\"nickname\":\"F" + id + "\"}";
    }

    // NewChallengeMenu's level: the menu, its option toggles and a friend row prefab.
    static NewChallengeMenu NewChallengeScene()
    {
        // The row prefab holds the texture, label and selection mark that the menu fills in for
        // each chosen friend; its Mark child is what the tests check for selection.
        GameObject row = Engine.Prefab("FriendChoice");
        FriendChoiceUnit unit = row.AddComponent<FriendChoiceUnit>();
        unit.Avatar = row.AddComponent<UITexture>();
        unit.NameLabel = row.AddComponent<UILabel>();
        unit.SelectedMark = Child(row, "Mark");

        NewChallengeMenu menu = Widget<NewChallengeMenu>("NewChallengeMenu");
        menu.FriendsGrid = Widget<UIGrid>("Friends");
        menu.FriendUIPrefab = row;
        menu.ParticipantsLabel = Widget<UILabel>("Participants");
        menu.PrizeLabel = Widget<UILabel>("Prize");
        menu.MoneyLabel = Widget<UILabel>("Money");
        menu.avatarDB = Avatars();
        menu.SelectedAvatarsTextures = new[] { Widget<UITexture>("A0"), Widget<UITexture>("A1"), Widget<UITexture>("A2"), Widget<UITexture>("A3") };
        menu.StartButton = Widget<UIButton>("Start");
        menu.ChooseFriendAlert = new GameObject("ChooseFriendAlert");
        menu.informivePopUp = Informive();
        menu.notEnoughMoneyPopUp = MoneyPopup();
        // Options are created after the menu so they exist before the menu's first frame reads
        // them.
        Options(null);
        return menu;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// accepted 1 means the player has joined and 0 that the player is still invited; a null record
    /// is sent as a JSON null, meaning no score yet.
    /// </summary>
    static string Player(long id, int accepted, int? record)
    {
        return "{\"user_id\":" + id + ",\"accepted\":" + accepted + ",\"avatar\":1,\"nickname\":\"P" + id + "\",\"highestrecord\":" + (record == null ? "null" : record.ToString()) + "}";
    }

    // A match as the server sends it: fee 1000, seconds left to record, a creator and the players.
    static string Match(long id, float seconds, long creator, params string[] players)
    {
        // The seconds value is written as the record duration, so 3600 leaves the match running
        // and 5 gives a match whose time has already run out by the time the list is built.
        return "{\"id\":" + id + ",\"location\":\"Desert\",\"matchduration\":60,\"daytime\":\"Day\",\"trafficdensity\":1,\"istwoway\":true,\"recordduration\":" + seconds
            + ",\"entrancefee\":1000,\"open\":false,\"state\":1,\"rematch\":0,\"useridcreator\":" + creator + ",\"Participants\":[" + string.Join(",", players) + "]}";
    }

    // A participant row, as the list, the race and the end screen show it.
    static GameObject FriendViewPrefab()
    {
        // The Top, Score and Border children let tests check which row is marked as leader and
        // what score it shows.
        GameObject row = Engine.Prefab("FriendView");
        FriendViewScripts view = row.AddComponent<FriendViewScripts>();
        view.Avatar = row.AddComponent<UITexture>();
        view.NameLabel = Widget<UILabel>("Name", row);
        view.ScoreLabel = Widget<UILabel>("Score", row);
        view.ScoreRootObject = Child(row, "ScoreRoot");
        view.TopObject = Child(row, "Top");
        view.Border = Child(row, "Border");
        return row;
    }

    // ChallengeLevel: the list with its card prefab; the matches come from the server.
    static ChallengeMenu ListScene(params string[] matches)
    {
        // The reply is queued before the menu exists, so the menu's first fetch of the list
        // already receives these matches.
        GameServer.Reply(MatchesRoute, "[" + string.Join(",", matches) + "]");
        GameObject prefab = Engine.Prefab("ChallengeCard");
        ChallengeCard card = prefab.AddComponent<ChallengeCard>();
        card.AcceptedRoot = Child(prefab, "Accepted");
        card.WaitRoot = Child(prefab, "Wait");
        card.TimeOverObject = Child(prefab, "TimeOver");
        card.ClaimRoot = Child(prefab, "Claim");
        card.RejectedRoot = Child(prefab, "Rejected");
        card.NotSubmittedUI = Child(prefab, "NotSubmitted");
        card.RematchObject = Child(prefab, "Rematch");
        card.MinesObj = Child(prefab, "Close");
        card.RejectButton = Child(prefab, "Reject");
        card.FriendsGrid = Widget<UIGrid>("Friends", prefab);
        card.TimeLabel = Widget<UILabel>("Time", prefab);
        card.AwardLabel = Widget<UILabel>("Award", prefab);
        card.StartMatchLabel = Widget<UILabel>("StartMatch", prefab);
        // Options under the prefab are copied into every card, and each card reads the match
        // settings through them.
        Options(prefab);

        ChallengeMenu menu = Widget<ChallengeMenu>("ChallengeMenu");
        menu.CardsGrid = Widget<UIGrid>("Cards");
        menu.CardPrefab = prefab;
        menu.FriendPrefab = FriendViewPrefab();
        menu.avatarDB = Avatars();
        menu.notEnoughMoneyPopUp = MoneyPopup();
        menu.informivePopUp = Informive();
        // Building waits until one card exists per match sent; two extra frames let the cards fill
        // their labels and participant rows.
        Assert.True(RunUntil(() => Cards(menu).Length == matches.Length));
        Frames(2);
        return menu;
    }

    /// <summary>
    /// Only cards under the grid are counted, so the prefab itself, which sits outside the grid, is
    /// never included.
    /// </summary>
    static ChallengeCard[] Cards(ChallengeMenu menu)
    {
        return menu.CardsGrid.GetComponentsInChildren<ChallengeCard>();
    }

    // After a refresh the list is built again.
    static ChallengeCard Refreshed(ChallengeMenu menu, int count)
    {
        // count is the total number of list fetches so far, the first load included, so
        // Refreshed(menu, 2) waits for the first refresh after an action; thirty frames then let
        // the old cards go and the new ones be built.
        Assert.True(RunUntil(() => Sent(MatchesRoute) == count));
        Frames(30);
        return Cards(menu)[0];
    }

    // The race level's end screen under MenuManager, as the level holds it beside the in-race UI.
    static ChallengeEndUI EndScene(long matchId, string submitReply)
    {
        // The player is user 7 against creator 8, whose record 700 beats the player's stored 500
        // until the race score is set.
        Me(7);
        GameManager.Instance.gameMode = GameMode.FriendPlay;
        GameManager.Instance.ChallengeId = matchId;
        GameServer.Reply(MatchByIdRoute, Match(matchId, 3600, 8, Player(8, 1, 700), Player(7, 1, 500)));
        GameServer.Reply(SubmitRoute, submitReply);
        new GameObject("MenuManager").AddComponent<MenuManager>().defaultMenu = "InGameUI";
        Widget<UIRoot>("InGameUI");
        GameObject root = new GameObject("ChallengeEndUI");
        // The root stays inactive while its fields are wired, because Unity defers Awake and
        // OnEnable of components on an inactive object until it is activated, so the end screen
        // starts only with every reference set.
        root.SetActive(false);
        root.AddComponent<UIRoot>();
        ChallengeEndUI end = root.AddComponent<ChallengeEndUI>();
        end.PaperFall = Engine.Prefab("PaperFall");
        end.ToServerStateRoot = Child(root, "ToServer");
        end.FailedStateRoot = Child(root, "Failed");
        end.ButtonsRoot = Child(root, "Buttons");
        end.MatchRootObj = Child(root, "Match");
        end.EndedObj = Child(root, "Ended");
        end.RecordLabel = Widget<UILabel>("Record", root);
        end.timeLabel = Widget<UILabel>("Time", root);
        end.LerpAudio = Widget<AudioSource>("Lerp", root);
        end.FireWorkAudio = Widget<AudioSource>("FireWork", root);
        end.FriendsGrid = Widget<UIExtensions.Grid>("Friends", root);
        end.FriendPrefab = FriendViewPrefab();
        end.avatarDb = Avatars();
        end.RematchButton = Widget<UIButton>("Rematch", root);
        end.GarageUIButton = Widget<UIButton>("Garage", root);
        end.informivePopUp = Informive();
        root.SetActive(true);
        Frames(1);
        // The race score is set after the first frame, so the 900 the tests expect is what the end
        // screen reads when the game ends, not anything at start-up.
        ScoreManager.Instance.currentClassicStat.TotalScore = 900;
        return end;
    }

    // The race level as a challenge race holds it: the classic race, the rivals' rows on its UI.
    static RaceScene ChallengeRace(string match, GameMode mode = GameMode.FriendPlay)
    {
        Me(7);
        GameManager.Instance.gameMode = mode;
        // The match comes from the same JSON the server would send, so the race UI ranks exactly
        // the participants and records listed in it.
        GameManager.Instance.currentMatch = JsonConvert.DeserializeObject<ChallengeMenu.MatchData>(match);
        GameManager.Instance.ChallengeId = GameManager.Instance.currentMatch.id;
        GameManager.Instance.TrafficDensity = 1;
        GameManager.Instance.IsTowWayGame = true;
        RaceScene race = RaceScene.Build();
        race.UI.FriendViewPrefab = FriendViewPrefab();
        race.UI.ChallengeGrid = Widget<UIExtensions.Grid>("ChallengeGrid", race.UI.gameObject);
        race.UI.CheerSource = Widget<AudioSource>("Cheer", race.UI.gameObject);
        race.UI.avatarDB = Avatars();
        // The in-game controller is added last, after the UI it fills is wired, and two frames let
        // it build the ranking rows.
        new GameObject("ChallengeInGame").AddComponent<ChallengeInGame>();
        Frames(2);
        return race;
    }

    /// <summary>
    /// Reads which user a ranking row belongs to; the tests show the rows ordered from lowest to
    /// highest, so the last child is the leader.
    /// </summary>
    static long Row(RaceScene race, int index)
    {
        return race.UI.ChallengeGrid.transform.GetChild(index).GetComponent<FriendViewScripts>().UserId;
    }

    static FriendChoiceUnit[] Rows(NewChallengeMenu menu)
    {
        return menu.FriendsGrid.GetComponentsInChildren<FriendChoiceUnit>();
    }

    [Fact]
    public void Create_fetches_the_user_id_lists_friends_and_creates_the_match_then_opens_the_garage()
    {
        // An id of -1 makes the menu ask the server for the user id, and the wait below needs that
        // id of 7 to arrive.
        Me(-1);
        Cash(5000);
        GameServer.Reply("Highwayracerusers/getUserId", "{\"userId\":7}");
        GameServer.Reply(FriendsRoute, "{\"status\":\"success\",\"data\":[" + Friend(11, 1) + "," + Friend(12, 0) + "]}");
        GameServer.Reply(CreateRoute, "{\"ok\":\"1\",\"status\":\"success\",\"data\":{\"matchId\":99}}");
        NewChallengeMenu menu = NewChallengeScene();

        // Only one row appears because friend 12 has state 0, and the start button stays disabled
        // until a friend is chosen.
        Assert.True(RunUntil(() => UserManager.Instance.userProfile.UserID == 7 && Rows(menu).Length == 1));
        Assert.False(menu.StartButton.isEnabled);
        Rows(menu)[0].OnClick();
        Assert.True(menu.StartButton.isEnabled);
        // Two of four places are taken, the player and one friend; at the default fee of 1000 the
        // test expects a prize of 1,600.
        Assert.Equal("2/4", menu.ParticipantsLabel.text);
        Assert.Equal("1,600", menu.PrizeLabel.text);
        // Toggling moves the fee from 1000 to 2000 and two-way from false to true, which the
        // asserts below read back.
        Option(ToggleableString.Type.EntranceFee).OnButton();
        Option(ToggleableString.Type.TwoWay).OnButton();

        menu.StartChallenge();
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGarage"));
        Assert.Equal(99, GameManager.Instance.ChallengeId);
        Assert.Equal(GameMode.FriendPlay, GameManager.Instance.gameMode);
        Assert.Equal("Desert", GameManager.Instance.LocationName);
        Assert.Equal(60, GameManager.Instance.GameTime);
        Assert.True(GameManager.Instance.IsTowWayGame);
        // The 2000 fee chosen above was taken from the 5000 balance, leaving 3000.
        Assert.Equal(3000, ScoreManager.Instance.userTotalClassicCash);
        Assert.NotNull(ChallengeTimeAgent.Instance);
    }

    [Fact]
    public void Up_to_three_friends_join_the_player()
    {
        Me(7);
        GameServer.Reply(FriendsRoute, "{\"status\":\"success\",\"data\":[" + Friend(11, 1) + "," + Friend(12, 1) + "," + Friend(13, 1) + "," + Friend(14, 1) + "]}");
        NewChallengeMenu menu = NewChallengeScene();
        Assert.True(RunUntil(() => Rows(menu).Length == 4));
        FriendChoiceUnit[] rows = Rows(menu);

        // Three friends fill the four places with the player, so the fourth click is refused, its
        // mark stays off, and the FRIENDS_ERROR message shows.
        rows[0].OnClick();
        rows[1].OnClick();
        rows[2].OnClick();
        rows[3].OnClick();
        Assert.Equal("4/4", menu.ParticipantsLabel.text);
        Assert.False(rows[3].SelectedMark.activeSelf);
        Assert.True(menu.informivePopUp.gameObject.activeSelf);
        Assert.Equal("FRIENDS_ERROR", menu.informivePopUp.LocalizeProperty.key);

        // Deselecting the first friend frees a place, so the fourth can then be chosen while the
        // count stays at 4/4.
        rows[0].OnClick();
        rows[3].OnClick();
        Assert.Equal("4/4", menu.ParticipantsLabel.text);
        Assert.True(rows[3].SelectedMark.activeSelf);
        Assert.False(rows[0].SelectedMark.activeSelf);
    }

    [Fact]
    public void Create_without_the_fee_shows_the_shop_popup_and_sends_nothing()
    {
        Me(7);
        // 500 is below the default fee of 1000, so starting must stop before any create request.
        Cash(500);
        GameServer.Reply(FriendsRoute, "{\"status\":\"success\",\"data\":[" + Friend(11, 1) + "]}");
        NewChallengeMenu menu = NewChallengeScene();
        Assert.True(RunUntil(() => Rows(menu).Length == 1));
        Rows(menu)[0].OnClick();

        menu.StartChallenge();
        Frames(60);
        Assert.Equal(1, menu.notEnoughMoneyPopUp.GetComponent<UIPanel>().alpha);
        Assert.Equal(0, Sent(CreateRoute));
        Assert.Equal(500, ScoreManager.Instance.userTotalClassicCash);
        menu.notEnoughMoneyPopUp.BuyMoreButton();
        Frames(2);
        // Buying more opens the shop on its credits page, read through the static ExpectedMenu.
        Assert.Equal(ClassicShopMenu.Menus.Credits, ClassicShopMenu.ExpectedMenu);
    }

    [Fact]
    public void Without_an_accepted_friend_the_menu_offers_the_friends_screen()
    {
        Me(7);
        // The only friend has state 0, so no row is built and the menu reports NO_FRIEND instead.
        GameServer.Reply(FriendsRoute, "{\"status\":\"success\",\"data\":[" + Friend(11, 0) + "]}");
        NewChallengeMenu menu = NewChallengeScene();

        Assert.True(RunUntil(() => menu.informivePopUp.LocalizeProperty.key == "NO_FRIEND"));
        Assert.True(menu.informivePopUp.gameObject.activeSelf);
        Assert.Empty(Rows(menu));
        menu.informivePopUp.OnButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "FriendLevel"));
    }

    [Fact]
    public void The_list_shows_each_match_and_accept_pays_the_fee_while_reject_costs_nothing()
    {
        Me(7);
        Cash(5000);
        GameServer.Reply(AcceptRoute, "{\"status\":\"success\"}");
        // The first match was sent by creator 8, who already has 500, to player 7, who has not yet
        // answered; the second has only the invited player.
        ChallengeMenu menu = ListScene(Match(101, 3600, 8, Player(8, 1, 500), Player(7, 0, null)), Match(102, 3600, 8, Player(7, 0, null)));
        ChallengeCard card = Cards(menu)[0];
        Assert.True(card.WaitRoot.activeSelf);
        Assert.True(card.RejectButton.activeSelf);
        Assert.Equal("ENTRANCE_FEE 1000", card.AwardLabel.text);
        Assert.Equal("BREAK_RECORD", card.StartMatchLabel.text);
        // 3600 seconds left, with a little time already passed, reads as 59 whole minutes.
        Assert.Equal("MINUTE_CHALLENGE_END 59", card.TimeLabel.text);
        // Child 1 is the leader here: user 8 holds the only record, 500, while the player has
        // none.
        FriendViewScripts top = card.FriendsGrid.transform.GetChild(1).GetComponent<FriendViewScripts>();
        Assert.Equal(8, top.UserId);
        Assert.True(top.TopObject.activeSelf);
        Assert.Equal("500", top.ScoreLabel.text);

        card.OnAcceptButton();
        // Accepting takes the 1000 fee from 5000, leaving 4000, and makes the list reload.
        Refreshed(menu, 2);
        Assert.Equal(4000, ScoreManager.Instance.userTotalClassicCash);
        // Rejecting leaves the balance at 4000; it is sent on the accept route too, which is why
        // that route counts two requests.
        Cards(menu)[1].OnRejectButton();
        Refreshed(menu, 3);
        Assert.Equal(4000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(2, Sent(AcceptRoute));
    }

    [Fact]
    public void Accept_checks_the_fee_and_says_when_the_match_is_joined_or_full()
    {
        Me(7);
        Cash(500);
        ChallengeMenu menu = ListScene(Match(103, 3600, 8, Player(8, 1, null), Player(7, 0, null)));
        // With 500 against a fee of 1000 the money popup shows and nothing is sent.
        Cards(menu)[0].OnAcceptButton();
        Frames(30);
        Assert.Equal(1, menu.notEnoughMoneyPopUp.GetComponent<UIPanel>().alpha);
        Assert.Equal(0, Sent(AcceptRoute));

        Cash(5000);
        // Each server status maps to its own message key: this one to ALREADY_JOINED, "capacity
        // full" to CAPACITY_FULL.
        GameServer.Reply(AcceptRoute, "{\"status\":\"take aparted before\"}");
        Cards(menu)[0].OnAcceptButton();
        Assert.True(RunUntil(() => menu.informivePopUp.LocalizeProperty.key == "ALREADY_JOINED"));
        GameServer.Reply(AcceptRoute, "{\"status\":\"capacity full\"}");
        Refreshed(menu, 2).OnAcceptButton();
        Assert.True(RunUntil(() => menu.informivePopUp.LocalizeProperty.key == "CAPACITY_FULL"));
        // Neither refusal cost anything: the balance stays at 5000, so the fee is only taken on a
        // success reply.
        Assert.Equal(5000, ScoreManager.Instance.userTotalClassicCash);
    }

    [Fact]
    public void Joining_an_open_match_pays_and_goes_to_the_garage_with_the_player_added()
    {
        Me(7);
        Cash(5000);
        GameServer.Reply(AcceptRoute, "{\"status\":\"success\"}");
        // The match lists only its creator, so the player was not invited; the card has no reject
        // button and accepting joins it directly.
        ChallengeMenu menu = ListScene(Match(104, 3600, 8, Player(8, 1, 500)));
        Assert.False(Cards(menu)[0].RejectButton.activeSelf);

        Cards(menu)[0].OnAcceptButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGarage"));
        Assert.Equal(4000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(104, GameManager.Instance.ChallengeId);
        Assert.Equal(GameMode.FriendPlay, GameManager.Instance.gameMode);
        Assert.True(GameManager.Instance.IsTowWayGame);
        // Joining appends the player to the stored match after the creator, with accepted set to
        // 1.
        ChallengeMenu.PartcipandtData me = GameManager.Instance.currentMatch.Participants[1];
        Assert.Equal(7, me.user_id);
        Assert.Equal(1, me.accepted);
        Assert.NotNull(ChallengeTimeAgent.Instance);
    }

    [Fact]
    public void An_ended_match_pays_its_prize_to_the_top_record_once_the_server_agrees()
    {
        Me(7);
        Cash(0);
        GameServer.Reply(ClaimRoute, "{\"status\":\"failed\"}");
        // Five seconds of record time have run out, and the player's 900 beats the creator's 500,
        // so the player may claim the prize.
        ChallengeMenu menu = ListScene(Match(105, 5, 8, Player(8, 1, 500), Player(7, 1, 900)));
        ChallengeCard card = Cards(menu)[0];
        Assert.True(card.ClaimRoot.activeSelf);
        Assert.Equal("CHALLENGE_AWARD 1,600", card.AwardLabel.text);
        Assert.Equal("BETTER_RECORD", card.StartMatchLabel.text);

        // A failed claim keeps the claim button visible and pays nothing, so the player can try
        // again.
        card.OnClaimButton();
        Assert.True(RunUntil(() => Sent(ClaimRoute) == 1));
        Frames(30);
        Assert.True(card.ClaimRoot.activeSelf);
        GameServer.Reply(ClaimRoute, "{\"status\":\"success\"}");
        // A success reply hides the claim, pays the 1,600 prize onto a zero balance, and shows the
        // time-over state.
        card.OnClaimButton();
        Assert.True(RunUntil(() => !card.ClaimRoot.activeSelf));
        Assert.Equal(1600, ScoreManager.Instance.userTotalClassicCash);
        Assert.True(card.TimeOverObject.activeSelf);
        // After a paid claim another click sends nothing more, so the claim route stays at two
        // requests.
        card.OnClaimButton();
        Frames(30);
        Assert.Equal(2, Sent(ClaimRoute));
    }

    [Fact]
    public void A_stored_record_better_than_the_server_s_is_submitted_from_the_card_and_a_worse_one_dropped()
    {
        Me(7);
        // 900 stored for match 106 beats the server's 500 for the player; 300 stored for 107 is
        // worse than its 500.
        ChallengeRecordsRecovery.Instance.AddRecord(106, 900);
        ChallengeRecordsRecovery.Instance.AddRecord(107, 300);
        GameServer.Reply(SubmitRoute, "{\"ok\":\"1\"}");
        ChallengeMenu menu = ListScene(Match(106, 3600, 8, Player(8, 1, 1000), Player(7, 1, 500)), Match(107, 3600, 8, Player(7, 1, 500)));
        Assert.True(Cards(menu)[0].NotSubmittedUI.activeSelf);
        Assert.True(Cards(menu)[1].AcceptedRoot.activeSelf);
        // The worse record was dropped when the list was built, so nothing is left to submit for
        // 107.
        Assert.Equal(-1, ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(107));

        // Submitting sends the stored record once, clears it, and the reloaded card shows the
        // accepted state.
        Cards(menu)[0].OnSubmitButton();
        Assert.True(Refreshed(menu, 2).AcceptedRoot.activeSelf);
        Assert.Equal(1, Sent(SubmitRoute));
        Assert.Equal(-1, ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(106));
    }

    [Fact]
    public void The_creator_rematches_an_ended_match_and_closes_it()
    {
        Me(7);
        Cash(5000);
        GameServer.Reply("matches/rematch", "{\"status\":\"success\"}");
        GameServer.Reply("Participants/closeMatch", "{\"status\":\"success\"}");
        // The player is the creator, 7, and the five-second match has ended, so the card offers
        // both rematch and close.
        ChallengeMenu menu = ListScene(Match(108, 5, 7, Player(8, 1, 900), Player(7, 1, 500)));
        Assert.True(Cards(menu)[0].RematchObject.activeSelf);
        Assert.True(Cards(menu)[0].MinesObj.activeSelf);

        // The rematch costs the 1000 fee, leaving 4000; closing the match afterwards costs nothing
        // and is sent once.
        Cards(menu)[0].OnRematchButton();
        Refreshed(menu, 2).OnMinesButton();
        Refreshed(menu, 3);
        Assert.Equal(4000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(1, Sent("Participants/closeMatch"));
    }

    [Fact]
    public void When_the_challenge_time_runs_out_the_record_is_submitted_and_the_ranking_shown()
    {
        // The agent counts down from 12 in its own time; while it runs the end screen stays hidden
        // and the match is not fetched.
        ChallengeTimeAgent.CreateAgent();
        ChallengeTimeAgent.Instance.StartCounting(12);
        ChallengeEndUI end = EndScene(201, "{\"ok\":\"1\"}");
        Frames(30);
        Assert.Equal(0, Sent(MatchByIdRoute));
        Assert.False(end.gameObject.activeSelf);

        // When the count ends, the end screen opens by itself, pauses the game with timeScale 0,
        // submits the 900 score, and clears any stored copy.
        Assert.True(RunUntil(() => end.MatchRootObj.activeSelf));
        Assert.True(end.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("900", end.RecordLabel.text);
        Assert.Equal(1, Sent(SubmitRoute));
        Assert.Equal(-1, ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(201));
        Frames(60);
        // After the ranking animation, the player's 900 beats the creator's 700, so the player's
        // row is last and marked as leader, and fireworks play.
        FriendViewScripts mine = end.FriendsGrid.transform.GetChild(1).GetComponent<FriendViewScripts>();
        Assert.Equal(7, mine.UserId);
        Assert.Equal("900", mine.ScoreLabel.text);
        Assert.True(mine.TopObject.activeSelf);
        Assert.True(end.FireWorkAudio.isPlaying);
    }

    [Fact]
    public void A_refused_record_is_kept_and_retry_sends_it_again_without_fetching_the_match_again()
    {
        // An ok of "0" counts as a refused submit: the failed state shows and the 900 stays stored
        // for a later try.
        ChallengeEndUI end = EndScene(202, "{\"ok\":\"0\"}");
        end.OnGameEnd();
        Assert.True(RunUntil(() => end.FailedStateRoot.activeSelf));
        Assert.Equal(900, ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(202));

        GameServer.Reply(SubmitRoute, "{\"ok\":\"1\"}");
        // Retrying resubmits the stored record but reuses the match fetched before, so the match
        // route keeps its single request.
        end.RetryButton();
        Assert.True(RunUntil(() => end.MatchRootObj.activeSelf));
        Assert.Equal(2, Sent(SubmitRoute));
        Assert.Equal(1, Sent(MatchByIdRoute));
        Assert.Equal(-1, ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(202));
    }

    [Fact]
    public void A_crash_with_no_lives_ends_the_race_on_the_end_screen_and_a_later_end_keeps_the_first_score()
    {
        ChallengeEndUI end = EndScene(203, "{\"ok\":\"1\"}");
        SaveMeMenu saveMe = Widget<SaveMeMenu>("SaveMeUI");
        saveMe.TimeAnimation = Widget<UISprite>("Time", saveMe.gameObject);
        saveMe.LifeCountLabel = Widget<UILabel>("Lives", saveMe.gameObject);
        saveMe.LifeCountLabel.gameObject.AddComponent<UILocalize>();
        // Showing the save-me screen without lives ends the race through the end screen, which
        // pauses the game.
        saveMe.Show();
        Assert.True(RunUntil(() => end.MatchRootObj.activeSelf));
        Assert.Equal(0, Time.timeScale);
        // A second game end with a lower score changes nothing: the first 900 stays shown and no
        // second fetch or submit is sent.
        ScoreManager.Instance.currentClassicStat.TotalScore = 100;
        end.OnGameEnd();
        Frames(2);
        Assert.Equal("900", end.RecordLabel.text);
        Assert.Equal(1, Sent(MatchByIdRoute));
        Assert.Equal(1, Sent(SubmitRoute));

        // Retrying the level reloads the race level and restores timeScale to 1.
        end.RetryLevelButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void The_nickname_reaches_the_server_as_one_form_field_from_the_end_screen_and_the_record_sender()
    {
        ChallengeEndUI end = EndScene(204, "{\"ok\":\"1\"}");
        // A nickname with an ampersand must stay one form field, which only holds if the form
        // escapes it.
        UserManager.Instance.userProfile.NickName = "Tom & Jerry";
        end.OnGameEnd();
        Assert.True(RunUntil(() => Sent(SubmitRoute) == 1));
        // The record sender submits through the same end screen, so both submits are checked the
        // same way.
        ChallengeDataSender sender = new GameObject("ChallengeDataSender").AddComponent<ChallengeDataSender>();
        sender.EndUI = end;
        sender.SendData();
        Assert.True(RunUntil(() => Sent(SubmitRoute) == 2));

        foreach (GameServer.Request request in GameServer.Requests.FindAll(r => r.Route == SubmitRoute))
        {
            // Each body is JSON holding the base64 ciphertext in "enc" and its IV in "iv"; it is
            // decrypted with the key from the constructor and then read as a URL-encoded form.
            Dictionary<string, string> sealedBody = JsonConvert.DeserializeObject<Dictionary<string, string>>(request.Body);
            string form = Encoding.UTF8.GetString(SecurityHelper.Decrypt(Convert.FromBase64String(sealedBody["enc"]), Encoding.UTF8.GetBytes("0123456789abcdef"), Encoding.UTF8.GetBytes(sealedBody["iv"])));
            Assert.Equal("Tom & Jerry", System.Web.HttpUtility.ParseQueryString(form)["nickName"]);
        }
    }

    [Fact]
    public void In_the_race_passing_a_rival_s_record_cheers_and_moves_the_player_up()
    {
        // Player 9 has no record, so only two rows are shown; the player's 500 is below 1000, so
        // the player is first, the lowest row.
        RaceScene race = ChallengeRace(Match(301, 3600, 8, Player(8, 1, 1000), Player(9, 1, null), Player(7, 1, 500)));
        Assert.Equal(2, race.UI.ChallengeGrid.transform.childCount);
        Assert.Equal(7, Row(race, 0));
        Assert.False(race.UI.CheerSource.isPlaying);

        // The zigzag count raises the live score past the rival's 1000, which plays the cheer and
        // moves the player to the top.
        ScoreManager.Instance.currentClassicStat.ZicZacAmount = 12;
        Frames(2);
        Assert.True(race.UI.CheerSource.isPlaying);
        Assert.Equal(8, Row(race, 0));
        Assert.Equal(7, Row(race, 1));
    }

    [Fact]
    public void A_rival_s_record_arriving_before_the_player_has_one_is_ranked()
    {
        RaceScene race = ChallengeRace(Match(304, 3600, 8, Player(8, 1, 1000), Player(7, 1, null)));
        // A "record" notification makes the race fetch the match again, and this newer reply adds
        // player 9 with 500.
        GameServer.Reply(MatchByIdRoute, Match(304, 3600, 8, Player(8, 1, 1000), Player(9, 1, 500), Player(7, 1, null)));
        UnityEngine.Object.FindObjectOfType<NotificationListener>().OnNotificationRecieved("record");
        Assert.True(RunUntil(() => race.UI.ChallengeGrid.transform.childCount == 3));

        Frames(2);
        // With no player score yet, 9's 500 and 8's 1000 are ranked above the player and in order,
        // leader last.
        Assert.Equal(9, Row(race, 1));
        Assert.Equal(8, Row(race, 2));
    }

    [Fact]
    public void A_race_of_another_mode_after_a_challenge_shows_no_ranking()
    {
        // In knock-out mode the stored challenge match is ignored, so no ranking rows are built.
        RaceScene race = ChallengeRace(Match(303, 3600, 8, Player(8, 1, 1000), Player(7, 1, 500)), GameMode.KnockOut);
        Assert.Equal(0, race.UI.ChallengeGrid.transform.childCount);
    }

    [Fact]
    public void A_rival_s_new_record_in_the_race_is_ranked_against_the_player_found_again()
    {
        // The zigzags first put the player above the creator's 1000; the cheer is stopped so a new
        // one can be detected.
        RaceScene race = ChallengeRace(Match(302, 3600, 8, Player(8, 1, 1000), Player(7, 1, 500)));
        ScoreManager.Instance.currentClassicStat.ZicZacAmount = 12;
        Frames(2);
        race.UI.CheerSource.Stop();
        // The new rival record of 1100 arrives after the player's row already exists; the player
        // is found again and still ranked above it.
        GameServer.Reply(MatchByIdRoute, Match(302, 3600, 8, Player(8, 1, 1000), Player(9, 1, 1100), Player(7, 1, 500)));
        UnityEngine.Object.FindObjectOfType<NotificationListener>().OnNotificationRecieved("record");
        Assert.True(RunUntil(() => race.UI.ChallengeGrid.transform.childCount == 3));

        Frames(2);
        // The player stays on top and does not pass anyone new, so no cheer plays.
        Assert.False(race.UI.CheerSource.isPlaying);
        Assert.Equal(9, Row(race, 1));
        Assert.Equal(7, Row(race, 2));
    }
}
