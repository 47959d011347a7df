/*
 * Loads an AI table for each test and runs the referee by hand. Shot clears the balls, the fouls
 * and the win flags, sets the groups and the counts left, then records the first ball hit, what
 * dropped and what reached a cushion. P1 or P2 then referees that player's shot. Every case
 * rebuilds its state through Shot, so one case does not leak into the next. The last test rigs a
 * table and lets the AI aim and shoot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The refereeing the table rests on: Rules after a shot, legal balls, the AI's pick.</summary>
public class RulesTests : GameTest
{
    static Rules R => Rules.instance;
    static List<Ball> Balls => Main.instance.CBalls;
    static Ball B(int n) => Balls.First(b => b.Num == n);

    public RulesTests()
    {
        LoadTable(session.eTypeGame.ai);
    }

    /// <summary>Table state after a shot: what the cue ball hit first, which balls dropped, which
    /// reached a cushion. Groups: solids = Player1 owns the solids.</summary>
    static void Shot(bool? solids, int solidsLeft, int stripsLeft, int firstHit, int[] potted, bool cushion = true)
    {
        // Clears what the previous case left on the balls before the new shot is written.
        foreach (Ball b in Balls) b.NextTurn();
        R.ResetFouls();
        R.isWinPlayer1 = R.isWinPlayer2 = false;
        R.isOpenTable = true; R.isFirstMove = false;
        R.isSolid = solids == true; R.isStrip = solids == false;
        R.countSolidBalls = solidsLeft; R.countStripBalls = stripsLeft;
        // A negative firstHit leaves the collision list empty, which is the no-contact case.
        if (firstHit >= 0) B(0).CollisionsList.Add(B(firstHit));
        foreach (int p in potted) { B(p).IsOnLuza = true; B(p).OnBoard = true; }
        // Passing cushion: false leaves the hit ball off the board; a firstHit of 0 is never
        // marked.
        if (cushion && firstHit > 0) B(firstHit).OnBoard = true;
    }

    static void P1() => R.AnalyzePlayer1(Balls, B(0));
    static void P2() => R.AnalyzePlayer2(Balls, B(0));

    [Fact]
    public void FoulsOfAShot()
    {
        // Potting the cue ball, ball 0, is a foul.
        Shot(true, 7, 7, 1, new[] { 0, 2 }); P1();
        Assert.True(R.foulWhiteBall && R.isFoul);

        Shot(true, 7, 7, -1, new int[0]); P1();
        Assert.True(R.foulNoCollision && R.isFoul);

        // Player1 on solids hits 9 first, which is a wrong-group hit.
        Shot(true, 7, 7, 9, new int[0]); P1();
        Assert.True(R.foulCollisionBall);

        // The right ball is hit first but only a strip drops: a no-pot foul, not a wrong-ball one.
        Shot(true, 7, 7, 1, new[] { 10 }); P1();
        Assert.True(R.foulNoBallInLuza && !R.foulCollisionBall);

        Shot(null, 7, 7, 3, new int[0]); P1();
        Assert.True(R.foulNoBallInLuza);

        // Nothing is potted and nothing reaches a cushion, which gives the cushion foul.
        Shot(null, 7, 7, 3, new int[0], cushion: false); P1();
        Assert.True(R.foulCollisionBoard);

        // solids: false gives Player1 strips, so Player2 holds solids: hitting 3 is fine, hitting
        // 9 is a foul.
        Shot(false, 7, 7, 3, new int[0]); P2();
        Assert.False(R.foulCollisionBall);
        Shot(false, 7, 7, 9, new int[0]); P2();
        Assert.True(R.foulCollisionBall);

        Shot(true, 7, 7, 1, new[] { 1 }); P1();
        Assert.False(R.isFoul);
        // A clean pot of ball 1 lowers the solids left from 7 to 6.
        Assert.Equal(6, R.countSolidBalls);
    }

    [Fact]
    public void FirstPotAssignsTheGroupsForEitherPlayer()
    {
        // On an open table, a strip pot by Player1 gives Player1 strips and puts the strip rack on
        // the left. The same pot by Player2 gives Player1 solids and puts the rack on the right.
        Shot(null, 7, 7, 9, new[] { 9 }); P1();
        Assert.True(R.isStrip && !R.isSolid && R.IsSetupTypeBall && !R.isFoul);
        Assert.Equal(Lotok.eSide.left, Main.instance.StripLotok.Side);

        Shot(null, 7, 7, 9, new[] { 9 }); P2();
        Assert.True(R.isSolid && !R.isStrip && R.IsSetupTypeBall);
        Assert.Equal(Lotok.eSide.right, Main.instance.StripLotok.Side);

        // Potting one ball from each group leaves the groups unassigned.
        Shot(null, 7, 7, 9, new[] { 9, 2 }); P1();
        Assert.False(R.IsSetupTypeBall);
    }

    [Fact]
    public void EightBallWinsOrLosesForBothPlayers()
    {
        // Player1 on solids with none left pots the 8 and wins. With 2 left it is a loss with
        // foul8Ball, and a loss too if the cue ball also drops.
        Shot(true, 0, 3, 8, new[] { 8 }); P1();
        Assert.True(R.isWinPlayer1 && !R.isWinPlayer2);

        Shot(true, 2, 3, 8, new[] { 8 }); P1();
        Assert.True(R.isWinPlayer2 && R.foul8Ball);

        Shot(true, 0, 3, 8, new[] { 8, 0 }); P1();
        Assert.True(R.isWinPlayer2);

        // Mirror cases for Player2, who holds strips: potting the 8 with 0 strips left wins, with
        // 2 left loses.
        Shot(true, 3, 0, 8, new[] { 8 }); P2();
        Assert.True(R.isWinPlayer2 && !R.isWinPlayer1);

        Shot(true, 3, 2, 8, new[] { 8 }); P2();
        Assert.True(R.isWinPlayer1 && R.foul8Ball);

        Shot(true, 3, 0, 8, new[] { 8, 0 }); P2();
        Assert.True(R.isWinPlayer1 && !R.isWinPlayer2);

        // Potting the 8 while the table is still open is a loss.
        Shot(null, 7, 7, 8, new[] { 8 }); P1();
        Assert.True(R.isWinPlayer2);
    }

    [Fact]
    public void LegalBallFollowsTheGroupAndWhatIsLeft()
    {
        Players.SetPlayer1();
        Shot(null, 7, 7, -1, new int[0]);
        // On an open table any coloured ball is legal except the 8.
        Assert.True(R.GetLegalBall(B(3)) && R.GetLegalBall(B(12)) && !R.GetLegalBall(B(8)));
        // Player1 on strips with 2 left may hit only strips; with none left, only the 8.
        Shot(false, 7, 2, -1, new int[0]);
        Assert.True(R.GetLegalBall(B(12)) && !R.GetLegalBall(B(3)) && !R.GetLegalBall(B(8)));
        Shot(false, 7, 0, -1, new int[0]);
        Assert.True(R.GetLegalBall(B(8)) && !R.GetLegalBall(B(12)));

        Players.Switch();
        Shot(true, 7, 2, -1, new int[0]);
        Assert.True(R.GetLegalBall(B(12)) && !R.GetLegalBall(B(3)) && !R.GetLegalBall(B(8)));
        Shot(true, 7, 0, -1, new int[0]);
        Assert.True(R.GetLegalBall(B(8)) && !R.GetLegalBall(B(12)));
        Shot(false, 0, 7, -1, new int[0]);
        Assert.True(R.GetLegalBall(B(8)) && !R.GetLegalBall(B(3)));
    }

    [Fact]
    public void ComputerPicksThePottableBallAndPotsIt()
    {
        // The rig has 7 balls in each group, the cue ball at (2, -1), ball 9 at (4, 1) and ball 10
        // at (-2, 2).
        TableTests.Rig(7, 7, (0, 2f, -1f), (9, 4f, 1f), (10, -2f, 2f));
        AI ai = Main.instance.ai;
        ai.accuracy = 0.5f;
        ai.angleAccuracy = 10;
        // Switching the turn to Player2 starts the AI's search.
        Players.Switch();
        Assert.True(Engine.RunUntil(() => ai.isEndBrain, 200));
        AI.DirectionHit best = ai.DirectionHits[0];
        Assert.Equal(10, best.weight);
        // From the cue ball at (2, -1) to ball 9 at (4, 1) the line is (2, 2), so the best
        // direction must lie within 3 degrees of (1, 1).
        Assert.True(Vector2.Angle(best.direct, new Vector2(1f, 1f)) < 3f);

        Assert.True(Engine.RunUntil(() => mt.IsKicked, 200));
        Assert.True(Engine.RunUntil(() => !mt.IsKicked, 5000));
        Assert.True(B(9).IsInStok);
        // Ball 9 went down, so Player2 keeps the turn.
        Assert.Same(Players.Player2, Players.CurrentPlayer);
    }
}
