using UnityEngine;

/*
 * Holds one panel object per PanelID (panels is indexed by the enum's value) and switches the
 * screens on and off. popupController is the popup window that queues the game's popups.
 */
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance = null;

    [Header("Panels (one per PanelID, in PanelID order)")]
    public GameObject[] panels;

    [Header("Popups")]
    public PopupWindowUI popupController;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void SwitchToScreen(PanelID _from, PanelID _to)
    {
        DisableScreen(_from);
        EnableScreen(_to);
    }

    public void EnableScreen(PanelID _id)
    {
        panels[(int)_id].SetActive(true);
    }

    public void DisableScreen(PanelID _id)
    {
        panels[(int)_id].SetActive(false);
    }

    public bool IsScreenEnabled(PanelID _id)
    {
        return panels[(int)_id].activeSelf;
    }

    /// <summary>
    /// Turns every panel off; the popups panel only when asked, so a popup being shown stays up.
    /// </summary>
    public void DisableAllScreens(bool _includePopups)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == (int)PanelID.Popups && !_includePopups)
                continue;

            panels[i].SetActive(false);
        }
    }
}
