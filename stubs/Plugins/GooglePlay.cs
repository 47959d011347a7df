// Stand-in for the Google Play sign-in plug-in (a sign-in service): Connect signs in one local test
// player whose id, name and photo URL are settings (GOOGLEPLAY_PLAYER_ID, GOOGLEPLAY_PLAYER_NAME,
// GOOGLEPLAY_PLAYER_PHOTO) and fails when no id is set; Disconnect ends the connection and keeps
// the player it loaded.
using System;
using UnityEngine;

public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_REQUIRED, NETWORK_ERROR }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
    public string hiResImageUrl;
}

public class GooglePlayConnection
{
    public static string TestPlayerId = Environment.GetEnvironmentVariable("GOOGLEPLAY_PLAYER_ID");
    public static string TestPlayerName = Environment.GetEnvironmentVariable("GOOGLEPLAY_PLAYER_NAME") ?? "Google player";
    public static string TestPlayerPhoto = Environment.GetEnvironmentVariable("GOOGLEPLAY_PLAYER_PHOTO") ?? string.Empty;

    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = r => { };

    public void Connect()
    {
        bool ok = !string.IsNullOrEmpty(TestPlayerId);
        SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player = ok
            ? new GooglePlayerTemplate { playerId = TestPlayerId, name = TestPlayerName, hiResImageUrl = TestPlayerPhoto }
            : null;
        ActionConnectionResultReceived(new GooglePlayConnectionResult { code = ok ? GP_ConnectionResultCode.SUCCESS : GP_ConnectionResultCode.SIGN_IN_REQUIRED });
    }

    /// <summary>Ends the connection; the manager keeps the signed-in player it loaded.</summary>
    public void Disconnect()
    {
    }
}

public class GooglePlayManager
{
    public GooglePlayerTemplate player;

    public void UnlockAchievementById(string id) => Debug.Log("Achievement unlocked: " + id);
}
