/*
 * Shares an image and a message through Android's share mechanism. The texture is saved as a PNG
 * in persistent storage, then attached to an Intent as a file URI together with text, and the
 * Intent is started from Unity's current activity. This depends on Android Java bridge classes.
 */
using UnityEngine;
using System.IO;

public class ShareApp : MonoBehaviour
{
    public Texture2D ShareImage;

    public void Share()
    {
        byte[] dataToSave = ShareImage.EncodeToPNG();
        // Each call overwrites the same file, so only the latest image is kept.
        string destination = Application.persistentDataPath + "/MyImage.png";

        File.WriteAllBytes(destination, dataToSave);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        string shareMessage = "Download this game Jelly Wars: https://play.google.com/store/apps/details?id=com.raltaro.jellywars";
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareMessage);
        // The MIME type tells receiving apps to expect a PNG.
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
