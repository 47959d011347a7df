/*
 * Shows one lobby slot's name, level and photo. Player1 fills itself from Players.Player1 at Start
 * and takes its photo directly in SetInfo. Player2 shows a localized searching label until SetInfo
 * is called. Its photo comes from PhotoCache.OnLoadPhoto events whose login matches
 * Players.Player2.Login.
 */
using UnityEngine;

public class LobbyPlayer : MonoBehaviour {

    public enum ePlayer {
        none = 0,
        Player1 = 1,
        Player2 = 2,
    }

    public Animator anim;
    public TextMesh namePlayer;
    public TextMesh levelPlayer;
    public SpriteRenderer photoPlayer;

    public GameObject AnimIcon;
    public ePlayer Player;

    void Awake() {
        anim = GetComponent<Animator>();
    }

	public void SetInfo(string Name, int Level) {
        namePlayer.text = Name;
        levelPlayer.text = Level.ToString();

        // Hides the waiting icon and plays the show animation once real info arrives.
        if (AnimIcon != null) {
            AnimIcon.SetActive(false);
        }

        if (anim != null) {
            anim.SetTrigger("show");
        }
        
        if (Player == ePlayer.Player1) {
            photoPlayer.sprite = Players.Player1.Photo;
        }
    }

    void OnGetPhoto(PhotoCache.Photo photo) {
        string login = string.Empty;

        if (Player == ePlayer.Player2) {
            login = Players.Player2.Login;
        }

        // Events carrying a null sprite are ignored, as are photos for another login.
        if (photo.photo != null) {
            if (photo.login == login) {
                photoPlayer.sprite = photo.photo;
            }
        }
    }

    void Start() {
        PhotoCache.OnLoadPhoto += OnGetPhoto;

        if (Player == ePlayer.Player1) {
            SetInfo(Players.Player1.Name, Players.Player1.Level);
        }
        if (Player == ePlayer.Player2) {
            namePlayer.text = loc.get("find").ToUpper() + "...";
        }
    }

    void OnDestroy() {
        PhotoCache.OnLoadPhoto -= OnGetPhoto;
    }
}
