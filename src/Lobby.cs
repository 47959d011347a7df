/*
 * Matchmaking lobby screen. Show starts a countdown of waitSecondsToAI seconds and picks a random
 * hint, and Fox room-status events update the status text. Update starts a bot game if no opponent
 * is found before the countdown ends. A Connecting or Active status marks a player as found and
 * cancels that fallback. Awake publishes the component through the static instance and hides the
 * content.
 */
using UnityEngine;

using System;

public class Lobby : MonoBehaviour {

	public static Lobby instance;

    public LobbyPlayer Player1;
    public LobbyPlayer Player2;

    public TextMesh roomStatusText;

    public GameObject content;

    public bool isShow = false;

    public int waitSecondsToAI = 5;

	float startTimerFromAI = 0;
    bool AIEnable = false;

    bool playerFind = false;

    public TextMesh hintText;

    public void Hide() {        
        hide();
    }

    /// <summary>
    /// Delays the hide through Invoke, so it can be scheduled from the bot-start path.
    /// </summary>
    public void Hide(float time) {
        Invoke("hide", time);
    }

    void hide() {
        content.SetActive(false);
        isShow = false;
    }

    public void Show() {
        content.SetActive(true);
        isShow = true;

        ManagerGameTabs.Instance.Show(content);
        // For example, Show at time 10 with the default 5 allows the bot fallback from time 15.
        startTimerFromAI = Time.time + waitSecondsToAI;

        // The integer Random.Range(0, 2) returns 0 or 1, so the key is "hint0" or "hint1".
        hintText.text = loc.get("hint" + UnityEngine.Random.Range(0, 2));
    }

    void ChangeRoomStatus(RoomStatus status) {
        if (status == RoomStatus.None) {
            roomStatusText.text = "...";
        }

        if (status == RoomStatus.FindGame) {
            roomStatusText.text = "Поиск игры";
        }

        if (status == RoomStatus.Connecting) {
            roomStatusText.text = "Покдлючение";
            playerFind = true;
        }

        if (status == RoomStatus.Active) {
            roomStatusText.text = "Начало игры";
            playerFind = true;
        }

        if (status == RoomStatus.Refuse) {
            roomStatusText.text = "Друг отказался";
        }
    }

    void SetUserInfo2() {
		Player2.SetInfo (Players.Player2.Name, Players.Player2.Level);
    }

    void Awake() {
        instance = this;

        Hide();
    }

	void Start () {
        Fox.Instance.OnChangeRoomStatus += ChangeRoomStatus;
        Players.Player2.OnSetInfo += SetUserInfo2;
	}

    void OnDestroy() {
        Fox.Instance.OnChangeRoomStatus -= ChangeRoomStatus;
        Players.Player2.OnSetInfo -= SetUserInfo2;
    }

    void Update() {
        if (isShow == true) {
            // AIEnable is set on the first fallback and stays true here, so the bot setup below
            // runs at most once.
            if (Time.time > startTimerFromAI && AIEnable == false) {
                if (playerFind == false) {
                    AIEnable = true;

                    Fox.LeaveRoom();

                    Players.Player2.SetInfo("BOT", 0, "001");
                    Players.Player2.SetNewTime(30);

                    // Raising Active through Fox runs ChangeRoomStatus like a real match, which
                    // sets playerFind and the status text.
                    Fox.Instance.OnChangeRoomStatus(RoomStatus.Active);

                    Main.instance.ai.enabled = true;

                    Players.SetPlayer1();
                    Rules.instance.StartGame();
                    Hide(5);

                    session.Create(0, session.eTypeGame.ai, true);
					session.SetBid (session.coins, session.chips);
                }
            }
        }       
    }
}
