// Stand-in for Nice Vibrations (haptics): no motor here; every haptic asked for is recorded and
// logged.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        /// <summary>iOSInitializeHaptics was called (and not released since).</summary>
        public static bool iOSHapticsInitialized { get; private set; }
        /// <summary>Every haptic played, in order.</summary>
        public static readonly List<HapticTypes> Played = new List<HapticTypes>();

        public static void iOSInitializeHaptics() { iOSHapticsInitialized = true; }

        public static void Haptic(HapticTypes type)
        {
            Played.Add(type);
            Debug.Log("Haptic: " + type);
        }

        public static void Vibrate()
        {
            Debug.Log("Haptic: vibrate");
        }
    }
}
