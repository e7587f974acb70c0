using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Holds the interstitial ad; the SDK is initialised once in Start, and a request only builds the
/// ad object without loading or showing it.
/// </summary>
public class Admob : MonoBehaviour
{

    private InterstitialAd interstitial;
    private int ADS;
    void Start()
    {	//инициализация Admob
        MobileAds.Initialize("ca-app-pub-0000000000000000~0000000000");
    }


    public void RequestInterstitial()
    {  // запрос  межстраничной рекламы
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";  //идентификатор блока для межстраничных объявлений


        interstitial = new InterstitialAd(adUnitId);


    }

    // Update is called once per frame
    void Update()
    {
    }
}
