/*
 * Logs out of SPFacebook when a Logout message names the "Facebook" provider; any other ID is
 * ignored.
 */
using UnityEngine;
using SA.Common.Pattern;

public class FacebookLogout : MonoBehaviour {
    public static readonly string providerID = "Facebook";

    void Logout(string providerID) {
        if (FacebookLogout.providerID == providerID) {
            Singleton<SPFacebook>.Instance.Logout();
        }   
    }
}
