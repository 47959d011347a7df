/*
 * Fills a user profile panel for the login set by the caller. SetUserInfo resets the fields to
 * zero, shows a busy overlay and requests stats through Fox.GetUserStat and a photo through
 * PhotoCache; the two callbacks then fill in the results. Update handles taps on the add-friend,
 * battle and close buttons. The friend list is stored in PlayerPrefs as a comma-separated string
 * of logins, with separate name and photo keys for each friend. The static show flag is true while
 * the panel is open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class chatUserInfo : MonoBehaviour {

	public SpriteRenderer photo;

	public TextMesh NameUser;
	public TextMesh wins;
	public TextMesh fwins;
	public TextMesh countGames;
	public TextMesh goals;

	public TextMesh level;
	public TextMesh like;

	public GameObject but_addFriend;
	public TextMesh but_addFriend_text;
	public GameObject battleButton;

	public string login;

	/// <summary>
	/// Copy of login taken in SetUserInfo and used for the friend checks.
	/// </summary>
	public string id_friend;
	public int userID;

	public bool activButton=false;
	public Animator refresh;
	public GameObject busyBack;

	public GameObject close;

	public Sprite defPhoto;

	public GameObject offlineText;
	public GameObject inGameText;

	public static bool show = false;

	public bool isGameScore = false;
	public bool isInfo = false;

	// Use this for initialization
	void Start () {
	
	}

	public void SetUserInfo () {
		show = true;
		level.text = "0";
	  	wins.text = "0";
		fwins.text = "0";
		goals.text = "0";
		countGames.text = "0";
		like.text = "0";

		offlineText.SetActive (false);

		activButton = false;
		busyBack.SetActive (true);
		refresh.SetTrigger ("on");

		id_friend = login;

		battleButton.SetActive (true);

		but_addFriend.SetActive (true);

		but_addFriend_text.text = loc.get ("addfriend");

		if (id_friend == "bot") {
			but_addFriend.SetActive (false);
		}

		// Add-friend is hidden for "bot", for logins already in friendsList and for the local
		// player, who also loses the battle button.
		List<string> fr = PlayerPrefs.GetString("friendsList").Split(',').ToList();

		foreach(string ff in fr)
			{if (id_friend == ff) {but_addFriend.SetActive (false);}}


		if (id_friend == Players.Player1.Login) {
			but_addFriend.SetActive (false);
			battleButton.SetActive (false);
		}
		if (Fox.Instance != null) {
			// Removing before adding keeps a single subscription when SetUserInfo runs repeatedly.
			Fox.Instance.OnGetUserStat -= OnGetUserStat;
			Fox.Instance.OnGetUserStat += OnGetUserStat;
		}
		Fox.GetUserStat (login);
		photo.sprite = defPhoto;
		LoadPhoto ();
	}

	private void OnDestroy () {
		if (Fox.Instance != null) {
			Fox.Instance.OnGetUserStat -= OnGetUserStat;
		}
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
		show = false;
	}

	private void OnGetUserStat (Sfs2X.Entities.Data.SFSObject res) {

		activButton = true;
		busyBack.SetActive (false);
		inGameText.SetActive (false);
		refresh.SetTrigger ("off");


		offlineText.SetActive (false);


		level.text = res.GetInt ("level").ToString ();
		wins.text = res.GetInt ("wins").ToString ();
		fwins.text = res.GetInt ("fwins").ToString ();
		goals.text = res.GetInt ("goals").ToString ();
		countGames.text = res.GetInt ("countgames").ToString ();
		// The pattern groups digits with spaces, and Trim drops unused leading separators; for
		// example, 1234 shows as "1 234".
		like.text = res.GetInt ("like").ToString ("# ### ##0").Trim ();

		userID = res.GetInt ("id");

		// An id of -1 shows the offline label and -2 the in-game label; both hide the battle
		// button.
		if (userID == -1) {
			battleButton.SetActive (false);
			offlineText.SetActive (true);
		}
		if (userID == -2) {
			battleButton.SetActive (false);
			inGameText.SetActive (true);
		}
	}

	public void LoadPhoto () {
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
		PhotoCache.OnLoadPhoto += OnLoadSprite;
		PhotoCache.GetPhoto (login);
	}

	private void OnLoadSprite (PhotoCache.Photo photoUser) {
		// Only the photo for this login is used; the handler then unsubscribes, and a null photo
		// keeps defPhoto.
		if (photoUser.login == login) {
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
		if (photoUser.photo != null) {
			photo.sprite = photoUser.photo;
		}

		}
	}

	// Update is called once per frame
	void Update () {
		// With isInfo set, both action buttons are hidden every frame, overriding SetUserInfo.
		if (isInfo) {
			but_addFriend.SetActive (false);
			battleButton.SetActive (false);
		}

		// Taps are ignored while mt.isMouseTry is set; RaycastAll lets one tap reach every
		// overlapping collider.
		if (Input.GetMouseButtonDown (0) && !mt.isMouseTry) {
			RaycastHit2D[] hit = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector3.forward);

			foreach(RaycastHit2D h in hit) {
				if (h.collider != null) {
					if (h.collider.gameObject == but_addFriend && activButton) {
					
						List<string> fr = PlayerPrefs.GetString("friendsList").Split(',').ToList();
				
							// isFriend is true when id_friend is not yet in the list.
							bool isFriend = true;

						foreach(string ff in fr)
							{if (id_friend == ff) {isFriend = false;}}

							if (isFriend) {
								but_addFriend.GetComponent<Animator> ().SetTrigger ("push");
							but_addFriend_text.text = loc.get ("addedf");

							fr.Add(id_friend);

							// The photo is stored as a PNG-encoded string, or "noData" when no
							// sprite is set.
							string bytestring = "noData";

							if (photo.sprite != null) {
								bytestring = Fox.ConvertByteDataToString (photo.sprite.texture.EncodeToPNG ());
							}

							PlayerPrefs.SetString ("friendphoto-" + id_friend, bytestring);

							PlayerPrefs.SetString ("friendname-" + id_friend, NameUser.text);

								}


						// The list is rewritten from fr on every add-friend tap, skipping empty
						// entries. For example, an empty stored list gives ["", "a1"] after adding
						// a1, which becomes "a1 ", then "a1".
						string res = string.Empty;

						foreach(string fff in fr) {
							if (fff != string.Empty) {
							res = res + fff + ' ';
							}
						}

						res = res.Trim ().Replace (" ",",");

						PlayerPrefs.SetString ("friendsList",res);
					}

					if (h.collider.gameObject == battleButton && activButton) {
						battleButton.GetComponent<Animator> ().SetTrigger ("push");
					}

					// Closing sets chatIn.activeButton back to true and plays the out animation.
					if (h.collider.gameObject == close) {
						chatIn.activeButton = true;
						GetComponent<Animator> ().SetTrigger	("out");

						show = false;
					}
				}
			}
		}


	}
}
