/*
 * Plays each menu as a player would: it builds a scene from code, advances frames, taps buttons,
 * and then checks coins, prefs, timers and which objects are visible. Scenes are built either
 * inline through Scene(...) or registered by name with Engine.RegisterScene and loaded with
 * Engine.LoadScene, so a test can reload the same scene and see what it rebuilds from saved state.
 * Several tests call Restart halfway through, and the checks after it show which values must
 * outlive that restart. Each test ends by asserting that Engine.Errors is empty, so any error
 * logged during the run fails it. Dispose clears the camera image file set by the avatar test
 * before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static MenuScenes;
using static TableScene;
using Object = UnityEngine.Object;

/// <summary>The menus, one test each, run as a player runs them: frames, taps on buttons.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Tests call this between two halves and then check coins, prefs and timers again, so what
    /// they assert afterwards is what is expected to survive the restart.
    /// </summary>
    void Restart() => MenuScenes.Restart(DataPath);

    /// <summary>
    /// Binds a listener to port 0 so the system picks an unused loopback port, reads that port and
    /// releases it for the HTTP listener in the version test. The port is only known to be free at
    /// this moment; nothing reserves it between Stop and the listener's Start.
    /// </summary>
    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // The real port number is only assigned once Start has run; before that, LocalEndpoint
        // still shows port 0.
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Returns the first active CueCard whose nameItem equals id, or null when none matches,
    /// because Array.Find gives the default value.
    /// </summary>
    static CueCard Card(string id) => Array.Find(Object.FindObjectsOfType<CueCard>(), c => c.nameItem == id);

    [Fact]
    public void CueShopSellsACueOnTheSecondPageAndTheTableUsesIt()
    {
        // With 2000 coins, buying cue 003 below leaves exactly 0, so that purchase is expected to
        // cost the whole balance.
        Stats.Coins = 2000;
        Stats.AddExp(300);
        CueLoader shop = CueShop();
        // Thirty frames give the shop time to create its cards before any tap is made.
        Frames(30);
        Tap(Card("002"));
        // The up button turns to the second page, and the first page's object must then be
        // inactive.
        Tap(shop.up_btn);
        Assert.False(shop.currentObj[0].activeSelf);
        Tap(Card("003"));
        Frames(1);
        Assert.Equal(0, Stats.Coins);
        Assert.Equal("003", Prefs.GetString("selectcard_Cue"));
        // The selection marker is expected to move onto the second page button, because the
        // selected cue lives on that page.
        Assert.Equal(shop.page_btn[1].transform.position, shop.selectablePage.transform.position);

        Tap(shop.page_btn[0]);
        Tap(Card("002"));
        Frames(1);
        Assert.Equal("002", Prefs.GetString("selectcard_Cue"));
        Assert.Equal(shop.page_btn[0].transform.position, shop.selectablePage.transform.position);
        // Card 002 is already owned, so selecting it again shows "Upgrade" instead of a price. The
        // selected cue then has to carry over into an AI table game.
        Assert.Equal("Upgrade", Card("002").descr.text);

        LoadTable(session.eTypeGame.ai);
        Assert.Equal("002", CueManager.Instance.cue.sprite.name);
        Assert.Equal(28f, Players.Player1.TimeToTurn);
        Assert.Equal(2, Players.Player1.Accuracy);
        // The expected force is written as a sum, 1200 + 600 = 1800, for cue 002.
        Assert.Equal(1200 + 3 * 200, Main.instance.kickPanel.GetComponentInChildren<KickPanel>().maxForce);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CueUpgradeCountsDownAcrossARestartAndGemsFinishIt()
    {
        Stats.Coins = 1000;
        Stats.Gems = 5;
        Stats.AddExp(50);
        CueShop();
        Frames(30);
        // The first tap selects cue 002 and the second opens its upgrade panel, which the next
        // assertion requires.
        Tap(Card("002"));
        Tap(Card("002"));
        Frames(1);
        CueUpdate panel = CueUpdate.Instance;
        Assert.True(panel.content.activeSelf);
        // Reads as the current accuracy plus the step; the pref Cue_002accuracy is 2 here and 3
        // after the upgrade, when the text becomes "3+1".
        Assert.Equal("2+1", panel.accuracyInfo.text);
        Tap(panel.accuracyUpgrade);
        Frames(1);
        // The accuracy upgrade costs 700 coins: 1000 minus 700 leaves 300.
        Assert.Equal(300, Stats.Coins);
        Assert.True(panel.upgradeContent.activeSelf);
        // The upgrade timer runs for 600 seconds; the range allows for the frames that have
        // already passed.
        Assert.InRange(CueTimer.Instance.GetSeconds(), 590, 600);
        Assert.Equal("1", panel.gemsTitle.text);

        // One upgrade at a time: another cue's does not start (nor take coins) while it runs.
        Tap(Card("001"));
        Tap(Card("001"));
        Frames(1);
        Tap(panel.massUpgrade);
        Frames(1);
        Assert.Equal(300, Stats.Coins);
        // No timer with the id for cue 001 exists, so the second upgrade was refused rather than
        // queued.
        Assert.Null(Timer.Instance.GetTimer("idCueFromUpgrade_001"));
        // Selects 002 again so that its card is the one the shop shows after the restart.
        Tap(Card("002"));

        Restart();
        CueShop();
        Frames(30);
        Tap(Card("002"));
        Frames(1);
        panel = CueUpdate.Instance;
        Assert.True(panel.upgradeContent.activeSelf);
        // The countdown text survives the restart: either 10:00 or 09:50 through 09:59, depending
        // on how many frames have passed.
        Assert.Matches("^(10:00|09:5[0-9])$", panel.progressTime.text);
        Assert.Equal(2, Prefs.GetInt("Cue_002accuracy"));
        // Tapping this button ends the running upgrade by spending one gem (5 to 4) and raising
        // accuracy from 2 to 3. It also removes the cue's timer.
        Tap(panel.UpgradeWithCoins);
        Frames(2);
        Assert.Equal(4, Stats.Gems);
        Assert.Equal(3, Prefs.GetInt("Cue_002accuracy"));
        Assert.Null(Timer.Instance.GetTimer("idCueFromUpgrade_002"));
        Assert.True(panel.upgradesContent.activeSelf);
        Assert.Equal("3+1", panel.accuracyInfo.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void VersionCheckOpensTheUpdateWindowOnlyForAHigherNumber()
    {
        // The local HTTP server answers every request with the current value of remote, whatever
        // path is asked for.
        int port = FreePort();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The lambda below captures this variable, so setting it to "3" later changes every later
        // response without restarting the server.
        string remote = "4";
        Task.Run(async () =>
        {
            while (server.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once the listener is stopped by the using block at the
                // end of the test, and that ends the loop.
                try { ctx = await server.GetContextAsync(); } catch (Exception) { return; }
                byte[] body = Encoding.UTF8.GetBytes(remote);
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        });
        // The Controller gets local version 3 and a one-second pause, and goes to Menu unless it
        // shows the update window.
        Engine.RegisterScene("Start", () =>
        {
            Controller c = Obj("Controller", Vector3.zero).AddComponent<Controller>();
            c.urlToCheck = "http://127.0.0.1:" + port + "/version.txt";
            c.version = 3;
            c.pauseInSec = 1;
            c.SceneToLoad = "Menu";
            // The update window prefab carries an Animator, so counting Animators counts open
            // update windows.
            c.prefabUpdateWindow = Engine.Prefab(() => { GameObject w = new GameObject("UpdateWindow"); w.AddComponent<Animator>(); return w; });
        });
        Engine.LoadScene("Start");
        Frames(60);
        // The server reports 4 against local version 3: one window opens and the scene stays on
        // Start.
        Assert.Single(Object.FindObjectsOfType<Animator>());
        Assert.Equal("Start", SceneManager.GetActiveScene().name);

        // With equal versions the controller loads Menu and opens no window.
        remote = "3";
        Engine.LoadScene("Start");
        Frames(60);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Object.FindObjectsOfType<Animator>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MainMenuCardShowsThePlayerAndGivesTheFirstLaunchGiftsOnce()
    {
        // The login "p1" is the key that PhotoCache.AddPhoto uses below; the displayed name is
        // "Player1" regardless.
        Players.Player1.Login = "p1";
        Prefs.SetString("selectcard_Flag", "de");
        MainMenuPlayerInfo info = null;
        // The same build runs again after the restart, so both halves check an identical card.
        Action build = () =>
        {
            info = Obj("PlayerInfo", new Vector3(-6f, 4f)).AddComponent<MainMenuPlayerInfo>();
            info.userImg = Spr("Photo", new Vector3(-7f, 4f), info.transform);
            info.userFlag = Spr("Flag", new Vector3(-6.5f, 4.5f), info.transform);
            info.userName = Text("Name", new Vector3(-5f, 4.5f), info.transform);
            info.userlevel = Text("Level", new Vector3(-5f, 4f), info.transform);
        };
        Scene(build);
        Frames(1);
        Assert.Equal("Player1", info.userName.text);
        Assert.Equal("de", info.userFlag.sprite.name);
        // The flag pref is copied into the player's Flag as well as shown on the card.
        Assert.Equal("de", Players.Player1.Flag);
        Sprite photo = Sprite("Avatars/02");
        // The photo is added after the card was built, and the card's image must already be the
        // same sprite, so the card picks up later cache entries.
        PhotoCache.AddPhoto("p1", photo);
        Assert.Same(photo, info.userImg.sprite);
        // First-launch gifts: 1000 coins, 10 hints and a Cue_001time pref of 6.
        Assert.Equal((1000, 10, 6), (Stats.Coins, Stats.Hint, Prefs.GetInt("Cue_001time")));

        Restart();
        Scene(build);
        Frames(1);
        // After the restart the counts stay the same rather than doubling, so the gifts are given
        // only once.
        Assert.Equal((1000, 10), (Stats.Coins, Stats.Hint));
        Assert.Same(photo, info.userImg.sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DailyBonusContinuesTheStreakPaysTheDayAndOpensTheWheel()
    {
        // Writes yesterday's date straight to PlayerPrefs in the MM/dd/yyyy invariant format, so
        // the stored streak of 2 counts as continuing today.
        PlayerPrefs.SetString("daySevenDays", DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
        Prefs.SetInt("numDayFromSevenDays", 2);
        Stats.Gems = 1;
        DailyBonus daily = null;
        Action build = () =>
        {
            Button btn = Btn("DailyBonus", Vector3.zero, Size(10f, 4f));
            daily = btn.gameObject.AddComponent<DailyBonus>();
            daily.content = Obj("Content", Vector3.zero, btn.transform);
            daily.content.SetActive(false);
            daily.checks = new GameObject[7];
            daily.planes = new SpriteRenderer[7];
            daily.bonuses = new List<DailyBonus.bonus>();
            // Seven days; when i % 3 == 0 the day pays gems, otherwise coins, with count 100 * (i
            // + 1). Day 3 therefore pays 400 gems.
            for (int i = 0; i < 7; i++)
            {
                daily.planes[i] = Spr("Day" + i, new Vector3(i * 1.4f - 4.2f, 0f), daily.content.transform);
                daily.checks[i] = Obj("Check", daily.planes[i].transform.position, daily.planes[i].transform);
                daily.bonuses.Add(new DailyBonus.bonus { numDay = i, type = i % 3 == 0 ? DailyBonus.bonus.eType.gems : DailyBonus.bonus.eType.coins, count = 100 * (i + 1) });
            }
            daily.dailyColor = new Color32(255, 200, 0, 255);
            daily.normalColor = new Color32(255, 255, 255, 255);
            daily.fortuneObj = Engine.Prefab(() => { GameObject w = new GameObject("FortuneWheel"); w.AddComponent<Animator>(); return w; });
        };
        Scene(build);
        Frames(1);
        Assert.Equal(3, daily.numDay);
        Assert.True(daily.content.activeSelf);
        // Days 0 to 3 are checked, today included, and only today's plane takes dailyColor.
        Assert.Equal(new[] { true, true, true, true, false, false, false }, Array.ConvertAll(daily.checks, c => c.activeSelf));
        Assert.Equal(daily.dailyColor, (Color32)daily.planes[3].color);

        Tap(daily);
        Frames(1);
        // 1 gem plus day 3's 400 gives 401. The wheel's Animator appears, and the bonus object is
        // gone.
        Assert.Equal(401, Stats.Gems);
        Assert.Single(Object.FindObjectsOfType<Animator>());
        Assert.Null(Object.FindObjectOfType<DailyBonus>());

        // Later the same day the bonus is not offered again.
        Scene(build);
        Frames(1);
        Assert.Null(Object.FindObjectOfType<DailyBonus>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FortuneWheelPaysTheCellUnderThePointerAndShowsRewardsOneAtATime()
    {
        // A fixed seed makes the spin results the same on every run.
        UnityEngine.Random.InitState(7);
        // One gem pays for the single paid spin; the later check for 0 gems shows it was spent.
        Stats.Gems = 1;
        FortuneWheel wheel = null;
        FortuneFreeButton free = null;
        BonusWin win = null;
        Scene(() =>
        {
            win = Bonuses();
            wheel = Wheel();
            // Eight cells paying 100 through 800 coins.
            for (int i = 0; i < 8; i++) wheel.prefCells.Add(Cell(FortuneCell.eType.coins, 100 * (i + 1)));
            free = wheel.freespintBtn.gameObject.AddComponent<FortuneFreeButton>();
            free.btn = wheel.freespintBtn;
            free.timerName = "FreeSpin";
            // The free spin then locks for 3600 seconds, which the timer text below shows as
            // 01:00:00 or 59:5x.
            free.timeSeconds = 3600;
            free.timerObj = Obj("Timer", new Vector3(4f, -4.6f), free.transform);
            free.timerProgress = Obj("Bar", new Vector3(4f, -4.6f), free.timerObj.transform).transform;
            free.timerText = Text("Text", new Vector3(4f, -4.6f), free.timerObj.transform);
        });
        Frames(10);
        Assert.Equal(8, wheel.cells.Count);

        // Taps a spin button and waits for the wheel to stop, up to the limit given to
        // Engine.RunUntil. It then takes the cell highest on screen as the one under the pointer
        // and checks that the coins gained equal that cell's Count.
        int Spin(Button btn)
        {
            int before = Stats.Coins;
            Tap(btn);
            Assert.True(wheel.isSpin);
            Assert.True(Engine.RunUntil(() => !wheel.isSpin, 2000));
            FortuneCell shown = wheel.cells[0];
            foreach (FortuneCell c in wheel.cells)
                if (c.transform.position.y > shown.transform.position.y) shown = c;
            Assert.Equal(shown.Count, Stats.Coins - before);
            return Stats.Coins - before;
        }
        int first = Spin(wheel.spintBtn);
        Assert.Equal(0, Stats.Gems);
        Assert.True(win.Content.activeSelf);
        // With 0 gems a paid spin does not start.
        Tap(wheel.spintBtn);
        Assert.False(wheel.isSpin);

        int second = Spin(wheel.freespintBtn);
        Assert.True(free.btn.isDisable);
        Assert.Matches("^(01:00:00|59:5[0-9])$", free.timerText.text);
        Tap(wheel.freespintBtn);
        Assert.False(wheel.isSpin);

        // Rewards are queued: the window first shows the paid spin's amount, and closing it shows
        // the free spin's amount. A second close hides the window.
        Assert.Equal(first.ToString(), win.BonusCount.text);
        Tap(win.btnClose);
        Assert.Equal(second.ToString(), win.BonusCount.text);
        Assert.True(win.Content.activeSelf);
        Tap(win.btnClose);
        Assert.False(win.Content.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Builds a list card prefab of type T with an Image child, set as imgContent on avatar and
    /// flag cards. It also adds a ScrolElement 2 units wide, which the Scroll uses to lay the cards
    /// out.
    /// </summary>
    static GameObject ListCard<T>(string tag) where T : Card => Engine.Prefab(() =>
    {
        T card = Card<T>(tag, Vector3.zero, null, tag);
        SpriteRenderer img = Spr("Image", Vector3.zero, card.transform);
        if (card is AvatarCard a) a.imgContent = img;
        if (card is FlagCard f) f.imgContent = img;
        card.gameObject.AddComponent<ScrolElement>().Width = 2f;
        return card.gameObject;
    });

    /// <summary>
    /// Places a scroll at x -8.5 and accepts touches only within 1.5 units above or below its row.
    /// </summary>
    static Scroll List(string name, float y)
    {
        Scroll scroll = Obj(name, new Vector3(-8.5f, y)).AddComponent<Scroll>();
        scroll.padding = 0.5f;
        scroll.minTouchY = y - 1.5f;
        scroll.maxTouchY = y + 1.5f;
        return scroll;
    }

    [Fact]
    public void AvatarAndFlagCardsComeFromTheListsAndTheCameraGivesASquarePhoto()
    {
        // A 40x20 image whose middle 20 columns are red and whose outer 10-column bands are blue.
        // A square taken from the centre is all red, whereas squeezing the full width into 100
        // pixels would put source column 4, which is blue, at x 10.
        string png = Path.Combine(DataPath, "photo.png");
        Directory.CreateDirectory(DataPath);
        Texture2D shot = new Texture2D(40, 20);
        for (int x = 0; x < 40; x++) for (int y = 0; y < 20; y++) shot.SetPixel(x, y, x < 10 || x >= 30 ? new Color(0f, 0f, 1f) : new Color(1f, 0f, 0f));
        File.WriteAllBytes(png, shot.EncodeToPNG());
        // The camera reads this file; Dispose sets it back to null.
        AndroidCamera.ImageFile = png;
        Stats.Coins = 500;
        Stats.AddExp(50);
        AvatarFlagSetter card = null;
        GetAndroidPhoto camera = null;
        Scene(() =>
        {
            AvatarLoaderXML avatars = Obj("Avatars", Vector3.zero).AddComponent<AvatarLoaderXML>();
            avatars.cardPref = ListCard<AvatarCard>("Avatar");
            avatars.scroll = List("AvatarList", 2f);
            avatars.parent = avatars.scroll.transform;
            avatars.AvaXML = Resources.Load<TextAsset>("Avatars");
            avatars.patch = "Avatars/";
            FlagsLoaderXML flags = Obj("Flags", Vector3.zero).AddComponent<FlagsLoaderXML>();
            flags.cardPref = ListCard<FlagCard>("Flag");
            flags.scroll = List("FlagList", -2.5f);
            flags.parent = flags.scroll.transform;
            flags.FlagXML = Resources.Load<TextAsset>("Flags");
            flags.patch = "Flags/";
            card = Obj("PlayerCard", new Vector3(7.5f, 4f)).AddComponent<AvatarFlagSetter>();
            card.Avatar = Spr("Avatar", new Vector3(7.5f, 4f), card.transform);
            card.Flag = Spr("Flag", new Vector3(8.3f, 4.5f), card.transform);
            AvatarReload reload = card.Avatar.gameObject.AddComponent<AvatarReload>();
            reload.ava = card.Avatar;
            camera = Btn("Camera", new Vector3(7.5f, 0f), Size(1.5f, 1.5f)).gameObject.AddComponent<GetAndroidPhoto>();
            camera.sprIco = Spr("Photo", new Vector3(7.5f, 0f), camera.transform);
        });
        Frames(2);
        Card Find(string name) => Array.Find(Object.FindObjectsOfType<Card>(), c => c.name == name);
        // Eleven cards in all, from the avatar and flag XML lists together.
        Assert.Equal(11, Object.FindObjectsOfType<Card>().Length);

        // Avatar 04 stays locked at this experience: coins are unchanged and its lock text reads
        // "XP 3".
        Tap(Find("Avatar_04"));
        Tap(Find("Avatar_03"));
        Frames(1);
        // Avatar 03 costs 300 (500 to 200) and becomes both the player's photo and the card's
        // sprite.
        Assert.Equal(200, Stats.Coins);
        Assert.Equal("03", Players.Player1.Photo.name);
        Assert.Same(Players.Player1.Photo, card.Avatar.sprite);
        Assert.Equal("XP 3", Find("Avatar_04").locktext.text);

        Tap(Find("Flag_de"));
        Frames(1);
        // Flag de costs the remaining 200. Switching to us changes the descriptions, so only the
        // current flag reads "Selected".
        Assert.Equal(0, Stats.Coins);
        Assert.Equal("de", card.Flag.sprite.name);
        Tap(Find("Flag_us"));
        Frames(1);
        Assert.Equal("us", card.Flag.sprite.name);
        Assert.Equal(new[] { "Selected", "Select" }, new[] { Find("Flag_us").descr.text, Find("Flag_de").descr.text });

        Tap(camera);
        Texture2D photo = camera.sprIco.sprite.texture;
        // The result is square, 100x100, and red at x 10, so it was cropped from the centre and
        // not squeezed.
        Assert.Equal((100, 100), (photo.width, photo.height));
        Assert.Equal(new Color32(255, 0, 0, 255), (Color32)photo.GetPixel(10, 50));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StatisticScreenShowsTheCountsAndItsTabsSwitch()
    {
        // 160 experience is expected to show as level 2.
        Stats.AddExp(160);
        Stats.countGames = 9;
        Stats.countWins = 7;
        Stats.countBalls = 40;
        Statistic stats = null;
        TabStats[] tabs = new TabStats[2];
        GameObject[] pages = new GameObject[2];
        Scene(() =>
        {
            stats = Obj("Statistic", Vector3.zero).AddComponent<Statistic>();
            Transform t = stats.transform;
            stats.InputName = Obj("Input", new Vector3(0, 4f), t).AddComponent<UnityEngine.UI.InputField>();
            // Only fields still null are filled, so any TextMesh already set keeps its object.
            foreach (FieldInfo f in typeof(Statistic).GetFields()) // the name and the counts
                if (f.FieldType == typeof(TextMesh) && f.GetValue(stats) == null) f.SetValue(stats, Text(f.Name, Vector3.zero, t));
            stats.ligaSPR = Spr("Liga", new Vector3(5f, 3f), t);
            stats.ligaL3 = Sprite("Flags/us");
            stats.ligabar = LeagueBar(t);
            for (int i = 0; i < 2; i++)
            {
                pages[i] = Obj("Page" + i, Vector3.zero, t);
                tabs[i] = Btn("Tab" + i, new Vector3(i * 3f - 1.5f, 3f), Size(2.5f, 1f), t).gameObject.AddComponent<TabStats>();
                tabs[i].isFirst = i == 0;
                tabs[i].EnableObj = new[] { pages[i] };
                tabs[i].EnabTextColor = new[] { Text("Caption", tabs[i].transform.position, tabs[i].transform) };
            }
            for (int i = 0; i < 2; i++)
            {
                tabs[i].DisableObj = new[] { pages[1 - i] };
                tabs[i].DisabTextColor = tabs[1 - i].EnabTextColor;
                tabs[i].TextColorEnab = new Color32(255, 255, 255, 255);
                tabs[i].TextColorDisab = new Color32(128, 128, 128, 255);
                // The sprite lists are left empty; only the pages and caption colours are under
                // test.
                tabs[i].EnableSPR = tabs[i].DisableSPR = tabs[i].EnabSprColor = tabs[i].DisabSprColor = new SpriteRenderer[0];
            }
        });
        Frames(1);
        // 7 wins in 9 games is 77.7 %, shown as "77 %".
        Assert.Equal(new[] { "Player1", "2", "9", "7", "77 %", "40" },
            new[] { stats.InputName.text, stats.levelText.text, stats.gamesText.text, stats.winsText.text, stats.winLoseText.text, stats.ballsText.text });
        Assert.Equal("us", stats.ligaSPR.sprite.name);
        Assert.True(stats.ligabar.fx_rays[0].activeSelf);
        Assert.Equal((true, false), (pages[0].activeSelf, pages[1].activeSelf));

        Tap(tabs[1]);
        Assert.Equal((false, true), (pages[0].activeSelf, pages[1].activeSelf));
        // After switching, the first tab's caption takes the disabled grey.
        Assert.Equal(new Color32(128, 128, 128, 255), (Color32)tabs[0].EnabTextColor[0].color);

        // Spaces, the hyphen and the exclamation mark are removed, leaving "AnnLee" for both the
        // player and the label.
        stats.InputName.text = " Ann-Lee! ";
        stats.SendMessage("OnChangeName");
        Assert.Equal(("AnnLee", "AnnLee"), (Players.Player1.Name, stats.NameText.text));

        // Showing the second page hides the first, so only one page is active at a time.
        ManagerGameTabs.Instance.Show(pages[0]);
        ManagerGameTabs.Instance.Show(pages[1]);
        Assert.Equal((false, true), (pages[0].activeSelf, pages[1].activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LocalLeaguesShowProgressPayPrizesAndReplayTheTimedLeague()
    {
        LeagueScreen screen = null;
        Engine.RegisterScene("Leagues", () => { TableScene.Camera(); screen = new LeagueScreen(); });
        // Reloads the league scene so each check sees the screen rebuilt from the current league
        // state.
        void Back() { Engine.LoadScene("Leagues"); Frames(1); }
        // The league on display is the one lobby whose object is active.
        LobbyLigas.Lobby Shown() => screen.lobby.lobbys.Find(l => l.lobby.activeSelf);
        Back();
        Assert.Equal(-3, Shown().numLiga);
        Assert.Equal("us", screen.icon.icon.sprite.name);

        // A league game won: the first league ends at once; its prize, then the next league.
        Ligas.Instance.AddScore(10, true);
        Back();
        // The first league pays 500 coins when its prize is tapped, and the next league shows its
        // own sprite and bar plane.
        Assert.Equal("500", screen.prize.prizeText.text);
        Tap(screen.prize);
        Assert.Equal(500, Stats.Coins);
        Assert.Equal("gb", screen.newLiga.ligaSPR.sprite.name);
        Assert.Equal(screen.newLiga.ligabar.activePlane, screen.newLiga.ligabar.ligasPlanes[1].sprite);
        Tap(screen.newLiga);
        Assert.Equal(-2, Shown().numLiga);

        // Two wins and one loss: the score reads 2 of 3 with two stars, so a lost game added
        // nothing. The bar scale is 2/3, about 0.667.
        Ligas.Instance.AddScore(2, true);
        Ligas.Instance.AddScore(5, false);
        Back();
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(Shown().stars, s => s.activeSelf));
        Assert.Equal("2 / <size=110>3</size>", Shown().score.text);
        Assert.Equal(2f / 3f, Shown().progress.localScale.x, 3);

        // One more win completes the league; its prize is 2 gems, and the next league shown is the
        // timed league -1.
        Ligas.Instance.AddScore(1, true);
        Back();
        Tap(screen.prize);
        Assert.Equal(2, Stats.Gems);
        Tap(screen.newLiga);
        Frames(1);
        LobbyLigas.Lobby timed = Shown();
        Assert.Equal(-1, timed.numLiga);
        // Six hours on the timer, give or take the frames that have passed.
        Assert.Matches("^(06:00:00|05:59:5[0-9])$", timed.time.text);
        Assert.Equal((true, false), (timed.button.gameObject.activeSelf, timed.button_replay.gameObject.activeSelf));

        // Six hours later the league is over; replay starts it again from nothing.
        Ligas.Instance.AddScore(100, true);
        // Ending the timer makes the league's time run out without waiting.
        Timer.Instance.GetTimer("Liga-1Timer").EndTimer();
        Frames(1);
        Assert.Equal((false, true), (timed.button.gameObject.activeSelf, timed.button_replay.gameObject.activeSelf));
        Tap(timed.button_replay);
        // Replay resets the score of league -1 to 0 and shows the play button again.
        Assert.Equal(0, Ligas.Instance.ligas[-1].Score);
        Assert.Equal((true, false), (timed.button.gameObject.activeSelf, timed.button_replay.gameObject.activeSelf));
        Timer.Instance.GetTimer("Liga-1Timer").EndTimer();
        Tap(screen.restart);
        // Restart starts the ended timer again, and the screen then shows a different icon.
        Assert.False(Timer.Instance.GetTimer("Liga-1Timer").isEnded);
        Back();
        Assert.Equal("ru", screen.icon.icon.sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RewardedAdsPayWithACooldownFreeVideosEarnThePackAndInterstitialsHoldPresses()
    {
        Prize prize = null;
        InAppCardFreeVideo offer = null;
        BonusWin win = null;
        Scene(() =>
        {
            Obj("Ads", Vector3.zero).AddComponent<Ads>();
            win = Bonuses();
            prize = Btn("Prize", new Vector3(-5f, 1f), Size(2f, 2f)).gameObject.AddComponent<Prize>();
            prize.btn = Btn("Watch", new Vector3(-5f, 1f), Size(2f, 2f), prize.transform);
            prize.bonus = new Prize.Bonus { Type = Prize.Bonus.eType.Coins, Count = 100 };
            prize.timerBonus = new Prize.TimerBonus { Time = 600, Name = "coins" };
            prize.info = Text("Info", new Vector3(-5f, 0f), prize.transform);
            prize.timerObj = Obj("Timer", new Vector3(-5f, 0f), prize.transform);
            prize.timer = Obj("Bar", new Vector3(-5f, 0f), prize.timerObj.transform).transform;

            offer = Offer();
        });
        Frames(2);
        // Frames needed to cover the ad's display time, plus one; for example, 2.5 s at 0.02 s per
        // frame gives 126.
        int shown = (int)(ChartboostSDK.Chartboost.SecondsShown / Engine.FrameTime) + 1;
        Ads.Instance.Show();
        // While the ad is showing, the tap pays nothing.
        Tap(prize);
        Assert.Equal(0, Stats.Coins);
        Frames(shown);

        Tap(prize);
        Assert.Equal(100, Stats.Coins);
        Assert.Equal("100", win.BonusCount.text);
        Frames(1);
        // After payment the watch button hides and the info shows the 600-second cooldown as 10:00
        // or 09:5x.
        Assert.False(prize.btn.gameObject.activeSelf);
        Assert.Matches("^(10:00|09:5[0-9])$", prize.info.text);
        Tap(prize);
        Assert.Equal(100, Stats.Coins);
        // Ending the cooldown timer brings the button back, and the next tap pays another 100.
        Timer.Instance.GetTimer("BonusTimer_coins").EndTimer();
        Frames(2);
        Assert.True(prize.btn.gameObject.activeSelf);
        Tap(prize);
        Assert.Equal(200, Stats.Coins);

        // Interstitials come on every other call.
        Ads.Instance.Show();
        Assert.True(mt.GetActiveLayer(0));
        Ads.Instance.Show();
        // A tap during the ad leaves progress at 0/2; once the ad has passed, the next tap counts.
        Tap(offer.btn_free);
        Assert.Equal("0/2", offer.barr.minValueText.text);
        Frames(shown);
        Tap(offer.btn_free);
        Assert.Equal("1/2", offer.barr.minValueText.text);
        Frames(1);
        Assert.False(offer.btn_free.gameObject.activeSelf);
        // After the cooldown the second video completes the pack: 200 plus 50000 coins, 250 hints
        // and no gems.
        Timer.Instance.GetTimer("InAppTimer_startpack").EndTimer();
        Frames(2);
        Tap(offer.btn_free);
        Frames(1);
        Assert.Equal((50200, 250, 0), (Stats.Coins, Stats.Hint, Stats.Gems));
        Assert.Equal((false, false, true), (offer.AdsZone.activeSelf, offer.btn_buy.gameObject.activeSelf, offer.BuyObject.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LinksAndSharingGoOutAndScenesKeepABackList()
    {
        Engine.RegisterScene("Settings", () =>
        {
            TableScene.Camera();
            Btn("Site", new Vector3(-3f, 0f), Size(2f, 1f)).gameObject.AddComponent<OpenLink>().url = "https://example.org/pool";
            Btn("Share", new Vector3(0f, 0f), Size(2f, 1f)).gameObject.AddComponent<OpenSharing>().link = "https://example.org/app";
            Btn("Stats", new Vector3(3f, 0f), Size(2f, 1f)).gameObject.AddComponent<OpenScene>().scene = "Menu";
            Obj("MouseEvent", Vector3.zero).AddComponent<MouseEvent>(); // one placed in the scene as well
        });
        Engine.LoadScene("Settings");
        Frames(1);
        // Console output is captured to read the link and share calls; finally restores it even if
        // a tap throws.
        StringWriter log = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(log);
        try
        {
            Tap(new Vector3(-3f, 0f));
            Tap(new Vector3(0f, 0f));
        }
        finally { Console.SetOut(was); }
        Assert.Contains("OpenURL: https://example.org/pool", log.ToString());
        Assert.Contains("Share: Share Link | https://example.org/app", log.ToString());

        Tap(new Vector3(3f, 0f));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Opening a scene records the previous one, so Back.scenes holds only Settings.
        Assert.Equal(new[] { "Settings" }, Back.scenes);
        // The scene also placed its own MouseEvent, yet only one remains after the load.
        Assert.Single(Object.FindObjectsOfType<MouseEvent>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotResultOfABreakThatPotsASolidHasNoFoul()
    {
        Ball[] balls = null;
        // Seven balls; balls[0] acts as the cue ball in the collision set up below.
        Scene(() => balls = Balls(0, 1, 2, 3, 9, 10, 11));
        Frames(1);
        mt.IsFirstMove = mt.IsOpened = true;
        Players.SetPlayer1();
        ShotResult shot = new ShotResult();
        // The cue ball struck ball 1 first; five balls reached a cushion and ball 1 dropped.
        balls[0].CollisionsList.Add(balls[1]);
        for (int i = 1; i < 6; i++) balls[i].OnBoard = true;
        balls[1].IsOnLuza = true;
        foreach (Ball b in balls) shot.Add(b);
        // No foul flags are raised. NextTurn also clears the potted state of ball 1.
        Assert.Equal((ShotResult.FaulFlags)0, shot.NextTurn());
        Assert.False(mt.IsFirstMove);
        Assert.False(balls[1].IsOnLuza);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Resets the camera image file so later tests do not read this photo, then runs the base
    /// cleanup.
    /// </summary>
    public override void Dispose()
    {
        AndroidCamera.ImageFile = null;
        base.Dispose();
    }
}
