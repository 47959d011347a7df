using System.Collections;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Data between the two tables of an online game. What one side gives to AddSystemData reaches the
/// other player of the room, where Receive applies it by its CMD. Local games have no room and send
/// nothing.
/// </summary>
public static class Net {

    public static void AddSystemData(SFSObject data) {
        if (Fox.inRoom) {
            Fox.SendSystemData(data);
        }
    }

    public static void Receive(ISFSObject data) {
        switch (data.GetUtfString("CMD")) {

            case "NewCursorPositionInBids":
                Bid.Instance.SetUser2Bid(data.GetInt("position"));
                break;

            case "SetEndBidUser":
                Bid.Instance.SetEndBidUser2();
                break;

            case "Chat":
                ChatInGame.Instance.Receive(data.GetUtfString("type"), data.GetUtfString("content"));
                break;

            case "Revanch":
                Main.instance.Revanch();
                break;

            case "Force":
                Bitok bitok = Main.instance.bitok;
                bitok.transform.position = new Vector3(data.GetFloat("px"), data.GetFloat("py"), bitok.transform.position.z);
                Vector2 force = new Vector2(data.GetFloat("x"), data.GetFloat("y"));
                bitok.SetDirect(force);
                bitok.Kick(force.magnitude);
                break;

            case "BallInLiza":
                BallInLiza(data.GetInt("num"));
                break;

            case "Rules":
                Main.instance.StartCoroutine(ApplyRulesAfterReplay(data));
                break;
        }
    }

    /// <summary>
    /// The opponent pocketed this ball: it goes to its tray spot and off its group's count.
    /// </summary>
    static void BallInLiza(int num) {
        foreach (Ball ball in Main.instance.CBalls) {
            if (ball.Num != num) {
                continue;
            }

            if (ball.Type == Ball.BallType.Bitok) {
                ball.transform.position = ball.Stok.transform.position + new Vector3(0, -0.6f);
            } else if (ball.Type == Ball.BallType.Ball8) {
                ball.transform.position = ball.Stok.transform.position + new Vector3(0.6f, -0.6f);
            } else {
                ball.transform.position = ball.Stok.transform.position + new Vector3(Rules.instance.stokCounter * 0.6f, 0);
                Rules.instance.stokCounter++;
            }
            ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ball.IsInStok = true;

            if (ball.Type == Ball.BallType.Solid) {
                Rules.instance.countSolidBalls--;
                Main.instance.SolidLotok.SetBall(num);
            }
            if (ball.Type == Ball.BallType.Strip) {
                Rules.instance.countStripBalls--;
                Main.instance.StripLotok.SetBall(num);
            }
        }
    }

    /// <summary>
    /// The result takes effect once this table's replay of the shot has stopped, as the shooter's
    /// turn ends in Main: a replayed kick moves the balls from the next frame, and Main clears
    /// mt.IsMotion when they stop.
    /// </summary>
    static IEnumerator ApplyRulesAfterReplay(ISFSObject data) {
        yield return null;
        while (mt.IsMotion) {
            yield return null;
        }
        ApplyRules(data);
    }

    /// <summary>
    /// The opponent's refereeing of its own shot. Its Player1 is our Player2, so the groups, the
    /// trays and the win flags are swapped; then the turn ends as Main.NextMove ends one.
    /// </summary>
    static void ApplyRules(ISFSObject data) {
        Rules rules = Rules.instance;

        rules.foul8Ball = data.GetBool("foul8Ball");
        rules.foulCollisionBall = data.GetBool("foulCollisionBall");
        rules.foulCollisionBoard = data.GetBool("foulCollisionBoard");
        rules.foulNoCollision = data.GetBool("foulNoCollision");
        rules.foulOpeninBoard = data.GetBool("foulOpeninBoard");
        rules.foulWhiteBall = data.GetBool("foulWhiteBall");
        rules.foulWrongBall = data.GetBool("foulWrongBall");
        rules.foulNoBallInLuza = data.GetBool("foulNoBallInLuza");
        rules.isWinPlayer1 = data.GetBool("isWinPlayer2");
        rules.isWinPlayer2 = data.GetBool("isWinPlayer1");
        rules.IsSetupTypeBall = data.GetBool("IsSetupTypeBall");
        rules.isSolid = data.GetBool("isStrip");
        rules.isStrip = data.GetBool("isSolid");
        rules.isFirstMove = data.GetBool("isFirstMove");
        rules.isOpenTable = data.GetBool("isOpenTable");
        // The shooter's analysis ends ball in hand at home when it opens the table.
        if (rules.isOpenTable) {
            rules.isHomeBall = false;
        }
        rules.isFoul = rules.foul8Ball || rules.foulCollisionBall || rules.foulCollisionBoard || rules.foulNoCollision ||
            rules.foulOpeninBoard || rules.foulWhiteBall || rules.foulWrongBall || rules.foulNoBallInLuza;

        if (rules.IsSetupTypeBall) {
            Main.instance.SolidLotok.SetType(Lotok.eType.Solid, rules.isSolid ? Lotok.eSide.left : Lotok.eSide.right);
            Main.instance.StripLotok.SetType(Lotok.eType.Strip, rules.isStrip ? Lotok.eSide.left : Lotok.eSide.right);
        }

        mt.IsKicked = false;

        if (rules.isFoul && !rules.isWinPlayer1 && !rules.isWinPlayer2) {
            if (rules.foulWhiteBall) {
                Main.instance.bitok.ToBoard();
            }
            if (rules.foulWhiteBall || rules.foulNoCollision) {
                rules.isHandBall = true;
            }
            Players.Switch();
        } else if (rules.isWinPlayer1 || rules.isWinPlayer2) {
            rules.EndGame();
            EndLevel.instance.Show();
            Stats.countGames++;
            if (rules.isWinPlayer1) {
                Stats.AddExp(20);
                EndLevel.instance.SetWin();
                Stats.countWins++;
            } else {
                Stats.AddExp(10);
                EndLevel.instance.SetLose(false);
            }
        }

        Main.instance.ResetPlayerSet();
    }
}
