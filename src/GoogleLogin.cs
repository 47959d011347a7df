/*
 * Google Play login provider. Start runs the flow with Type LoadInfo, so it connects and fills
 * info without raising either callback. GetRegistration connects through GooglePlayConnection
 * unless the static preReady shows a player was already loaded. Connect sends success to LoadInfo
 * and failure to OnError. Because preReady is static, it carries over between instances and also
 * gates UnlockAchievementById.
 */
using UnityEngine;
using System.Collections;

public class GoogleLogin : AdapterLogin {
	private static bool preReady = false;

    void Start() {
        Type = eType.LoadInfo;
        GetRegistration();
    }

    void GetRegistration() {		
		info.providerID = providerID;

        if (preReady) {
            LoadInfo();
        }
        else {
            GooglePlayConnection.ActionConnectionResultReceived -= Connect;
            GooglePlayConnection.ActionConnectionResultReceived += Connect;

            SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
        }
	}

	void GetLogin() {
		GetRegistration();
	}

    void OnDestroy() {
        GooglePlayConnection.ActionConnectionResultReceived -= Connect;
    }

    public void Connect(GooglePlayConnectionResult result) {
        // Unsubscribes itself, so later connection results do not rerun this login.
        GooglePlayConnection.ActionConnectionResultReceived -= Connect;
        if (result.code == GP_ConnectionResultCode.SUCCESS) {
            LoadInfo();
        }
        else {
            OnError();
        }
    }

    /// <summary>
    /// Needs GooglePlayManager's player; if it is null, nothing is filled and no callback fires.
    /// </summary>
    private void LoadInfo() {
        GooglePlayerTemplate player = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player;

        if (player != null) {
            preReady = true;

            // For example, playerId "abc" gives login "gID_abc"; the password is derived from the
            // login the same way as for Facebook.
            info.login = "gID_" + player.playerId;
            info.namePlayer = player.name;
            info.password = Tools.CalculateMD5Hash(info.login + "PASSWORD_SALT_PLACEHOLDER");        
        
            if (Type == eType.Registation) {
                StartCoroutine(LoadPhoto(player.hiResImageUrl));
            }

            if (Type == eType.Login) {
                OnLogin(info);
            }
        }
    }

    public IEnumerator LoadPhoto(string url) {
        WWW www = new WWW(url);
        yield return www;

        isReady = true;
        if (string.IsNullOrEmpty(www.error)) {
            info.photo = new byte[0];
            if (www.texture.EncodeToPNG().Length > 2) {
                info.photo = Tools.TextureToSquare(www.texture.EncodeToPNG(), 128).EncodeToPNG();
            }
            OnRegistered(info);
        }
        else {            
            info.photo = new byte[0];
            OnRegistered(info);
        }
    }

    /// <summary>
    /// Achievement unlocks are dropped until a player has been loaded in this session.
    /// </summary>
    public static void UnlockAchievementById(string id) {
        if (preReady) {
            SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById(id);
        }
    }
}
