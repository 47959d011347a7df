/*
 * Each frame reloads the flag sprite from the selectcard_Flag preference whenever that value
 * differs from oldFlagName.
 */
using UnityEngine;

public class AvatarFlagSetter : MonoBehaviour 
{
	public SpriteRenderer Avatar;
	public SpriteRenderer Flag;

	private string oldFlagName;
	
	
	void Update (){
		
		if(this.oldFlagName != Prefs.GetString("selectcard_Flag"))
		{
			this.Flag.sprite = MainMenuPlayerInfo.GetFlag(Prefs.GetString("selectcard_Flag"));
		}
		
	}	
}
