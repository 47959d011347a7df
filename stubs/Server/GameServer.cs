// Stand-in for the game server (SmartFox 2X with the game's server extension). It keeps accounts,
// their synced settings, photos and names, the global chat, the championship and the rooms of online
// games in memory, and answers each request from what its clients sent. Wire: TCP on 127.0.0.1,
// UTF-8, one SFSObject JSON a line, as stubs/Sfs2X/Client.cs writes and reads it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;

public class GameServer
{
    /// <summary>Where the server tells what it does; silent unless set.</summary>
    public Action<string> Log = s => { };
    /// <summary>The port it listens on; with 0 the system picks one at Start.</summary>
    public int Port { get; private set; }

    readonly int champSeconds;
    readonly object gate = new object();
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    readonly List<Session> sessions = new List<Session>();
    readonly List<Session> waiting = new List<Session>();
    readonly Stopwatch clock = Stopwatch.StartNew();
    double champEnd;
    int guests, enrolments;
    TcpListener listener;
    volatile bool stopped;

    class Account
    {
        public int Number;
        public string Login, Password, Name;
        public byte[] Photo = new byte[0];
        public int Level;
        public readonly SFSObject Settings = new SFSObject();
        public int League, Score, Enrolled;
        public SFSObject EndOfChamp;
    }

    class Session
    {
        public TcpClient Tcp;
        public StreamWriter Writer;
        public Account Account;
        public ISFSObject Game;
        public List<Session> Room;

        public void Send(SFSObject message)
        {
            try { lock (Writer) Writer.WriteLine(message.ToJson()); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }
    }

    public GameServer(int port, int champSeconds = 604800)
    {
        Port = port;
        this.champSeconds = Math.Max(1, champSeconds);
        champEnd = this.champSeconds;
    }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        stopped = true;
        listener?.Stop();
        lock (gate) foreach (Session s in sessions) s.Tcp.Close();
    }

    // ---- connections ----

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                Session s = new Session { Tcp = tcp, Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (gate) sessions.Add(s);
                Log("connected " + tcp.Client.RemoteEndPoint);
                new Thread(() => Serve(s)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception) when (stopped) { } // stopped before this thread began to listen
    }

    void Serve(Session s)
    {
        try
        {
            StreamReader reader = new StreamReader(s.Tcp.GetStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Requests from all clients run one at a time under this lock, whereas SmartFox 2X
                // runs extension requests on a pool of threads.
                lock (gate)
                {
                    try { Handle(s, SFSObject.NewFromJsonData(line)); }
                    catch (Exception e) { Log("bad request " + line + ": " + e.Message); }
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        lock (gate)
        {
            Log("disconnected " + (s.Account?.Login ?? "(not signed in)"));
            SignOut(s);
            sessions.Remove(s);
        }
        s.Tcp.Close();
    }

    void Handle(Session s, ISFSObject m)
    {
        switch (m.GetUtfString("a"))
        {
            case "login":
                Login(s, m.GetUtfString("user") ?? string.Empty, m.GetUtfString("pass") ?? string.Empty, m.GetSFSObject("p") ?? new SFSObject());
                break;
            case "logout":
                Log("logout " + s.Account?.Login);
                SignOut(s);
                s.Send(Message("logout"));
                break;
            case "ext":
                if (s.Account == null) Log("not signed in: " + m.GetUtfString("c"));
                else Extension(s, m.GetUtfString("c"), m.GetSFSObject("p") ?? new SFSObject());
                break;
        }
    }

    static SFSObject Message(string action)
    {
        SFSObject m = new SFSObject();
        m.PutUtfString("a", action);
        return m;
    }

    static void Reply(Session s, string cmd, SFSObject p)
    {
        SFSObject m = Message("ext");
        m.PutUtfString("c", cmd);
        m.PutSFSObject("p", p);
        s.Send(m);
    }

    // ---- accounts ----

    /// <summary>
    /// register with no user makes a guest account; register with a user (a provider's id) makes
    /// that account when it is new; otherwise the account must exist and the password match.
    /// </summary>
    void Login(Session s, string user, string pass, ISFSObject p)
    {
        bool register = p.GetBool("register");
        accounts.TryGetValue(user, out Account a);
        string error = null;
        if (register && user == string.Empty)
        {
            do user = "guest" + ++guests; while (accounts.ContainsKey(user));
            a = Create(user, RandomNumberGenerator.GetHexString(16), p);
        }
        else if (a == null && register) a = Create(user, pass, p);
        else if (a == null) error = "No account " + user;
        else if (a.Password != pass) error = "Wrong password for " + user;

        SFSObject reply = Message("login");
        reply.PutBool("ok", error == null);
        if (error != null)
        {
            Log(error);
            reply.PutUtfString("e", error);
            s.Send(reply);
            return;
        }
        SignOut(s);
        s.Account = a;
        a.Level = p.GetInt("level");
        Log("signed in " + a.Login);
        SFSObject info = new SFSObject();
        info.PutUtfString("login", a.Login);
        info.PutUtfString("password", a.Password);
        info.PutUtfString("name", a.Name);
        reply.PutSFSObject("p", info);
        s.Send(reply);
    }

    Account Create(string login, string password, ISFSObject p)
    {
        string name = p.GetUtfString("name");
        Account a = new Account
        {
            Number = accounts.Count + 1, Login = login, Password = password,
            Name = string.IsNullOrEmpty(name) ? login : name, Photo = p.GetByteArray("photo") ?? new byte[0],
        };
        accounts[login] = a;
        Log("new account " + login);
        return a;
    }

    Account Find(string login) => accounts.TryGetValue(login ?? string.Empty, out Account a) ? a : null;

    bool Online(Account a) => sessions.Any(o => o.Account == a);

    void SignOut(Session s)
    {
        LeaveRoom(s);
        s.Account = null;
    }

    /// <summary>One synced setting: key and typed value as Prefs queued it.</summary>
    void Store(Account a, ISFSObject pref)
    {
        string key = pref.GetUtfString("key");
        switch (pref.GetUtfString("type"))
        {
            case "int":
                a.Settings.PutInt(key, pref.GetInt("value"));
                if (key == "level") a.Level = pref.GetInt("value");
                break;
            case "float": a.Settings.PutFloat(key, pref.GetFloat("value")); break;
            case "string": a.Settings.PutUtfString(key, pref.GetUtfString("value")); break;
            default: Log("setting " + key + " of unknown type"); break;
        }
    }

    /// <summary>
    /// A user's figures from the settings Stats keeps; id is -1 offline, -2 in a game room, else the
    /// account's number. Nothing in the game gives likes, so there are none.
    /// </summary>
    SFSObject Stat(Account t)
    {
        SFSObject r = new SFSObject();
        r.PutInt("level", t?.Level ?? 0);
        r.PutInt("wins", t?.Settings.GetInt("countWins") ?? 0);
        r.PutInt("fwins", t?.Settings.GetInt("countWin1") ?? 0);
        r.PutInt("goals", t?.Settings.GetInt("countBalls") ?? 0);
        r.PutInt("countgames", t?.Settings.GetInt("countGames") ?? 0);
        r.PutInt("like", 0);
        r.PutInt("id", t == null || !Online(t) ? -1 : sessions.Any(o => o.Account == t && o.Room != null) ? -2 : t.Number);
        return r;
    }

    // ---- requests of a signed-in user ----

    void Extension(Session s, string cmd, ISFSObject p)
    {
        Account a = s.Account;
        Log(a.Login + ": " + cmd);
        Roll();
        SFSObject r = new SFSObject();
        switch (cmd)
        {
            case "SendPref":
                ISFSObject pref = p.GetSFSObject("pref");
                Store(a, pref);
                r.PutInt("id", pref.GetInt("id"));
                Reply(s, cmd, r);
                break;
            case "GetUserPhoto":
                r.PutUtfString("login", p.GetUtfString("login"));
                r.PutByteArray("photo", Find(p.GetUtfString("login"))?.Photo);
                Reply(s, cmd, r);
                break;
            case "ChangePhoto":
                a.Photo = p.GetByteArray("photo") ?? new byte[0];
                break;
            case "ChangeName":
                if (!string.IsNullOrEmpty(p.GetUtfString("name"))) a.Name = p.GetUtfString("name");
                break;
            case "SendToChat":
                r.PutUtfString("id", p.GetUtfString("id"));
                r.PutUtfString("text", p.GetUtfString("text"));
                r.PutUtfString("lang", p.GetUtfString("lang"));
                r.PutUtfString("login", a.Login);
                r.PutUtfString("name", a.Name);
                r.PutInt("level", p.GetInt("level"));
                r.PutInt("likes", 0);
                foreach (Session o in sessions) if (o.Account != null) Reply(o, "Chat", r);
                break;
            case "GetUserStat":
                Reply(s, cmd, Stat(Find(p.GetUtfString("login"))));
                break;
            case "FindRandomGame":
                LeaveRoom(s);
                s.Game = p;
                waiting.Add(s);
                if (waiting.Count >= 2)
                {
                    Session first = waiting[0], second = waiting[1];
                    waiting.RemoveRange(0, 2);
                    first.Room = second.Room = new List<Session> { first, second };
                    StartGame(first, second, true);
                    StartGame(second, first, false);
                }
                break;
            case "SystemData":
                r.PutSFSObject("data", p.GetSFSObject("data"));
                if (s.Room != null) foreach (Session o in s.Room) if (o != s) Reply(o, cmd, r);
                break;
            case "LeaveRoom":
                LeaveRoom(s);
                break;
            default:
                Championship(s, cmd, p);
                break;
        }
    }

    /// <summary>Tells one of a new room's two players who the other is and who breaks.</summary>
    static void StartGame(Session to, Session other, bool first)
    {
        SFSObject r = new SFSObject();
        r.PutUtfString("name", other.Game.GetUtfString("name"));
        r.PutInt("level", other.Game.GetInt("level"));
        r.PutUtfString("cue", other.Game.GetUtfString("cue"));
        r.PutUtfString("login", other.Account.Login);
        r.PutBool("first", first);
        Reply(to, "StartGame", r);
    }

    /// <summary>
    /// No one is told of the leave: the other player of the room gets no message, whereas SmartFox
    /// 2X sends USER_EXIT_ROOM to the users still in a room.
    /// </summary>
    void LeaveRoom(Session s)
    {
        waiting.Remove(s);
        s.Room?.Remove(s);
        s.Room = null;
    }

    // ---- championship ----

    void Championship(Session s, string cmd, ISFSObject p)
    {
        Account a = s.Account;
        SFSObject r = new SFSObject();
        switch (cmd)
        {
            case "StartChamp":
                if (a.League == 0)
                {
                    a.League = Math.Clamp(p.GetInt("id"), 1, 3);
                    a.Score = 0;
                    a.Enrolled = ++enrolments;
                }
                r.PutBool("isMember", true);
                r.PutInt("id", a.League);
                Reply(s, cmd, r);
                break;
            case "GetScoreChamp":
                Reply(s, cmd, Score(a));
                break;
            case "SetScoreChamp":
                if (a.League != 0) a.Score += p.GetInt("score");
                Reply(s, "GetScoreChamp", Score(a));
                Reply(s, "GetChampResult", Board(a, Ranking(a.League), 10));
                break;
            case "GetRaitingChamp2V":
                List<Account> ranking = Ranking(League(a, p.GetInt("id")));
                r.PutSFSObject("me", Me(a));
                r.PutSFSArray("users", Rows(ranking, int.MaxValue, Online));
                r.PutSFSObject("top10", Board(a, ranking, 10));
                r.PutInt("time", SecondsLeft());
                Reply(s, cmd, r);
                break;
            case "Get100Top":
                r.PutSFSArray("users", Rows(Ranking(League(a, p.GetInt("id"))), 100));
                Reply(s, cmd, r);
                break;
            case "GetCurrentChamp":
                r.PutInt("id", a.League);
                r.PutInt("time", SecondsLeft());
                Reply(s, cmd, r);
                break;
            case "getLidersChampOfEnd":
                if (a.EndOfChamp != null) r = a.EndOfChamp;
                else r.PutBool("endchamp", false);
                a.EndOfChamp = null;
                Reply(s, cmd, r);
                break;
            case "PushButtonChamp":
                Log(a.Login + " pressed championship button " + p.GetInt("button"));
                break;
            default:
                Log("unknown request " + cmd);
                break;
        }
    }

    int SecondsLeft() => (int)Math.Ceiling(champEnd - clock.Elapsed.TotalSeconds);

    /// <summary>A league the request names (1..3), else the user's own.</summary>
    static int League(Account a, int id) => id >= 1 && id <= 3 ? id : a.League;

    /// <summary>A league's members, best score first; equal scores keep the order they joined in.</summary>
    List<Account> Ranking(int league) =>
        accounts.Values.Where(m => league != 0 && m.League == league).OrderByDescending(m => m.Score).ThenBy(m => m.Enrolled).ToList();

    static SFSArray Rows(List<Account> ranking, int count, Func<Account, bool> keep = null)
    {
        SFSArray rows = new SFSArray();
        for (int i = 0; i < ranking.Count && i < count; i++)
        {
            if (keep != null && !keep(ranking[i])) continue;
            SFSObject row = Me(ranking[i]);
            row.PutUtfString("name", ranking[i].Name);
            row.PutInt("level", ranking[i].Level);
            row.PutInt("score", ranking[i].Score);
            row.PutInt("position", i + 1);
            rows.AddSFSObject(row);
        }
        return rows;
    }

    static SFSObject Me(Account a)
    {
        SFSObject me = new SFSObject();
        me.PutUtfString("login", a.Login);
        return me;
    }

    static SFSObject Board(Account a, List<Account> ranking, int count)
    {
        SFSObject board = new SFSObject();
        board.PutSFSObject("me", Me(a));
        board.PutSFSArray("users", Rows(ranking, count));
        return board;
    }

    static SFSObject Score(Account a)
    {
        SFSObject r = new SFSObject();
        r.PutBool("isMember", a.League != 0);
        r.PutInt("id", a.League);
        r.PutInt("score", a.Score);
        return r;
    }

    /// <summary>
    /// Ends the periods that are over: each member keeps its place to be read once, the leagues
    /// start empty and the next period begins.
    /// </summary>
    void Roll()
    {
        while (clock.Elapsed.TotalSeconds >= champEnd)
        {
            for (int league = 1; league <= 3; league++)
            {
                List<Account> ranking = Ranking(league);
                SFSArray top = Rows(ranking, 10);
                for (int i = 0; i < ranking.Count; i++)
                {
                    SFSObject me = Me(ranking[i]);
                    me.PutInt("score", ranking[i].Score);
                    me.PutInt("position", i + 1);
                    me.PutUtfString("name", ranking[i].Name);
                    me.PutBool("uplevel", i < 10);
                    SFSObject end = new SFSObject();
                    end.PutBool("endchamp", true);
                    end.PutSFSObject("me", me);
                    end.PutInt("jackpot", ranking.Sum(m => m.Score));
                    end.PutInt("id", league);
                    end.PutSFSArray("users", top);
                    ranking[i].EndOfChamp = end;
                }
                foreach (Account m in ranking) m.League = m.Score = 0;
            }
            champEnd += champSeconds;
            Log("championship period ended");
        }
    }
}
