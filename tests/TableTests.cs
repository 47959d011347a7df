/*
 * Plays pool games on the table scene loaded by LoadTable, using only simulated mouse input and
 * direct changes to ball positions. Shoot aims with a tap and then drags the power panel. Rig
 * rearranges the balls and the Rules flags for a later position, and WaitShot runs frames until
 * mt.IsKicked clears. The tests then check rule outcomes, turn handover, timers, stats, the end
 * screen and the computer's strength.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Games at the table, played on the example's table scene through Input.</summary>
public class TableTests : GameTest
{
    /// <summary>
    /// Where the power drag starts. Shoot pulls downward from this point.
    /// </summary>
    static readonly Vector3 PanelTop = new Vector3(-8f, 2.5f);

    static Bitok Cue => Main.instance.bitok;
    /// <summary>
    /// Finds a ball by number. Rig leaves ball 0 in place unless it is listed.
    /// </summary>
    static Ball No(int n) => Main.instance.CBalls.First(b => b.Num == n);

    /// <summary>Tap to aim at a point, then pull the power bar down and let go.</summary>
    static void Shoot(Vector3 aim, float pull = 4f)
    {
        Tap(aim);
        Press(PanelTop);
        // With the default pull of 4, the held pointer moves through 1.33, 2.67 and 4 units below
        // PanelTop, one frame each, before the release fires the shot.
        for (int i = 1; i <= 3; i++) { Input.SetMouse(Screen(PanelTop - new Vector3(0, pull * i / 3f)), true); Engine.Step(); }
        Release(PanelTop - new Vector3(0, pull));
    }

    /// <summary>
    /// Fails if the balls haven't stopped within a budget of 5000.
    /// </summary>
    static void WaitShot() => Assert.True(Engine.RunUntil(() => !mt.IsKicked, 5000));

    /// <summary>
    /// Compares only x and y, within 0.01, because the Vector3 is turned into a Vector2.
    /// </summary>
    static void Near(Vector2 expected, Vector3 actual) => Assert.True(Vector2.Distance(expected, actual) < 0.01f, expected + " != " + actual);

    /// <summary>A position later in a game: only the listed balls are on the table, at their spots;
    /// the table is open and Player1 owns the solids with `solids` of them left.</summary>
    public static void Rig(int solids, int strips, params (int num, float x, float y)[] keep)
    {
        // Counts parked balls, so each lies 0.6 further along the row at y = -25, off the table.
        int parked = 0;
        foreach (Ball b in Main.instance.CBalls)
        {
            // An unlisted ball gets the default tuple (0, 0, 0), whose num matches ball 0. For
            // example, with no entry for 0 the cue ball would match here, but the keep.Any check
            // fails, so it stays where it was, and the else skips it too.
            var spot = keep.FirstOrDefault(k => k.num == b.Num);
            if (spot.num == b.Num && (b.Num != 0 || keep.Any(k => k.num == 0))) b.transform.position = new Vector3(spot.x, spot.y);
            else if (b.Num != 0) { b.transform.position = new Vector3(-4f + parked++ * 0.6f, -25f); b.IsInStok = true; }
        }
        Rules r = Rules.instance;
        r.isOpenTable = true; r.isFirstMove = false; r.isHomeBall = false; r.isHandBall = false;
        r.isSolid = true; r.countSolidBalls = solids; r.countStripBalls = strips;
    }

    [Fact]
    public void ComputerFinishesAGameWithoutThePlayer()
    {
        // Seeds Unity's random generator so the computer's shots repeat from run to run.
        UnityEngine.Random.InitState(3);
        LoadTable(session.eTypeGame.ai, 100);
        // With no input at all, the game must reach endGame within a budget of 60000.
        Assert.True(Engine.RunUntil(() => session.Instance.state == session.eState.endGame, 60000));
        Assert.True(EndLevel.instance.contetnt.activeSelf);
        Assert.Equal(1, Stats.countGames);
        Assert.Equal(Rules.instance.isWinPlayer1 ? 1 : 0, Stats.countWins);
        Assert.True(Stats.totalExp >= 10);
        Assert.NotEmpty(Main.instance.SolidLotok.numInGoal.Concat(Main.instance.StripLotok.numInGoal));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AimedShotPotsOwnBallIntoTrayForExperience()
    {
        LoadTable(session.eTypeGame.ai);
        // The cue ball at (3, 0) and ball 1 at (4.5, 1.5) differ by (1.5, 1.5), so the aim must
        // point along (1, 1).
        Rig(2, 7, (0, 3f, 0f), (1, 4.5f, 1.5f), (2, -2f, -2f), (8, -3f, 2f));
        Frames(3);
        Tap(No(1).transform.position);
        Frames(3);
        Assert.True(Vector2.Distance(Cue.direct.normalized, new Vector2(1, 1).normalized) < 0.02f);
        // Ball 1 belongs to the solids Player1 owns, so the guide shows its normal sprite.
        Assert.Same(Cue.GuideLine.normalSprite, Cue.GuideLine.circleSPR.sprite);

        Shoot(No(1).transform.position);
        WaitShot();
        Assert.True(No(1).IsInStok);
        Assert.Contains(1, Main.instance.SolidLotok.numInGoal);
        // Pocketing an own ball gives 5 experience and lowers the solids left from 2 to 1, and
        // Player1 keeps the turn.
        Assert.Equal(5, Stats.totalExp);
        Assert.Equal(1, Rules.instance.countSolidBalls);
        Assert.Same(Players.Player1, Players.CurrentPlayer);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GuidelineMarksTheEightIllegalOnAnOpenTable()
    {
        LoadTable(session.eTypeGame.ai);
        // On a fresh rack the table is open, so the 8 moved to the centre is an illegal target.
        No(8).transform.position = Vector3.zero;
        Tap(No(8).transform.position);
        Frames(4);
        Assert.True(Cue.GuideLine.IsVisible);
        Assert.Same(Cue.GuideLine.errorSprite, Cue.GuideLine.circleSPR.sprite);
        Assert.False(Cue.GuideLine.LineA.enabled);
    }

    [Fact]
    public void TwoPlayersTakeTurnsOnOneDevice()
    {
        LoadTable(session.eTypeGame.twoplayers);
        Assert.Equal("Player 2", Players.Player2.Name);
        // A shot that passes the turn to Player2.
        Shoot(new Vector3(-4f, 2.5f));
        WaitShot();
        Assert.Same(Players.Player2, Players.CurrentPlayer);
        // The miss gives more than one notice: each shows for two seconds, then the next.
        Animator notices = InfoInGame.instance.GetComponent<Animator>();
        // Right after the shot a single notice has fired. After 105 frames the next one has.
        Assert.Single(notices.triggers);
        Frames(105);
        Assert.Equal(2, notices.triggers.Count);
        Frames(2);
        Assert.True(Main.instance.kickPanel.activeSelf);

        // Aims one unit to the side of the cue ball, to the left when it lies right of x = -5. The
        // turn passes back, and two-player games add nothing to countGames.
        Shoot(Cue.transform.position + new Vector3(Cue.transform.position.x > -5f ? -1f : 1f, 0));
        WaitShot();
        Assert.Same(Players.Player1, Players.CurrentPlayer);
        Assert.Equal(0, Stats.countGames);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeagueGameAgainstAGuestScoresTheLeague()
    {
        LoadTable(session.eTypeGame.liga, 50);
        // A league opponent is a guest named "Guest$" plus four digits, and the computer plays for
        // it.
        Assert.Matches(new Regex(@"^Guest\$\d{4}$"), Players.Player2.Name);
        Assert.True(Main.instance.ai.enabled);
        Rig(0, 7, (0, 3f, 0f), (8, 4.5f, 1.5f));
        Frames(3);
        Shoot(No(8).transform.position);
        WaitShot();
        Assert.True(Rules.instance.isWinPlayer1);
        // The win gives league -3 its 3 points and moves numLiga on to -2. Coins end at 50, the
        // bid given to LoadTable.
        Assert.Equal(3, Ligas.Instance.ligas[-3].Score);
        Assert.Equal(-2, Ligas.numLiga);
        Assert.Equal(50, Stats.Coins);
    }

    [Fact]
    public void BallInHandMovesWithinHomeAndNotOntoBalls()
    {
        LoadTable(session.eTypeGame.ai);
        Frames(2);
        // The game opens with the cue ball in hand.
        Assert.True(Cue.hand.activeSelf);
        Vector3 start = Cue.transform.position;
        Press(start);
        Assert.True(Cue.inHand);
        // (-5, 1) lies inside the placing area, so the ball follows. (0, 1), (-5.7, 2.7) and a
        // spot against ball 5 are each refused, leaving it at (-5, 1).
        Input.SetMouse(Screen(new Vector3(-5f, 1f)), true); Engine.Step();
        Near(new Vector2(-5f, 1f), Cue.transform.position);
        Input.SetMouse(Screen(new Vector3(0f, 1f)), true); Engine.Step();
        Near(new Vector2(-5f, 1f), Cue.transform.position);
        Input.SetMouse(Screen(new Vector3(-5.7f, 2.7f)), true); Engine.Step();
        Near(new Vector2(-5f, 1f), Cue.transform.position);
        No(5).transform.position = new Vector3(-4f, -1f);
        Input.SetMouse(Screen(new Vector3(-4.1f, -1f)), true); Engine.Step();
        Near(new Vector2(-5f, 1f), Cue.transform.position);
        // Letting go puts the ball down and turns its collider back on.
        Release(new Vector3(-4.1f, -1f));
        Assert.False(Cue.inHand);
        Assert.True(Cue.GetComponent<CircleCollider2D>().enabled);
    }

    [Fact]
    public void PocketedCueBallComesBackOnTheTable()
    {
        LoadTable(session.eTypeGame.ai);
        Rig(7, 7, (0, 5.5f, 2.6f), (1, -2f, -2f));
        Frames(3);
        // Sends the cue ball from (5.5, 2.6) toward (5.9, 2.9). Once it's pocketed it comes back
        // in Player2's hand, inside the rectangle from boardHandA to boardHandB.
        Shoot(new Vector3(5.9f, 2.9f));
        WaitShot();
        Assert.True(Rules.instance.isHandBall);
        Assert.False(Cue.GetComponent<Ball>().IsInStok);
        Vector3 p = Cue.transform.position;
        Assert.InRange(p.x, Cue.boardHandA.x, Cue.boardHandB.x);
        Assert.InRange(p.y, Cue.boardHandB.y, Cue.boardHandA.y);
        Assert.Same(Players.Player2, Players.CurrentPlayer);
    }

    [Fact]
    public void TurnTimerRunsDownAndPassesTheTurn()
    {
        LoadTable(session.eTypeGame.ai);
        float turn = Players.Player1.TimeToTurn;
        // Half the turn time: the bar's x scale must be near 0.5, coloured from the gradient at 1
        // minus that scale.
        Frames((int)(turn / 2 / Engine.FrameTime));
        float left = Main.instance.timePlayer1.localScale.x;
        Assert.InRange(left, 0.45f, 0.55f);
        Color shown = Main.instance.timeSpPlayer1.color;
        Assert.Equal(Main.instance.gradient.Evaluate(1 - left).r, shown.r, 3);
        // The rest of the turn plus 5 frames: time runs out, and Player2 gets the ball in hand.
        Frames((int)(turn / 2 / Engine.FrameTime) + 5);
        Assert.Same(Players.Player2, Players.CurrentPlayer);
        Assert.True(Rules.instance.isHandBall);
    }

    [Fact]
    public void HintShowsTheReboundGuideForOneAim()
    {
        LoadTable(session.eTypeGame.ai);
        Stats.Hint = 2;
        HintBtn hint = Object.FindObjectOfType<HintBtn>();
        Frames(1);
        // The first tap spends a hint. A second tap while the hint is on spends none.
        Tap(hint.btn);
        Assert.True(Cue.isHint);
        Assert.Equal(1, Stats.Hint);
        Tap(hint.btn);
        Assert.Equal(1, Stats.Hint);
        Frames(3);
        Assert.True(Cue.GuideLine.hintLine.IsVisible);
        Assert.Equal("1", hint.count.text);

        // Shooting ends the hint and hides its line.
        Shoot(new Vector3(-4f, 2.5f));
        Frames(2);
        Assert.False(Cue.isHint);
        Assert.False(Cue.GuideLine.hintLine.IsVisible);
    }

    [Fact]
    public void RematchStartsAPlayableGameAndLeavingCountsAsLoss()
    {
        UnityEngine.Random.InitState(5);
        LoadTable(session.eTypeGame.ai);
        Rig(0, 7, (0, 3f, 0f), (8, 4.5f, 1.5f));
        Frames(3);
        Shoot(No(8).transform.position);
        WaitShot();
        Assert.True(EndLevel.instance.contetnt.activeSelf);
        // One turn's length in frames.
        int turn = (int)(Players.Player1.TimeToTurn / Engine.FrameTime);
        Frames(turn); // a while on the end screen

        // The rematch hides the end screen, starts a new game, clears the win and puts the 8 back
        // on its rack spot.
        Tap(Object.FindObjectOfType<Revanch>());
        Assert.False(EndLevel.instance.contetnt.activeSelf);
        Assert.Equal(session.eState.startGame, session.Instance.state);
        Assert.False(Rules.instance.isWinPlayer1);
        Assert.Equal((Vector3)TableScene.Rack[8], No(8).transform.position);
        Assert.False(No(8).IsInStok);
        // Half a turn later it is still Player1's turn, so the turn timer started over.
        Frames(turn / 2);
        Assert.Same(Players.Player1, Players.CurrentPlayer);

        // The player's time runs out and the computer, left with the 8, wins; it shoots no more
        // until the rematch, and then breaks.
        Rig(7, 0, (0, 3f, 0f), (8, 4.5f, 1.5f));
        Assert.True(Engine.RunUntil(() => Rules.instance.isWinPlayer2, 3 * turn));
        Frames(turn);
        Assert.False(mt.IsKicked);
        Tap(Object.FindObjectOfType<Revanch>());
        Assert.True(Engine.RunUntil(() => mt.IsKicked, turn));
        WaitShot();

        // Leaving shows the second player's win text and opens the Menu scene on the next frame.
        Tap(Object.FindObjectOfType<LeaveGame>());
        Assert.True(EndLevel.instance.winText2.activeSelf);
        Frames(1);
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EndScreenFillsExperienceLevelsUpAndAsksToRate()
    {
        // 140 experience plus the 10 for this win makes 150, which the end screen must show as
        // level 2 once its 100-frame fill is done.
        Stats.totalExp = 140;
        LoadTable(session.eTypeGame.ai);
        Rig(0, 7, (0, 3f, 0f), (8, 4.5f, 1.5f));
        Frames(3);
        Shoot(No(8).transform.position);
        WaitShot();
        EndLevel end = EndLevel.instance;
        Assert.Equal("+10", end.addExpText.text);
        Frames(100);
        Assert.Equal("2", end.curLevelText.text);
        Assert.Equal(0, end.addedExp);
        Assert.Equal(Stats.GetLevelExpFromTotalExp(150), end.nextExpFromEndLevel);
        Assert.Equal(0f, end.newExpBar.localScale.x, 2);

        LevelColor color = Object.FindObjectsOfType<LevelColor>().First(c => c.Player == LevelColor.ePlayer.P1);
        // Player1's level colour must have a green of 139.
        Assert.Equal(new Color32(0, 139, 16, 255).g, ((Color32)color.GetComponent<SpriteRenderer>().color).g);

        // Two LevelObjectControl objects share one rate prefab, yet only one "RateMe" clone may
        // appear.
        GameObject rate = Engine.Prefab(() => new GameObject("RateMe"));
        for (int i = 0; i < 2; i++)
            Engine.Build(() => { GameObject o = new GameObject("Rate"); o.AddComponent<LevelObjectControl>().rateObj = rate; });
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "RateMe(Clone)");
    }

    [Fact]
    public void ComputerStrengthFollowsLevelAndPreset()
    {
        LoadTable(session.eTypeGame.ai);
        // At the starting level the computer has accuracy 3 and angle accuracy 2. At level 9 these
        // become 0.5 and 10.
        Assert.Equal(3f, Main.instance.ai.accuracy);
        Assert.Equal(2, Main.instance.ai.angleAccuracy);
        Engine.Reset();
        Stats.totalExp = Stats.GetExpFromLevel(9);
        LoadTable(session.eTypeGame.ai);
        Assert.Equal(0.5f, Main.instance.ai.accuracy);
        Assert.Equal(10, Main.instance.ai.angleAccuracy);

        AIPreset preset = null;
        // An AIPreset button set to accuracy 2 and angle 4 overrides the level values when tapped.
        Engine.Build(() => { preset = TableScene.Btn("Preset", new Vector3(0, -4.5f, -2f), new Vector2(1, 0.5f)).gameObject.AddComponent<AIPreset>(); preset.ai = Main.instance.ai; preset.accuracy = 2f; preset.angle = 4; });
        Frames(1);
        Tap(preset);
        Assert.Equal(2f, Main.instance.ai.accuracy);
        Assert.Equal(4, Main.instance.ai.angleAccuracy);
    }
}
