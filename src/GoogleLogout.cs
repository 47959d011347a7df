/*
 * Disconnects GooglePlayConnection when a Logout message names the "Google" provider; any other ID
 * is ignored.
 */
using UnityEngine;
using SA.Common.Pattern;

public class GoogleLogout : MonoBehaviour {
    public static readonly string providerID = "Google";

    void Logout(string providerID) {
        if (GoogleLogout.providerID == providerID) {
            Singleton<GooglePlayConnection>.Instance.Disconnect();
        }
    }
}
