/*
 * Drives the game's server features end to end. Each test signs in through the base class's
 * helpers, builds the UI pieces it needs with TableScene, and works them with taps. It then checks
 * local state in Fox, Players, Prefs, PhotoCache, Chat and Stats, and often what a second Device
 * reads back from the server. Replies arrive over later frames, so every wait polls with
 * Engine.RunUntil within the Reply budget instead of reading state at once. Most tests finish by
 * requiring Engine.Errors to be empty.
 */
using System.Linq;
using System.Threading;
using SA.Common.Pattern;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// What goes through the game server: sign-in, photos, names, championship, global chat,
/// settings sync; each against the stand-in server running in this process.
/// </summary>
public class ServerTests : ServerTest
{
    /// <summary>
    /// The size given to every button built here, so a tap at a button's position lands inside it.
    /// </summary>
    static readonly Vector2 Size = new Vector2(1.5f, 0.8f);

    /// <summary>
    /// Hooks Fox.Instance.OnGetUserStat, asks for the login's stats and runs frames until a reply
    /// has set stat. The test fails if nothing arrives within Reply.
    /// </summary>
    static ISFSObject UserStat(string login)
    {
        ISFSObject stat = null;
        // Subscribes before sending, so a reply handled in the very next step is still caught.
        Fox.Instance.OnGetUserStat += s => stat = s;
        Fox.GetUserStat(login);
        Assert.True(Engine.RunUntil(() => stat != null, Reply));
        return stat;
    }

    /// <summary>
    /// Builds a tappable AvatarCard showing a 6x6 sprite of one colour. The photo tests recognise
    /// an upload of this avatar by that width of 6.
    /// </summary>
    static AvatarCard Avatar(Vector3 at, Color32 color)
    {
        AvatarCard card = TableScene.Btn("Avatar", at, Size).gameObject.AddComponent<AvatarCard>();
        card.tagItem = "Avatar";
        card.nameItem = "a1";
        card.imgContent = TableScene.Spr("Image", at, card.transform);
        card.imgContent.sprite = Tools.CreateSprite(Png(6, 6, color), "a1");
        return Wire(card);
    }

    // ---- sign-in ----

    [Fact]
    public void GuestSignInIsSavedAndUsedOnTheNextStart()
    {
        // With nothing saved, SignIn ends up on a guest account, and the test expects "guest"
        // saved as the autologin kind along with the login.
        SignIn();
        string login = Fox.loginUser;
        Assert.StartsWith("guest", login);
        Assert.Equal(login, Players.Player1.Name);
        Assert.Equal("guest", Prefs.GetString("autologin"));
        Assert.Equal(login, Prefs.GetString("Login"));

        // After a restart, the saved autologin lets the login screen sign in again with no input
        // and reach the same login.
        Restart();
        LoginScreen();
        Assert.True(Engine.RunUntil(() => Fox.isLogin, Reply));
        Assert.Equal(login, Fox.loginUser);

        Restart();
        PlayerPrefs.SetString("Password", "wrong"); // saved, but not the account's
        string said = string.Empty;
        // The failed sign-in is checked through the Unity log, so every message is gathered here
        // before the login screen starts.
        Application.logMessageReceived = (text, trace, type) => said += text + "\n";
        LoginScreen();
        Assert.True(Engine.RunUntil(() => said.Contains("Sign-in failed"), Reply));
        Assert.Contains("Wrong password", said);
        Assert.False(Fox.isLogin);
        // A rejected password must show up only as the logged messages above, not among
        // Engine.Errors.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FacebookAndGoogleMakeTheirAccountsAndLogOutEndsTheSession()
    {
        SPFacebook.TestUserId = "1001";
        SPFacebook.TestUserName = "Ann";
        SPFacebook.TestUserPhoto = "file://" + PngFile("fb.png", 40, 20, new Color32(200, 0, 0, 255));
        GooglePlayConnection.TestPlayerId = "2002";
        GooglePlayConnection.TestPlayerName = "Bob";
        Vector3 facebook = new Vector3(-4, 0, -1), google = new Vector3(0, 0, -1), exit = new Vector3(4, 0, -1);
        LoginScreen(() =>
        {
            TableScene.Btn("Facebook", facebook, Size).gameObject.AddComponent<FacebookLogin>().providerID = FacebookLogout.providerID;
            TableScene.Btn("Google", google, Size).gameObject.AddComponent<GoogleLogin>().providerID = GoogleLogout.providerID;
            LogOut logOut = TableScene.Btn("LogOut", exit, Size).gameObject.AddComponent<LogOut>();
            // Logging out opens the Login scene through this OpenScene.
            logOut.Open = logOut.gameObject.AddComponent<OpenScene>();
            logOut.Open.scene = "Login";
        });

        Tap(facebook);
        Assert.True(Engine.RunUntil(() => Fox.isLogin, Reply));
        // The server login is "fbID_" followed by the Facebook user id, just as "gID_" followed by
        // the Google player id below.
        Assert.Equal("fbID_1001", Fox.loginUser);
        Assert.Equal("Ann", Players.Player1.Name);
        Assert.Equal("facebook", Prefs.GetString("autologin"));
        PhotoCache.GetPhoto("fbID_1001");
        Assert.True(Engine.RunUntil(() => PhotoCache.Photos.ContainsKey("fbID_1001"), Reply));
        // The 40x20 source is stored 128 wide, so the photo is rescaled before it reaches the
        // cache.
        Assert.Equal(128, PhotoCache.Photos["fbID_1001"].texture.width);

        // Logging out ends the server session, signs out of Facebook and empties autologin, so the
        // next start won't sign in by itself.
        Tap(exit);
        Assert.False(Fox.isLogin);
        Assert.False(Singleton<SPFacebook>.Instance.IsLoggedIn);
        Assert.Equal(string.Empty, Prefs.GetString("autologin"));

        Tap(google);
        Assert.True(Engine.RunUntil(() => Fox.isLogin, Reply));
        Assert.Equal("gID_2002", Fox.loginUser);
        Assert.Equal("Bob", Players.Player1.Name);
        Assert.Equal(-1, UserStat("fbID_1001").GetInt("id"));

        // A second Google sign-in must land on the same account again, "gID_2002", rather than a
        // new one.
        Tap(exit);
        Assert.False(Fox.isLogin);
        Tap(google);
        Assert.True(Engine.RunUntil(() => Fox.isLogin, Reply));
        Assert.Equal("gID_2002", Fox.loginUser);
        Assert.Empty(Engine.Errors);
    }

    // ---- avatars and camera photo ----

    [Fact]
    public void ChosenAvatarAndCameraPhotoReachOtherDevices()
    {
        Vector3 cardAt = new Vector3(-3, 0, -1), cameraAt = new Vector3(3, 0, -1);
        AvatarCard card = null;
        GetAndroidPhoto camera = null;
        SignIn(() =>
        {
            card = Avatar(cardAt, new Color32(0, 0, 255, 255));
            camera = Wire(TableScene.Btn("Camera", cameraAt, Size).gameObject.AddComponent<GetAndroidPhoto>());
        });
        // A second client on the same server, used to read what other players are shown.
        Device other = NewDevice();
        // The GetUserPhoto request for this device's login, reused for both asks below.
        SFSObject ask = P("login", Fox.loginUser);

        // Tapping the card makes its sprite Player1's photo and uploads it. The other device polls
        // until the photo bytes are non-empty and must get exactly the PNG encoding of that
        // sprite.
        Tap(cardAt);
        Assert.Same(card.imgContent.sprite, Players.Player1.Photo);
        byte[] sent = card.imgContent.sprite.texture.EncodeToPNG();
        Assert.Equal(sent, other.AskUntil("GetUserPhoto", ask, r => r.GetByteArray("photo").Length > 0).GetByteArray("photo"));

        // The camera hands back a 300x200 image, and the icon ends up 100 wide, so the picture is
        // scaled down before use.
        AndroidCamera.ImageFile = PngFile("camera.png", 300, 200, new Color32(0, 200, 0, 255));
        Tap(cameraAt);
        Assert.Equal(100, camera.sprIco.sprite.texture.width);
        // Polls until the bytes differ from the avatar's, because the earlier upload is still what
        // the server holds until the camera photo lands.
        byte[] photo = other.AskUntil("GetUserPhoto", ask, r => !r.GetByteArray("photo").SequenceEqual(sent)).GetByteArray("photo");
        Assert.Equal(camera.sprIco.sprite.texture.EncodeToPNG(), photo);
        Assert.Empty(Engine.Errors);
    }

    // ---- change of name ----

    [Fact]
    public void ChangedNameIsCleanedAndTheServerUsesIt()
    {
        SignIn();
        Statistic stat = null;
        Open(() =>
        {
            stat = TableScene.Obj("Statistic", Vector3.zero).AddComponent<Statistic>();
            stat.ligabar = Wire(TableScene.Obj("LigaBar", Vector3.zero, stat.transform).AddComponent<LigaBar>());
            Wire(stat);
        });
        // One frame lets Statistic fill the name field with the current login.
        Frames(1);
        Assert.Equal(Fox.loginUser, stat.InputName.text);

        // The surrounding spaces, the hyphen and the "!" are all dropped, giving "AnnLee". The
        // chat message sent afterwards must carry that name, showing the server took the change.
        stat.InputName.text = " Ann-Lee! ";
        stat.OnChangeName();
        Assert.Equal("AnnLee", stat.NameText.text);
        Fox.SendToChat("hi", "global");
        Assert.True(Engine.RunUntil(() => Chat.GetMessages().Count == 1, Reply));
        Assert.Equal("AnnLee", Chat.GetMessages()[0].name);
        Assert.Empty(Engine.Errors);
    }

    // ---- championship ----

    /// <summary>
    /// A rival with 30 points; then this device, past the local leagues, signs in and the start
    /// screen enrols it.
    /// </summary>
    Device Enrolled()
    {
        PlayerPrefs.SetInt("LigaScore_-3", 3); // an earlier run ended the local leagues
        PlayerPrefs.SetInt("LigaScore_-2", 3);
        PlayerPrefs.SetInt("LigaScore_-1", 350);
        // The rival enrols in championship 1 and reports a won game worth 30 points. GetScoreChamp
        // confirms the server stored them before this device joins.
        Device rival = NewDevice();
        rival.Ask("StartChamp", P("id", 1));
        rival.Send("SetScoreChamp", P("score", 30, "win", true, "leave", false));
        Assert.Equal(30, rival.Next("GetScoreChamp").GetInt("score"));

        SignIn();
        startChamp start = null;
        Open(() =>
        {
            Wire(TableScene.Obj("LigaIcon", Vector3.zero).AddComponent<LigaCurrentIcon>());
            start = Wire(TableScene.Obj("StartChamp", Vector3.zero).AddComponent<startChamp>());
        });
        // startChamp hides itself once enrolment is done. The first league mark must show, the
        // second stay hidden, and numLiga must be 0.
        Assert.True(Engine.RunUntil(() => !start.gameObject.activeSelf, Reply));
        Assert.True(start.Liga1.activeSelf);
        Assert.False(start.Liga2.activeSelf);
        Assert.Equal(0, Ligas.numLiga);
        return rival;
    }

    /// <summary>The championship lobby, its boards dragged within a band and its tabs pressed.</summary>
    static champLobby Lobby(GameObject endScene)
    {
        champLobby lobby = TableScene.Obj("ChampLobby", Vector3.zero).AddComponent<champLobby>();
        // Rows on every board are cloned from this champLider.
        lobby.LiderObj = Engine.Prefab(() => Lider("Lider").gameObject);
        lobby.endChampScene = endScene;
        (lobby.minMX, lobby.maxMX, lobby.minMY, lobby.maxMY) = (-5f, 5f, -4f, 3f);
        Wire(lobby);
        // The tab is moved to (6, 4) and given a 2D collider, so a tap at its position reaches it.
        lobby.Top100Tab.transform.position = new Vector3(6f, 4f);
        lobby.Top100Tab.AddComponent<BoxCollider2D>();
        return lobby;
    }

    [Fact]
    public void ChampionshipEnrolsShowsBoardsAndEndsWithPlaceGoalAndBonus()
    {
        // With Serve(4), the championship time read back into Stats.SecondTimeToEndChamp falls
        // between 1 and 4 seconds, short enough for the test to sleep through the end.
        Serve(4);
        Device rival = Enrolled();
        champLobby lobby = null;
        champEnd end = null;
        Open(() =>
        {
            end = TableScene.Obj("ChampEnd", Vector3.zero).AddComponent<champEnd>();
            // The end screen's own row, plus three rows for the standings. The rows are parented
            // here, so Lider sets noadded on them.
            end.me = Lider("Me", end.transform);
            end.users = Enumerable.Range(0, 3).Select(i => Lider("Row" + i, end.transform)).ToList();
            // The goal thresholds the end screen reads. At second place the test expects the goal
            // met, shown as "1 000" with a space between the thousands, and 1000 coins from the
            // bonus.
            end.goalINT = new[] { 0, 1000, 5000, 10000 };
            end.goalOK = Tools.CreateSprite(Png(1, 1, new Color32(0, 255, 0, 255)), "ok");
            end.goalFail = Tools.CreateSprite(Png(1, 1, new Color32(255, 0, 0, 255)), "fail");
            end.bonuses = TableScene.Obj("BonusMenu", Vector3.zero).AddComponent<Bonuses>();
            end.BonusMenu = end.bonuses.gameObject;
            end.BonusMenu.SetActive(false);
            // The end screen starts inactive. The lobby is handed it as endChampScene and is
            // itself inactive once the period ends.
            Wire(end).gameObject.SetActive(false);
            lobby = Lobby(end.gameObject);
        });
        // Waits until both players appear on the main board and in the Top 100 list. The true
        // argument counts inactive rows too, since the Top 100 tab isn't open.
        Assert.True(Engine.RunUntil(() => lobby.Liders.GetComponentsInChildren<champLider>().Length == 2
            && lobby.Top100List.GetComponentsInChildren<champLider>(true).Length == 2, Reply));
        // The rival, at 30 points, must hold first place.
        champLider best = lobby.Liders.GetComponentsInChildren<champLider>().Single(l => l.numPos == 1);
        Assert.Equal(rival.Login, best.login);
        Assert.Equal("30", best.score.text);
        Assert.Equal(2, lobby.LidersAll.GetComponentsInChildren<champLider>().Length);
        Frames(50);
        Assert.InRange(Stats.SecondTimeToEndChamp, 1, 4);
        Assert.False(lobby.finishPanel.activeSelf);

        Thread.Sleep(Stats.SecondTimeToEndChamp * 1000); // the period ends on the server's clock
        Assert.True(Engine.RunUntil(() => end.me.num.text == "2", Reply));
        Assert.False(lobby.gameObject.activeSelf);
        Assert.Equal("TOP 2", end.topText.text);
        // Finishing second is counted in Stats.countWin2.
        Assert.Equal(1, Stats.countWin2);
        Assert.Same(end.goalOK, end.sprGoal.sprite);
        Assert.Equal("1 000", end.goalText.text);
        Assert.Equal(rival.Login, end.users[0].login);
        Assert.Equal(Fox.loginUser, end.users[1].login);
        Assert.True(end.bonuses.isGlobalSettings);
        Wire(end.bonuses);
        int coins = Stats.Coins;
        // MouseDown is sent straight to the end screen and then to the bonus menu, not tapped. The
        // bonus adds exactly 1000 coins.
        end.SendMessage("MouseDown");
        end.bonuses.SendMessage("MouseDown");
        Assert.Equal(coins + 1000, Stats.Coins);
        // The server reports the ended championship to a player once: the first ask gives true, a
        // repeat gives false.
        Assert.True(rival.Ask("getLidersChampOfEnd", P()).GetBool("endchamp"));
        Assert.False(rival.Ask("getLidersChampOfEnd", P()).GetBool("endchamp"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChampionshipCountdownShowsWholeHoursAndMinutesAndTheTop100Scrolls()
    {
        Enrolled();
        champLobby lobby = null;
        Open(() => lobby = Lobby(TableScene.Obj("ChampEnd", Vector3.zero)));
        Assert.True(Engine.RunUntil(() => lobby.Top100List.GetComponentsInChildren<champLider>(true).Length == 2, Reply));
        Frames((int)(2.5f / Engine.FrameTime)); // of a week-long period, 6 days 23:59:5x are left
        Assert.Equal(("6", "23", "59"), (lobby.Days.text, lobby.Hours.text, lobby.Minutes.text));

        // Opening the Top 100 tab must show its list before the drag below.
        Tap(lobby.Top100Tab.transform.position);
        Assert.True(lobby.Top100List.activeSelf);
        Press(Vector3.zero);
        Press(new Vector3(0f, 2f)); // still held: a drag
        Release(new Vector3(0f, 2f));
        Assert.All(lobby.Top100List.GetComponentsInChildren<champLider>(), l => Assert.Equal(0.5f, l.offsetY)); // as far as the last row
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds a board row with six default level colours and a width of 0.5. noadded is true
    /// exactly when a parent is given, and the level text is set only after Wire.
    /// </summary>
    static champLider Lider(string name, Transform parent = null)
    {
        champLider l = TableScene.Obj(name, Vector3.zero, parent).AddComponent<champLider>();
        l.colorsLevel = new Color32[6];
        l.width = 0.5f;
        l.noadded = parent != null;
        Wire(l).level.text = "1";
        return l;
    }

    // ---- global chat ----

    [Fact]
    public void GlobalChatSendsReceivesFiltersAndShowsProfiles()
    {
        // English as the default language, so the chat filter starts as "English".
        loc.default_language = SystemLanguage.English;
        SignIn();
        Device other = NewDevice();
        // The other player stores 7 wins and level 4 on the server. Their profile card must show
        // these later.
        other.Ask("SendPref", P("pref", P("type", "int", "id", 1, "key", "countWins", "value", 7)));
        other.Ask("SendPref", P("pref", P("type", "int", "id", 2, "key", "level", "value", 4)));
        chatIn chat = null;
        ChatLastMessage last = null;
        Open(() =>
        {
            // The message prefab: a chatMessage plus a pad tagged "photoZone" below it. Tapping
            // that pad opens the sender's profile.
            GameObject message = Engine.Prefab(() =>
            {
                chatMessage m = Wire(TableScene.Obj("Message", Vector3.zero).AddComponent<chatMessage>());
                m.lineWidth = 0.3f;
                m.NormalWidth = 1f;
                // Wraps text at 20 characters. The padded message below trims to "Hello from here,
                // a" (18), "table by the window" (19) and "is free", because adding "table" to the
                // first line would make 24.
                m.wrapInt = 20;
                Pad("Photo", new Vector3(-1f, -0.5f, -1f), m.transform).tag = "photoZone";
                return m.gameObject;
            });
            chat = TableScene.Obj("Chat", Vector3.zero).AddComponent<chatIn>();
            chat.idChat = "global";
            chat.messagePrefab = message;
            chat.globalButton = Pad("Global", new Vector3(7.5f, 3.5f, -1f), chat.transform);
            chat.flagButton = Pad("Flag", new Vector3(7.5f, 2.5f, -1f), chat.transform);
            chat.langFilters.Add(new chatIn.LangFilter { lang = SystemLanguage.English, icon = TableScene.Blank });
            chat.info = TableScene.Obj("UserInfo", new Vector3(6f, 0f), chat.transform).AddComponent<chatUserInfo>();
            chat.info.gameObject.AddComponent<Animator>();
            chat.info.but_addFriend = Pad("AddFriend", new Vector3(6f, -3f, -1f), chat.info.transform);
            chat.info.close = Pad("Close", new Vector3(6f, 3f, -1f), chat.info.transform);
            Wire(chat.info);
            Wire(chat);
            // The one-line preview of the latest global message, as "login: " and a shortened text
            // ending in "...".
            last = TableScene.Obj("LastMessage", new Vector3(0f, -4.5f)).AddComponent<ChatLastMessage>();
            last.chanel = "global";
            Wire(last);
        });
        Frames(1);
        Assert.Equal("English", chat.filter);

        chat.input.text = " Hello from here, a table by the window is free ";
        chat.SendMessageToChat();
        Assert.True(Engine.RunUntil(() => chat.messages.Count == 1, Reply));
        Assert.Equal(new[] { "Hello from here, a", "table by the window", "is free" }, chat.messages[0].message.text.Split('\n').Select(l => l.Trim()));
        Assert.Equal(Fox.loginUser + ": Hello from...", last.text.text);

        // A Russian message updates the preview but not the list, which is filtered to English.
        // Tapping the global button drops the filter, and the count becomes 2.
        other.Send("SendToChat", P("text", "Privet", "id", "global", "lang", "Russian", "level", 3));
        Assert.True(Engine.RunUntil(() => last.text.text == other.Login + ": Privet", Reply));
        Assert.Single(chat.messages);
        Tap(chat.globalButton.transform.position);
        Assert.Equal(2, chat.messages.Count);

        Frames(20); // the list slides into place
        // The photo pad of the second, Russian message, used both to open the profile now and to
        // reopen it later.
        Vector3 photo = chat.messages[1].transform.Find("Photo").position;
        Tap(photo);
        Assert.Equal(other.Login, chat.info.login);
        // activButton turns true once the profile's stats have arrived from the server.
        Assert.True(Engine.RunUntil(() => chat.info.activButton, Reply));
        Assert.Equal("7", chat.info.wins.text);
        Assert.Equal("4", chat.info.level.text);
        Assert.True(chat.info.battleButton.activeSelf);

        // Adding a friend saves the login in the "friendsList" pref.
        Tap(chat.info.but_addFriend.transform.position);
        Assert.Equal(other.Login, PlayerPrefs.GetString("friendsList"));

        // The other device and a third one both look for a random game and are paired, so the
        // other player is in a game. Reopening the profile must then show inGameText and hide the
        // battle button.
        other.Send("FindRandomGame", P("name", "Oleg", "level", 4, "cue", "001"));
        NewDevice().Send("FindRandomGame", P("name", "Tom", "level", 1, "cue", "001"));
        other.Next("StartGame");
        Tap(chat.info.close.transform.position);
        Tap(photo);
        Assert.True(Engine.RunUntil(() => chat.info.inGameText.activeSelf, Reply));
        Assert.False(chat.info.battleButton.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // ---- settings sync ----

    [Fact]
    public void SettingsAreQueuedKeptOverARestartSentAndDropped()
    {
        Stats.countWins = 5; // not signed in yet: it waits in the queue
        // One entry now waits in the queue.
        Assert.Single(Prefs.Instance.prefs);

        // The queue outlives a restart. After sign-in it is sent, and countWins leaves the
        // "PrefsList" saved in PlayerPrefs.
        Restart();
        SignIn();
        Assert.True(Engine.RunUntil(() => !PlayerPrefs.GetString("PrefsList").Contains("countWins"), Reply));
        // A change made while signed in is sent too, and the wait ends when the queue is empty.
        Stats.countGames = 9;
        Assert.True(Engine.RunUntil(() => Prefs.Instance.prefs.Count == 0, Reply));
        // A fresh device reads both values back from the server.
        ISFSObject stat = NewDevice().Ask("GetUserStat", P("login", Fox.loginUser));
        Assert.Equal(5, stat.GetInt("wins"));
        Assert.Equal(9, stat.GetInt("countgames"));
    }

    // ---- player photos ----

    [Fact]
    public void PhotosAreAskedOnceCachedAndAnnouncedToEveryListener()
    {
        SignIn();
        Device other = NewDevice();
        // The other player uploads a 5x5 PNG, and Sync() runs before any card asks for it.
        other.Send("ChangePhoto", P("photo", Png(5, 5, new Color32(255, 0, 0, 255))));
        other.Sync();
        chatUserInfo[] cards = null;
        Open(() => cards = Enumerable.Range(0, 3).Select(i => Wire(TableScene.Obj("Card" + i, Vector3.zero).AddComponent<chatUserInfo>())).ToArray());
        int announced = 0;
        // Counts announcements for the other player's login only.
        PhotoCache.OnLoadPhoto += p => announced += p.login == other.Login ? 1 : 0;

        // Two cards ask at once. They must end with the very same sprite, announced a single time.
        foreach (chatUserInfo c in cards.Take(2)) { c.login = other.Login; c.LoadPhoto(); }
        Assert.True(Engine.RunUntil(() => cards.Take(2).All(c => c.photo.sprite != TableScene.Blank), Reply));
        Assert.Equal(5, cards[0].photo.sprite.texture.width);
        Assert.Same(cards[0].photo.sprite, cards[1].photo.sprite);
        // Fetching this device's own photo takes one more round trip, so a second announcement for
        // the other login would have come by then.
        PhotoCache.GetPhoto(Fox.loginUser);
        Assert.True(Engine.RunUntil(() => PhotoCache.Photos.ContainsKey(Fox.loginUser), Reply));
        Assert.Equal(1, announced);

        // Once the photo is cached, a third card gets the same sprite at once, with no frames run.
        cards[2].login = other.Login;
        cards[2].LoadPhoto();
        Assert.Same(cards[0].photo.sprite, cards[2].photo.sprite);
    }

    // ---- the photo cache ----

    [Fact]
    public void NewAvatarIsAskedAgainAfterItsOldPhotoWasCached()
    {
        Vector3 cardAt = new Vector3(0, 0, -1);
        SignIn(() => Avatar(cardAt, new Color32(0, 0, 255, 255)));
        string me = Fox.loginUser;
        PhotoCache.GetPhoto(me);
        Assert.True(Engine.RunUntil(() => PhotoCache.Photos.ContainsKey(me), Reply));
        // A login without a photo is still cached, as a null entry under its key.
        Assert.Null(PhotoCache.Photos[me]);

        Tap(cardAt);
        // Tapping the avatar must replace or drop the null entry, so that after this ask the entry
        // holds the new 6-wide photo.
        PhotoCache.GetPhoto(me);
        Assert.True(Engine.RunUntil(() => PhotoCache.Photos.ContainsKey(me), Reply));
        Assert.Equal(6, PhotoCache.Photos[me].texture.width);
    }
}
