/*
 * Base for login providers: it stores the collected credentials in info and records in Type
 * whether registration or login was requested. It then uses SendMessage to run the matching
 * handler on this GameObject, which reports back through OnRegistered, OnLogin or OnError.
 */
using UnityEngine;
using SA.Common.Pattern;

public class AdapterLogin : MonoBehaviour {
	public class Info {
		public string login;
		public string password;
		public string namePlayer;
		public byte[] photo;
		public string providerID;
	}

	public enum eType {
		Registation,
		Login,
        LoadInfo
	}

	public bool isReady = false;	
	public Info info = new Info();

	public eType Type = eType.Registation;

    public string providerID;

    /// <summary>
    /// Empty default lambdas let subclasses invoke these callbacks without null checks.
    /// </summary>
    public System.Action<AdapterLogin.Info> OnRegistered = (_info) => {};
    public System.Action<AdapterLogin.Info> OnLogin = (_info) => {};

    public System.Action OnError = () => {};
    
    void MouseDown() {
		Type = eType.Registation;
		SendMessage("GetRegistration");
    }

	public void Login() {
		Type = eType.Login;
		SendMessage("GetLogin");
    }
}
