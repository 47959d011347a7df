/*
 * Facebook login provider. GetRegistration runs a chain: initialize SPFacebook if needed, log in
 * if needed, then load user data, with each completion callback starting the next step and the
 * chain ending in LoadInfo. LoadInfo builds the login from the Facebook user id and derives the
 * password from it. It then either downloads the profile photo for registration or raises OnLogin.
 * Every handler is removed before it is added, so repeated calls keep a single subscription, and
 * OnDestroy detaches all three static events.
 */
using UnityEngine;
using System.Net;
using System.Collections;
using SA.Common.Pattern;

public class FacebookLogin : AdapterLogin {

    /// <summary>
    /// Per instance; once LoadInfo has run, later requests go straight to LoadInfo and reuse the
    /// data SPFacebook already holds.
    /// </summary>
    bool preReady = false;

    void GetRegistration() {
		info.providerID = providerID;

        if (!Singleton<SPFacebook>.Instance.IsInited) {
            // Removing before adding keeps one subscription even if GetRegistration runs again
            // before initialization completes.
            SPFacebook.OnInitCompleteAction -= onInitComplete;
            SPFacebook.OnInitCompleteAction += onInitComplete;

            Singleton<SPFacebook>.Instance.Init();
        }
        else {
            if (preReady) {
                LoadInfo();
            }
            else {
                if (!Singleton<SPFacebook>.Instance.IsLoggedIn) {
                    SPFacebook.OnAuthCompleteAction -= Login;
                    SPFacebook.OnAuthCompleteAction += Login;

                    Singleton<SPFacebook>.Instance.Login();
                }
                else {
                    if (Singleton<SPFacebook>.Instance.IsLoggedIn) {
                        SPFacebook.OnUserDataRequestCompleteAction -= SPFacebook_OnUserDataRequestCompleteAction;
                        SPFacebook.OnUserDataRequestCompleteAction += SPFacebook_OnUserDataRequestCompleteAction;

                        Singleton<SPFacebook>.Instance.LoadUserData();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Login follows the same chain as registration; only Type, checked in LoadInfo, decides which
    /// callback fires.
    /// </summary>
    void GetLogin() {
        GetRegistration();
    }

    /// <summary>
    /// Only a successful user-data result continues to LoadInfo.
    /// </summary>
    void SPFacebook_OnUserDataRequestCompleteAction(FB_Result result) {
        if (result.IsSucceeded) {
            LoadInfo();
        }
    }

    void OnDestroy() {
        SPFacebook.OnInitCompleteAction -= onInitComplete;
        SPFacebook.OnAuthCompleteAction -= Login;

        SPFacebook.OnUserDataRequestCompleteAction -= SPFacebook_OnUserDataRequestCompleteAction;
    }

    /// <summary>
    /// Called after Init; it either starts the auth step or, if already logged in, skips to loading
    /// user data.
    /// </summary>
    void onInitComplete() {
        if (!Singleton<SPFacebook>.Instance.IsLoggedIn) {
            SPFacebook.OnAuthCompleteAction -= Login;
            SPFacebook.OnAuthCompleteAction += Login;
            Singleton<SPFacebook>.Instance.Login();
        }
        else {
            SPFacebook.OnUserDataRequestCompleteAction -= SPFacebook_OnUserDataRequestCompleteAction;
            SPFacebook.OnUserDataRequestCompleteAction += SPFacebook_OnUserDataRequestCompleteAction;

            Singleton<SPFacebook>.Instance.LoadUserData();
        }
    }

    /// <summary>
    /// Auth result: success requests user data, failure raises OnError.
    /// </summary>
    void Login(FB_LoginResult result) {
        if (result.IsSucceeded) {
            SPFacebook.OnUserDataRequestCompleteAction -= SPFacebook_OnUserDataRequestCompleteAction;
            SPFacebook.OnUserDataRequestCompleteAction += SPFacebook_OnUserDataRequestCompleteAction;
            Singleton<SPFacebook>.Instance.LoadUserData();
        }
        else {
            OnError();
        }
    }

    void LoadInfo() {
        preReady = true;

        // For example, user id 12345 gives login "fbID_12345"; the password is the MD5 of that
        // login plus a fixed suffix, so the same account always yields the same password.
        info.login = "fbID_" + Singleton<SPFacebook>.Instance.UserId;
        info.namePlayer = Singleton<SPFacebook>.Instance.userInfo.FirstName;
        info.password = Tools.CalculateMD5Hash(info.login + "PASSWORD_SALT_PLACEHOLDER");

        // With Type LoadInfo neither branch runs, so info is filled without any callback.
        if (Type == eType.Registation) {
            StartCoroutine(LoadPhoto(Singleton<SPFacebook>.Instance.userInfo.GetProfileUrl(FB_ProfileImageSize.large)));
        }

        if (Type == eType.Login) {
            OnLogin(info);
        }
    }

    /// <summary>
    /// Downloads the photo, then sets isReady and raises OnRegistered whether or not the download
    /// failed; on failure photo is an empty array.
    /// </summary>
    public IEnumerator LoadPhoto(string url) {
        WWW www = new WWW(url);
        yield return www;

        isReady = true;

        if (string.IsNullOrEmpty(www.error)) {
            info.photo = new byte[0];
            // A PNG encoding of 2 bytes or fewer counts as no image and leaves photo empty;
            // otherwise the PNG goes through Tools.TextureToSquare with size 128 and is
            // re-encoded.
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
    /// Makes a blocking request to the Graph picture endpoint and returns the URI that finally
    /// answered, after redirects. Any exception is logged and yields an empty string, and the
    /// finally block closes the response.
    /// </summary>
    public static string GetPictureUrl(string faceBookId) {
        WebResponse response = null;
        string pictureUrl = string.Empty;
        try {
            var request = WebRequest.Create(string.Format("https://graph.facebook.com/{0}/picture", faceBookId));
            response = request.GetResponse();
            pictureUrl = response.ResponseUri.ToString();
        }
        catch (System.Exception ex) {
            Debug.LogError("Eroor GetPictureUrl: " + faceBookId + "\n" + ex.Message);
        }
        finally {
            if (response != null) {
                response.Close();
            }
        }
        return pictureUrl;
    }
}
