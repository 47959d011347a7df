// Stand-in for the Facebook sign-in plug-in (a sign-in service): it signs in one local test account
// whose id, name and photo URL are settings (SPFACEBOOK_USER_ID, SPFACEBOOK_USER_NAME,
// SPFACEBOOK_USER_PHOTO) and fails when no id is set. Like the SDK it keeps the session until
// Logout, so after Init a returning user is already signed in.
using System;
using UnityEngine;

public enum FB_ProfileImageSize { square, small, normal, large }

public class FB_Result
{
    public bool IsSucceeded { get; }
    public FB_Result(bool succeeded) { IsSucceeded = succeeded; }
}

public class FB_LoginResult : FB_Result
{
    public FB_LoginResult(bool succeeded) : base(succeeded) { }
}

public class FB_UserInfo
{
    public string Id;
    public string FirstName;
    public string PhotoUrl;
    public string GetProfileUrl(FB_ProfileImageSize size) => PhotoUrl;
}

public class SPFacebook
{
    const string SessionKey = "SPFacebook_session";

    public static string TestUserId = Environment.GetEnvironmentVariable("SPFACEBOOK_USER_ID");
    public static string TestUserName = Environment.GetEnvironmentVariable("SPFACEBOOK_USER_NAME") ?? "Facebook user";
    public static string TestUserPhoto = Environment.GetEnvironmentVariable("SPFACEBOOK_USER_PHOTO") ?? string.Empty;

    public static Action OnInitCompleteAction = () => { };
    public static Action<FB_LoginResult> OnAuthCompleteAction = r => { };
    public static Action<FB_Result> OnUserDataRequestCompleteAction = r => { };

    public bool IsInited { get; private set; }
    public bool IsLoggedIn => IsInited && !string.IsNullOrEmpty(TestUserId) && PlayerPrefs.GetString(SessionKey) == TestUserId;
    public string UserId => IsLoggedIn ? TestUserId : string.Empty;
    public FB_UserInfo userInfo { get; private set; }

    public void Init()
    {
        IsInited = true;
        OnInitCompleteAction();
    }

    public void Login()
    {
        bool ok = IsInited && !string.IsNullOrEmpty(TestUserId);
        if (ok) PlayerPrefs.SetString(SessionKey, TestUserId);
        OnAuthCompleteAction(new FB_LoginResult(ok));
    }

    public void LoadUserData()
    {
        if (IsLoggedIn) userInfo = new FB_UserInfo { Id = TestUserId, FirstName = TestUserName, PhotoUrl = TestUserPhoto };
        OnUserDataRequestCompleteAction(new FB_Result(IsLoggedIn));
    }

    public void Logout()
    {
        PlayerPrefs.DeleteKey(SessionKey);
        userInfo = null;
    }
}
