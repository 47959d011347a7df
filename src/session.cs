/// <summary>
/// The game being played: its type and stake (coins won, chips for the league score), and its
/// state, which Rules moves between startGame and endGame.
/// </summary>
public class session {

    public enum eTypeGame {
        ai,
        twoplayers,
        liga,
        online,
    }

    public enum eState {
        none,
        findGame,
        startGame,
        endGame,
    }

    public static eTypeGame typeGame;

    public static int coins;
    public static int chips;

    private static session Instance_;

    public static session Instance {
        get {
            if (Instance_ == null) {
                Instance_ = new session();
            }
            return Instance_;
        }
    }

    public eState state;

    public eTypeGame TypeGame1 {
        get {
            return typeGame;
        }
        set {
            typeGame = value;
        }
    }

    /// <summary>
    /// Sets up the next game; isLocal picks the local leagues for its score.
    /// </summary>
    public static void Create(int bid, eTypeGame type, bool isLocal) {
        typeGame = type;
        Ligas.isLocal = isLocal;
        SetBid(bid, bid);
    }

    public static void SetBid(int coins, int chips) {
        session.coins = coins;
        session.chips = chips;
    }

    /// <summary>
    /// Asks the server for an opponent; Fox reports the room through OnChangeRoomStatus.
    /// </summary>
    public void FindRandomGame() {
        state = eState.findGame;
        Fox.FindRandomGame();
    }
}
