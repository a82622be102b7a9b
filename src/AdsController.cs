/*
 * Shows one banner ad: Start creates and loads it at the chosen position, ShowBanner and
 * HideBanner toggle it, and OnDestroy releases it. All of these use the bannerView that Start
 * assigns.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsController : MonoBehaviour
{
    public AdPosition position = AdPosition.Bottom;
    public bool hideByDefault = false;

    private BannerView bannerView;

    void Start ()
	{
        RequestBanner();
	}

    private void OnDestroy()
    {
        bannerView.Destroy();
    }

    private void RequestBanner()
    {
        string adUnitId = "YOUR_AD_UNIT_ID";

        // Create a 320x50 banner.
        bannerView = new BannerView(adUnitId, AdSize.Banner, position);

        // Create an ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").Build();

        bannerView.LoadAd(request);
        // With hideByDefault set, the ad still loads but stays hidden until ShowBanner is called.
        if (hideByDefault)
        {
            bannerView.Hide();
        }
    }

    public void ShowBanner()
    {
        bannerView.Show();
    }

    public void HideBanner()
    {
        bannerView.Hide();
    }
}
