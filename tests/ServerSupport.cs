using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

/// <summary>
/// A game test with the stand-in server running in this process on a free port, the one Fox of the
/// scenes connects to. Screens are built as the editor holds them: what a test does not set is wired
/// with placeholder objects.
/// </summary>
public abstract class ServerTest : GameTest
{
    protected GameServer Server;
    readonly List<Device> devices = new List<Device>();

    /// <summary>Frames to give a server reply: frames cost little, so this is a few seconds.</summary>
    protected const int Reply = 20000;

    protected ServerTest() => Serve(604800);

    /// <summary>A fresh server whose championship periods last the given seconds.</summary>
    protected void Serve(int champSeconds)
    {
        Server?.Stop();
        Server = new GameServer(0, champSeconds);
        Server.Start();
        TableScene.ServerPort = Server.Port;
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (Device d in devices) d.Dispose();
        Server.Stop();
        SPFacebook.TestUserId = GooglePlayConnection.TestPlayerId = AndroidCamera.ImageFile = null;
        Application.logMessageReceived = null;
    }

    /// <summary>Another device signed in as a new guest.</summary>
    protected Device NewDevice()
    {
        Device d = new Device(Server.Port);
        devices.Add(d);
        Assert.Null(d.SignIn());
        return d;
    }

    protected static readonly Vector3 GuestAt = new Vector3(8f, -4.5f, -1f);

    /// <summary>The sign-in screen: Fox and a guest button, and what the test adds.</summary>
    protected static void LoginScreen(Action build = null)
    {
        Engine.RegisterScene("Login", () =>
        {
            TableScene.Camera();
            TableScene.FoxObject();
            TableScene.Btn("Guest", GuestAt, new Vector2(1.5f, 0.8f)).gameObject.AddComponent<GuestLogin>().providerID = GuestLogout.providerID;
            build?.Invoke();
        });
        Engine.LoadScene("Login");
        Assert.True(Engine.RunUntil(() => Fox.isConnected, Reply));
    }

    /// <summary>Signs in as a new guest by pressing the guest button.</summary>
    protected void SignIn(Action build = null)
    {
        LoginScreen(build);
        Tap(GuestAt);
        Assert.True(Engine.RunUntil(() => Fox.isLogin, Reply));
    }

    /// <summary>Loads a screen of the signed-in game; Fox stays.</summary>
    protected static void Open(Action build)
    {
        Engine.RegisterScene("Screen", () => { TableScene.Camera(); build(); });
        Engine.LoadScene("Screen");
    }

    /// <summary>The game closed and started again on this device: saved data stays, the rest goes.</summary>
    protected void Restart()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(DataPath);
        Fox.loginUser = Fox.passUser = string.Empty;
        Players.Player1 = new Player("Player1", 0, "001");
        PhotoCache.Photos.Clear();
        Chat.GetMessages().Clear();
    }

    /// <summary>A pressable placeholder with a collider, a sprite and an animator.</summary>
    protected static GameObject Pad(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = TableScene.Spr(name, position, parent).gameObject;
        go.AddComponent<Animator>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.6f, 0.6f);
        box.isTrigger = true;
        return go;
    }

    /// <summary>
    /// Fills what the inspector would hold and the build left empty: a child placeholder (sprite and
    /// animator) for each engine object or component, four of them for an array, the blank sprite for
    /// sprites, an empty list for lists. Fields of the game's own types stay as the build set them.
    /// </summary>
    protected static T Wire<T>(T c) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object v = f.GetValue(c);
            if (v is UnityEngine.Object o ? o != null : v != null) continue;
            Type t = f.FieldType, e = t.GetElementType();
            if (t == typeof(Sprite) || IsEngine(t)) f.SetValue(c, Part(t, f.Name, c.transform));
            else if (t.IsArray && (e == typeof(Sprite) || IsEngine(e)))
            {
                Array a = Array.CreateInstance(e, 4);
                for (int i = 0; i < a.Length; i++) a.SetValue(Part(e, f.Name + i, c.transform), i);
                f.SetValue(c, a);
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
        }
        return c;
    }

    static bool IsEngine(Type t) => t != null && t.Namespace != null && t.Namespace.StartsWith("UnityEngine") &&
        (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t));

    static object Part(Type t, string name, Transform parent)
    {
        if (t == typeof(Sprite)) return TableScene.Blank;
        GameObject go = TableScene.Spr(name, parent.position, parent).gameObject;
        go.AddComponent<Animator>();
        if (t == typeof(GameObject)) return go;
        return go.GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType) ?? go.AddComponent(t);
    }

    /// <summary>A PNG of one colour.</summary>
    protected static byte[] Png(int width, int height, Color32 color)
    {
        Texture2D t = new Texture2D(width, height);
        for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) t.SetPixel(x, y, color);
        return t.EncodeToPNG();
    }

    protected string PngFile(string name, int width, int height, Color32 color)
    {
        Directory.CreateDirectory(DataPath);
        string path = Path.Combine(DataPath, name);
        File.WriteAllBytes(path, Png(width, height, color));
        return path;
    }

    /// <summary>Request parameters from key, value pairs; the value's type picks the SFS type.</summary>
    public static SFSObject P(params object[] pairs)
    {
        SFSObject p = new SFSObject();
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            string k = (string)pairs[i];
            switch (pairs[i + 1])
            {
                case string s: p.PutUtfString(k, s); break;
                case int n: p.PutInt(k, n); break;
                case bool b: p.PutBool(k, b); break;
                case byte[] bytes: p.PutByteArray(k, bytes); break;
                case ISFSObject o: p.PutSFSObject(k, o); break;
            }
        }
        return p;
    }
}

/// <summary>
/// A second device: the client library talking to the server directly, the way Fox does.
/// </summary>
public sealed class Device : IDisposable
{
    readonly SmartFox sfs = new SmartFox();
    readonly List<BaseEvent> events = new List<BaseEvent>();
    public string Login;

    public Device(int port)
    {
        foreach (string type in new[] { SFSEvent.LOGIN, SFSEvent.LOGIN_ERROR, SFSEvent.EXTENSION_RESPONSE })
            sfs.AddEventListener(type, events.Add);
        sfs.Connect("127.0.0.1", port);
    }

    /// <summary>Signs in as a new guest; null, or the server's error.</summary>
    public string SignIn()
    {
        sfs.Send(new LoginRequest(string.Empty, string.Empty, "Pool", ServerTest.P("register", true, "name", string.Empty, "level", 0)));
        BaseEvent e = Wait(x => x.Type == SFSEvent.LOGIN || x.Type == SFSEvent.LOGIN_ERROR);
        if (e.Type == SFSEvent.LOGIN_ERROR) return (string)e.Params["errorMessage"];
        ISFSObject data = (ISFSObject)e.Params["data"];
        Login = data.GetUtfString("login");
        return null;
    }

    public void Send(string cmd, SFSObject p) => sfs.Send(new ExtensionRequest(cmd, p));

    /// <summary>The next reply of that name, waited for.</summary>
    public ISFSObject Next(string cmd) =>
        (ISFSObject)Wait(x => x.Type == SFSEvent.EXTENSION_RESPONSE && (string)x.Params["cmd"] == cmd).Params["params"];

    /// <summary>A round trip: what this device sent before is done on the server, and what the
    /// server sent it before has come.</summary>
    public void Sync() => Ask("GetUserStat", ServerTest.P("login", Login));

    /// <summary>Whether a reply of that name has come and not been taken.</summary>
    public bool Has(string cmd)
    {
        sfs.ProcessEvents();
        return events.Any(x => x.Type == SFSEvent.EXTENSION_RESPONSE && (string)x.Params["cmd"] == cmd);
    }

    public ISFSObject Ask(string cmd, SFSObject p)
    {
        Send(cmd, p);
        return Next(cmd);
    }

    /// <summary>Asks again until the answer shows what another device sent is in.</summary>
    public ISFSObject AskUntil(string cmd, SFSObject p, Func<ISFSObject, bool> done)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        ISFSObject r = Ask(cmd, p);
        while (!done(r) && clock.ElapsedMilliseconds < 5000) r = Ask(cmd, p);
        return r;
    }

    BaseEvent Wait(Func<BaseEvent, bool> match)
    {
        BaseEvent found = null;
        SpinWait.SpinUntil(() =>
        {
            sfs.ProcessEvents();
            found = events.FirstOrDefault(match);
            return found != null;
        }, 5000);
        Assert.NotNull(found);
        events.Remove(found);
        return found;
    }

    public void Dispose() => sfs.Disconnect();
}
