// Stand-in of the Google Mobile Ads SDK: nothing is fetched or shown. LoadAd marks the ad loaded,
// Show prints a line and clears it.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("[ads] SDK initialised");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string _adUnitId;
        bool _loaded;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
            Console.WriteLine("[ads] interstitial loaded");
        }

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            Console.WriteLine("[ads] interstitial shown");
            _loaded = false;
        }
    }
}
