using System;
using UnityEngine;
using AudienceNetwork;

public class AdsSequence : MonoBehaviour
{
    public static AdsSequence instance;
    public static event Action onRewardedVideoAdCompletedEvent;
    AdHandler adHandler;

    void Awake()
    {
        instance = this;
        adHandler = gameObject.AddComponent<AdHandler>();
    }

    public void ShowRewardedAds(int placement)
    {
        // The ad service calls back on its own thread; the handler raises the event on the main
        // thread, in its next Update.
        RewardedAdService.Show(placement, () => adHandler.ExecuteOnMainThread(() => onRewardedVideoAdCompletedEvent?.Invoke()));
    }
}
