/*
 * Wraps AdColony: Awake registers the result callbacks and configures the SDK, the Play methods
 * pause the game with Time.timeScale 0 and show an ad, and the finish callback sets timeScale back
 * to 1. A successful rewarded result named "Coin" credits money through Game.
 */
using UnityEngine;

public class Ads : MonoBehaviour
{
    private const string V4VCZoneID       = "YOUR_V4VC_ZONE_ID";
    
    private const string InterstitialZoneID = "YOUR_INTERSTITIAL_ZONE_ID";

    void Awake()
    {
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnV4VCResult = OnV4VCResult;

        // Normally you should only make this call once - at the start of your app.
        AdColony.Configure(
            "version:0.1,store:google", // Arbitrary app version and your selected app store.
            "YOUR_ADCOLONY_APP_ID", // Android AdColony App ID
            V4VCZoneID, InterstitialZoneID);
    }


    public void PlayV4VCAd() {
        #pragma warning disable 0162
        bool sponsored = true;
        bool prepop = false;

        if (AdColony.IsV4VCAvailable(V4VCZoneID)) {
            Debug.Log("Play AdColony V4VC Ad");

            // The pause happens only when an ad is available; otherwise timeScale is left as it
            // was.
            Time.timeScale = 0;
            if (sponsored) AdColony.OfferV4VC(prepop, V4VCZoneID);
            else AdColony.ShowV4VC(prepop, V4VCZoneID);
        } else {
            Debug.Log("V4VC Ad Not Available");
        }
    }
    public void PlayAVideo() {
            if (AdColony.IsVideoAvailable(InterstitialZoneID)) {  
                Debug.Log("Play AdColony Video");
                Time.timeScale = 0;
                
                AdColony.ShowVideoAd(InterstitialZoneID);
            }
            else {
                Debug.Log("Video Not Available");
            }
    }
    void OnVideoFinished(bool ad_was_shown) {
        Debug.Log("On Video Finished");
        // Restores normal time whether or not the ad was shown.
        Time.timeScale = 1.0f;
        #pragma warning restore 0162
    }    

    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
            if (name == "Coin") {
                // The reward is shown at (0.5, 0.5), the same 0–1 screen fraction Game.AddMoney
                // builds from object positions.
                Game.Instance.AddMoney(amount, new Vector2(0.5f, 0.5f));
            }
        }
        else
        {
            Debug.LogWarning("V4VC FAILED!");
        }
    }
}
