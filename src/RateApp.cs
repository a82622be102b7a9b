/*
 * Opens the app's store listing through Application.OpenURL.
 */
using UnityEngine;

public class RateApp : MonoBehaviour
{
    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.raltaro.jellywars");
    }
}
