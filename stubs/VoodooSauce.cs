// Stand-in of the VoodooSauce SDK (ads, analytics, cross-promotion, privacy consent and the app
// store), not the SDK: each call prints what it was asked. Ads and videos are available and
// watched to their end unless a switch says otherwise; consent applies. The store is ready at
// once, can't tell prices and answers unpaid: no purchase or restore completes and nothing becomes
// owned.
using System;
using System.Collections.Generic;

public static class VoodooSauce
{
    /// <summary>False makes no rewarded video available.</summary>
    public static bool rewardedVideoAvailable = true;
    /// <summary>False has each rewarded video closed before its end.</summary>
    public static bool rewardedVideoWatched = true;

    static bool s_StorePaid;
    static string[] s_Consumables = new string[0];
    static HashSet<string> s_Owned = new HashSet<string>();

    /// <summary>Only tests may set the store to paid; each setting starts with nothing owned.</summary>
    public static bool storePaid
    {
        get { return s_StorePaid; }
        set { s_StorePaid = value; s_Owned.Clear(); }
    }

    static void Say(string _Line) { Console.WriteLine("[VoodooSauce] " + _Line); }

    public static void OnGameStarted() { Say("event: game started"); }
    public static void OnGameFinished(float _Score) { Say("event: game finished, score " + _Score.ToString("F2")); }
    public static void ShowCrossPromo(Action _OnShown, Action _OnClosed) { Say("cross promotion shown"); }
    public static void HideCrossPromo() { Say("cross promotion hidden"); }

    public static bool IsInterstitialAvailable() { return true; }

    public static void ShowInterstitial(Action _OnClosed)
    {
        Say("interstitial ad shown");
        if(_OnClosed != null) _OnClosed();
    }

    public static bool IsRewardedVideoAvailable() { return rewardedVideoAvailable; }

    public static void ShowRewardedVideo(Action<bool> _OnFinished)
    {
        Say(rewardedVideoWatched ? "rewarded video watched to its end" : "rewarded video closed before its end");
        _OnFinished(rewardedVideoWatched);
    }

    public static void RequestGdprApplicability(Action<bool> _OnAnswer)
    {
        Say("privacy consent applies");
        _OnAnswer(true);
    }

    public static void ShowGDPRSettings(Action _OnClosed) { Say("privacy settings shown"); }

    /// <summary>The consumables are bought again and again; any other product, once bought, is owned.</summary>
    public static void InitializePurchase(string[] _ConsumableIds, Action _OnInitialized)
    {
        s_Consumables = _ConsumableIds;
        Say("store ready");
        _OnInitialized();
    }

    public static string GetLocalizedProductPrice(string _ProductId) { return string.Empty; }

    /// <summary>True while the no-ads product, the one product that is not a consumable, is owned.</summary>
    public static bool IsPremium() { return s_Owned.Count > 0; }

    public static void Purchase(string _ProductId, Action<string> _OnCompleted)
    {
        if(!s_StorePaid)
        {
            Say("purchase " + _ProductId + ": not paid");
            return;
        }
        Say("purchase " + _ProductId + ": completed");
        if(Array.IndexOf(s_Consumables, _ProductId) < 0) s_Owned.Add(_ProductId);
        _OnCompleted(_ProductId);
    }

    public static void RestorePurchases()
    {
        Say(s_StorePaid ? "restore: owned products kept" : "restore: not paid");
    }
}
