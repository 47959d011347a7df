using System;
using UnityEngine;

/// <summary>
/// The two players of a table: Player1 plays on this device, Player2 is the opponent. CurrentPlayer
/// is the one to move, and every change of it is announced through OnSetPlayer.
/// </summary>
public static class Players {

    public static Player Player1 = new Player("Player1", 0, "001");
    public static Player Player2 = new Player("Player2", 0, "001");

    public static Player CurrentPlayer;

    public static Action<Player> OnSetPlayer = (player) => { };

    /// <summary>
    /// The player who is not to move; Player1 while nobody is.
    /// </summary>
    public static Player NextPlayer {
        get {
            return CurrentPlayer == Player1 ? Player2 : Player1;
        }
    }

    public static void SetNonePlayer() {
        SetPlayer(null);
    }

    public static void SetPlayer1() {
        SetPlayer(Player1);
    }

    public static void Switch() {
        SetPlayer(NextPlayer);
    }

    static void SetPlayer(Player player) {
        CurrentPlayer = player;
        OnSetPlayer(player);
    }
}

/// <summary>
/// One player's card: name, level, login, photo, flag and cue, with the cue's turn time, accuracy
/// and mass. Photos are cached by login, so UrlPhoto is the login.
/// </summary>
public class Player {

    public string Name;
    public int Level;
    public string Login = string.Empty;
    public Sprite Photo;
    public string Flag = string.Empty;
    public string NumCue;

    public float TimeToTurn = 30;
    public int Accuracy;
    public int Mass;

    public Ball.BallType BallType = Ball.BallType.Null;

    public Action OnSetInfo = () => { };

    public string UrlPhoto {
        get {
            return Login;
        }
    }

    public Player(string name, int level, string numCue) {
        Name = name;
        Level = level;
        NumCue = numCue;
    }

    public void SetInfo(string name, int level, string numCue) {
        Name = name;
        Level = level;
        NumCue = numCue;
        OnSetInfo();
    }

    public void SetNewTime(float seconds) {
        TimeToTurn = seconds;
    }
}
