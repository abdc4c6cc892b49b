// Stand-ins for outside code that the scripts call and that is not on these machines:
// ControlFreak2's input (it reads the stand-in keyboard), Nice Vibrations' haptics (a device: it
// says which haptic played), the minimap's item, and a rewarded-ad service (an ad service: the ad
// is taken as watched, and its completion arrives on a worker thread, as an ad SDK's does).
using System;
using System.Threading;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Success, Warning }

    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() { }
        public static void Haptic(HapticTypes type) => Debug.Log("haptic " + type);
    }
}

public class bl_MiniMapItem : MonoBehaviour
{
    public void DestroyItem(bool immediate) => Destroy(this);
}

public static class RewardedAdService
{
    /// <summary>Shows the ad full screen; the game waits until its completion has been called back.</summary>
    public static void Show(int placement, Action completed)
    {
        Debug.Log("rewarded ad shown at placement " + placement);
        var sdk = new Thread(() => completed());
        sdk.Start();
        sdk.Join();
    }
}
