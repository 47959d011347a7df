// Stand-ins for the Android device plug-ins: the camera picks the image file named by the setting
// ANDROID_CAMERA_IMAGE (and fails without one); the share sheet prints what it would share.
using System;
using System.IO;
using UnityEngine;

public class AndroidImagePickResult
{
    public bool IsSucceeded { get; }
    public Texture2D Image { get; }
    public AndroidImagePickResult(Texture2D image) { Image = image; IsSucceeded = image != null; }
}

public class AndroidCamera
{
    public static string ImageFile = Environment.GetEnvironmentVariable("ANDROID_CAMERA_IMAGE");
    static AndroidCamera instance;
    public static AndroidCamera Instance => instance ??= new AndroidCamera();

    public Action<AndroidImagePickResult> OnImagePicked = r => { };

    public void GetImageFromCamera()
    {
        Texture2D image = null;
        if (!string.IsNullOrEmpty(ImageFile) && File.Exists(ImageFile))
        {
            image = new Texture2D(2, 2);
            if (!image.LoadImage(File.ReadAllBytes(ImageFile))) image = null;
        }
        OnImagePicked(new AndroidImagePickResult(image));
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string imageUrl) =>
        Debug.Log("Share: " + caption + " | " + message + (string.IsNullOrEmpty(imageUrl) ? string.Empty : " | " + imageUrl));
}
