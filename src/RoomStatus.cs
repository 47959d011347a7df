/// <summary>
/// Progress of the search for an online opponent, shown by the Lobby.
/// </summary>
public enum RoomStatus {
    None,
    FindGame,
    Connecting,
    Active,
    Refuse,
}
