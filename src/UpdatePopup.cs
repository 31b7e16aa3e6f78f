/*
 * StoreSnap flags in save data that a store snap is required; ShowPopUp queues the update popup
 * once, when remote setting "Halloween" is on and not yet seen.
 */
using UnityEngine;
using CodeControl;

public class UpdatePopup : MonoBehaviour
{
    public void StoreSnap()
    {
        SaveData.SetStoreSnapRequired(true);
    }

    public void ShowPopUp()
    {
        if (RemoteSettingsHandler.GetBool("Halloween", false) && !SaveData.GetUpdateSeen())
        {
            PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Update);
            PopupWindowUI.instance.PopupOrQueue(info);
            SaveData.SetUpdateSeen();
        }
    }

}
