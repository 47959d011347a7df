/*
 * Builds the menu screens the tests drive: each helper creates objects with TableScene's Obj, Btn,
 * Spr and Text, adds the game's component, and fills only the fields its script reads before
 * returning it. Prefab pieces (cue pages, the upgrade panel, wheel cells) are made inside
 * Engine.Prefab. CueShop registers its pages under "Cue/1" and "Cue/2" before it builds, so the
 * loader can find them by path. Helpers nest: Card and Bar feed CuePage, Bar also feeds
 * UpgradePanel and Offer, and LeagueBar feeds LeagueScreen. Restart drops scene objects and the
 * Timer singleton but keeps the persistent data path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static TableScene;

/// <summary>
/// Menu screens as their scenes hold them, with only the objects and fields their scripts read.
/// Everything is placed inside the camera's view (x -8.9..8.9, y -5..5).
/// </summary>
static class MenuScenes
{
    public static Vector2 Size(float w, float h) => new Vector2(w, h);

    public static Sprite Sprite(string path) => Resources.Load<Sprite>(path);

    /// <summary>A shop card: a pressable box with its button sprite, price text, lock plate and icon.</summary>
    public static T Card<T>(string name, Vector3 pos, Transform parent, string tag) where T : Card
    {
        Button b = Btn(name, pos, Size(2f, 3f), parent);
        // The card script goes on the button's own object, so buttonSPR on the next lines is
        // whatever SpriteRenderer Btn left there. The other parts are children of the button at
        // the same position, so they move and deactivate with it.
        T card = b.gameObject.AddComponent<T>();
        card.tagItem = tag;
        card.buttonSPR = b.GetComponent<SpriteRenderer>();
        card.descr = Text("Descr", pos, b.transform);
        // The lock plate and its text are one object: locktext is the TextMesh added to locktable
        // itself.
        card.locktable = Obj("Lock", pos, b.transform);
        card.locktext = card.locktable.AddComponent<TextMesh>();
        card.button = Obj("Button", pos, b.transform);
        card.icon = Obj("Icon", pos, b.transform);
        return card;
    }

    public static BarrCueUpdate Bar(string name, Transform parent)
    {
        BarrCueUpdate bar = Obj(name, parent.position, parent).AddComponent<BarrCueUpdate>();
        // An empty els array gives the bar no segment renderers to update, so only its value text
        // shows a result.
        bar.els = new SpriteRenderer[0];
        bar.minValueText = Text("Value", parent.position, bar.transform);
        return bar;
    }

    /// <summary>The reward pop-up and the manager that queues it; its close button is at (0, -2.5).</summary>
    public static BonusWin Bonuses()
    {
        GameObject go = Obj("BonusManager", new Vector3(0, 0, -5f));
        // All parts of the pop-up share the manager's position. Only the close button is offset,
        // to y -2.5, keeping the same z of -5.
        BonusWin win = Obj("BonusWin", go.transform.position, go.transform).AddComponent<BonusWin>();
        win.Content = Obj("Content", go.transform.position, win.transform);
        win.BonusIcon = Spr("Icon", go.transform.position, win.Content.transform);
        win.BonusCount = Text("Count", go.transform.position, win.Content.transform);
        win.btnClose = Btn("Close", new Vector3(0, -2.5f, -5f), Size(2f, 1f), win.Content.transform);
        win.Icons = new[] { Blank, Blank, Blank, Blank, Blank };
        // Smiles and Special are assigned one and the same array object, so a write through either
        // shows in the other.
        win.Smiles = win.Special = new[] { Blank };
        // The manager reaches the pop-up only through this field; the pop-up is its child object.
        go.AddComponent<BonusManager>().win = win;
        return win;
    }

    /// <summary>A cue shop page (prefab "Cue/N"): one card per cue id, side by side at y = 0.</summary>
    public static GameObject CuePage(params string[] ids) => Engine.Prefab(() =>
    {
        GameObject page = new GameObject("Page");
        for (int i = 0; i < ids.Length; i++)
        {
            // This centres the cards on x 0, 6 units apart. With two ids, i = 0 gives (0 - 0.5) *
            // 6 = -3 and i = 1 gives 3. A single id gives 0.
            Vector3 pos = new Vector3((i - (ids.Length - 1) / 2f) * 6f, 0f);
            CueCard c = Card<CueCard>("Cue" + ids[i], pos, page.transform, "Cue");
            // The card's object is named "Cue" plus the id, and its sprite is loaded from
            // "CuesSprites/" plus the same id, so the two agree for each card.
            c.content = Sprite("CuesSprites/" + ids[i]);
            c.contentSPR = Spr("Content", pos, c.transform);
            c.upgradeInfoText = Text("Upgrades", pos, c.transform);
            c.accuracyBarr = Bar("Accuracy", c.transform);
            c.massBarr = Bar("Mass", c.transform);
            c.timeBarr = Bar("Time", c.transform);
            // Every card starts at accuracy 2, mass 3 and time 4, with a cap of 6 for all three.
            // isUpdate marks each card as upgradable.
            c.defAccuracy = 2; c.defMass = 3; c.defTime = 4;
            c.maxAccuracy = c.maxMass = c.maxTime = 6;
            c.isUpdate = true;
        }
        return page;
    });

    /// <summary>The cue shop: pages "Cue/1".., arrows at (±7, -4), page tabs at (-1, 4) and (1, 4),
    /// and the upgrade panel prefab (its buttons at y = -3).</summary>
    public static CueLoader CueShop()
    {
        // Page 1 holds cards 001 and 002 and page 2 holds card 003. They are registered before
        // Engine.Build runs, so the scene can load them by path.
        Resources.Register("Cue/1", CuePage("001", "002"));
        Resources.Register("Cue/2", CuePage("003"));
        // shop is assigned inside the build callback and read only after Engine.Build returns.
        CueLoader shop = null;
        Engine.Build(() =>
        {
            TableScene.Camera();
            shop = Obj("CueLoader", Vector3.zero).AddComponent<CueLoader>();
            shop.cues = new List<GameObject>();
            shop.cuesInfo = new List<CueLoader.cueInfo>();
            shop.xmlInfo = Resources.Load<TextAsset>("Cues");
            shop.up_btn = Btn("Up", new Vector3(7f, -4f), Size(1f, 1f));
            shop.down_btn = Btn("Down", new Vector3(-7f, -4f), Size(1f, 1f));
            shop.page_btn = new List<Button>();
            for (int i = 0; i < 2; i++)
            {
                // Tab i sits at x = i * 2 - 1, so tab 0 is at -1 and tab 1 at 1. Each tab's
                // PageButtonID equals its index in page_btn.
                Button tab = Btn("Page" + i, new Vector3(i * 2f - 1f, 4f), Size(1f, 1f));
                tab.gameObject.AddComponent<PageButtonID>().id = i;
                shop.page_btn.Add(tab);
            }
            shop.tab = Obj("Tab", Vector3.zero);
            shop.selectablePage = Obj("SelectedPage", Vector3.zero);
            // updateObj holds the object Engine.Prefab returns from UpgradePanel, not a child of
            // the loader.
            shop.updateObj = UpgradePanel();
        });
        return shop;
    }

    static GameObject UpgradePanel() => Engine.Prefab(() =>
    {
        GameObject go = new GameObject("CueUpdate");
        CueUpdate u = go.AddComponent<CueUpdate>();
        Vector3 at = new Vector3(0, -3f, -2f);
        u.content = Obj("Content", at, go.transform);
        u.upgradesContent = Obj("Upgrades", at, u.content.transform);
        u.upgradeContent = Obj("Upgrading", at, u.content.transform);
        Transform list = u.upgradesContent.transform;
        u.barrAccuracy = Bar("Accuracy", list);
        u.barrMass = Bar("Mass", list);
        u.barrTime = Bar("Time", list);
        u.accuracyInfo = Text("AccuracyInfo", at, list);
        u.massInfo = Text("MassInfo", at, list);
        u.timeInfo = Text("TimeInfo", at, list);
        // The 1.5-wide buttons at x -4, -2, 2 and the Finish button at 4 span -4.75..-3.25,
        // -2.75..-1.25, 1.25..2.75 and 3.25..4.75. They never overlap, so a tap at a button's
        // centre hits only that button.
        u.accuracyUpgrade = Btn("UpAccuracy", new Vector3(-4f, -3f, -2f), Size(1.5f, 1f), list);
        u.massUpgrade = Btn("UpMass", new Vector3(-2f, -3f, -2f), Size(1.5f, 1f), list);
        u.TimeUpgrade = Btn("UpTime", new Vector3(2f, -3f, -2f), Size(1.5f, 1f), list);
        u.accuracyTextButton = Text("Cost", at, u.accuracyUpgrade.transform);
        u.massTextButton = Text("Cost", at, u.massUpgrade.transform);
        u.timeTextButton = Text("Cost", at, u.TimeUpgrade.transform);
        u.UpgradeWithCoins = Btn("Finish", new Vector3(4f, -3f, -2f), Size(1.5f, 1f), u.upgradeContent.transform);
        // The three cost fields share one array object, as do the three seconds fields on the next
        // line. Each array has eight entries, the first two zero.
        u.accuracyCost = u.massCost = u.timeCost = new[] { 0, 0, 100, 200, 300, 400, 500, 600 };
        u.secondsUpgradeAccuracy = u.secondsUpgradeMass = u.secondsUpgradeTime = new[] { 0, 0, 300, 600, 900, 1200, 1500, 1800 };
        u.cuesprites = new[] { Spr("Cue", at, u.content.transform) };
        u.progressUpgrade = Obj("Progress", at, u.upgradeContent.transform).transform;
        u.progressTime = Text("Time", at, u.upgradeContent.transform);
        u.gemsTitle = Text("Gems", at, u.upgradeContent.transform);
        u.cueInfoUpdateText = Text("Done", at, u.content.transform);
        // The panel is built with its content inactive, so nothing of it shows until a script
        // activates content.
        u.content.SetActive(false);
        return go;
    });

    /// <summary>The start pack offer: free video button (5, 1), buy button (5, -1.5), two views to the pack.</summary>
    public static InAppCardFreeVideo Offer()
    {
        InAppCardFreeVideo offer = Obj("StartPack", new Vector3(5f, 0f)).AddComponent<InAppCardFreeVideo>();
        // The offer sells the startpack SKU after countMax = 2 watched views. Its timer bonus is
        // 300 seconds long and named "startpack".
        offer.sku = IAAPAndroid.SKU.startpack;
        offer.countMax = 2;
        offer.timerBonus = new InAppCardFreeVideo.TimerBonus { Time = 300, Name = "startpack" };
        offer.AdsZone = Obj("AdsZone", new Vector3(5f, 1f), offer.transform);
        // The free button, info text, timer and views bar are children of AdsZone, so deactivating
        // AdsZone hides all of them. The buy button hangs directly off the offer and stays.
        offer.btn_free = Btn("Free", new Vector3(5f, 1f), Size(2f, 1f), offer.AdsZone.transform);
        offer.info = Text("Info", new Vector3(5f, 0.3f), offer.AdsZone.transform);
        offer.timerObj = Obj("Timer", new Vector3(5f, 0.3f), offer.AdsZone.transform);
        offer.timer = Obj("Bar", new Vector3(5f, 0.3f), offer.timerObj.transform).transform;
        offer.barr = Bar("Views", offer.AdsZone.transform);
        offer.btn_buy = Btn("Buy", new Vector3(5f, -1.5f), Size(2f, 1f), offer.transform);
        offer.btn_buy_text = Text("Price", new Vector3(5f, -1.5f), offer.btn_buy.transform);
        offer.BuyObject = Obj("Bought", new Vector3(5f, 0f), offer.transform);
        // The bought marker starts hidden.
        offer.BuyObject.SetActive(false);
        return offer;
    }

    /// <summary>A fortune wheel prefab cell.</summary>
    public static FortuneCell Cell(FortuneCell.eType type, int count, int chance = 0, string unlock = null) => Engine.Prefab(() =>
    {
        // The object's name joins the type and the count.
        FortuneCell cell = new GameObject(type + "" + count).AddComponent<FortuneCell>();
        cell.Type = type;
        cell.Count = count;
        cell.Chance = chance;
        // A cell counts as unlocked exactly when an unlock name is passed; that name goes into
        // nameBonus.
        cell.isUnlocked = unlock != null;
        cell.nameBonus = unlock;
        cell.countText = Text("Count", Vector3.zero, cell.transform);
        return cell.gameObject;
    }).GetComponent<FortuneCell>();

    /// <summary>The wheel, centre (0, 1), pointer on top; cell slot i sits where the pointer reads
    /// it; spin buttons at (-4, -4) and free spin at (4, -4). Its prefab cells are added by the caller.</summary>
    public static FortuneWheel Wheel()
    {
        FortuneWheel wheel = Obj("Fortune", new Vector3(0, 1f)).AddComponent<FortuneWheel>();
        wheel.wheel = Obj("Wheel", wheel.transform.position, wheel.transform).transform;
        // Eight slots on the spinning child. prefCells and cells start empty for the caller to
        // fill.
        wheel.cellsPositions = new Transform[8];
        wheel.prefCells = new List<FortuneCell>();
        wheel.cells = new List<FortuneCell>();
        for (int i = 0; i < 8; i++)
        {
            // Slots lie on a circle of radius 2 around (0, 1), 45° apart and offset by half a
            // step. For i = 0, a = -22.5° gives (-0.77, 2.85); for i = 1, a = 22.5° gives (0.77,
            // 2.85). The first two slots therefore straddle the pointer at (0, 3.5).
            float a = (i * 45f - 22.5f) * Mathf.Deg2Rad;
            // The slots are children of wheel.wheel, so rotating that transform carries them.
            wheel.cellsPositions[i] = Obj("Cell" + i, new Vector3(Mathf.Sin(a) * 2f, 1f + Mathf.Cos(a) * 2f), wheel.wheel).transform;
        }
        wheel.stickAnim = Animated(Obj("Stick", new Vector3(0, 3.5f), wheel.transform));
        wheel.spintBtn = Btn("Spin", new Vector3(-4f, -4f), Size(2f, 1f));
        wheel.freespintBtn = Btn("FreeSpin", new Vector3(4f, -4f), Size(2f, 1f));
        return wheel;
    }

    /// <summary>Balls by number on a row: 0 the cue ball, 8 the black, solids below, stripes above.</summary>
    public static Ball[] Balls(params int[] nums) => Array.ConvertAll(nums, n =>
    {
        // Balls lie 0.6 apart from x -4: ball 0 at -4, ball 8 at 0.8, ball 15 at 5. Only the cue
        // ball gets the tag "bitok"; every other ball is tagged "ball".
        Ball b = Obj("Ball" + n, new Vector3(n * 0.6f - 4f, 0f), null, n == 0 ? "bitok" : "ball").AddComponent<Ball>();
        b.Num = n;
        // Any number below 8 other than 0, negatives included, becomes Solid, and any number above
        // 8 becomes Strip.
        b.Type = n == 0 ? Ball.BallType.Bitok : n == 8 ? Ball.BallType.Ball8 : n < 8 ? Ball.BallType.Solid : Ball.BallType.Strip;
        return b;
    });

    /// <summary>A new launch on the same device: objects and the game's singletons go, saved data stays.</summary>
    public static void Restart(string dataPath)
    {
        Engine.Reset();
        // The private static Instance_ is cleared by name, so the new run does not reuse the old
        // Timer. If the field were renamed, GetField would return null and SetValue would throw.
        typeof(Timer).GetField("Instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The data path is set again after the reset, so the same saved files are read.
        Application.SetPersistentDataPath(dataPath);
    }

    /// <summary>The bar of the six leagues (three local, three online), each with plane, icon and rays.</summary>
    public static LigaBar LeagueBar(Transform parent)
    {
        LigaBar bar = Obj("LigaBar", new Vector3(0, -4f), parent).AddComponent<LigaBar>();
        bar.ligas = new GameObject[6];
        bar.ligasPlanes = new SpriteRenderer[6];
        bar.ligasIcon = new SpriteRenderer[6];
        bar.fx_rays = new GameObject[6];
        // The four arrays are parallel: index i holds league i's object, plane, icon and rays. The
        // leagues run from x -2.5 to 2.5, one unit apart.
        for (int i = 0; i < 6; i++)
        {
            bar.ligas[i] = Obj("Liga" + i, new Vector3(i - 2.5f, -4f), bar.transform);
            bar.ligasPlanes[i] = Spr("Plane", bar.ligas[i].transform.position, bar.ligas[i].transform);
            bar.ligasIcon[i] = Spr("Icon", bar.ligas[i].transform.position, bar.ligas[i].transform);
            bar.fx_rays[i] = Obj("Rays", bar.ligas[i].transform.position, bar.ligas[i].transform);
        }
        // The active and passive planes use different flags, so a test can tell which state a
        // league shows.
        bar.activePlane = Sprite("Flags/gb");
        bar.passivePlane = Sprite("Flags/fr");
        return bar;
    }

    /// <summary>The local leagues screen: prize window first, then the new-league window, then the lobby.</summary>
    public class LeagueScreen
    {
        public Bonuses prize;
        public NewLiga newLiga;
        public LobbyLigas lobby;
        public LigaCurrentIcon icon;
        public Button restart;

        public LeagueScreen()
        {
            // The lobby is built first and inactive, because both windows below point at it.
            lobby = Obj("Lobby", Vector3.zero).AddComponent<LobbyLigas>();
            lobby.gameObject.SetActive(false);
            lobby.nextScene = Obj("Championship", Vector3.zero);
            lobby.nextScene.SetActive(false);
            lobby.lobbys = new List<LobbyLigas.Lobby>();
            foreach (int num in new[] { -3, -2, -1 })
            {
                GameObject go = Obj("Liga" + num, Vector3.zero, lobby.transform);
                go.SetActive(false);
                LobbyLigas.Lobby l = new LobbyLigas.Lobby { lobby = go, numLiga = num };
                l.progress = Obj("Progress", new Vector3(0, 1f), go.transform).transform;
                // The leagues -3 and -2 get three stars each; -1 gets none.
                l.stars = new GameObject[num == -1 ? 0 : 3];
                for (int i = 0; i < l.stars.Length; i++) l.stars[i] = Obj("Star", new Vector3(i - 1f, 2f), go.transform);
                l.maxGoal = new[] { Text("Goal", new Vector3(2f, 1f), go.transform) };
                l.score = Text("Score", new Vector3(0, 1f), go.transform);
                l.time = Text("Time", new Vector3(0, 0.5f), go.transform);
                l.button = Btn("Play", new Vector3(0, -2f), Size(3f, 1f), go.transform);
                // Only league -1 has a replay button, at the same spot and size as its Play
                // button.
                if (num == -1) l.button_replay = Btn("Replay", new Vector3(0, -2f), Size(3f, 1f), go.transform);
                lobby.lobbys.Add(l);
            }
            // Restart is a child of the lobby, so it is hidden while the lobby is inactive.
            restart = Btn("Restart", new Vector3(6f, -2f), Size(1f, 1f), lobby.transform);
            restart.gameObject.AddComponent<RestartLiga>();

            // The new-league window is an 8 by 6 pressable box, also inactive at first. Its
            // nextScene is the lobby.
            newLiga = Btn("NewLiga", new Vector3(0, 0, -1f), Size(8f, 6f)).gameObject.AddComponent<NewLiga>();
            newLiga.gameObject.SetActive(false);
            newLiga.nextScene = lobby.gameObject;
            newLiga.ligaSPR = Spr("Liga", new Vector3(0, 1f, -1f), newLiga.transform);
            // The three flags here are the same, in the same order, as the first three entries of
            // icon.icons below.
            newLiga.ligaL3 = Sprite("Flags/us");
            newLiga.ligaL2 = Sprite("Flags/gb");
            newLiga.ligaL1 = Sprite("Flags/ru");
            newLiga.ligabar = LeagueBar(newLiga.transform);

            // The prize window is the one part of the screen left active, with links to both the
            // lobby and the new-league window.
            prize = Btn("Prize", new Vector3(0, 0, -2f), Size(8f, 6f)).gameObject.AddComponent<Bonuses>();
            prize.Lobby = lobby.gameObject;
            prize.NewLiga = newLiga.gameObject;
            prize.prizeText = Text("Prize", new Vector3(0, 0, -2f), prize.transform);
            prize.prizeIcon = Spr("Icon", new Vector3(0, 1f, -2f), prize.transform);
            prize.prizeIcons = new[] { Blank, Blank, Blank, Blank };
            prize.prizeVenik = Obj("Mega", new Vector3(0, 0, -2f), prize.transform);
            // One reward per local league id: -3 gives 500 coins, -2 gives 2 gems and -1 gives 50
            // xp.
            prize.bonuses = new List<Bonuses.Bonus> {
                new Bonuses.Bonus { id = -3, coins = 500 }, new Bonuses.Bonus { id = -2, gems = 2 }, new Bonuses.Bonus { id = -1, xp = 50 } };

            icon = Obj("LigaIcon", new Vector3(-7f, 4f)).AddComponent<LigaCurrentIcon>();
            icon.icon = icon.gameObject.AddComponent<SpriteRenderer>();
            // Six icons, one per league: three flags, then blanks for the three online leagues.
            icon.icons = new[] { Sprite("Flags/us"), Sprite("Flags/gb"), Sprite("Flags/ru"), Blank, Blank, Blank };
        }
    }
}
