/*
 * Builds the table scene and a small menu scene in code and registers both with the engine by
 * name; the objects are created only when a scene is loaded, so Register must run before
 * LoadScene. Build makes the camera, the server client, the game scripts, cushions, pockets, the
 * racked balls and every panel, and fills each script's fields by assignment, in the order the
 * later steps need. The small builders (Obj, Spr, Text, Btn, Camera, FoxObject) are public so that
 * other scenes are made the same way. State shared across builds is the blank sprite, the server
 * endpoint copied into each Fox object, and the rack spots, computed once when the class is first
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The table scene as the editor would hold it: objects, components, tags, colliders and the
/// inspector values the table's scripts expect. Sprites are one blank placeholder. The playing
/// area spans x -6..6 and y -3..3; the camera shows x -8.9..8.9 and y -5..5.
/// </summary>
public static class TableScene
{
    public const string Name = "Table";
    /// <summary>
    /// One ball radius is used for every ball collider, the cue ball script, the AI and the rack
    /// spacing, so changing it here changes all of them together.
    /// </summary>
    public const float Radius = 0.25f;
    /// <summary>
    /// Read only when FoxObject builds a server client, so a new value reaches a scene only if it
    /// is set before that scene is loaded; Program sets these from GAME_SERVER before any scene
    /// loads.
    /// </summary>
    public static string ServerHost = "127.0.0.1";
    public static int ServerPort = 9933;
    /// <summary>
    /// Copied into the lobby's waitSecondsToAI when the table is built.
    /// </summary>
    public static int WaitSecondsToAI = 10;

    static Sprite blank;
    /// <summary>
    /// Made on first use and then kept, so every sprite renderer built here shares this one sprite
    /// object.
    /// </summary>
    public static Sprite Blank => blank ??= Sprite.Create(new Texture2D(8, 8) { name = "blank" }, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));

    /// <summary>The rack: ball number and its spot; the cue ball is number 0.</summary>
    public static readonly Dictionary<int, Vector2> Rack = MakeRack();

    /// <summary>
    /// Only hands the builders to the engine; the menu scene holds just a camera and a server
    /// client.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Name, Build);
        Engine.RegisterScene("Menu", () => { Camera(); FoxObject(); });
    }

    // ---- small builders ----

    public static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        // Parenting keeps the local transform, but the next line then sets the world position, so
        // callers always pass world coordinates, even for children (which is why children below
        // repeat their parent's coordinates).
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        // Without a tag the object keeps the default one.
        if (tag != null) go.tag = tag;
        return go;
    }

    public static TextMesh Text(string name, Vector3 position, Transform parent = null) =>
        Obj(name, position, parent).AddComponent<TextMesh>();

    public static SpriteRenderer Spr(string name, Vector3 position, Transform parent = null)
    {
        SpriteRenderer s = Obj(name, position, parent).AddComponent<SpriteRenderer>();
        s.sprite = Blank;
        return s;
    }

    public static Animator Animated(GameObject go) => go.AddComponent<Animator>();

    /// <summary>A pressable box on the UI layer (a trigger, so balls pass through).</summary>
    public static Button Btn(string name, Vector3 position, Vector2 size, Transform parent = null)
    {
        // The box is a trigger, so it reports presses without pushing balls; the Button is
        // returned so callers can add further scripts to the same object.
        GameObject go = Obj(name, position, parent);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        go.AddComponent<SpriteRenderer>().sprite = Blank;
        return go.AddComponent<Button>();
    }

    public static Camera Camera()
    {
        // The MainCamera tag is what Camera.main finds, which Autoplay uses to turn world points
        // into screen points; an orthographic size of 5 shows y from -5 to 5.
        Camera cam = Obj("Main Camera", new Vector3(0, 0, -10), null, "MainCamera").AddComponent<Camera>();
        cam.orthographicSize = 5f;
        return cam;
    }

    public static Fox FoxObject()
    {
        // Each call makes a new client object with the current host and port; when one already
        // exists, Fox.Awake destroys the new copy, so only the first client's settings count.
        GameObject go = Obj("Fox", Vector3.zero);
        Fox fox = go.AddComponent<Fox>();
        fox.host = ServerHost;
        fox.port = ServerPort;
        // The three logout scripts sit on the client's own object because Fox.LogOutUser sends its
        // Logout message to that object.
        go.AddComponent<GuestLogout>();
        go.AddComponent<FacebookLogout>();
        go.AddComponent<GoogleLogout>();
        return fox;
    }

    static Gradient Ramp(Color from, Color to)
    {
        Gradient g = new Gradient();
        // Two colour keys at the ends and no alpha keys: a plain blend from the first colour to
        // the second.
        g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new GradientAlphaKey[0]);
        return g;
    }

    /// <summary>
    /// The cue ball's spot at (-4, 0) is entered first; the other fifteen follow, row by row, in
    /// the order of the array below.
    /// </summary>
    static Dictionary<int, Vector2> MakeRack()
    {
        Dictionary<int, Vector2> rack = new Dictionary<int, Vector2> { [0] = new Vector2(-4f, 0f) };
        int[] order = { 1, 9, 2, 10, 8, 3, 11, 4, 12, 5, 13, 6, 14, 7, 15 };
        // The factor 0.866 is about √3/2, so each row sits one packed ball behind the previous
        // one, and the 0.02 leaves a small gap; with radius 0.25, dx = 0.453 and dy = 0.52.
        float dx = Radius * 2f * 0.866f + 0.02f, dy = Radius * 2f + 0.02f;
        int n = 0;
        // Row r holds r+1 balls centred on y = 0, so the five rows use up all fifteen numbers. For
        // example, ball 8 is the fifth entry: row 2, j = 1, so x = 3 + 2·0.453 = 3.906 and y = (1
        // − 1)·0.52 = 0, the middle of the third row.
        for (int row = 0; row < 5; row++)
            for (int j = 0; j <= row; j++)
                rack[order[n++]] = new Vector2(3f + row * dx, (j - row / 2f) * dy);
        return rack;
    }

    // ---- the scene ----

    public static void Build()
    {
        Camera();
        FoxObject();
        // The sound cache starts with an empty list of sounds.
        Obj("SoundCache", Vector3.zero).AddComponent<SoundCache>().Sounds = new List<SoundCache.SoundItem>();

        // The cue's turn time is set before the first turn starts.
        CueManager cues = Obj("CueManager", Vector3.zero).AddComponent<CueManager>();
        GameObject game = Obj("Game", Vector3.zero);
        // Main and Rules share the Game object.
        Main main = game.AddComponent<Main>();
        game.AddComponent<Rules>();

        // At z = 1 the board lies behind everything else, since the camera at z = -10 sees lower z
        // in front; every panel below uses a negative z.
        SpriteRenderer board = Spr("Board", new Vector3(0, 0, 1));
        Obj("BoardManager", Vector3.zero).AddComponent<BoardManager>().board = board;

        // Cushions, with gaps at the six pockets.
        foreach (var (pos, size) in new[] {
            (new Vector2(-3.025f, 3.5f), new Vector2(5.15f, 1f)), (new Vector2(3.025f, 3.5f), new Vector2(5.15f, 1f)),
            (new Vector2(-3.025f, -3.5f), new Vector2(5.15f, 1f)), (new Vector2(3.025f, -3.5f), new Vector2(5.15f, 1f)),
            (new Vector2(-6.5f, 0f), new Vector2(1f, 5.2f)), (new Vector2(6.5f, 0f), new Vector2(1f, 5.2f)) })
        {
            // Top and bottom cushions span x 0.45..5.6 on each side, leaving a 0.9 gap at the side
            // pockets and open corners beyond ±5.6; their inner edges are at y ±3. The end
            // cushions' inner edges are at x ±6 and cover y -2.6..2.6.
            Obj("Cushion", pos, null, "board").AddComponent<BoxCollider2D>().size = size;
        }

        // Pockets take the balls; the AI aims at a mark in each, small enough that a ball touching it
        // is in the pocket (marks are on layer 2 until the AI looks).
        List<GameObject> marks = new List<GameObject>();
        foreach (Vector2 p in new[] { new Vector2(-6.05f, 3.05f), new Vector2(0f, 3.25f), new Vector2(6.05f, 3.05f),
                                      new Vector2(-6.05f, -3.05f), new Vector2(0f, -3.25f), new Vector2(6.05f, -3.05f) })
        {
            GameObject pocket = Obj("Pocket", p, null, "luza");
            // Layer 2 is Unity's built-in Ignore Raycast layer.
            pocket.layer = 2;
            CircleCollider2D hole = pocket.AddComponent<CircleCollider2D>();
            // Side pockets (x = 0) get a 0.3 radius and corner pockets 0.35.
            hole.radius = p.x == 0f ? 0.3f : 0.35f;
            hole.isTrigger = true;
            // The pocket's bottom is its centre doubled, off the table and out of view; for
            // example (-6.05, 3.05) gives (-12.1, 6.1), and (0, 3.25) gives (0, 6.5).
            pocket.AddComponent<PocketHold>().bottom = p * 2f;
            GameObject mark = Obj("PocketAI", p, null, "luzaAI");
            mark.layer = 2;
            CircleCollider2D m = mark.AddComponent<CircleCollider2D>();
            // The mark is 0.05 smaller than its pocket: 0.3 in the corners and 0.25 at the sides.
            m.radius = hole.radius - 0.05f;
            m.isTrigger = true;
            marks.Add(mark);
        }

        // One Stok object, far below the visible area, is given to every ball.
        GameObject stok = Obj("Stok", new Vector3(-4f, -20f));
        List<Ball> balls = new List<Ball>();
        Ball cueBall = null;
        foreach (var kv in Rack)
        {
            int num = kv.Key;
            // Ball 0 becomes the object named Bitok with tag bitok; every other ball is named
            // after its number and tagged ball.
            GameObject go = Obj(num == 0 ? "Bitok" : "Ball" + num, kv.Value, null, num == 0 ? "bitok" : "ball");
            go.AddComponent<SpriteRenderer>().sprite = Blank;
            Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
            // All balls get the same mass, drag and collider; a gravity scale of 0 keeps the table
            // flat, so only drag slows them.
            rb.mass = 2.5f;
            rb.drag = 1.2f;
            rb.gravityScale = 0f;
            go.AddComponent<CircleCollider2D>().radius = Radius;
            Ball ball = go.AddComponent<Ball>();
            ball.Num = num;
            ball.Stok = stok;
            // 0 is the cue ball, 8 is Ball8, 1–7 are Solid and 9–15 are Strip.
            ball.Type = num == 0 ? Ball.BallType.Bitok : num == 8 ? Ball.BallType.Ball8 : num < 8 ? Ball.BallType.Solid : Ball.BallType.Strip;
            // The cue ball is kept apart; the list holds the fifteen others that the AI is given.
            if (num == 0) cueBall = ball; else balls.Add(ball);
        }

        // The cue ball's own script goes on the cue ball's object and needs that ball to exist, so
        // it is added after the loop.
        Bitok bitok = BuildBitok(cueBall);

        AI ai = Obj("AI", Vector3.zero).AddComponent<AI>();
        ai.whiteBall = cueBall;
        ai.balls = balls.ToArray();
        // The AI is given the smaller marks, not the pocket colliders.
        ai.lunkas = marks.ToArray();
        ai.radius = Radius;
        ai.aiprogress = Obj("AIProgress", new Vector3(4f, 4.3f, -1f));
        ai.animProgress = Animated(ai.aiprogress);
        // The percent text is a child of the progress object, at the same spot.
        ai.procent = Text("Percent", new Vector3(4f, 4.3f, -1f), ai.aiprogress.transform);
        main.ai = ai;

        // The two bars differ only in their type; both sit at (0, -4.4).
        main.SolidLotok = BuildLotok("SolidLotok", Lotok.eType.Solid);
        main.StripLotok = BuildLotok("StripLotok", Lotok.eType.Strip);

        main.debugText = Text("DebugText", new Vector3(0, -4.8f, -1f));
        main.playerPhoto1 = Spr("Photo1", new Vector3(-7.5f, 4.3f, -1f));
        main.playerPhoto2 = Spr("Photo2", new Vector3(7.5f, 4.3f, -1f));
        main.playerName1 = Text("Name1", new Vector3(-6f, 4.5f, -1f));
        main.playerName2 = Text("Name2", new Vector3(6f, 4.5f, -1f));
        main.playerLevel1 = Text("Level1", new Vector3(-6f, 4.1f, -1f));
        main.playerLevel2 = Text("Level2", new Vector3(6f, 4.1f, -1f));
        main.flag1 = Spr("Flag1", new Vector3(-7f, 4.6f, -1f));
        main.flag2 = Spr("Flag2", new Vector3(7f, 4.6f, -1f));
        main.timeSpPlayer1 = Spr("Time1", new Vector3(-4f, 4.3f, -1f));
        main.timeSpPlayer2 = Spr("Time2", new Vector3(4f, 4.3f, -1f));
        // The time transforms are those of the time sprites just made, not separate objects.
        main.timePlayer1 = main.timeSpPlayer1.transform;
        main.timePlayer2 = main.timeSpPlayer2.transform;
        // Green at the start of the ramp, red at the end.
        main.gradient = Ramp(new Color(0f, 1f, 0f), new Color(1f, 0f, 0f));
        // Two level colour sprites, one per player, mirrored at x ∓6.5.
        foreach (var (name, who, x) in new[] { ("LevelColor1", LevelColor.ePlayer.P1, -6.5f), ("LevelColor2", LevelColor.ePlayer.P2, 6.5f) })
            Spr(name, new Vector3(x, 4.1f, -1f)).gameObject.AddComponent<LevelColor>().Player = who;

        // Main is given the holder, not the panel itself.
        main.kickPanel = BuildKickPanel(bitok);
        // Must run after BuildBitok, because the hint button takes the cue ball's guide line.
        BuildHint(bitok);

        // The cue sprite made in BuildBitok serves as both the cue and the kick cue; the two cue
        // choices are blank.
        cues.cue = bitok.cue.GetComponent<SpriteRenderer>();
        cues.cue_kick = cues.cue;
        cues.cue1 = cues.cue2 = Blank;

        // The notice's one-second clip ends with an event that lets the next notice show.
        GameObject info = Obj("InfoInGame", new Vector3(0, 0, -2f));
        Animated(info).clips.Add(new AnimationClip { trigger = "show", events = { new AnimationEvent { time = 1f, functionName = "RemoveMessage" } } });
        // The notice text is a child of the notice, at the same spot.
        info.AddComponent<InfoInGame>().textInfo = Text("Text", new Vector3(0, 0, -2f), info.transform);

        BuildEndLevel();
        BuildLobby();
        BuildBid();
        BuildChat();

        GameObject stake = Obj("Bidinfo", new Vector3(0, 4.6f, -1f));
        Bidinfo bidinfo = stake.AddComponent<Bidinfo>();
        bidinfo.content = Obj("Content", new Vector3(0, 4.6f, -1f), stake.transform);
        // The stake text sits on the content object.
        bidinfo.bid = bidinfo.content.AddComponent<TextMesh>();
    }

    static Bitok BuildBitok(Ball cueBall)
    {
        Bitok bitok = cueBall.gameObject.AddComponent<Bitok>();
        bitok.radius = Radius;
        // The cue sprite starts at x = -4.5, 0.5 left of the cue ball's rack spot.
        bitok.cueOffset = 0.4f;
        bitok.cue = Spr("Cue", new Vector3(-4.5f, 0, -1f)).gameObject;
        bitok.boardA = new Vector2(-6f, 3f);
        bitok.boardB = new Vector2(6f, -3f);
        // Where a ball is put by hand or put back: clear of every pocket's reach (a ball within 0.6
        // of a corner pocket's centre, 0.55 of a side pocket's, is in it).
        bitok.boardHandA = new Vector2(-5.55f, 2.65f);
        // Checked against the pocket centres: the corner from (-6.05, 3.05) to (-5.55, 2.65) is
        // √(0.5² + 0.4²) ≈ 0.64 > 0.6, and from a side pocket at y = 3.25 down to 2.65 is 0.6 >
        // 0.55.
        bitok.boardHandB = new Vector2(5.55f, -2.65f);
        bitok.homeA = new Vector2(-5.55f, 2.65f);
        // homeA and homeB span x -5.55..-3 and y -2.65..2.65, a box that holds the cue ball's rack
        // spot at (-4, 0).
        bitok.homeB = new Vector2(-3f, -2.65f);
        bitok.debugInfo = Text("DebugInfo", new Vector3(0, -4.5f, -1f));
        // The hand starts over the cue ball, one unit nearer the camera.
        bitok.hand = Spr("Hand", cueBall.transform.position + new Vector3(0, 0, -1f)).gameObject;
        GameObject circle = Obj("HandCircle", bitok.hand.transform.position, bitok.hand.transform);
        CircleCollider2D grip = circle.AddComponent<CircleCollider2D>();
        // A trigger circle of radius 0.5 on a child of the hand, so it moves with the hand.
        grip.radius = 0.5f;
        grip.isTrigger = true;
        bitok.handCircle = circle;
        // The hand starts hidden.
        bitok.hand.SetActive(false);

        // The hint line is built first with no hint of its own, then given to the main guide line;
        // only the main line is stored on the cue ball, and the hint line is reached through it.
        Guideline hint = BuildGuideline("HintLine", bitok, null);
        bitok.GuideLine = BuildGuideline("GuideLine", bitok, hint);
        return bitok;
    }

    static Guideline BuildGuideline(string name, Bitok bitok, Guideline hint)
    {
        GameObject go = Obj(name, Vector3.zero);
        Guideline g = go.AddComponent<Guideline>();
        g.bitok = bitok;
        g.hintLine = hint;
        g.Line = Obj("Line", Vector3.zero, go.transform).AddComponent<LineRenderer>();
        g.LineA = Obj("LineA", Vector3.zero, go.transform).AddComponent<LineRenderer>();
        g.LineB = Obj("LineB", Vector3.zero, go.transform).AddComponent<LineRenderer>();
        g.circleSPR = Spr("Circle", Vector3.zero, go.transform);
        g.Circle = g.circleSPR.gameObject;
        g.normalSprite = Blank;
        // A separate texture named "error" makes the error sprite a different object from Blank.
        g.errorSprite = UnityEngine.Sprite.Create(new Texture2D(8, 8) { name = "error" }, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        g.normalLineColor = new Color32(255, 255, 255, 255);
        g.errorLineColor = new Color32(255, 0, 0, 255);
        return g;
    }

    static Lotok BuildLotok(string name, Lotok.eType type)
    {
        GameObject go = Obj(name, new Vector3(0, -4.4f, -1f));
        Animated(go);
        Lotok lotok = go.AddComponent<Lotok>();
        lotok.Type = type;
        lotok.slots = new SpriteRenderer[7];
        // Seven slots, 0.6 apart, from x = -1.8 to -1.8 + 6·0.6 = 1.8.
        for (int i = 0; i < 7; i++) lotok.slots[i] = Spr("Slot" + i, new Vector3(-1.8f + i * 0.6f, -4.4f, -1f), go.transform);
        lotok.SolidSprite = new Sprite[7];
        lotok.StripSprite = new Sprite[7];
        for (int i = 0; i < 7; i++) lotok.SolidSprite[i] = lotok.StripSprite[i] = Blank;
        lotok.EnabColor = new Color32(255, 255, 255, 255);
        // Disabled slots keep their colour at alpha 60 of 255.
        lotok.DisabColor = new Color32(255, 255, 255, 60);
        // Side points at x ±4.5 on the bar's row.
        lotok.leftPos = Obj("LeftPos", new Vector3(-4.5f, -4.4f, -1f)).transform;
        lotok.rightPos = Obj("RightPos", new Vector3(4.5f, -4.4f, -1f)).transform;
        return lotok;
    }

    static GameObject BuildKickPanel(Bitok bitok)
    {
        GameObject holder = Obj("KickPanelHolder", new Vector3(-8f, 0f, -1f));
        GameObject panel = Obj("KickPanel", new Vector3(-8f, 0f, -1f), holder.transform);
        BoxCollider2D box = panel.AddComponent<BoxCollider2D>();
        // The 1×6 box spans y -3..3 at x = -8; Autoplay presses at (-8, 2.5) and releases at (-8,
        // -2), both inside it.
        box.size = new Vector2(1f, 6f);
        box.isTrigger = true;
        KickPanel kick = panel.AddComponent<KickPanel>();
        kick.gBitok = bitok;
        kick.cue = Spr("PowerBar", new Vector3(-8f, 0f, -1f), panel.transform).gameObject;
        kick.cursor = Obj("Cursor", new Vector3(-8f, 0f, -1f), panel.transform);
        // A maximum length of 3 for the power bar.
        kick.maxLenght = 3f;
        kick.colors = Ramp(new Color(1f, 1f, 0f), new Color(1f, 0f, 0f));
        return holder;
    }

    static void BuildHint(Bitok bitok)
    {
        GameObject go = Obj("HintBtn", new Vector3(8f, -3.5f, -1f));
        HintBtn hint = go.AddComponent<HintBtn>();
        hint.content = Obj("Content", new Vector3(8f, -3.5f, -1f), go.transform);
        // The button and the count are children of the content object; the count sits half a unit
        // below the button.
        hint.btn = Btn("Button", new Vector3(8f, -3.5f, -1f), new Vector2(1f, 1f), hint.content.transform);
        hint.count = Text("Count", new Vector3(8f, -4f, -1f), hint.content.transform);
        hint.bitok = bitok;
        // Uses the guide line set in BuildBitok; built before that, this would be null.
        hint.guid = bitok.GuideLine;
    }

    static void BuildEndLevel()
    {
        GameObject go = Obj("EndLevel", new Vector3(0, 0, -3f));
        EndLevel end = go.AddComponent<EndLevel>();
        Transform c = (end.contetnt = Obj("Content", new Vector3(0, 0, -3f), go.transform)).transform;
        end.winObj = Obj("Win", new Vector3(0, 1f, -3f), c);
        end.playerPhoto1 = Spr("Photo1", new Vector3(-3f, 1f, -3f), c);
        end.playerPhoto2 = Spr("Photo2", new Vector3(3f, 1f, -3f), c);
        end.coins = Text("Coins", new Vector3(-1f, 0f, -3f), c);
        end.chips = Text("Chips", new Vector3(1f, 0f, -3f), c);
        end.particleCoins = Obj("ParticleCoins", new Vector3(0, 0, -3f), c);
        // The coin particles start hidden.
        end.particleCoins.SetActive(false);
        end.winText1 = Obj("WinText1", new Vector3(-3f, 2f, -3f), c);
        end.winText2 = Obj("WinText2", new Vector3(3f, 2f, -3f), c);
        end.curLevelText = Text("CurLevel", new Vector3(-2f, -1f, -3f), c);
        end.nextLevelText = Text("NextLevel", new Vector3(2f, -1f, -3f), c);
        end.oldExpBar = Obj("OldExp", new Vector3(0, -1f, -3f), c).transform;
        end.newExpBar = Obj("NewExp", new Vector3(0, -1f, -3f), c).transform;
        end.addExpText = Text("AddExp", new Vector3(0, -1.5f, -3f), c);
        // The screen's clip plays as it opens and then starts the experience bar.
        Animated(end.contetnt).clips.Add(new AnimationClip { events = { new AnimationEvent { time = 1f, target = end, field = "isExpAnim", value = true } } });
        Btn("Revanch", new Vector3(-1.5f, -2.5f, -3f), new Vector2(2f, 0.8f), c).gameObject.AddComponent<Revanch>();
        // The content is hidden only after its clip is attached.
        end.contetnt.SetActive(false);

        // The menu opener is a separate object whose scene is "Menu", passed to the leave button.
        OpenScene menu = Obj("ToMenu", Vector3.zero).AddComponent<OpenScene>();
        menu.scene = "Menu";
        // The leave button sits in the top-left corner, outside the end screen's content, so it
        // stays reachable during play.
        Btn("LeaveGame", new Vector3(-8.3f, 4.6f, -1f), new Vector2(0.6f, 0.6f)).gameObject.AddComponent<LeaveGame>().DestrScript = menu;
    }

    static void BuildLobby()
    {
        GameObject go = Obj("Lobby", new Vector3(0, 0, -4f));
        Lobby lobby = go.AddComponent<Lobby>();
        Transform c = (lobby.content = Obj("Content", new Vector3(0, 0, -4f), go.transform)).transform;
        lobby.waitSecondsToAI = WaitSecondsToAI;
        lobby.roomStatusText = Text("RoomStatus", new Vector3(0, 2f, -4f), c);
        lobby.hintText = Text("Hint", new Vector3(0, -3f, -4f), c);
        foreach (LobbyPlayer.ePlayer who in new[] { LobbyPlayer.ePlayer.Player1, LobbyPlayer.ePlayer.Player2 })
        {
            // Player1 sits at x = -3 and Player2 at x = 3; each is animated and holds its name,
            // level, photo and searching icon at its own position.
            GameObject p = Obj(who.ToString(), new Vector3(who == LobbyPlayer.ePlayer.Player1 ? -3f : 3f, 0, -4f), c);
            Animated(p);
            LobbyPlayer lp = p.AddComponent<LobbyPlayer>();
            lp.Player = who;
            lp.namePlayer = Text("Name", p.transform.position, p.transform);
            lp.levelPlayer = Text("Level", p.transform.position, p.transform);
            lp.photoPlayer = Spr("Photo", p.transform.position, p.transform);
            lp.AnimIcon = Obj("Searching", p.transform.position, p.transform);
            if (who == LobbyPlayer.ePlayer.Player1) lobby.Player1 = lp; else lobby.Player2 = lp;
        }
    }

    static void BuildBid()
    {
        GameObject go = Obj("Bid", new Vector3(0, 0, -5f));
        Bid bid = go.AddComponent<Bid>();
        Transform c = (bid.content = Obj("Content", new Vector3(0, 0, -5f), go.transform)).transform;
        bid.photoUser1 = Spr("Photo1", new Vector3(-5f, 3f, -5f), c);
        bid.photoUser2 = Spr("Photo2", new Vector3(5f, 3f, -5f), c);
        bid.nameuser1 = Text("Name1", new Vector3(-5f, 2f, -5f), c);
        bid.nameuser2 = Text("Name2", new Vector3(5f, 2f, -5f), c);
        bid.leveluser1 = Text("Level1", new Vector3(-5f, 1.5f, -5f), c);
        bid.leveluser2 = Text("Level2", new Vector3(5f, 1.5f, -5f), c);
        bid.currentBid = Text("CurrentBid", new Vector3(0, 3.5f, -5f), c);
        bid.cursor1 = Obj("Cursor1", new Vector3(-1f, -2f, -5f), c);
        bid.cursor2 = Obj("Cursor2", new Vector3(1f, -2f, -5f), c);
        // The four stake arrays are matched by index: 100 and 500 need level 0, 1000 needs level
        // 5, and 5000 needs level 10.
        bid.scoreBids = new[] { 100, 500, 1000, 5000 };
        bid.levelsToAcces = new[] { 0, 0, 5, 10 };
        bid.lineBids = new GameObject[4];
        bid.lockLines = new GameObject[4];
        bid.lockText = new TextMesh[4];
        bid.iconsBid = new Sprite[4];
        for (int i = 0; i < 4; i++)
        {
            // The stake lines are one unit apart, at y -2, -1, 0 and 1; each lock is a child of
            // its line and carries the lock text.
            bid.lineBids[i] = Obj("Line" + i, new Vector3(0, -2f + i, -5f), c);
            bid.lockLines[i] = Obj("Lock" + i, new Vector3(0, -2f + i, -5f), bid.lineBids[i].transform);
            bid.lockText[i] = bid.lockLines[i].AddComponent<TextMesh>();
            bid.iconsBid[i] = Blank;
        }
        bid.iconBid = Spr("Icon", new Vector3(0, 3f, -5f), c);
        bid.timeText = Text("Time", new Vector3(0, -3f, -5f), c);
        bid.timeLine = Obj("TimeLine", new Vector3(0, -3.3f, -5f), c).transform;
        bid.buttonBidUp = Btn("BidUp", new Vector3(-2.5f, -3.5f, -5f), new Vector2(1.5f, 0.8f), c);
        bid.buttonPlay = Btn("Play", new Vector3(2.5f, -3.5f, -5f), new Vector2(1.5f, 0.8f), c);
        bid.bubleAnim1 = Animated(Obj("Buble1", new Vector3(-5f, 0, -5f), c));
        bid.bubleAnim2 = Animated(Obj("Buble2", new Vector3(5f, 0, -5f), c));
        // Each bubble's text sits on the same object as the bubble's animator.
        bid.bubleText1 = bid.bubleAnim1.gameObject.AddComponent<TextMesh>();
        bid.bubleText2 = bid.bubleAnim2.gameObject.AddComponent<TextMesh>();
    }

    static void BuildChat()
    {
        GameObject go = Obj("ChatInGame", new Vector3(7.5f, -1f, -1f));
        ChatInGame chat = go.AddComponent<ChatInGame>();
        chat.anim = Animated(go);
        chat.borderCloseText = Text("BorderText", new Vector3(7.5f, 0.5f, -1f), go.transform);
        chat.closeBtn_0 = Btn("Open", new Vector3(7.5f, 0.5f, -1f), new Vector2(1.2f, 0.5f), go.transform);
        // The open and close buttons share one spot and size.
        chat.closeBtn_1 = Btn("Close", new Vector3(7.5f, 0.5f, -1f), new Vector2(1.2f, 0.5f), go.transform);
        chat.muteBtn = Btn("Mute", new Vector3(8.4f, 0.5f, -1f), new Vector2(0.5f, 0.5f), go.transform);
        chat.muteSpr = chat.muteBtn.GetComponent<SpriteRenderer>();
        chat.chatOnSprite = chat.chatOffSprite = Blank;
        chat.animBaloon1 = Animated(Obj("Baloon1", new Vector3(-3.5f, 4.3f, -1f)));
        chat.animBaloon2 = Animated(Obj("Baloon2", new Vector3(3.5f, 4.3f, -1f)));
        chat.textBallon1 = chat.animBaloon1.gameObject.AddComponent<TextMesh>();
        chat.textBallon2 = chat.animBaloon2.gameObject.AddComponent<TextMesh>();
        chat.smiles = new[] { Blank, Blank, Blank, Blank };
        // The rope prefab is built by this factory: a line renderer with two points, Top one unit
        // above the rope and Smile at its origin, where the smile sprite is drawn.
        chat.ropePref = Engine.Prefab(() =>
        {
            GameObject rope = new GameObject("Rope");
            RopeSystem rs = rope.AddComponent<RopeSystem>();
            rs.rope = rope.AddComponent<LineRenderer>();
            rs.points = new List<Transform> { Obj("Top", new Vector3(0, 1f), rope.transform).transform, Obj("Smile", Vector3.zero, rope.transform).transform };
            rs.smileSPR = rs.points[1].gameObject.AddComponent<SpriteRenderer>();
            return rope;
        });

        Transform c = (chat.content = Obj("Content", new Vector3(7.5f, -1.5f, -1f), go.transform)).transform;
        string[] phrases = { "hello", "goodluck", "niceshot", "thanks" };
        for (int i = 0; i < phrases.Length; i++)
        {
            // Four phrase buttons, 0.5 apart from y = -1 down to -2.5, each sending a localized
            // phrase by its ID, with no bonus ID.
            ChatMessageButton m = Btn("Phrase" + i, new Vector3(7.5f, -1f - i * 0.5f, -1f), new Vector2(2f, 0.45f), c).gameObject.AddComponent<ChatMessageButton>();
            m.type = ChatInGame.eType.localized;
            m.locID = phrases[i];
            m.bonusID = string.Empty;
            m.text = m.gameObject.AddComponent<TextMesh>();
        }
        for (int i = 0; i < 2; i++)
        {
            ChatMessageButton m = Btn("Smile" + i, new Vector3(7f + i, -3.2f, -1f), new Vector2(0.45f, 0.45f), c).gameObject.AddComponent<ChatMessageButton>();
            m.type = ChatInGame.eType.smile;
            // Smile buttons carry their index as text ("0", "1"); only the first is free, and each
            // lock starts hidden.
            m.content = i.ToString();
            m.isFree = i == 0;
            m.lockObj = Obj("Lock", m.transform.position, m.transform);
            m.lockObj.SetActive(false);
            // The smile's renderer is the button's own sprite renderer.
            m.contenrRenderer = m.GetComponent<SpriteRenderer>();
        }
    }
}

/// <summary>A pocket holds a ball that enters it: one the game does not take (the opponent's shot
/// replayed here, whose pots the opponent reports) drops to the pocket's bottom, out of play.</summary>
public class PocketHold : MonoBehaviour
{
    /// <summary>
    /// A world point, set by Build to the pocket centre doubled.
    /// </summary>
    public Vector3 bottom;

    void OnTriggerEnter2D(Collider2D other)
    {
        Ball ball = other.GetComponent<Ball>();
        // Colliders without a Ball, and balls already marked IsInStok, are left alone.
        if (ball == null || ball.IsInStok) return;
        ball.transform.position = bottom;
        // Stopping the ball keeps it at the bottom instead of rolling out of it.
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }
}
