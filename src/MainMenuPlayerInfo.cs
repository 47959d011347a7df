/*
 * Fills the main-menu player card with Players.Player1's photo, name and flag, requesting the
 * photo from PhotoCache when only a URL is known, and grants a one-time starting bonus on the
 * first launch.
 */
using UnityEngine;
using System;

public class MainMenuPlayerInfo : MonoBehaviour {
	public SpriteRenderer userImg;
	public SpriteRenderer userFlag;
	public TextMesh userName;
	public TextMesh userlevel;

	// Use this for initialization
	void Start () {
		
		if(Players.Player1 != null){
			if (Players.Player1.Photo != null) {
				userImg.sprite = Players.Player1.Photo;
			} else if (Players.Player1.UrlPhoto != string.Empty) {
				PhotoCache.OnLoadPhoto += OnLoad;
				PhotoCache.GetPhoto (Players.Player1.UrlPhoto);
			} 
		}

		userName.text = Players.Player1.Name;



		// This flag goes through Unity's PlayerPrefs directly, unlike the Prefs keys below. The
		// bonus is 1000 coins, 10 hints, and 6 stored under "Cue_" plus the player's cue number
		// plus "time".
		if (PlayerPrefs.GetInt ("firstgame") == 0) {
			PlayerPrefs.SetInt ("firstgame", 1);

			Stats.Coins = Stats.Coins + 1000;
			Prefs.SetInt ("Cue_" + Players.Player1.NumCue + "time", 6);
			Stats.Hint = Stats.Hint + 10;

		}


		if (userFlag != null) {
			// The name saved under "selectcard_Flag" both picks the sprite and is copied onto
			// Player1.
			userFlag.sprite = MainMenuPlayerInfo.GetFlag (Prefs.GetString ("selectcard_Flag"));
			if (Players.Player1 != null) {
				Players.Player1.Flag = Prefs.GetString ("selectcard_Flag");
			}
		}





	}


	void OnDestroy(){
		PhotoCache.OnLoadPhoto -= OnLoad;
	}

	void OnLoad(PhotoCache.Photo obj){
		if (obj.photo != null && obj.login == Players.Player1.Login) {
			Players.Player1.Photo = obj.photo;
			if (Players.Player1.Photo != null) {
				userImg.sprite = Players.Player1.Photo;
			}
		}
	}


	/// <summary>
	/// Loads "Flags/" plus flagFile from a Resources folder; Resources.Load returns null when no
	/// such sprite exists.
	/// </summary>
	public static Sprite GetFlag(string flagFile){
		string src = "Flags/" + flagFile;
		return Resources.Load<Sprite>(src);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
