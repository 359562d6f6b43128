// Stand-in for the AdColony ads plugin. No zone has an ad until a test's own call to MakeAvailable
// offers one; an ad shown finishes at once and is used up.
using System;
using System.Collections.Generic;

public static class AdColony
{
    public static Action<bool> OnVideoFinished;
    public static Action<bool, string, int> OnV4VCResult;

    static readonly Dictionary<string, (string Name, int Amount)> available = new Dictionary<string, (string, int)>();

    /// <summary>For tests only: the next ad in the zone, with the reward that it pays.</summary>
    public static void MakeAvailable(string zoneId, string rewardName, int amount) { available[zoneId] = (rewardName, amount); }

    public static void Configure(string appVersion, string appId, params string[] zoneIds) { available.Clear(); }

    public static bool IsVideoAvailable(string zoneId) { return available.ContainsKey(zoneId); }
    public static bool IsV4VCAvailable(string zoneId) { return available.ContainsKey(zoneId); }

    public static bool ShowVideoAd(string zoneId) { return Show(zoneId, false); }
    public static bool OfferV4VC(bool popup, string zoneId) { return Show(zoneId, true); }
    public static bool ShowV4VC(bool popup, string zoneId) { return Show(zoneId, true); }

    static bool Show(string zoneId, bool rewarded)
    {
        (string Name, int Amount) reward;
        if (!available.TryGetValue(zoneId, out reward)) return false;
        available.Remove(zoneId);
        if (OnVideoFinished != null) OnVideoFinished(true);
        if (rewarded && OnV4VCResult != null) OnV4VCResult(true, reward.Name, reward.Amount);
        return true;
    }
}
