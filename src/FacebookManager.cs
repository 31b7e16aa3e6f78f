/*
 * Initializes the Facebook SDK once, then reports app activation immediately or from the init
 * callback.
 */
using UnityEngine;
using Facebook.Unity;


public class FacebookManager : MonoBehaviour
{
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(FacebookInit);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void FacebookInit()
    {
        FB.ActivateApp();
    }
}
