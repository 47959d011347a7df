using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would: loads the table scene for the chosen game type and runs
/// frames until the game ends, printing what the game prints and who won.
///   dotnet run --project example -- [ai|twoplayers|liga|online] [--play] [--frames N]
/// --play taps and pulls the cue for the player on this device (and both players in twoplayers).
/// The server is the setting GAME_SERVER (host:port, default 127.0.0.1:9933); saved data goes to
/// GAME_DATA_PATH.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        session.eTypeGame type = session.eTypeGame.ai;
        bool play = args.Contains("--play");
        int frames = 200000;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames") frames = int.Parse(args[++i]);
            else if (Enum.TryParse(args[i], out session.eTypeGame t)) type = t;
        }
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (!string.IsNullOrEmpty(server))
        {
            TableScene.ServerHost = server.Split(':')[0];
            TableScene.ServerPort = int.Parse(server.Split(':')[1]);
        }

        Engine.ExecutionOrder[typeof(MouseEvent)] = -100;
        TableScene.Register();
        bool online = type == session.eTypeGame.online;
        if (online && !SignIn()) return 1;
        // The game starts at its menu, from which the table is opened.
        if (!online) { Engine.LoadScene("Menu"); Engine.Step(); }

        // As the league lobby does before a league table: the leagues are loaded, and the current
        // one is played.
        if (type == session.eTypeGame.liga) Ligas.Instance.Init();
        session.Create(0, type, !online);
        Engine.LoadScene(TableScene.Name);
        Autoplay player = new Autoplay();
        Stopwatch clock = Stopwatch.StartNew();
        for (int f = 0; f < frames && !Over(); f++)
        {
            if (play) player.Step();
            Engine.Step();
            if (online)
            {
                int ahead = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }
        Engine.Run(5);
        PlayerPrefs.Save();

        if (!Over())
        {
            Console.WriteLine("No winner after " + frames + " frames");
            return 2;
        }
        Console.WriteLine("Winner: " + (Rules.instance.isWinPlayer1 ? Players.Player1.Name : Players.Player2.Name));
        return 0;
    }

    static bool Over() => Rules.instance != null && session.Instance.state == session.eState.endGame;

    /// <summary>Online play needs an account: the saved one, or a new guest one.</summary>
    static bool SignIn()
    {
        Engine.RegisterScene("Login", () =>
        {
            TableScene.Camera();
            TableScene.FoxObject();
            TableScene.Btn("Guest", new Vector3(0, 0, -1f), new Vector2(3f, 1f)).gameObject.AddComponent<GuestLogin>().providerID = GuestLogout.providerID;
        });
        Engine.LoadScene("Login");
        RealTime(() => Fox.isConnected, 50);
        if (!Fox.isConnected) { Console.WriteLine("No server at " + TableScene.ServerHost + ":" + TableScene.ServerPort); return false; }
        if (!RealTime(() => Fox.isLogin, 25))
        {
            Autoplay.Tap(new Vector3(0, 0));
            RealTime(() => Fox.isLogin, 250);
        }
        if (!Fox.isLogin) Console.WriteLine("Sign-in failed");
        return Fox.isLogin;
    }

    /// <summary>Frames at the engine's pace, while the server answers in real time.</summary>
    static bool RealTime(Func<bool> condition, int frames)
    {
        return Engine.RunUntil(() => { Thread.Sleep((int)(Engine.FrameTime * 1000)); return condition(); }, frames);
    }
}

/// <summary>The hand of the player: taps the nearest legal ball to aim, then pulls the power bar.</summary>
public class Autoplay
{
    int step;
    Vector3 target;

    public static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    public static void Tap(Vector3 world)
    {
        Input.SetMouse(Screen(world), true);
        Engine.Step();
        Input.SetMouse(Screen(world), false);
        Engine.Step();
    }

    public void Step()
    {
        if (!Main.IsKickPanelShow() || mt.IsMotion || Main.instance.bitok.inHand)
        {
            step = 0;
            return;
        }
        Vector3 panel = new Vector3(-8f, 2.5f);
        switch (step++)
        {
            case 10:
                Vector3 cue = Main.instance.bitok.transform.position;
                Ball best = Main.instance.CBalls.Where(b => b.Type != Ball.BallType.Bitok && !b.IsInStok && Rules.instance.GetLegalBall(b))
                    .OrderBy(b => Vector2.Distance(b.transform.position, cue)).FirstOrDefault()
                    ?? Main.instance.CBalls.First(b => b.Type != Ball.BallType.Bitok && !b.IsInStok);
                target = best.transform.position;
                Input.SetMouse(Screen(target), true);
                break;
            case 11: Input.SetMouse(Screen(target), false); break;
            case 20: Input.SetMouse(Screen(panel), true); break;
            case 21: case 22: case 23: case 24:
                Input.SetMouse(Screen(panel - new Vector3(0, (step - 21) * 1.2f)), true);
                break;
            case 30:
                Input.SetMouse(Screen(panel - new Vector3(0, 4.5f)), false);
                step = 0;
                break;
        }
    }
}
