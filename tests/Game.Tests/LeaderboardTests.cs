/*
 * Tests the leaderboard and friends screens: rows built from Highscores/get per mode and span, a
 * separator before the player's own row, scrolling to that row, answers kept per span, a late
 * answer, friend requests and going back. Helpers build the row prefabs with the named children
 * the row scripts read, and the list scene with its grid, scroll view and toggles. Server replies
 * are registered before the screen that asks for them.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LeaderboardTests : GameTest
{
    /// <summary>
    /// Creates a named child under parent and returns the component added to it; used with
    /// Transform to get a plain named child.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    static AvatarDB Avatars()
    {
        AvatarDB avatars = new GameObject("AvatarDB").AddComponent<AvatarDB>();
        avatars.Avatars = new[] { new Texture2D(), new Texture2D() };
        return avatars;
    }

    // A leaderboard row as its prefab holds it.
    static GameObject CardPrefab()
    {
        GameObject prefab = Engine.Prefab("LeaderBoardCard");
        LeaderBoardCardLogic card = prefab.AddComponent<LeaderBoardCardLogic>();
        card.Avatar = Child<UITexture>(prefab, "Avatar");
        card.Rank = Child<UILabel>(prefab, "Rank");
        card.Name = Child<UILabel>(prefab, "Name");
        card.Car = Child<UILabel>(prefab, "Car");
        card.Record = Child<UILabel>(prefab, "Record");
        // All seven item fields share one sprite, and five sprites serve the achievements.
        card.Item_1 = card.Item_2 = card.Item_3 = card.Item_4 = card.Item_5 = card.Item_6 = card.Item_7 = Child<UISprite>(prefab, "Item");
        card.Achive = Enumerable.Range(0, 5).Select(i => Child<UISprite>(prefab, "Achievement")).ToArray();
        card.AddRootButton = Child<Transform>(prefab, "Add").gameObject;
        card.BanButton = Child<Transform>(prefab, "Ban").gameObject;
        // The border starts hidden; the tests expect it shown only on the player's own row.
        Child<Transform>(prefab, "border").gameObject.SetActive(false);
        return prefab;
    }

    // The leaderboard level: the list of rows in a vertical scroll view, its mode toggles.
    static LeaderBoardListLogic Leaderboard()
    {
        Avatars();
        GameObject scrollView = new GameObject("ScrollView");
        scrollView.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
        scrollView.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        GameObject rows = new GameObject("List");
        // Kept inactive while the list fields are set, so the list script starts with them filled.
        rows.SetActive(false);
        rows.transform.parent = scrollView.transform;
        UIGrid grid = rows.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 100;
        LeaderBoardListLogic list = rows.AddComponent<LeaderBoardListLogic>();
        list.card = CardPrefab();
        list.Contcard = Engine.Prefab("Separator");
        list.OneWayToggle = new GameObject("OneWay").AddComponent<UIToggle>();
        list.TwoWayToggle = new GameObject("TwoWay").AddComponent<UIToggle>();
        list.TimeToggle = new GameObject("TimeTrial").AddComponent<UIToggle>();
        // Only the two-way toggle is wired to a mode change here.
        list.TwoWayToggle.onChange.Add(new EventDelegate(() => list.selectGameMode("TWOWAY")));
        rows.SetActive(true);
        return list;
    }

    /// <summary>
    /// Group 1 puts all span toggles in one NGUI group, so turning one on turns the others off and
    /// each change calls selectSpan with its span name.
    /// </summary>
    static UIToggle SpanToggle(LeaderBoardListLogic list, string span)
    {
        UIToggle toggle = new GameObject(span).AddComponent<UIToggle>();
        toggle.group = 1;
        toggle.onChange.Add(new EventDelegate(() => list.selectSpan(span)));
        return toggle;
    }

    // The friends level: the search results grid with its row prefab, and the screen's script.
    static SearchFriendManager FriendLevel()
    {
        Avatars();
        GameObject prefab = Engine.Prefab("FriendAddUnit");
        FriendAddUnit unit = prefab.AddComponent<FriendAddUnit>();
        unit.RankLabel = Child<UILabel>(prefab, "Rank");
        unit.NameLabel = Child<UILabel>(prefab, "Name");
        unit.Avatar = Child<UITexture>(prefab, "Avatar");
        unit.AddButton = Child<Transform>(prefab, "Add").gameObject;
        SearchFriendManager manager = new GameObject("SearchFriendManager").AddComponent<SearchFriendManager>();
        manager.Grid = new GameObject("Grid").AddComponent<UIGrid>();
        manager.UIUnitPrefab = prefab;
        new GameObject("FriendMenu").AddComponent<FriendMenu>();
        return manager;
    }

    /// <summary>
    /// Score is 1000 - id, so a lower id ranks higher; the player's row in the tests is the one
    /// sent with find 1, bottom -1 and a rank string.
    /// </summary>
    static string Row(int id, string name, int find = 0, int bottom = 0, string rank = "")
    {
        return "{\"user_id\":" + id + ",\"car\":\"car\",\"score\":" + (1000 - id) + ",\"find\":" + find + ",\"nickname\":\"" + name + "\",\"avatar\":1,\"rank\":\"" + rank + "\",\"bottom\":" + bottom + "}";
    }

    [Fact]
    public void A_span_fills_the_rows_centres_the_players_row_and_a_failed_friend_request_brings_the_button_back()
    {
        GameManager.Instance.gameMode = GameMode.Classic;
        GameManager.Instance.classicGameMode = ClassicGameMode.Endless;
        GameManager.Instance.IsTowWayGame = false;
        // Three top rows and the player's row ranked 40.
        GameServer.Reply("Highscores/get", "{\"OneWay\":[" + Row(1, "Ali") + "," + Row(2, "Sara") + "," + Row(3, "Reza") + "," + Row(40, "Me", 1, -1, "40") + "]}");
        LeaderBoardListLogic list = Leaderboard();
        GameObject rows = list.gameObject;
        GameObject scrollView = rows.transform.parent.gameObject;
        UIToggle weekly = SpanToggle(list, "WEEKLY");

        weekly.value = true;
        Assert.True(list.OneWayToggle.value);
        // Four rows plus one separator make five children, and a SpringPanel appears once the list
        // scrolls to the player.
        Assert.True(RunUntil(() => rows.transform.childCount == 5 && scrollView.GetComponent<SpringPanel>() != null));
        LeaderBoardCardLogic[] cards = rows.GetComponentsInChildren<LeaderBoardCardLogic>();
        Assert.Equal(new[] { "1", "2", "3", "40" }, cards.Select(c => c.Rank.text));
        // The separator sits at child 3, between rank 3 and the player's row.
        Assert.Equal("Separator(Clone)", rows.transform.GetChild(3).name);
        Assert.True(cards[3].transform.Find("border").gameObject.activeSelf);
        Assert.False(cards[1].transform.Find("border").gameObject.activeSelf);
        // Four children of cell height 100 come before the player's row, so the scroll target is 4
        // × 100 = 400.
        Assert.Equal(400f, scrollView.GetComponent<SpringPanel>().target.y);

        // No reply is registered for sendRequest, so the request fails and the hidden add button
        // must come back.
        cards[1].OnAddButton();
        Assert.False(cards[1].AddRootButton.activeSelf);
        Assert.True(RunUntil(() => cards[1].AddRootButton.activeSelf));
        Assert.True(Sent("friends/sendRequest") > 0);
    }

    [Fact]
    public void A_mode_redraws_the_span_kept_and_only_a_span_not_kept_is_asked_for()
    {
        GameManager.Instance.classicGameMode = ClassicGameMode.FreeRide;
        // One reply holds both modes, so switching to two-way redraws from the kept answer without
        // a second request.
        GameServer.Reply("Highscores/get", "{\"OneWay\":[" + Row(1, "Ali") + "],\"Twoway\":[" + Row(2, "Sara") + "," + Row(3, "Reza") + "]}");
        LeaderBoardListLogic list = Leaderboard();
        UIToggle daily = SpanToggle(list, "DAILY");
        UIToggle weekly = SpanToggle(list, "WEEKLY");

        daily.value = true;
        Assert.True(RunUntil(() => list.transform.childCount == 1));
        list.TwoWayToggle.value = true;
        Assert.True(RunUntil(() => list.transform.childCount == 2));
        Assert.Equal(new[] { "Sara", "Reza" }, list.GetComponentsInChildren<LeaderBoardCardLogic>().Select(c => c.Name.text));
        weekly.value = true;
        // Weekly has not been asked for yet, so it sends the second request.
        Assert.True(RunUntil(() => Sent("Highscores/get") == 2));
        daily.value = true;
        Frames(5);
        // Daily is kept, so choosing it again sends nothing more.
        Assert.Equal(2, Sent("Highscores/get"));
    }

    [Fact]
    public void A_span_answered_after_another_is_chosen_is_kept_under_its_own_span_and_its_loading_goes()
    {
        GameManager.Instance.classicGameMode = ClassicGameMode.FreeRide;
        int replies = 0;
        // The first request (daily) gets one row, the second (weekly) two.
        GameServer.Reply("Highscores/get", body => replies++ == 0 ? "{\"OneWay\":[" + Row(1, "Ali") + "]}" : "{\"OneWay\":[" + Row(2, "Sara") + "," + Row(3, "Reza") + "]}");
        LeaderBoardListLogic list = Leaderboard();
        UIToggle daily = SpanToggle(list, "DAILY");
        UIToggle weekly = SpanToggle(list, "WEEKLY");

        // Both spans are chosen before either answer arrives.
        daily.value = true;
        weekly.value = true;
        Assert.True(RunUntil(() => Sent("Highscores/get") == 2 && list.transform.childCount == 2));
        Frames(5);
        // The list shows the span chosen last and the connecting overlay is gone.
        Assert.Equal(new[] { "Sara", "Reza" }, list.GetComponentsInChildren<LeaderBoardCardLogic>().Select(c => c.Name.text));
        Assert.Null(GameObject.Find("ConnectingUI(Clone)"));
        daily.value = true;
        Frames(5);
        // The daily answer that came while weekly was shown was kept under daily and is drawn
        // without a third request.
        Assert.Equal(new[] { "Ali" }, list.GetComponentsInChildren<LeaderBoardCardLogic>().Select(c => c.Name.text));
        Assert.Equal(2, Sent("Highscores/get"));
    }

    [Fact]
    public void The_friends_button_lists_the_friends_as_rows_and_back_returns_to_the_level_it_came_from()
    {
        // The friends screen's back button must return to this level.
        Application.LoadLevel("MainMenu");
        Frames(1);
        MainMenu mainMenu = new GameObject("MainMenu").AddComponent<MainMenu>();
        mainMenu.ExitMenuRootObj = new GameObject("Exit");
        mainMenu.versionLabel = new GameObject("Version").AddComponent<UILabel>();
        mainMenu.FriendsButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "FriendLevel"));

        GameServer.Reply("friends/getFriends", "{\"status\":\"success\",\"data\":[{\"id\":7,\"nickname\":\"Ali\",\"avatar\":\"1\"},{\"id\":8,\"nickname\":\"Sara\",\"avatar\":\"0\"}]}");
        SearchFriendManager manager = FriendLevel();
        Assert.True(RunUntil(() => manager.Grid.transform.childCount == 2));
        FriendAddUnit[] rows = manager.Grid.GetComponentsInChildren<FriendAddUnit>();
        // The rank label is the friend's 1-based position in the reply.
        Assert.Equal(new[] { "1 Ali", "2 Sara" }, rows.Select(r => r.RankLabel.text + " " + r.NameLabel.text));
        // Avatar "1" picks the second texture.
        Assert.Same(UnityEngine.Object.FindObjectOfType<AvatarDB>().Avatars[1], rows[0].Avatar.mainTexture);

        // With no reply for sendRequest the request fails and the add button comes back.
        rows[1].OnAddButton();
        Assert.False(rows[1].AddButton.activeSelf);
        Assert.True(RunUntil(() => rows[1].AddButton.activeSelf));
        Assert.Contains(GameServer.Requests, r => r.Route == "friends/sendRequest");

        UnityEngine.Object.FindObjectOfType<FriendMenu>().BackButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
    }
}
