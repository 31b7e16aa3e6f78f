using System.Collections.Generic;
using UnityEngine;

/*
 * Shows one popup at a time on the popups panel; a popup asked for while another is up waits in
 * PopupQueue and shows when the current one is hidden. Confirm and cancel run the popup's
 * actions, then hide it.
 */
public class PopupWindowUI : MonoBehaviour
{
    public static PopupWindowUI instance = null;

    [SerializeField] private PopupWindowContainer container;

    public Queue<PopupMessageBase.PopupInfo> PopupQueue = new Queue<PopupMessageBase.PopupInfo>();

    private PopupMessageBase.PopupInfo currentPopup;

    void Awake()
    {
        instance = this;
    }

    public void PopupOrQueue(PopupMessageBase.PopupInfo _info)
    {
        if (currentPopup != null)
        {
            PopupQueue.Enqueue(_info);
            return;
        }

        Show(_info);
    }

    void Show(PopupMessageBase.PopupInfo _info)
    {
        currentPopup = _info;
        PanelManager.Instance.EnableScreen(PanelID.Popups);
        container.Show(_info);
    }

    public void Hide()
    {
        currentPopup = null;

        if (PopupQueue.Count > 0)
        {
            Show(PopupQueue.Dequeue());
            return;
        }

        container.HideAll();
        PanelManager.Instance.DisableScreen(PanelID.Popups);
    }

    // The action runs while its popup is still up, so a popup it asks for waits in the queue
    // and shows once this one is hidden.
    public void PopupConfirmed()
    {
        var popup = currentPopup;

        if (popup != null && popup.onConfirm != null)
            popup.onConfirm();

        Hide();
    }

    public void PopupCancelled()
    {
        var popup = currentPopup;

        if (popup != null && popup.onCancel != null)
            popup.onCancel();

        Hide();
    }
}
