// Stand-in for Soomla Traceback (ad-network analytics): records and logs the key it is started
// with. Nothing leaves the device.
using UnityEngine;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static bool IsInitialized { get; private set; }
        public static string AppKey { get; private set; }
        public static string UserId { get; private set; }

        public static void InitializeWithAutoUserId(string appKey) { Initialize(appKey, null); }

        public static void Initialize(string appKey, string userId)
        {
            IsInitialized = true;
            AppKey = appKey;
            UserId = userId;
            Debug.Log("Soomla Traceback: initialized (" + appKey + (userId == null ? ", auto user id" : ", user " + userId) + ")");
        }
    }
}
