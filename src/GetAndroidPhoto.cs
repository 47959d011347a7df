/*
 * Picks a camera photo through the AndroidCamera singleton, shows it squared in sprIco and passes
 * its PNG bytes to Fox.ChangePhoto.
 */
using UnityEngine;
using SA.Common.Pattern;

public class GetAndroidPhoto : MonoBehaviour {
	public SpriteRenderer sprIco;
	
	// Use this for initialization
	void Start () 
	{
		AndroidCamera.Instance.OnImagePicked+=OnImagePicked;
	}
	void OnDestroy()
	{
		// Unsubscribing keeps the long-lived singleton from calling back into this destroyed
		// component.
		AndroidCamera.Instance.OnImagePicked-=OnImagePicked;
	}
	void MouseDown()
	{
		AndroidCamera.Instance.GetImageFromCamera();
	}

	void OnImagePicked(AndroidImagePickResult result) {
		if (result.IsSucceeded) {
			sprIco.sprite=Tools.CreateSprite(Tools.TextureToSquare(result.Image.EncodeToPNG(),100).EncodeToPNG(),string.Empty);
			Fox.ChangePhoto(sprIco.sprite.texture.EncodeToPNG());
		}
	}
	// Update is called once per frame
	void Update () 
	{
	
	}
}
