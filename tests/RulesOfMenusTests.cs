/*
 * Tests, without a server, the rule code behind the menus. Each test either builds only the
 * objects it needs with Scene or calls the rule classes directly. Several tests call
 * Restart(DataPath) and reload saved data, so anything they check after the restart must have been
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static MenuScenes;
using static TableScene;

/// <summary>The rules the menus rest on: levels, shop cards, countdowns, leagues, daily streak,
/// fortune cells and shot fouls.</summary>
public class RulesOfMenusTests : GameTest
{
    [Fact]
    public void LevelsFollowTheExperienceTableAndLevelUpIsAnnouncedOnce()
    {
        // The thresholds shown are 50 for level 1, 150 for level 2 and 300 for level 3; for
        // example 149 is still level 1 and 160 is level 2.
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3 }, new[] { 0, 49, 50, 149, 150, 160, 300 }.Select(Stats.GetLevelFromExp));
        // GetNextExp returns the threshold of the next level, so 0 and 49 both give 50, and 160
        // gives 300.
        Assert.Equal(new[] { 50, 50, 150, 300 }, new[] { 0, 49, 50, 160 }.Select(Stats.GetNextExp));
        List<int> ups = new List<int>();
        // Level-ups are recorded here; the finally block puts back an empty handler, so a failing
        // step does not leave this list attached.
        Stats.OnLevelUp = ups.Add;
        try
        {
            // The running totals are 40, 60, 160 and 170: 60 passes 50 (level 1), 160 passes 150
            // (level 2), and 170 stays at level 2, so each level is announced once.
            Stats.AddExp(40);
            Stats.AddExp(20);
            Stats.AddExp(100);
            Stats.AddExp(10);
        }
        finally { Stats.OnLevelUp = l => { }; }
        Assert.Equal(new[] { 1, 2 }, ups);
        Assert.Equal((2, 2), (Stats.level, Prefs.GetInt("level")));
        // Progress inside level 2 is (170 - 150) / (300 - 150) = 20/150.
        Assert.Equal(20f / 150f, Stats.GetFloatLevel(), 4);
    }

    [Fact]
    public void ACardIsBoughtOnlyWithCoinsAndLevelThenSelectedThenUpgraded()
    {
        Card rare = null, cheap = null;
        Scene(() =>
        {
            rare = Card<Card>("Rare", new Vector3(-3f, 0f), null, "Test");
            rare.nameItem = "rare"; rare.coins = 300; rare.level = 2;
            cheap = Card<Card>("Cheap", new Vector3(3f, 0f), null, "Test");
            cheap.nameItem = "cheap"; cheap.coins = 100; cheap.isUpdate = true;
        });
        int upgrades = 0;
        cheap.OnUpgrade += () => upgrades++;
        Stats.Coins = 250;
        Frames(1);
        // The card needs level 2 and the player is at 0, so the lock reads XP 2 and the buy button
        // is hidden.
        Assert.Equal(("XP 2", false), (rare.locktext.text, rare.button.activeSelf));
        Tap(rare);
        Stats.AddExp(150);
        Frames(1);
        // After 150 experience the player reaches level 2, but 250 coins are less than the 300
        // price, so the coins stay at 250.
        Tap(rare);
        Assert.Equal(250, Stats.Coins);

        Tap(cheap);
        // The cheap card costs 100, so 250 drops to 150.
        Assert.Equal(150, Stats.Coins);
        Stats.Coins = 400;
        Tap(rare);
        Frames(1);
        // With 400 coins the rare card costs 300 and leaves 100; buying it leaves the cheap card
        // reading Select.
        Assert.Equal(100, Stats.Coins);
        Assert.Equal(("Select", 0), (cheap.descr.text, Prefs.GetInt("select_Test_cheap")));
        // The first tap on the owned cheap card upgrades nothing. By the end of these taps one
        // upgrade has fired, coins are still 100, and rare is the selected card.
        Tap(cheap);
        Assert.Equal(0, upgrades);
        Tap(cheap);
        Tap(rare);
        Tap(rare);
        Frames(1);
        Assert.Equal((100, 1, "rare"), (Stats.Coins, upgrades, Prefs.GetString("selectcard_Test")));
        Assert.Equal(("Selected", "Select"), (rare.descr.text, cheap.descr.text));
    }

    [Fact]
    public void ACountdownEndsIsGoneOnceRemovedAndSurvivesARestart()
    {
        Timer.Instance.AddTimer("short", 1);
        Timer.Instance.AddTimer("long", 3600);
        Timer.timer t = Timer.Instance.GetTimer("short");
        Assert.Equal((false, 1), (t.isEnded, t.GetSeconds()));
        // Sleeps past the one-second timer so that it ends by wall-clock time.
        Thread.Sleep(1050);
        Assert.Equal((true, 0), (t.isEnded, t.GetSeconds()));
        t.Remove();
        Assert.True(t.isRemoved);
        // Once removed, the timer is gone from the lookup, and the restart shows the removal was
        // saved too.
        Assert.Null(Timer.Instance.GetTimer("short"));

        Restart(DataPath);
        Assert.Null(Timer.Instance.GetTimer("short"));
        Timer.timer kept = Timer.Instance.GetTimer("long");
        Assert.Equal(3600, kept.startSeconds);
        // Ten seconds of slack cover the time that passed since the timer was added.
        Assert.InRange(kept.GetSeconds(), 3590, 3599);
        // The restart shows that an ended timer is saved as ended.
        kept.EndTimer();
        Restart(DataPath);
        Assert.True(Timer.Instance.GetTimer("long").isEnded);
        Timer.Instance.RemoveTimer("long");
        Assert.Null(Timer.Instance.GetTimer("long"));
    }

    [Fact]
    public void LeaguesCountWinsEndInOrderAndPayEachPrizeOnce()
    {
        Ligas ligas = Ligas.Instance;
        ligas.AddScore(1, false);
        // Scores go to the current league, which starts at -3.
        Assert.Equal((-3, 1), (Ligas.numLiga, ligas.GetScore()));
        ligas.AddScore(1, true);
        ligas.AddScore(2, false);
        // After (1, true) and (2, false) the current league is -2 and GetScore reads 0. Then (5,
        // true) moves on to -1, and after the restart league -2 holds 5.
        Assert.Equal((-2, 0), (Ligas.numLiga, ligas.GetScore()));
        ligas.AddScore(5, true);
        Assert.Equal(-1, Ligas.numLiga);

        // Back in the menu after both ended: two prizes, one after the other, then the new league.
        LeagueScreen screen = null;
        Scene(() => screen = new LeagueScreen());
        Frames(1);
        // Two ended leagues wait for their prizes: first 500, then x2. Once both are taken, the
        // new-league panel shows.
        Assert.Equal("500", screen.prize.prizeText.text);
        Tap(screen.prize);
        Assert.Equal("x2", screen.prize.prizeText.text);
        Tap(screen.prize);
        Assert.True(screen.newLiga.gameObject.activeSelf);

        Restart(DataPath);
        Assert.Equal(5, Ligas.Instance.ligas[-2].Score);
        Scene(() => screen = new LeagueScreen());
        Frames(1);
        // After the restart the prizes show as paid exactly once, 500 coins and 2 gems, and the
        // prize panel stays hidden.
        Assert.Equal((500, 2), (Stats.Coins, Stats.Gems));
        Assert.False(screen.prize.gameObject.activeSelf);
        Assert.True(screen.lobby.gameObject.activeSelf);
        ligas = Ligas.Instance;
        // A large score with the flag set moves the player to league 0, whose GetScore then
        // follows Stats.Score.
        ligas.AddScore(350, true);
        Stats.Score = 77;
        Assert.Equal((0, 77), (Ligas.numLiga, ligas.GetScore()));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheWheelOffersNoCellAboveTheRollAndNoUnlockAlreadyOwned()
    {
        // smile_5 is already owned, so no smile cell that unlocks it may be offered.
        Prefs.SetInt("smile_5", 1);
        // Six seeds vary the random draws, and the engine is reset after each run.
        for (int seed = 1; seed <= 6; seed++)
        {
            UnityEngine.Random.InitState(seed);
            FortuneWheel wheel = null;
            Scene(() =>
            {
                wheel = Wheel();
                for (int i = 0; i < 8; i++) wheel.prefCells.Add(Cell(FortuneCell.eType.coins, 100 * (i + 1)));
                for (int i = 0; i < 4; i++) wheel.prefCells.Add(Cell(FortuneCell.eType.gems, 100 + i, chance: 100));
                for (int i = 0; i < 4; i++) wheel.prefCells.Add(Cell(FortuneCell.eType.smile, i, unlock: "smile_5"));
            });
            Frames(1);
            // The gem cells are expected never to appear despite their chance of 100, and neither
            // are the owned smiles, so every cell offered is a coins cell.
            Assert.All(wheel.cells, c => Assert.Equal(FortuneCell.eType.coins, c.Type));
            Engine.Reset();
        }
    }

    [Fact]
    public void TheDailyStreakWrapsAfterTheSeventhDayAndRestartsAfterAMissedDay()
    {
        // With no saved date the first call gives day 0, and a second call on the same day gives
        // -1.
        Assert.Equal((0, -1), (DailyBonus.GetDay(), DailyBonus.GetDay()));
        // The cases: claimed yesterday after day 6 wraps to 0; a two-day gap restarts at 0;
        // claimed yesterday after day 4 moves on to 5.
        foreach (var (ago, last, today) in new[] { (1, 6, 0), (2, 4, 0), (1, 4, 5) })
        {
            // The date is saved in a fixed format with the invariant culture, so the system's
            // locale does not change how it is read back.
            PlayerPrefs.SetString("daySevenDays", DateTime.Now.AddDays(-ago).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
            Prefs.SetInt("numDayFromSevenDays", last);
            Assert.Equal(today, DailyBonus.GetDay());
        }
    }

    [Fact]
    public void AShotFoulsOnAScratchAWrongFirstBallAndAnEarlyBlack()
    {
        Ball[] b = null;
        // b[0] is ball 0, the cue ball, and b[1], b[2], b[3] are balls 1, 9 and 8.
        Scene(() => b = Balls(0, 1, 9, 8));
        Frames(1);
        // Builds one shot for Player1 from its group, the first ball the cue ball touches and the
        // balls pocketed, then returns the flags from ShotResult.NextTurn. Every ball is added to
        // the result before its own NextTurn runs.
        ShotResult.FaulFlags Shot(Ball.BallType mine, Ball first, params Ball[] potted)
        {
            Players.Player1.BallType = mine;
            Players.SetPlayer1();
            ShotResult shot = new ShotResult();
            b[0].CollisionsList.Add(first);
            first.OnBoard = true;
            foreach (Ball p in potted) p.IsOnLuza = true;
            foreach (Ball x in b) shot.Add(x);
            foreach (Ball x in b) x.NextTurn();
            return shot.NextTurn();
        }
        // Pocketing the cue ball gives the other player a free hand and switches the turn.
        Assert.Equal(ShotResult.FaulFlags.BitokFreeHand | ShotResult.FaulFlags.SwitchPlayer, Shot(Ball.BallType.Strip, b[1], b[0]));
        // On solids, potting ball 1 together with the 8 gives BlackReturn.
        Assert.Equal(ShotResult.FaulFlags.BlackReturn, Shot(Ball.BallType.Solid, b[1], b[1], b[3]));
        // With the 8 as the group, hitting it first and potting it raises no flag.
        Assert.Equal((ShotResult.FaulFlags)0, Shot(Ball.BallType.Ball8, b[3], b[3]));
        // On strips, hitting ball 9 first but potting nothing only switches the turn.
        Assert.Equal(ShotResult.FaulFlags.SwitchPlayer, Shot(Ball.BallType.Strip, b[2]));
    }
}
