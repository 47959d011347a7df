using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the game does on a new device: no objects, an empty save folder, the game's
/// static state as at launch. Input helpers press and drag in world units through the camera.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        Engine.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Application.SetPersistentDataPath(DataPath);
        Players.Player1 = new Player("Player1", 0, "001");
        Players.Player2 = new Player("Player2", 0, "001");
        Players.CurrentPlayer = null;
        Players.OnSetPlayer = p => { };
        mt.IsKicked = mt.IsMotion = mt.IsOpened = mt.IsFirstMove = mt.isMouseTry = false;
        mt.UnRegisterLayer(1000);
        session.typeGame = session.eTypeGame.ai;
        session.coins = session.chips = 0;
        session.Instance.state = session.eState.none;
        Stats.Score = 0;
        Stats.SecondTimeToEndChamp = 0;
        Stats.ReloadStats();
        Ligas.isLocal = true;
        Ligas.nextLigaNum = 0;
        PhotoCache.Photos.Clear();
        PhotoCache.OnLoadPhoto = p => { };
        Chat.GetMessages().Clear();
        Chat.OnReceiveMessage = m => { };
        Back.scenes.Clear();
        IAAPAndroid.isSuccess = false;
        TableScene.Register();
        Engine.ExecutionOrder[typeof(MouseEvent)] = -100;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    protected static void Frames(int n) => Engine.Run(n);

    protected static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    protected static void Press(Vector3 world) { Input.SetMouse(Screen(world), true); Engine.Step(); }

    protected static void Release(Vector3 world) { Input.SetMouse(Screen(world), false); Engine.Step(); }

    /// <summary>A press and a release on the spot, a frame each.</summary>
    protected static void Tap(Vector3 world) { Press(world); Release(world); }

    protected static void Tap(Component c) => Tap(c.transform.position);

    /// <summary>The table scene for a game type, loaded and started.</summary>
    protected static void LoadTable(session.eTypeGame type, int bid = 0)
    {
        session.Create(bid, type, type != session.eTypeGame.online);
        Engine.LoadScene(TableScene.Name);
        Frames(2);
    }

    /// <summary>A camera for scenes a test builds itself.</summary>
    protected static void Scene(Action build) => Engine.Build(() => { TableScene.Camera(); build(); });
}
