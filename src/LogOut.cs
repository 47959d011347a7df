/*
 * Logs the user out on click, wipes saved prefs unless autologin is "guest", resets login fields
 * and the first player, then calls the linked OpenScene.
 */
using UnityEngine;

public class LogOut : MonoBehaviour {

    public OpenScene Open;

    void MouseDown()
    {
        Fox.LogOutUser();        
        string str = Prefs.GetString("autologin");        
        if(str != "guest")
        {
            Prefs.DeleteAll();                            
            // Written after DeleteAll so this flag survives the wipe.
            Prefs.SetInt("firstgame", 1);            
        }
        else
        {
            Prefs.SetString("autologin", string.Empty, true);            
        }        
        Fox.loginUser = string.Empty;
        Fox.passUser = string.Empty;
        Players.Player1 = new Player("PLayer1", 0, "001");        
        Open.MouseDown();
    }
}
