/*
 * Collects what happened during one shot and turns it into foul flags for the turn change. The
 * constructor reads mt.IsOpened and consumes mt.IsFirstMove, Add records each ball's collisions
 * and pocketing into RuleFlags, and NextTurn classifies the pocketed balls and maps the RuleFlags
 * to FaulFlags. The current and next player are captured when the object is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShotResult {
    /// <summary>
    /// Bits combine, so one shot can return for example BitokFreeHand|SwitchPlayer = 5.
    /// </summary>
    [System.FlagsAttribute]
    public enum FaulFlags {
        BitokFreeHand = 1 << 0,    // 1  
        BlackReturn = 1 << 1,    // 2
        SwitchPlayer = 1 << 2, // 4
    }

    [System.FlagsAttribute]
    enum RuleFlags {
        IsFirstMove = 1 << 0,     // 1
        IsOpened = 1 << 1,     // 2
        RightFirstCollision = 1 << 2,     // 4
        IsShutted = 1 << 3,     // 8
        RightBallShutted = 1 << 4,     // 16
        WrongBallShutted = 1 << 5,     // 32
        EightBallShutted = 1 << 6,     // 64
        BitokShutted = 1 << 7,     // 128
        CollisionsMade = 1 << 8,     // 256
        BitokCollided = 1 << 9
    }
    private FaulFlags _fauls;
    private readonly List<Ball> _shuttedBalls = new List<Ball>();
    /// <summary>
    /// Field initializers run before the constructor, so these hold the players current at
    /// construction even if Players changes later.
    /// </summary>
    private readonly Player _currentPlayer = Players.CurrentPlayer;
    private readonly Player _nextPlayer = Players.NextPlayer;
    private Ball FirstCollidedBall;
    private int _collisionsCount;

    private RuleFlags _flags;

    public ShotResult() {
        if (mt.IsOpened)
            SetFlag(RuleFlags.IsOpened);

        // Clearing the shared flag here means only the first ShotResult created afterwards sees
        // IsFirstMove.
        if (mt.IsFirstMove) {
            mt.IsFirstMove = false;
            SetFlag(RuleFlags.IsFirstMove);
        }
    }

    /// <summary>
    /// The Bitok and the eight ball never enter _shuttedBalls, so CheckColors judges only the other
    /// balls.
    /// </summary>
    private void ShutBall(Ball ball) {
        switch (ball.Type) {
            case Ball.BallType.Bitok:
                MonoBehaviour.print("Биток забили");
                ShutBitok();
                break;
            case Ball.BallType.Ball8:
                MonoBehaviour.print("Восьмой забили");
                ShutEightBall();
                break;
            default:
                _shuttedBalls.Add(ball);
                break;
        }
    }

    /// <summary>
    /// Only the Bitok ball's collision list counts; its first entry decides RightFirstCollision,
    /// set on an open table or when it matches the current player's type.
    /// </summary>
    private void SetFirstCollision(Ball ball) {
        if (ball.Type != Ball.BallType.Bitok)
            return;
        string str = "Collisions count = " + ball.CollisionsList.Count + " ";

        foreach (Ball collidedBall in ball.CollisionsList) {
            str += " " + collidedBall.Num + " " + collidedBall.Type;
        }

        MonoBehaviour.print(str);

        if (ball.CollisionsList.Count == 0)
            return;

        SetFlag(RuleFlags.BitokCollided);

        FirstCollidedBall = ball.CollisionsList[0];
        if (FirstCollidedBall.Type != Ball.BallType.Solid && FirstCollidedBall.Type != Ball.BallType.Strip)
            return;

        if (CheckFlag(RuleFlags.IsOpened))
            SetFlag(RuleFlags.RightFirstCollision);

        if (_currentPlayer.BallType == FirstCollidedBall.Type)
            SetFlag(RuleFlags.RightFirstCollision);

        // Outside the first move, touching a ball still on board is enough to set CollisionsMade.
        if (FirstCollidedBall.OnBoard && !CheckFlag(RuleFlags.IsFirstMove))
            SetFlag(RuleFlags.CollisionsMade);
    }

    private void ShutBitok() {
        SetFlag(RuleFlags.BitokShutted);
    }

    private void ShutEightBall() {
        SetFlag(RuleFlags.EightBallShutted);
    }

    private void SetFlag(RuleFlags flag) {
        _flags |= flag;
    }

    private void UnsetFlag(RuleFlags flag) {
        _flags &= ~flag;
    }
    /// <summary>
    /// On the first move every on-board ball passed to Add is counted, and the fifth one sets
    /// CollisionsMade.
    /// </summary>
    private void BoardBall(Ball ball) {
        if (CheckFlag(RuleFlags.IsFirstMove) && ball.OnBoard)
            _collisionsCount++;

        if (_collisionsCount > 4)
            SetFlag(RuleFlags.CollisionsMade);

        if (_collisionsCount > 4)
            MonoBehaviour.print("Collisions count " + _collisionsCount);
    }

    public void Add(Ball ball) {
        BoardBall(ball);
        SetFirstCollision(ball);

        if (!ball.IsOnLuza)
            return;
        ShutBall(ball);
        // Resetting IsOnLuza keeps a later Add of the same ball from pocketing it again.
        ball.IsOnLuza = false;
    }

    public FaulFlags NextTurn() {
        CheckColors();

        // When the current player's type is Ball8 and the eight went in, it returns before any
        // foul is set, so a first call yields no fouls.
        if (_currentPlayer.BallType == Ball.BallType.Ball8 && CheckFlag(RuleFlags.EightBallShutted)) {
            MonoBehaviour.print("WIIIIIIIIIIIIIIIINNNNNNNNNNNNNN");
            return _fauls;
        }

        if (CheckFlag(RuleFlags.BitokShutted))
            SetFaul(FaulFlags.BitokFreeHand);

        if (CheckFlag(RuleFlags.EightBallShutted))
            SetFaul(FaulFlags.BlackReturn);

        if (CheckFlag(RuleFlags.WrongBallShutted))
            SetFaul(FaulFlags.SwitchPlayer);

        // Each missing requirement alone passes the turn: a solids player who first hits a solid
        // and pockets a solid, with CollisionsMade set, gets 0 and keeps playing, while pocketing
        // nothing adds SwitchPlayer.
        if (!CheckFlag(RuleFlags.CollisionsMade))
            SetFaul(FaulFlags.SwitchPlayer);

        if (!CheckFlag(RuleFlags.RightFirstCollision))
            SetFaul(FaulFlags.SwitchPlayer);

        if (!CheckFlag(RuleFlags.RightBallShutted))
            SetFaul(FaulFlags.SwitchPlayer);

        return _fauls;
    }

    /// <summary>
    /// On an open table pocketed balls are judged against the first ball the Bitok touched,
    /// otherwise against the current player's type; one right and one wrong ball set both flags.
    /// </summary>
    private void CheckColors() {
        if (FirstCollidedBall != null)
            MonoBehaviour.print("First color "+FirstCollidedBall.Type+" "+FirstCollidedBall.Num);

        foreach (Ball b in _shuttedBalls) {
            if (CheckFlag(RuleFlags.IsOpened)) {
                string str = "Opened table ";
                if (FirstCollidedBall.Type == b.Type) {
                    SetFlag(RuleFlags.RightBallShutted);
                    str += " right ball shutted "+b.Type+" "+b.Num;
                }
                else {
                    SetFlag(RuleFlags.WrongBallShutted);
                    str += " WRONG ball shutted " + b.Type + " " + b.Num;
                }
                MonoBehaviour.print(str);
            }
            else {
                string str = "Closed table ";
                if (_currentPlayer.BallType == b.Type) {
                    str += " right ball shutted " + b.Type + " " + b.Num;
                    SetFlag(RuleFlags.RightBallShutted);
                }
                else {
                    str += " WRONG ball shutted " + b.Type + " " + b.Num;
                    SetFlag(RuleFlags.WrongBallShutted);
                }
                MonoBehaviour.print(str);
            }
        }
    }

    private bool CheckFlag(RuleFlags flag) {
        return (_flags & flag) != 0;
    }

    public bool CheckFaul(FaulFlags faulFlag) {
        return (_fauls & faulFlag) != 0;
    }

    private void SetFaul(FaulFlags faul) {
        MonoBehaviour.print(faul);
        _fauls |= faul;
    }
}
