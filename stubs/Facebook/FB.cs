// Stand-in for the Facebook SDK's entry point (Facebook.Unity.FB): Init succeeds at once and
// calls back; ActivateApp (the app-open event) is recorded. Both are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static string AppId { get; private set; }
        /// <summary>Every call, in order: "Init", "ActivateApp".</summary>
        public static readonly List<string> Calls = new List<string>();

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Init(null, onInitComplete, onHideUnity, authResponse);
        }

        public static void Init(string appId, InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Calls.Add("Init");
            if (IsInitialized)
            {
                Debug.LogWarning("Facebook: FB.Init called more than once");
            }
            else
            {
                IsInitialized = true;
                AppId = appId;
                Debug.Log("Facebook: initialized");
            }
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            // As the SDK: no Facebook object before Init.
            if (!IsInitialized) throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            Calls.Add("ActivateApp");
            Debug.Log("Facebook: ActivateApp");
        }
    }
}
