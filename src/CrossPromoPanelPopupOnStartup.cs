/*
 * Decides at scene start when to try the promo panel: straight away, once popups are allowed, if
 * the loader already has a bundle, or else after the loader's next localBundleSetEvent. The panel
 * opens only if a popup instance exists and both the "CrossPromoPanel" and "AfterFirstRound" prefs
 * are 1. Any other outcome sets "AfterFirstRound", so the first attempt only arms it and the panel
 * can appear on a later start. CrossPromoBundleLoader.inst must exist before this Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CrossPromoPanelPopupOnStartup : MonoBehaviour
{
    // initial popups on initial load

    void Start()
    {
        CrossPromoBundleLoader loader = CrossPromoBundleLoader.inst;

        // trigger from startup once promo enabled, if already loaded and ready to pop
        if (loader.CanShowPopups() && loader.IsBundleLoaded())
        {
            loader.logging.Log("[CROSSPROMO] CrossPromoPanelPopupOnStart - Popups enabled & Bundle already loaded, showing popup now.");
            StartCoroutine(OpenPanelWhenAllowed());
        }
        // else add o the event
        else
        {
            loader.logging.Log("[CROSSPROMO] CrossPromoPanelPopupOnStart adding to 'localBundleSetEvent' event delegate");

            // Removing before adding avoids a duplicate handler if Start runs on another copy.
            loader.localBundleSetEvent -= OpenPanelWhenPossible;
            loader.localBundleSetEvent += OpenPanelWhenPossible;
        }
    }

    void OpenPanelWhenPossible()
    {
        if (CrossPromoBundleLoader.inst.IsCrossPromoEnabled())
        {
            StartCoroutine(OpenPanelWhenAllowed());
            // Unsubscribes only while cross-promo is enabled; when disabled it stays subscribed
            // and tries again on the next bundle set.
            CrossPromoBundleLoader.inst.localBundleSetEvent -= OpenPanelWhenPossible;
        }
    }

    IEnumerator OpenPanelWhenAllowed()
    {
        // Checked every frame until a bundle is present, cross-promo is enabled and no download
        // runs.
        while (!CrossPromoBundleLoader.inst.CanShowPopups())
        {
            yield return null;
        }

        CrossPromoBundleLoader.inst.logging.Log("[CROSSPROMO] Checking whether to popup panel - CrossPromoPopUp.instance exists = '" + (CrossPromoPopUp.instance != null) + "', crossPromoPanel = '" + PlayerPrefs.GetInt("CrossPromoPanel") + "', panelShownOnce = '...");

        if (CrossPromoPopUp.instance != null && PlayerPrefs.GetInt("CrossPromoPanel") == 1 && PlayerPrefs.GetInt("AfterFirstRound") == 1)
        {
            CrossPromoBundleLoader.inst.logging.Log("[CROSSPROMO] ...Showing panel now!");
            CrossPromoPopUp.instance.ShowPromoPanel();
        }
        else
        {
            CrossPromoBundleLoader.inst.logging.Log("[CROSSPROMO] ...setting panel to show next time.");
            // Also reached when the panel pref is 0 or no popup exists, so "AfterFirstRound" is
            // set on every attempt that does not show the panel.
            PlayerPrefs.SetInt("AfterFirstRound", 1);
            PlayerPrefs.Save();
        }
    }
}
