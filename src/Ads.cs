/*
 * Wraps Unity Ads behind a static instance set in Awake. Start initializes the SDK only if it is
 * not already initialized, and each show method plays its placement only when that placement
 * reports ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {
    public static Ads Instance;

    void Awake () {
        Instance = this;
    }
 
    void Start () {
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
        }
    }
     
     public void ShowAd(){
         if (Advertisement.IsReady ("video")) {
            Advertisement.Show ("video");
         }
     }

    public bool ShowRewAd() {
        if (Advertisement.IsReady("rewardedVideo")) {
            Advertisement.Show("rewardedVideo");
            return true;
        }
        return false;
    }
}
