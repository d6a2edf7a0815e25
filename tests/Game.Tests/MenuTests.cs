/*
 * Drives the menu scenes end to end: each test builds a scene from bare GameObjects with its
 * inspector fields set, queues canned server replies with GameServer.Reply, runs frames with
 * RunUntil or Frames, and then checks widgets, Android calls, requests sent and the save. OnDisk
 * reads the save by decrypting the master data file and picking one save file's JSON out of it.
 * Opened reads request bodies by decrypting them with the session key that
 * HashData.Instance.SetKey installs. Scenes whose menus read their fields on waking are built
 * inactive, so every field is set before Awake runs. Tests that span sessions call Engine.Reset or
 * NewSession between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;
using AndroidCall = StandIn.Android.Entry;

/// <summary>
/// RunUntil, Frames, Sent and NewSession are called unqualified, so they come from GameTest or its
/// bases.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Routes as GameServer.Reply queues them and Sent counts them; a test that replies on one
    /// route and counts another would never match.
    /// </summary>
    const string ShowStar = "Highwayracerusers/showstar";
    const string UpdateData = "Highwayracerusers/updateData";
    const string GetUserId = "Highwayracerusers/getUserId";
    /// <summary>
    /// The session key given to HashData.Instance.SetKey; Opened decrypts with this same value, so
    /// the two must stay equal.
    /// </summary>
    const string Key = "0123456789abcdef";

    /// <summary>
    /// With no parent the object sits at the scene root; the returned component is the only handle
    /// the scene builders keep.
    /// </summary>
    static T Widget<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    // What the master file on disk holds for a save file ("" until written).
    static string OnDisk(string file)
    {
        try
        {
            // The whole master file is decrypted with a key built from the current GameManager
            // user name and the fixed number 2911; the plain bytes are UTF-16 (Encoding.Unicode)
            // JSON mapping each save file name to its contents.
            byte[] plain = SecurityHelper.Decrypt(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Data.data")), GameManager.Instance.UserName + 2911);
            string saved;
            // A file name with no entry in the map gives "", the same as an unwritten master file.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.Unicode.GetString(plain)).TryGetValue(file, out saved) ? saved : "";
        }
        catch (Exception)
        {
            // A missing, half-written or undecryptable file also gives "", so a RunUntil poll
            // keeps waiting instead of failing on the first frame.
            return "";
        }
    }

    // A request body as the server opens it with the session key.
    static string Opened(string body)
    {
        // The body is a JSON object with the base64 ciphertext under "enc" and the IV under "iv".
        Dictionary<string, string> sealedBody = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
        // Both the key and the IV are taken as UTF-8 bytes, and the result is decoded as UTF-8,
        // for example "file={...}" for an updateData request.
        return Encoding.UTF8.GetString(SecurityHelper.Decrypt(Convert.FromBase64String(sealedBody["enc"]), Encoding.UTF8.GetBytes(Key), Encoding.UTF8.GetBytes(sealedBody["iv"])));
    }

    // The splash's account check, answered by the server.
    static void AccountChecked(bool hasAccount)
    {
        // The bool is concatenated as "True" or "False", so false sends {"fileExist":"False"}.
        GameServer.Reply("Highwayracerusers/hasAccount", "{\"fileExist\":\"" + hasAccount + "\"}");
        // Created only after the reply is queued, so its request is answered by it.
        new GameObject("CheckForHasAccount").AddComponent<CheckForHasAccount>();
        // Returns only once the check has finished, so the sign-in scene built next sees its
        // result.
        Assert.True(RunUntil(() => CheckForHasAccount.IsValidated));
    }

    static SigninMenu SigninScene()
    {
        SigninMenu menu = new GameObject("SigninMenu").AddComponent<SigninMenu>();
        // The panel starts inactive, so its activeSelf turns true only when the menu shows it.
        menu.NothingToRestorePanel = new GameObject("NothingToRestore");
        menu.NothingToRestorePanel.SetActive(false);
        return menu;
    }

    // The guest sign-in scene with three avatars and the nickname input wired to OnNameChange.
    static GuestSigninMenu GuestSigninScene(out UIInput nickname)
    {
        // Three avatar textures, so the grid gets three buttons, as asserted in the guest test.
        new GameObject("AvatarDB").AddComponent<AvatarDB>().Avatars = new[] { new Texture2D(), new Texture2D(), new Texture2D() };
        GameObject root = new GameObject("GuestSignin");
        // Components added while the root is inactive do not wake until it is activated, so the
        // menu sees every field below already set.
        root.SetActive(false);
        GuestSigninMenu menu = root.AddComponent<GuestSigninMenu>();
        menu.SelectedAvatar = Widget<UITexture>("SelectedAvatar");
        menu.UserName = Widget<UILabel>("UserName");
        menu.goButton = Widget<UIButton>("Go");
        menu.AvatarButtonPrefab = Widget<UIButton>("AvatarButton").gameObject;
        // Each spawned avatar button carries a UITexture, which the guest test compares with
        // SelectedAvatar after a click.
        menu.AvatarButtonPrefab.AddComponent<UITexture>();
        menu.AvatarsGrid = Widget<UIGrid>("Avatars").gameObject;
        menu.Blinking = Widget<UILabel>("NameHint").gameObject.AddComponent<TweenColor>();
        nickname = Widget<UIInput>("Nickname");
        // Typing reaches the menu only through this delegate; without it OnNameChange never runs
        // and the go button never changes.
        nickname.onChange.Add(new EventDelegate(menu.OnNameChange));
        root.SetActive(true);
        return menu;
    }

    // The settings popup: sliders wired to their handlers, each option label with its UILocalize.
    static SettingMenu SettingScene()
    {
        GameObject root = new GameObject("Settings");
        // Inactive for the same reason as the guest scene: SettingMenu wakes only at the
        // SetActive(true) below.
        root.SetActive(false);
        SettingMenu menu = root.AddComponent<SettingMenu>();
        menu.soundSlider = Widget<UISlider>("Sound");
        // The sliders reach the menu only through onChange, so setting value in a test calls the
        // handler at once.
        menu.soundSlider.onChange.Add(new EventDelegate(menu.SoundValueChange));
        menu.musicSlider = Widget<UISlider>("Music");
        menu.musicSlider.onChange.Add(new EventDelegate(menu.MusicValueChange));
        menu.acceleratorLabel = Widget<UILabel>("Acceleration");
        menu.qualityLabe = Widget<UILabel>("Quality");
        menu.steeringLabel = Widget<UILabel>("Steering");
        menu.VibratorLabel = Widget<UILabel>("Vibration");
        menu.DayLabel = Widget<UILabel>("Day");
        foreach (UILabel label in new[] { menu.acceleratorLabel, menu.qualityLabe, menu.steeringLabel, menu.VibratorLabel, menu.DayLabel })
        {
            // Every option label gets a UILocalize; the tests compare the label text with strings
            // such as MANUAL and AUTO.
            label.gameObject.AddComponent<UILocalize>();
        }
        root.SetActive(true);
        return menu;
    }

    static AudioSource Audio(AudioSourceType type)
    {
        GameObject go = new GameObject(type.ToString());
        AudioSource source = go.AddComponent<AudioSource>();
        // The controller's type ties the source to one slider: the settings test shows the Sound
        // source taking the sound slider's 0.5 and the Music source the music slider's 0.25.
        go.AddComponent<AudioVolumeController>().type = type;
        return source;
    }

    // The main menu's news panel: a paged scroll view whose grid gets a unit a news item.
    static NewsMaster NewsScene()
    {
        NewsMaster news = new GameObject("News").AddComponent<NewsMaster>();
        news.RootNewsObj = new GameObject("NewsRoot");
        news.ShowButton = new GameObject("NewsButton");
        news.MoreButton = Widget<UIButton>("More");
        news.ScrollView = Widget<UIScrollView>("Panel");
        // The draggable panel sits on the scroll view's own object and owns the page-icon grid,
        // one icon a page.
        news.dragPanel = news.ScrollView.gameObject.AddComponent<UIExtensions.DraggablePanel>();
        news.dragPanel.PageIconsGrid = Widget<UIExtensions.Grid>("Icons");
        news.dragPanel.Icon = Widget<UISprite>("Icon").gameObject;
        // The page grid is a child of the scroll view, which is where the spawned news units land.
        news.Grid = Widget<UIExtensions.Grid>("Pages", news.ScrollView.transform);
        // The prefab unit; every field the unit script fills (picture, content grid, title,
        // loading sprite) is a child of it, so copies keep them.
        NewsUnitScript unit = Widget<UISprite>("NewsUnit").gameObject.AddComponent<NewsUnitScript>();
        unit.NewsTexture = Widget<UITexture>("Picture", unit.transform);
        unit.NewsContentGrid = Widget<UIExtensions.Grid>("Content", unit.transform);
        unit.TitleLabel = Widget<UILabel>("Title", unit.transform);
        unit.LoadingObj = Widget<UISprite>("Loading", unit.transform).gameObject;
        news.NewsUnitPrefab = unit.gameObject;
        // A single-label object used once per piece of a news item's content.
        news.NewsContent = Widget<UILabel>("Piece").gameObject;
        return news;
    }

    static NewsMaster.NewsData News(long id, string title, string content)
    {
        // Every item shares one image URL; only id, title and content differ between items.
        return new NewsMaster.NewsData { id = id, title = title, content = content, image_url = "http://www.game-server.example/news.png" };
    }

    // The main menu scene: the rating offer (StarCar/Car pack/Label), the exit and ban popups.
    static MainMenu MainMenuScene()
    {
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.versionLabel = Widget<UILabel>("Version");
        menu.StarCar = Widget<UISprite>("StarCar");
        // StarCar holds "Car pack", which holds "Label"; the rating tests find both by these
        // names.
        Widget<UILabel>("Label", Widget<UITexture>("Car pack", menu.StarCar.transform).transform);
        // Hidden until a show reply arrives, so activeSelf tells whether the offer was shown.
        menu.StarCar.gameObject.SetActive(false);
        menu.Peikan = new Texture2D();
        menu.Norouz = new Texture2D();
        menu.ExitMenuRootObj = new GameObject("ExitMenu");
        menu.BannedPop = new GameObject("BannedPop");
        // The ban text is read back through the path MenuBGSprite/Label.
        Widget<UILabel>("Label", Widget<UISprite>("MenuBGSprite", menu.BannedPop.transform).transform);
        menu.BannedPop.SetActive(false);
        return menu;
    }

    [Fact]
    public void Menu_rating_offer_shows_the_server_text_and_rating_saves_rated_opens_the_store_and_lets_exit_quit()
    {
        // Show and give come as the strings "true" or "false"; give false means rating must not
        // lead to the garage.
        GameServer.Reply(ShowStar, "{\"Show\":\"true\",\"photo\":\"peikan\",\"text\":\"Rate us\",\"give\":\"false\"}");
        MainMenu menu = MainMenuScene();

        // The offer appears only after the showstar reply is handled, a few frames after the menu
        // starts.
        Assert.True(RunUntil(() => menu.StarCar.gameObject.activeSelf));
        Transform pack = menu.StarCar.transform.Find("Car pack");
        Assert.Equal("Rate us", pack.Find("Label").GetComponent<UILabel>().text);
        Assert.Same(menu.Peikan, pack.GetComponent<UITexture>().mainTexture);
        // Before rating, the exit button opens the exit popup and does not quit.
        menu.ExitButton();
        Assert.True(menu.ExitMenuRootObj.activeSelf);
        Assert.DoesNotContain("Quit", Engine.Log);

        menu.RateApp();
        // Rating opens the store through an Android intent: a parsed details URI, then
        // startActivity.
        Assert.Contains(Android.Calls, c => c.Method == "parse" && ((string)c.Args[0]).StartsWith("bazaar://details?id="));
        Assert.Contains(Android.Calls, c => c.Method == "startActivity");
        // The rated flag is written to Menu.data, which is why the second exit below quits at
        // once.
        Assert.True(RunUntil(() => OnDisk("Menu.data").Contains("\"HasRated\":true")));
        menu.ExitButton();
        Assert.Contains("Quit", Engine.Log);
        // With give false the rating does not load the garage.
        Assert.NotEqual("ClassicGarage", Application.loadedLevelName);
    }

    [Fact]
    public void Menu_a_rating_offer_that_gives_a_car_gives_it_in_the_garage()
    {
        // The photo name in the reply picks the texture, here Norouz instead of Peikan.
        GameServer.Reply(ShowStar, "{\"Show\":\"true\",\"photo\":\"norouz\",\"text\":\"Rate us\",\"give\":\"true\"}");
        MainMenu menu = MainMenuScene();
        Assert.True(RunUntil(() => menu.StarCar.gameObject.activeSelf));
        Assert.Same(menu.Norouz, menu.StarCar.transform.Find("Car pack").GetComponent<UITexture>().mainTexture);

        menu.RateApp();
        // With give true, rating loads ClassicGarage in classic mode with the car preset in
        // ClassicGarageMenu.giveCar.
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGarage"));
        Assert.Equal("Peykan", ClassicGarageMenu.giveCar);
        Assert.Equal(GameMode.Classic, GameManager.Instance.gameMode);
        Assert.True(MenusData.Instance.HasRated);
    }

    [Fact]
    public void Menu_a_no_show_reply_leaves_the_offer_hidden_and_a_rated_user_is_not_asked_again()
    {
        GameServer.Reply(ShowStar, "{\"Show\":\"false\"}");
        MainMenu menu = MainMenuScene();
        // Waits for the one request so the frames below run after the no-show reply is handled.
        Assert.True(RunUntil(() => Sent(ShowStar) == 1));
        Frames(10);
        Assert.False(menu.StarCar.gameObject.activeSelf);

        // A fresh engine with HasRated set: a second main menu must not ask the server again, so
        // the count stays 1.
        Engine.Reset();
        MenusData.Instance.HasRated = true;
        MainMenuScene();
        Frames(10);
        Assert.Equal(1, Sent(ShowStar));
    }

    [Fact]
    public void Menu_language_button_moves_to_the_next_language_wraps_and_saves_it_in_the_profile()
    {
        string first = Localization.language;
        // The index wraps with modulo; with two known languages at index 1, (1 + 1) % 2 = 0, the
        // first.
        string next = Localization.knownLanguages[(Localization.languageIndex + 1) % Localization.knownLanguages.Length];
        MainMenu menu = MainMenuScene();
        Frames(1);

        menu.LanguageButton();
        Assert.Equal(next, Localization.language);
        // The new language is saved in Profile.data, not only set in memory.
        Assert.True(RunUntil(() => OnDisk("Profile.data").Contains("\"language\":\"" + next + "\"")));
        menu.LanguageButton();
        // Two presses coming back to the first language holds when two languages are known.
        Assert.Equal(first, Localization.language);
    }

    [Fact]
    public void Menu_share_sends_the_localized_subject_and_text_with_the_store_link()
    {
        MainMenuScene().ShareApp();

        AndroidCall share = Android.Calls.Find(c => c.Method == "shareText");
        // The subject and the chooser title are both the SHARE_SUBJECT key text; the body,
        // argument 1, is the content key followed by the store link.
        Assert.Equal(new object[] { "SHARE_SUBJECT", "SHARE_SUBJECT" }, new[] { share.Args[0], share.Args[2] });
        Assert.StartsWith("SHARE_CONTENT  http://cafebazaar.ir/app/?id=", (string)share.Args[1]);
    }

    [Fact]
    public void Menu_signed_in_user_save_goes_to_the_server_a_ban_reply_shows_the_popup_and_push_registers()
    {
        // The key must be set before any save is uploaded, or Opened cannot read the request.
        HashData.Instance.SetKey(Key);
        UserManager.Instance.userProfile.NickName = "Sara";
        UserManager.Instance.userProfile.Avatar = "2";
        UserManager.Instance.SaveToFile();
        // The profile must reach disk before the main menu starts, since the upload sends what is
        // on disk.
        Assert.True(RunUntil(() => OnDisk("Profile.data").Contains("Sara")));
        GameServer.Reply(UpdateData, "{\"banned\":\"Banned for cheating\"}");
        MainMenu menu = MainMenuScene();

        Assert.True(RunUntil(() => menu.BannedPop.activeSelf));
        Assert.Equal("Banned for cheating", menu.BannedPop.transform.Find("MenuBGSprite/Label").GetComponent<UILabel>().text);
        // The opened body is "file=" and a JSON map of save file name to contents; the prefix is
        // cut before parsing.
        string file = Opened(GameServer.Requests.Find(r => r.Route == UpdateData).Body).Substring("file=".Length);
        Assert.Contains("Sara", JsonConvert.DeserializeObject<Dictionary<string, string>>(file)["Profile.data"]);
        // Starting the main menu also registers for push messages and keeps the result in GCMInfo.
        Assert.Contains(Android.Calls, c => c.Method == "Register");
        Assert.True(RunUntil(() => OnDisk("GCMInfo") != ""));
    }

    [Fact]
    public void Menu_a_device_without_an_account_gets_a_play_through_id_and_goes_to_guest_signin()
    {
        HashData.Instance.SetKey(Key);
        // A false account check before the sign-in scene starts sends the new device to guest
        // sign-in.
        AccountChecked(false);
        SigninScene();

        // Before leaving, the main menu is locked and a play-through id is made.
        Assert.True(SigninMenu.MainMenuLocked);
        Assert.False(string.IsNullOrEmpty(UserManager.Instance.userProfile.playThroughId));
        Assert.True(RunUntil(() => Application.loadedLevelName == "GuestSignin"));
    }

    [Fact]
    public void Menu_restoring_an_account_replaces_the_save_with_the_servers_file_and_restarts()
    {
        HashData.Instance.SetKey(Key);
        // The restore reply nests the save map as a JSON string under "file", the same shape the
        // upload sends.
        string saved = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Profile.data", "{\"NickName\":\"Restored\",\"Avatar\":\"3\"}" } });
        GameServer.Reply(UpdateData, JsonConvert.SerializeObject(new Dictionary<string, string> { { "file", saved } }));
        AccountChecked(true);
        SigninMenu menu = SigninScene();

        // A restored save restarts the app and overwrites Profile.data with the server's copy.
        Assert.True(RunUntil(() => Android.Calls.Exists(c => c.Method == "Restart")));
        Assert.Contains("Restored", OnDisk("Profile.data"));
        Assert.False(menu.NothingToRestorePanel.activeSelf);
    }

    [Fact]
    public void Menu_a_restore_reply_without_a_file_shows_nothing_to_restore()
    {
        HashData.Instance.SetKey(Key);
        // A reply with no "file" key counts as nothing to restore: the panel shows and no restart
        // happens.
        GameServer.Reply(UpdateData, "{}");
        AccountChecked(true);
        SigninMenu menu = SigninScene();

        Assert.True(RunUntil(() => menu.NothingToRestorePanel.activeSelf));
        Assert.DoesNotContain(Android.Calls, c => c.Method == "Restart");
    }

    [Fact]
    public void Menu_a_sync_started_before_the_save_is_read_still_uploads_it()
    {
        HashData.Instance.SetKey(Key);
        UserManager.Instance.userProfile.NickName = "Sara";
        UserManager.Instance.SaveToFile();
        Assert.True(RunUntil(() => OnDisk("Profile.data").Contains("Sara")));
        // NewSession right before syncing starts the sync while the save is being read again; the
        // upload must still carry the saved nickname.
        NewSession();
        GameServer.Reply(UpdateData, "{}");
        bool done = false;

        // The callback is the only signal that the sync finished.
        FileHelper.SynkFileWithServer(data => done = true);
        Assert.True(RunUntil(() => done));
        Assert.Contains("Sara", Opened(GameServer.Requests.Find(r => r.Route == UpdateData).Body));
    }

    [Fact]
    public void Menu_guest_picks_a_nickname_and_an_avatar_which_are_saved_then_the_main_menu_loads()
    {
        UIInput nickname;
        GuestSigninMenu menu = GuestSigninScene(out nickname);
        // One button for each of the three avatars in AvatarDB.
        Assert.Equal(3, menu.AvatarsGrid.transform.childCount);
        // A guest starts with an avatar already chosen; go stays off until a nickname is typed.
        Assert.False(string.IsNullOrEmpty(UserManager.Instance.userProfile.Avatar));
        Assert.False(menu.goButton.isEnabled);

        Transform second = menu.AvatarsGrid.transform.GetChild(1);
        // The second button has index 1, which is the Avatar value "1" asserted in the save below.
        second.GetComponent<UIButton>().OnClick();
        Assert.Same(second.GetComponent<UITexture>().mainTexture, menu.SelectedAvatar.mainTexture);
        nickname.value = "Sara";
        Assert.True(menu.goButton.isEnabled);
        menu.GoButton();

        Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
        // The nickname and avatar are written together, in this order, in Profile.data.
        Assert.True(RunUntil(() => OnDisk("Profile.data").Contains("\"NickName\":\"Sara\",\"Avatar\":\"1\"")));
    }

    [Fact]
    public void Menu_a_nickname_of_spaces_is_emptied_and_a_short_one_leaves_go_off_and_blinking()
    {
        UIInput nickname;
        GuestSigninMenu menu = GuestSigninScene(out nickname);

        // A name of spaces only is emptied in the field itself as well as in the profile.
        nickname.value = "   ";
        Assert.Equal("", nickname.value);
        Assert.Equal("", UserManager.Instance.userProfile.NickName);
        Assert.False(menu.goButton.isEnabled);
        // The newline is trimmed, leaving "Al"; that name is still too short, so go stays off and
        // the hint keeps blinking.
        nickname.value = "Al\n";
        Assert.Equal("Al", UserManager.Instance.userProfile.NickName);
        Assert.False(menu.goButton.isEnabled);
        Assert.True(menu.Blinking.enabled);
    }

    [Fact]
    public void Menu_typing_into_a_ugui_field_follows_each_keystroke_in_the_ngui_input_and_ending_the_edit_submits_it()
    {
        UnityInputToNguiInput bridge = new GameObject("InputBridge").AddComponent<UnityInputToNguiInput>();
        bridge.UnityInput = Widget<UnityEngine.UI.InputField>("Field");
        bridge.NguiInput = Widget<UIInput>("Input");
        InputHint hint = bridge.NguiInput.gameObject.AddComponent<InputHint>();
        hint.HintLabel = Widget<UILabel>("Hint");
        // The hint follows the NGUI input's value, so its label hides while there is text and
        // shows again when it is emptied.
        bridge.NguiInput.onChange.Add(new EventDelegate(hint, "OnInputChangeValue"));
        List<string> submitted = new List<string>();
        bridge.NguiInput.onSubmit.Add(new EventDelegate(() => submitted.Add(UIInput.current.value)));
        // One frame lets the bridge start and hook the InputField's events before any typing.
        Frames(1);

        foreach (string typed in new[] { "S", "Sa", "Sar", "Sara" })
        {
            bridge.UnityInput.text = typed;
            // Each keystroke is copied over at once, with no frame in between.
            Assert.Equal(typed, bridge.NguiInput.value);
        }
        Assert.False(hint.HintLabel.enabled);
        // Typing alone never submits; only ending the edit does.
        Assert.Empty(submitted);
        bridge.UnityInput.onEndEdit.Invoke(bridge.UnityInput.text);
        Assert.Equal(new[] { "Sara" }, submitted);

        bridge.UnityInput.text = "";
        // Ending the edit on an empty field still submits, passing "" on and showing the hint
        // again.
        bridge.UnityInput.onEndEdit.Invoke(bridge.UnityInput.text);
        Assert.Equal("", bridge.NguiInput.value);
        Assert.Equal(new[] { "Sara", "" }, submitted);
        Assert.True(hint.HintLabel.enabled);
    }

    [Fact]
    public void Menu_game_mode_menu_gets_saves_and_shows_the_user_id_then_knockout_goes_on()
    {
        // The id arrives as a JSON number, is shown with the "User ID: " prefix and is saved as
        // UserID.
        GameServer.Reply(GetUserId, "{\"userId\":42}");
        GameModeMenu menu = new GameObject("GameModeMenu").AddComponent<GameModeMenu>();
        UserIdHandler id = new GameObject("UserId").AddComponent<UserIdHandler>();
        id.UserIDLabel = Widget<UILabel>("UserIdLabel");

        Assert.True(RunUntil(() => id.UserIDLabel.text == "User ID: 42"));
        Assert.True(RunUntil(() => OnDisk("Profile.data").Contains("\"UserID\":42")));
        // With the id already known, knockout loads its level without asking again.
        menu.KnockOutModeButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutModeSelect"));
        Assert.Equal(GameMode.KnockOut, GameManager.Instance.gameMode);
    }

    [Fact]
    public void Menu_classic_and_career_buttons_set_the_mode_and_load_their_levels()
    {
        GameModeMenu menu = new GameObject("GameModeMenu").AddComponent<GameModeMenu>();
        // Each button sets GameManager's mode before its level is loaded.
        menu.ClassicModeButton();
        Assert.Equal(GameMode.Classic, GameManager.Instance.gameMode);
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGarage"));

        // A fresh menu, since the first one was left behind with its level load.
        menu = new GameObject("GameModeMenu").AddComponent<GameModeMenu>();
        menu.CareerModeButton();
        Assert.Equal(GameMode.Career, GameManager.Instance.gameMode);
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerGameMode"));
    }

    [Fact]
    public void Menu_knockout_before_the_id_came_asks_for_it_once_and_goes_on_with_the_reply()
    {
        GameServer.Reply(GetUserId, "{\"userId\":42}");
        GameModeMenu menu = new GameObject("GameModeMenu").AddComponent<GameModeMenu>();
        // One frame lets the menu start and send its own request; the double tap then adds only
        // one more, two in all.
        Frames(1);

        menu.KnockOutModeButton();
        menu.KnockOutModeButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "KnockoutModeSelect"));
        Assert.Equal(42, UserManager.Instance.userProfile.UserID);
        Assert.Equal(2, Sent(GetUserId));
    }

    [Fact]
    public void Menu_knockout_stays_when_the_id_request_fails_and_a_new_tap_asks_again()
    {
        GameModeMenu menu = new GameObject("GameModeMenu").AddComponent<GameModeMenu>();
        Frames(1);

        menu.KnockOutModeButton();
        // With no reply queued one tap makes six requests before the no-connection UI appears, and
        // the level stays put.
        Assert.True(RunUntil(() => GameObject.Find("NoInternetConnectionUI(Clone)") != null && Sent(GetUserId) == 6));
        Assert.NotEqual("KnockoutModeSelect", Application.loadedLevelName);
        menu.KnockOutModeButton();
        // A further tap starts asking again, a seventh request.
        Assert.True(RunUntil(() => Sent(GetUserId) == 7));
    }

    [Fact]
    public void Menu_settings_change_apply_to_the_game_and_are_saved()
    {
        AudioSource sound = Audio(AudioSourceType.Sound);
        AudioSource music = Audio(AudioSourceType.Music);
        GameObject qualityObj = new GameObject("Quality");
        // Inactive while its component lists are set, so the controller wakes with all three lists
        // in place.
        qualityObj.SetActive(false);
        QualityComponentController quality = qualityObj.AddComponent<QualityComponentController>();
        quality.GoodComponents = new MonoBehaviour[] { Widget<UISprite>("Good") };
        quality.BeautifulComponents = new MonoBehaviour[] { Widget<UISprite>("Perfect") };
        quality.FantasticComponents = new MonoBehaviour[0];
        qualityObj.SetActive(true);
        int dayChanges = 0;
        // Counts day-setting events; the single day-cycle press below must raise it exactly once.
        GameSettings.Instance.OnDaySettingChanged += () => dayChanges++;
        SettingMenu menu = SettingScene();
        // A fresh settings menu shows manual acceleration.
        Assert.Equal("MANUAL", menu.acceleratorLabel.text);

        menu.soundSlider.value = 0.5f;
        menu.musicSlider.value = 0.25f;
        Assert.Equal(0.5f, sound.volume);
        Assert.Equal(0.25f, music.volume);
        menu.AccelerationButton();
        Assert.Equal("AUTO", menu.acceleratorLabel.text);
        // One press moves quality to PERFECT, which turns on the Beautiful components and turns
        // off the Good ones.
        menu.QualityButton();
        Assert.Equal("PERFECT", menu.qualityLabe.text);
        Assert.True(quality.BeautifulComponents[0].enabled);
        Assert.False(quality.GoodComponents[0].enabled);
        menu.SteeringButton();
        Assert.Equal("BUTTON", menu.steeringLabel.text);
        menu.ViberateButton();
        Assert.Equal("DISABLED", menu.VibratorLabel.text);
        menu.DayCycleButton();
        Assert.Equal("DAY_MORNING", menu.DayLabel.text);
        Assert.Equal(1, dayChanges);

        // Morning is stored as dayType 1; waiting for it means the last change reached
        // Settings.data.
        Assert.True(RunUntil(() => OnDisk("Settings.data").Contains("\"dayType\":1")));
        NewSession();
        GameSettingsData saved = GameSettings.Instance.data;
        // Read after NewSession, these values check that every changed setting, not only the last,
        // was saved.
        Assert.Equal(new object[] { 0.5f, 0.25f, AccelerationType.Auto, QualityType.Perfect, SteeringType.Button, DayTimeType.Morning, false },
            new object[] { saved.SoundLevel, saved.MusicLevel, saved.accerationType, saved.qulityType, saved.steeringType, saved.dayType, saved.VibrationEnabled });
    }

    [Fact]
    public void Menu_news_are_fetched_cached_and_shown_as_pages_and_the_one_opened_is_remembered_as_seen()
    {
        // Two items; "Race#Win" is split on # into two content pieces.
        GameServer.Reply("News/getnews", JsonConvert.SerializeObject(new[] { News(1, "Cup", "Race#Win"), News(2, "Car", "New car") }));
        new GameObject("GetNewsUpdate").AddComponent<GetNewsUpdate>();
        // GetNewsUpdate caches the fetched list in NewNews.data before any news panel is built.
        Assert.True(RunUntil(() => OnDisk("NewNews.data").Contains("\"title\":\"Car\"")));

        NewsMaster news = NewsScene();
        Frames(1);
        // Cached news with an unseen item opens the panel on its own.
        Assert.True(news.RootNewsObj.activeSelf);
        Assert.Equal(2, news.Grid.transform.childCount);
        NewsUnitScript first = news.Grid.transform.GetChild(0).GetComponent<NewsUnitScript>();
        Assert.Equal("Cup", first.TitleLabel.text);
        // Race#Win gives two labels, read back as Win then Race.
        Assert.Equal(new[] { "Win", "Race" }, Array.ConvertAll(first.NewsContentGrid.GetComponentsInChildren<UILabel>(), l => l.text));
        Assert.Equal(2, news.dragPanel.PageIconsGrid.transform.childCount);
        // The item shown first, id 1, is saved as seen.
        Assert.True(RunUntil(() => OnDisk("NewNews.data").Contains("\"SeenNews\":[1]")));
    }

    [Fact]
    public void Menu_news_flung_either_way_arrange_on_the_page_the_fling_stops_at()
    {
        // News set straight in the cache, with no fetch, for three pages.
        GetNewsUpdate.LastNews = new GetNewsUpdate.newsContent { NEWS = new[] { News(1, "Cup", "Race"), News(2, "Car", "New car"), News(3, "Rim", "New rim") } };
        NewsMaster news = NewsScene();
        news.dragPanel.SelectedColor = Color.red;
        Frames(1);
        Transform icons = news.dragPanel.PageIconsGrid.transform;
        // The first page's icon takes SelectedColor when the panel opens.
        Assert.Equal(Color.red, icons.GetChild(0).GetComponent<UISprite>().color);

        // A fling of 88 carries the pages about one page (110) further: left to the next page, right back.
        foreach (int index in new[] { 1, 0 })
        {
            // The momentum's sign gives the direction: -88 pages left to index 1, then +88 back to
            // index 0.
            news.ScrollView.currentMomentum = new Vector3(index == 1 ? -88 : 88, 0, 0);
            // Releasing the press on a page is what makes the panel settle on a page.
            news.Grid.transform.GetChild(0).SendMessage("OnPress", false);
            Assert.Equal(Color.red, icons.GetChild(index).GetComponent<UISprite>().color);
        }
    }

    [Fact]
    public void Menu_cached_news_open_on_the_first_unseen_and_stay_closed_once_all_are_seen()
    {
        GetNewsUpdate.LastNews = new GetNewsUpdate.newsContent { NEWS = new[] { News(1, "Cup", "Race"), News(2, "Car", "New car") } };
        // Item 1 is already seen, so the first unseen is item 2.
        GetNewsUpdate.LastNews.SeenNews.Add(1);
        GetNewsUpdate.Save();
        Assert.True(RunUntil(() => OnDisk("NewNews.data").Contains("Car")));

        for (int session = 0; session < 2; session++)
        {
            // Each pass is a new session reading the same NewNews.data.
            Engine.Reset();
            NewSession();
            new GameObject("GetNewsUpdate").AddComponent<GetNewsUpdate>();
            NewsMaster news = NewsScene();
            Frames(1);
            // Only the first session opens the panel; showing item 2 makes both seen, so the
            // second stays closed.
            Assert.Equal(session == 0, news.RootNewsObj.activeSelf);
            Assert.Equal(new List<long> { 1, 2 }, GetNewsUpdate.LastNews.SeenNews);
            Assert.True(RunUntil(() => OnDisk("NewNews.data").Contains("\"SeenNews\":[1,2]")));
        }
    }
}
