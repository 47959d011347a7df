/*
 * Selecting this card makes its sprite Player1's photo, evicts the cached photo and sends the PNG
 * through Fox.
 */
using UnityEngine;

public class AvatarCard : Card {
	public SpriteRenderer imgContent;
	
	private void Awake()
	{
		OnSelect += this.Selected;
	}
	
	private void Selected()
	{
		PhotoCache.RemovePhoto(Players.Player1.Login);
		Players.Player1.Photo = this.imgContent.sprite;
		Fox.ChangePhoto(this.imgContent.sprite.texture.EncodeToPNG());
	}
	
}
