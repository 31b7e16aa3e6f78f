using UnityEngine;

/*
 * Holds the popup windows, one per PopupIDs (windows is indexed by the enum's value), and shows
 * the one a PopupInfo names with its texts.
 */
public class PopupWindowContainer : MonoBehaviour
{
    public enum PopupIDs
    {
        Default,
        YesNo,
        Loading,
        RateUs,
        Subscription,
        FPP,
        Update,
        FreeCharacter,
        Jackpot
    }

    [Header("Windows (one per PopupIDs, in PopupIDs order)")]
    [SerializeField] private GameObject[] windows;

    // A window that is already up stays up (it is not enabled again) when the next popup uses it too.
    public void Show(PopupMessageBase.PopupInfo _info)
    {
        GameObject window = windows[(int)_info.popupID];
        for (int i = 0; i < windows.Length; i++)
        {
            if (windows[i] != window)
                windows[i].SetActive(false);
        }
        window.SetActive(true);

        PopupMessageBase message = window.GetComponent<PopupMessageBase>();
        if (message != null)
            message.Init(_info);
    }

    public void HideAll()
    {
        for (int i = 0; i < windows.Length; i++)
            windows[i].SetActive(false);
    }
}
