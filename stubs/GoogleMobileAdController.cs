// Stand-in for the ad service: no ad network, it serves a test ad that plays to the end. The
// setting noAdLoaded says that the network has no ad to serve.
using System;

public class GoogleMobileAdController
{
    public static GoogleMobileAdController Instance = new GoogleMobileAdController();
    public static bool noAdLoaded;

    public bool HasRewardVideoAD() => !noAdLoaded;

    public bool HasInterstitialAD() => !noAdLoaded;

    public void ShowRewardBasedVideo(Action<bool> onVideoClosed)
    {
        Console.WriteLine(noAdLoaded ? "ad: no reward video loaded" : "ad: test reward video played to the end");
        onVideoClosed(!noAdLoaded);
    }

    public void ShowInterstitial() => Console.WriteLine("ad: test interstitial shown");
}
