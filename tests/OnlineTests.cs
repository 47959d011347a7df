/*
 * Plays an online game end to end: the game in this process faces a second client, peer, that
 * talks to the server directly, and each test starts with Meet to sign in, pair the two and settle
 * the stake. Got reads what the game relayed to the peer as SystemData, matched by CMD, and Tell
 * sends SystemData the other way, so the test plays the opponent by hand. The constructor sets the
 * bot wait high enough that pairing is never cut short, and Dispose sets it back to 10 before the
 * base cleanup runs.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>The online game: this device against a peer that speaks to the server as a client would.</summary>
public class OnlineTests : ServerTest
{
    /// <summary>
    /// Null until Meet, or a test, creates it with NewDevice, so Got and Tell can only be used
    /// after that.
    /// </summary>
    Device peer;

    /// <summary>
    /// A 1000-second wait keeps the bot from taking the peer's place during these tests; the bot
    /// test lowers it for its own run.
    /// </summary>
    public OnlineTests() => TableScene.WaitSecondsToAI = 1000;

    public override void Dispose()
    {
        TableScene.WaitSecondsToAI = 10;
        base.Dispose();
    }

    /// <summary>
    /// Looks up ball number n on this device's table; First throws if no ball has that number.
    /// </summary>
    static Ball No(int n) => Main.instance.CBalls.First(b => b.Num == n);

    /// <summary>What the game sent the peer through the room, by its CMD.</summary>
    ISFSObject Got(string cmd)
    {
        ISFSObject data;
        // Messages with any other CMD are read and thrown away, so one call uses up everything
        // before the match. Each Next waits up to five seconds and fails the test if nothing
        // comes.
        do data = peer.Next("SystemData").GetSFSObject("data"); while (data.GetUtfString("CMD") != cmd);
        return data;
    }

    /// <summary>
    /// Puts data under the key data, the same wrapping that Got takes apart.
    /// </summary>
    void Tell(ISFSObject data) => peer.Send("SystemData", P("data", data));

    /// <summary>
    /// Builds the Rules message the opponent's side sends after a shot. Every flag defaults to
    /// false, and the table is always reported as open.
    /// </summary>
    static SFSObject Refereed(bool winP1 = false, bool winP2 = false, bool noCollision = false, bool solid = false, bool setup = false)
    {
        SFSObject r = P("CMD", "Rules", "foulNoCollision", noCollision, "isWinPlayer1", winP1, "isWinPlayer2", winP2,
            "isSolid", solid, "IsSetupTypeBall", setup, "isOpenTable", true);
        // The no-pot foul is derived rather than passed in: Refereed() sets it to true, while
        // Refereed(winP1: true) or Refereed(noCollision: true) set it to false.
        r.PutBool("foulNoBallInLuza", !noCollision && !winP1 && !winP2);
        return r;
    }

    /// <summary>A request and its answer: what this device sent before is done on the server.</summary>
    static void RoundTrip()
    {
        bool answered = false;
        Fox.Instance.OnGetUserStat += r => answered = true;
        Fox.GetUserStat(Fox.loginUser);
        // The flag is set by the handler when the GetUserStat answer arrives; Reply limits how
        // many frames the test waits for it.
        Assert.True(Engine.RunUntil(() => answered, Reply));
    }

    /// <summary>Signs in, opens the online table, is paired with the peer and agrees the stake.</summary>
    void Meet()
    {
        Stats.Coins = 1000;
        SignIn();
        // The session is created before the table scene loads, so the scene finds an online game
        // waiting for it.
        session.Create(0, session.eTypeGame.online, false);
        Engine.LoadScene(TableScene.Name);
        Frames(2);
        // Makes sure this device's own search has reached the server before the peer asks, so the
        // peer is paired with this device.
        RoundTrip();
        peer = NewDevice();
        peer.Send("FindRandomGame", P("name", "Rival", "level", 3, "cue", "002"));
        // The peer joined second, so the server tells it that it does not move first.
        Assert.False(peer.Next("StartGame").GetBool("first"));
        Assert.True(Engine.RunUntil(() => Bid.Instance.isShow, Reply));
        Assert.Equal("Rival", Lobby.instance.Player2.namePlayer.text);
        Assert.Equal("Начало игры", Lobby.instance.roomStatusText.text);

        Stats.Coins = 300; // the first line's stake, not the next one's: the cursor stays
        Tap(Bid.Instance.buttonBidUp);
        // With only 300 coins the raise does not go through, so the first bubble does not read
        // 500.
        Assert.NotEqual("500", Bid.Instance.bubleText1.text);
        Stats.Coins = 1000;
        Tap(Bid.Instance.buttonBidUp);
        // Once the coins are back, the raise goes through and the peer is sent cursor position 1.
        Assert.Equal(1, Got("NewCursorPositionInBids").GetInt("position"));
        // The peer answers with a higher position and ends its bidding, so only this side's Play
        // tap is still missing.
        Tell(P("CMD", "NewCursorPositionInBids", "position", 2));
        Tell(P("CMD", "SetEndBidUser", "end", true));
        Tap(Bid.Instance.buttonPlay);
        // Tapping Play sends this side's end of bidding; after that the game reaches startGame.
        Assert.True(Got("SetEndBidUser").GetBool("end"));
        Assert.True(Engine.RunUntil(() => session.Instance.state == session.eState.startGame, Reply));
    }

    [Fact]
    public void PlayersMeetInARoomAndAgreeTheLowerStake()
    {
        Meet();
        // The stake settles at 500 even though the peer pushed the cursor one step higher.
        Assert.Equal(500, session.coins);
        Assert.Equal("Rival", Players.Player2.Name);
        Assert.Equal(3, Players.Player2.Level);
        // This device joined first, so Player1 takes the first shot.
        Assert.Same(Players.Player1, Players.CurrentPlayer);
        Assert.False(Bid.Instance.isShow);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotsAreReplayedPocketedAndRefereedOnBothTables()
    {
        Meet();
        Vector3 from = Main.instance.bitok.transform.position;
        // A tap, then a downward drag on the left side, aims and strikes. The Force message
        // carries the cue ball's starting x and a push that points mostly along positive y.
        Tap(new Vector3(-4f, 2.5f));
        Press(new Vector3(-8f, 2.5f));
        Release(new Vector3(-8f, -1f));
        ISFSObject force = Got("Force");
        Assert.Equal(from.x, force.GetFloat("px"), 3);
        Assert.True(force.GetFloat("y") > 0 && System.Math.Abs(force.GetFloat("x")) < 1f);
        // Up to 5000 frames are allowed for every ball to stop.
        Assert.True(Engine.RunUntil(() => !mt.IsKicked, 5000));
        // No ball was touched, so this side reports a no-collision foul and the turn passes to
        // Player2.
        Assert.True(Got("Rules").GetBool("foulNoCollision"));
        Assert.Same(Players.Player2, Players.CurrentPlayer);

        Vector3 cue = Main.instance.bitok.transform.position;
        // The peer's shot is a push of 1500 along x from where the cue ball now lies. It has to be
        // replayed on this table, which the test confirms by the cue ball moving more than 0.3.
        SFSObject kick = P("CMD", "Force");
        kick.PutFloat("px", cue.x); kick.PutFloat("py", cue.y);
        kick.PutFloat("x", 1500f); kick.PutFloat("y", 0f);
        Tell(kick);
        Assert.True(Engine.RunUntil(() => mt.IsKicked, Reply));
        Frames(5);
        Assert.True(Main.instance.bitok.transform.position.x > cue.x + 0.3f);

        // The peer's result comes while the replay still rolls; it takes effect when the table stops.
        Tell(P("CMD", "BallInLiza", "num", 9, "type", "Strip"));
        // The peer reports solids with a setup. This table ends up with strips for Player1, the
        // strip rack on the left, and the strip count at six after ball 9.
        Tell(Refereed(noCollision: false, solid: true, setup: true));
        // Sync makes sure both messages have reached the server before the wait begins.
        peer.Sync();
        Assert.True(Engine.RunUntil(() => Players.CurrentPlayer == Players.Player1, Reply));
        Assert.False(Main.instance.IsMoving);
        Assert.True(No(9).IsInStok);
        Assert.Equal(6, Rules.instance.countStripBalls);
        Assert.Contains(9, Main.instance.StripLotok.numInGoal);
        Assert.True(Rules.instance.isStrip && !Rules.instance.isSolid);
        Assert.Equal(Lotok.eSide.left, Main.instance.StripLotok.Side);
        Assert.False(Rules.instance.isHomeBall);
        Assert.False(mt.IsKicked);

        // A second shot by Player1 shows the turn came back: a new Force goes out.
        Frames(2);
        Tap(new Vector3(0f, 2.5f));
        Press(new Vector3(-8f, 2.5f));
        Release(new Vector3(-8f, -1f));
        Assert.True(Got("Force").GetFloat("y") > 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RematchAskedOnBothSidesResetsAndLeavingGivesTheOtherTheWin()
    {
        Meet();
        // A report that Player1 won ends the game: the end screen shows winText2 and one game is
        // counted.
        Tell(Refereed(winP1: true));
        Assert.True(Engine.RunUntil(() => EndLevel.instance.contetnt.activeSelf, Reply));
        Assert.True(EndLevel.instance.winText2.activeSelf);
        Assert.Equal(1, Stats.countGames);

        // Asking for a rematch sends Revanch, but the end screen stays open until the peer asks as
        // well.
        Tap(Object.FindObjectOfType<Revanch>());
        Got("Revanch");
        Assert.True(EndLevel.instance.contetnt.activeSelf);
        // Now both sides have asked, so the game starts again and the end screen closes.
        Tell(P("CMD", "Revanch"));
        Assert.True(Engine.RunUntil(() => session.Instance.state == session.eState.startGame, Reply));
        Assert.False(EndLevel.instance.contetnt.activeSelf);

        // The second game is reported as won by Player2; the end screen shows winText1 and the win
        // count becomes one.
        Tell(Refereed(winP2: true));
        Assert.True(Engine.RunUntil(() => EndLevel.instance.contetnt.activeSelf, Reply));
        Assert.True(EndLevel.instance.winText1.activeSelf);
        Assert.Equal(1, Stats.countWins);

        // Leaving sends a Rules message that gives the win to Player2 only.
        Tap(Object.FindObjectOfType<LeaveGame>());
        ISFSObject left = Got("Rules");
        Assert.True(left.GetBool("isWinPlayer2") && !left.GetBool("isWinPlayer1"));

        // The next game is a local one: it sends nothing to the room.
        Frames(1);
        session.Create(0, session.eTypeGame.twoplayers, true);
        Engine.LoadScene(TableScene.Name);
        Frames(2);
        Tap(new Vector3(-4f, 2.5f));
        Press(new Vector3(-8f, 2.5f));
        Release(new Vector3(-8f, -1f));
        Assert.True(Engine.RunUntil(() => !mt.IsKicked, 5000));
        // RoundTrip and Sync make sure anything this device sent, and anything relayed to the
        // peer, has arrived. Only then does finding no SystemData prove the local game sent
        // nothing.
        RoundTrip();
        peer.Sync();
        Assert.False(peer.Has("SystemData"));
    }

    [Fact]
    public void ChatPhrasesReachTheOtherSideAndMuteHidesThem()
    {
        Meet();
        ChatInGame chat = ChatInGame.Instance;
        // This button opens the phrase panel.
        Tap(chat.closeBtn_0);
        Assert.True(chat.content.activeSelf);
        // Phrase0 sends the localized key hello and shows its text in this side's balloon.
        Tap(chat.content.transform.Find("Phrase0"));
        ISFSObject said = Got("Chat");
        Assert.Equal("localized", said.GetUtfString("type"));
        Assert.Equal("hello", said.GetUtfString("content"));
        Assert.Equal("Hello!", chat.textBallon1.text);

        // A phrase key from the peer is shown in the second balloon as localized text.
        Tell(P("CMD", "Chat", "type", "localized", "content", "thanks"));
        Assert.True(Engine.RunUntil(() => chat.textBallon2.text == "Thanks!", Reply));

        // With mute on, the next phrase still reaches this device (Sync confirms it was sent), yet
        // after 20 frames the second balloon still shows the old text.
        Tap(chat.muteBtn);
        Assert.True(chat.isMute);
        Tell(P("CMD", "Chat", "type", "localized", "content", "oops"));
        peer.Sync();
        Frames(20);
        Assert.Equal("Thanks!", chat.textBallon2.text);
    }

    [Fact]
    public void AloneAfterTheWaitTheGameIsAgainstTheBot()
    {
        // A two-second wait instead of the class's 1000, so with no peer the bot takes over while
        // the frames below run.
        TableScene.WaitSecondsToAI = 2;
        SignIn();
        session.Create(0, session.eTypeGame.online, false);
        Engine.LoadScene(TableScene.Name);
        Frames(2);
        Assert.True(Lobby.instance.isShow);
        Frames(200);
        Assert.Equal("BOT", Players.Player2.Name);
        Assert.Equal(session.eTypeGame.ai, session.typeGame);
        Assert.True(Main.instance.ai.enabled);
        Assert.Equal(session.eState.startGame, session.Instance.state);
        // The game against the bot is played outside any room.
        Assert.False(Fox.inRoom);
        RoundTrip();

        // A seeker that arrives late gets no StartGame, and the bot stays as Player2.
        peer = NewDevice();
        peer.Send("FindRandomGame", P("name", "Late", "level", 1, "cue", "001"));
        peer.Sync();
        Frames(20);
        Assert.False(peer.Has("StartGame"));
        Assert.Equal("BOT", Players.Player2.Name);
    }
}
