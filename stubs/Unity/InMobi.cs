// Stand-in for the InMobi Android ad plug-in: there is no ad network, so banners and
// interstitials are printed; a test can raise the manager's events.
using System;
using System.Collections.Generic;

public enum InMobiAdSize
{
    Banner,
    IAB_FULL_BANNER,
    IAB_LEADERBOARD
}

public enum InMobiAdPosition
{
    BOTTOM_CENTER
}

public enum IMErrorCode
{
    NO_FILL
}

public static class InMobiAndroidManager
{
    public static Action<IMErrorCode> onInterstitialFailedEvent;
    public static Action onInterstitialLoadedEvent;
    public static Action<IMErrorCode> onBannerRequestFailedEvent;
}

public static class InMobiAndroid
{
    public static void init(string appId, Dictionary<string, string> targetAudience)
    {
    }

    public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize adSize, int refreshInterval)
    {
        Console.WriteLine("[Banner ad shown]");
    }

    public static void destroyBanner()
    {
        Console.WriteLine("[Banner ad removed]");
    }

    public static void loadInterstitial(string appId)
    {
        if (InMobiAndroidManager.onInterstitialLoadedEvent != null)
            InMobiAndroidManager.onInterstitialLoadedEvent();
    }

    public static void showInterstitial()
    {
        Console.WriteLine("[Interstitial ad shown]");
    }
}
