// Stand-in for the ad service: no ad network. An ad closes at once, and a rewarded video is always
// ready and counts as watched.
using System;

public class ManagerAds
{
    public static ManagerAds Ins { get; } = new ManagerAds();

    public void ShowInterstitial(Action onClosed)
    {
        Console.WriteLine("Ads: interstitial shown and closed");
        onClosed();
    }

    public bool IsRewardVideoAvailable()
    {
        return true;
    }

    public void ShowRewardedVideo(Action<bool> onFinished)
    {
        Console.WriteLine("Ads: rewarded video watched");
        onFinished(true);
    }
}
