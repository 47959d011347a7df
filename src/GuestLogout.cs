/*
 * Receives Logout messages for the guest provider and takes no action.
 */
using UnityEngine;

public class GuestLogout : MonoBehaviour {
    public static readonly string providerID = "Guest";

    void Logout(string providerID) {
    }
}
