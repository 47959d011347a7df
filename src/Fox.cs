/*
 * Keeps one client connection to the game server for the whole run: the first instance survives
 * scene loads, and each later copy destroys itself. Start connects; Update pumps the client's
 * queued events, so the connection, sign-in and reply handlers all run inside frames and set the
 * static flags the rest of the game polls. Sign-in has two steps: an AdapterLogin raises OnLogin
 * or OnRegistered, the info is held as pending, and SendLogin sends it once the connection is up,
 * whichever of the two happens last. Requests go through Send, which drops them unless signed in,
 * and replies are routed by command name to static stores or to the public callbacks.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Client of the game server, kept across scenes. It signs in with what the AdapterLogin scripts
/// gather, sends every request as an extension request named after the call, and turns the replies
/// into the events and calls the game waits for. The server's host and port are inspector settings.
/// Logout components (GuestLogout, FacebookLogout, GoogleLogout) sit on the same object.
/// </summary>
public class Fox : MonoBehaviour {

    public static Fox Instance;

    /// <summary>
    /// Static so other code can poll them; cleared when the connection is lost and when the kept
    /// instance is destroyed.
    /// </summary>
    public static bool isConnected;
    public static bool isLogin;
    public static bool inRoom;

    /// <summary>
    /// Set from the server's sign-in reply, not from what the player entered.
    /// </summary>
    public static string loginUser = string.Empty;
    public static string passUser = string.Empty;

    /// <summary>
    /// Used once, by Connect in Start, so they must be set before the first frame;
    /// TableScene.FoxObject copies them in when it builds the object.
    /// </summary>
    public string host = "127.0.0.1";
    public int port = 9933;
    public string zone = "Pool";

    /// <summary>
    /// Each callback starts as a no-op, so it can be invoked without a null check; assigning with =
    /// replaces earlier listeners.
    /// </summary>
    public Action<SFSObject> OnGetScore = (prm) => { };
    public Action<SFSObject> OnStartChamp = (prm) => { };
    public Action<SFSObject> OnGetChampOnlineResult = (prm) => { };
    public Action<SFSObject> OnGetChampResult = (prm) => { };
    public Action<SFSObject> OnGet100Top = (prm) => { };
    public Action<SFSObject> OnGetLidersChampOfEnd = (prm) => { };
    public Action<SFSObject> OnGetUserStat = (prm) => { };
    public Action OnGetCurrentChamp = () => { };
    public Action<RoomStatus> OnChangeRoomStatus = (status) => { };

    SmartFox sfs;
    /// <summary>
    /// Holds the sign-in info from the moment an adapter raises it until the reply (success or
    /// error) arrives; OnLoginDone reads its provider ID.
    /// </summary>
    AdapterLogin.Info pendingInfo;
    bool pendingRegistration;
    string providerID = string.Empty;
    /// <summary>
    /// Logins whose photo was asked for and not yet answered.
    /// </summary>
    HashSet<string> askedPhotos = new HashSet<string>();

    void Awake() {
        // Every scene built by TableScene makes a new client, so on each later scene the copy is
        // destroyed here and the first one keeps its connection.
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Only the kept instance listens for scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start() {
        sfs = new SmartFox();
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        // The listeners are added before Connect, so the connection result cannot be missed.
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLoginDone);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.Connect(host, port);
    }

    void Update() {
        if (sfs != null) {
            // No handler runs until the queued events are processed here.
            sfs.ProcessEvents();
        }
    }

    void OnDestroy() {
        // A destroyed duplicate skips this, so it neither disconnects the kept client nor clears
        // the flags.
        if (Instance == this) {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            if (sfs != null) {
                sfs.Disconnect();
            }
            isConnected = false;
            isLogin = false;
            inRoom = false;
        }
    }

    // ---- sign-in ----

    /// <summary>
    /// Listens to the sign-in scripts of the new scene and signs in again with the saved provider.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        // A new scene means the table was left: its room, or the wait for one, is left with it.
        LeaveRoom();
        // The provider ID saved at the last successful sign-in, lowercased.
        string auto = Prefs.GetString("autologin");
        foreach (AdapterLogin adapter in FindObjectsOfType<AdapterLogin>()) {
            // Removing before adding keeps an adapter that outlives a scene load from being
            // subscribed twice.
            adapter.OnRegistered -= Registration;
            adapter.OnRegistered += Registration;
            adapter.OnLogin -= Login;
            adapter.OnLogin += Login;
            // Automatic sign-in happens only when not signed in, with no sign-in waiting, a saved
            // provider, and an adapter whose lowercased ID matches it.
            if (!isLogin && pendingInfo == null && auto != string.Empty && adapter.providerID.ToLower() == auto) {
                adapter.Login();
            }
        }
    }

    void Registration(AdapterLogin.Info info) {
        pendingInfo = info;
        pendingRegistration = true;
        SendLogin();
    }

    void Login(AdapterLogin.Info info) {
        pendingInfo = info;
        pendingRegistration = false;
        SendLogin();
    }

    void SendLogin() {
        // Before the connection is up the info just stays pending; OnConnection calls this again.
        if (!isConnected || pendingInfo == null) {
            return;
        }
        SFSObject prm = new SFSObject();
        prm.PutBool("register", pendingRegistration);
        prm.PutUtfString("name", pendingInfo.namePlayer);
        prm.PutByteArray("photo", pendingInfo.photo);
        prm.PutInt("level", Stats.level);
        // The player's level goes with the name and photo as extra sign-in data.
        sfs.Send(new LoginRequest(pendingInfo.login, pendingInfo.password, zone, prm));
    }

    void OnLoginDone(BaseEvent e) {
        ISFSObject data = (ISFSObject)e.Params["data"];
        isLogin = true;
        loginUser = data.GetUtfString("login");
        passUser = data.GetUtfString("password");
        // Needs the pending info, which is then cleared below.
        providerID = pendingInfo.providerID;

        Prefs.SetString("Login", loginUser, true);
        Prefs.SetString("Password", passUser, true);
        Prefs.SetString("autologin", providerID.ToLower(), true);

        // Player1 takes its name from the reply and its level from the local stats.
        Players.Player1.Name = data.GetUtfString("name");
        Players.Player1.Login = loginUser;
        Players.Player1.Level = Stats.level;
        pendingInfo = null;
        // Settings queued before sign-in (or in an earlier run) go up from now on.
        Prefs.Instance.timeOut = 0f;
        print("Signed in: " + loginUser);
    }

    void OnLoginError(BaseEvent e) {
        print("Sign-in failed: " + e.Params["errorMessage"]);
        // Clearing the pending info lets the next scene load try automatic sign-in again.
        pendingInfo = null;
    }

    /// <summary>
    /// Ends the server session and tells the provider's logout script, on this object.
    /// </summary>
    public static void LogOutUser() {
        if (Instance == null) {
            return;
        }
        // The server is told only if signed in; the local state is cleared either way.
        if (isLogin) {
            Instance.sfs.Send(new LogoutRequest());
        }
        isLogin = false;
        inRoom = false;
        // Clearing the asked set lets photos be requested again after the next sign-in.
        Instance.askedPhotos.Clear();
        // Reaches the logout script on this object, with the provider ID used to sign in.
        Instance.SendMessage("Logout", Instance.providerID);
    }

    // ---- connection and replies ----

    void OnConnection(BaseEvent e) {
        // A failed connection leaves isConnected false, and nothing here tries again.
        isConnected = (bool)e.Params["success"];
        print(isConnected ? "Connected to " + host + ":" + port : "No connection to " + host + ":" + port);
        // Sends a sign-in that was raised before the connection came up.
        SendLogin();
    }

    void OnConnectionLost(BaseEvent e) {
        isConnected = false;
        isLogin = false;
        // Pending sign-in info is kept.
        inRoom = false;
    }

    void OnExtensionResponse(BaseEvent e) {
        string cmd = (string)e.Params["cmd"];
        SFSObject prm = (SFSObject)e.Params["params"];

        // Commands not listed are ignored.
        switch (cmd) {
            case "SendPref":
                // The server confirms a stored setting by its ID, which is then dropped from the
                // queue.
                Prefs.Instance.RemovePref(prm.GetInt("id"));
                break;
            case "GetUserPhoto":
                byte[] photo = prm.GetByteArray("photo");
                // Removed on reply so that a later request for this login can be sent; an empty
                // photo is stored as null.
                askedPhotos.Remove(prm.GetUtfString("login"));
                PhotoCache.AddPhoto(prm.GetUtfString("login"), photo != null && photo.Length > 0 ? Tools.CreateSprite(photo, prm.GetUtfString("login")) : null);
                break;
            case "Chat":
                Chat.AddMessage(prm.GetUtfString("id"), prm.GetUtfString("text"), prm.GetUtfString("lang"), prm.GetUtfString("login"),
                    prm.GetUtfString("name"), prm.GetInt("level"), prm.GetInt("likes"));
                break;
            case "GetUserStat":
                OnGetUserStat(prm);
                break;
            case "GetScoreChamp":
                Stats.Score = prm.GetInt("score");
                OnGetScore(prm);
                break;
            case "StartChamp":
                OnStartChamp(prm);
                break;
            case "GetRaitingChamp2V":
                Stats.SecondTimeToEndChamp = prm.GetInt("time");
                OnGetChampOnlineResult(prm);
                break;
            case "GetChampResult":
                OnGetChampResult(prm);
                break;
            case "Get100Top":
                OnGet100Top(prm);
                break;
            case "GetCurrentChamp":
                Stats.SecondTimeToEndChamp = prm.GetInt("time");
                OnGetCurrentChamp();
                break;
            case "getLidersChampOfEnd":
                OnGetLidersChampOfEnd(prm);
                break;
            case "StartGame":
                StartGame(prm);
                break;
            case "SystemData":
                // Only the inner data object is passed on.
                Net.Receive(prm.GetSFSObject("data"));
                break;
        }
    }

    /// <summary>
    /// The server put us in a room with an opponent: show who it is, set who moves first, open the
    /// stake.
    /// </summary>
    void StartGame(SFSObject prm) {
        inRoom = true;
        OnChangeRoomStatus(RoomStatus.Connecting);
        Players.Player2.Login = prm.GetUtfString("login");
        Players.Player2.SetInfo(prm.GetUtfString("name"), prm.GetInt("level"), prm.GetUtfString("cue"));
        Players.SetPlayer1();
        // Unless the server says this player moves first, the players are switched after Player1
        // is set.
        if (!prm.GetBool("first")) {
            Players.Switch();
        }
        OnChangeRoomStatus(RoomStatus.Active);
        // The room becomes Active before the stake panel opens.
        Bid.Instance.Show();
    }

    static void Send(string cmd, SFSObject prm) {
        // Silently dropped when there is no client or no sign-in.
        if (Instance != null && isLogin) {
            Instance.sfs.Send(new ExtensionRequest(cmd, prm));
        }
    }

    static SFSObject Params(string key, string value) {
        SFSObject prm = new SFSObject();
        prm.PutUtfString(key, value);
        return prm;
    }

    static SFSObject Params(string key, int value) {
        SFSObject prm = new SFSObject();
        prm.PutInt(key, value);
        return prm;
    }

    // ---- requests ----

    public void SendPref(SFSObject pref) {
        SFSObject prm = new SFSObject();
        prm.PutSFSObject("pref", pref);
        Send("SendPref", prm);
    }

    /// <summary>
    /// Asks once per login until the answer comes; PhotoCache keeps it, and asks again only after
    /// RemovePhoto.
    /// </summary>
    public static void GetUserPhoto(string login) {
        // HashSet.Add returns false for a login already asked for, so two calls before the answer
        // send a single request.
        if (Instance == null || !isLogin || string.IsNullOrEmpty(login) || !Instance.askedPhotos.Add(login)) {
            return;
        }
        Send("GetUserPhoto", Params("login", login));
    }

    public static void ChangePhoto(byte[] png) {
        SFSObject prm = new SFSObject();
        prm.PutByteArray("photo", png);
        Send("ChangePhoto", prm);
    }

    public static void ChangeName(string name) {
        Send("ChangeName", Params("name", name));
    }

    public static void SendToChat(string text, string idChat) {
        SFSObject prm = Params("text", text);
        prm.PutUtfString("id", idChat);
        prm.PutUtfString("lang", loc.default_language.ToString());
        prm.PutInt("level", Stats.level);
        Send("SendToChat", prm);
    }

    public static void GetUserStat(string login) {
        Send("GetUserStat", Params("login", login));
    }

    public static void GetScoreChamp(int id) {
        Send("GetScoreChamp", Params("id", id));
    }

    public static void StartChamp(int id) {
        Send("StartChamp", Params("id", id));
    }

    public static void SetScoreChamp(int score, bool isWin, bool isLeave) {
        SFSObject prm = Params("score", score);
        prm.PutBool("win", isWin);
        prm.PutBool("leave", isLeave);
        Send("SetScoreChamp", prm);
    }

    public static void GetRaitingChamp2V(int id) {
        Send("GetRaitingChamp2V", Params("id", id));
    }

    public static void Get100Top(int id) {
        Send("Get100Top", Params("id", id));
    }

    public static void GetCurrentChamp() {
        Send("GetCurrentChamp", new SFSObject());
    }

    public static void getLidersChampOfEnd() {
        Send("getLidersChampOfEnd", new SFSObject());
    }

    public static void PushButtonChamp(int button) {
        Send("PushButtonChamp", Params("button", button));
    }

    public static void FindRandomGame() {
        SFSObject prm = Params("name", Players.Player1.Name);
        prm.PutInt("level", Stats.level);
        prm.PutUtfString("cue", Players.Player1.NumCue);
        Send("FindRandomGame", prm);
        if (Instance != null) {
            // The FindGame status is raised even when Send dropped the request.
            Instance.OnChangeRoomStatus(RoomStatus.FindGame);
        }
    }

    public static void LeaveRoom() {
        // Called on every scene load; before sign-in nothing is sent, but inRoom is still cleared.
        Send("LeaveRoom", new SFSObject());
        inRoom = false;
    }

    public static void SendSystemData(SFSObject data) {
        SFSObject prm = new SFSObject();
        prm.PutSFSObject("data", data);
        Send("SystemData", prm);
    }

    public static string ConvertByteDataToString(byte[] data) {
        // Base64 text of the bytes.
        return Convert.ToBase64String(data);
    }
}
