using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * A popup window's message: the title, body and button texts of the LocIDs in its PopupInfo,
 * with the info's strings put into the "{0}" places of the text. PopupInfo is what the game
 * hands the popup window: which window, which texts and what confirm and cancel do.
 */
public class PopupMessageBase : MonoBehaviour
{
    public class PopupInfo
    {
        public LocIDs title;
        public string[] titleOptions;
        public LocIDs body;
        public LocIDs button;
        public PopupWindowContainer.PopupIDs popupID;
        public string[] bodyOptions;
        public Action onConfirm;
        public Action onCancel;

        public PopupInfo(LocIDs _title, string[] _titleOptions, LocIDs _body, LocIDs _button,
            PopupWindowContainer.PopupIDs _popupID = PopupWindowContainer.PopupIDs.Default,
            string[] _bodyOptions = null, Action _onConfirm = null, Action _onCancel = null)
        {
            title = _title;
            titleOptions = _titleOptions;
            body = _body;
            button = _button;
            popupID = _popupID;
            bodyOptions = _bodyOptions;
            onConfirm = _onConfirm;
            onCancel = _onCancel;
        }
    }

    [Header("Texts")]
    [SerializeField] private Text titleText;
    [SerializeField] private Text bodyText;
    [SerializeField] private Text buttonText;

    public void Init(PopupInfo _info)
    {
        SetText(titleText, _info.title, _info.titleOptions);
        SetText(bodyText, _info.body, _info.bodyOptions);
        SetText(buttonText, _info.button, null);
    }

    // LocIDs.None keeps the text the window already shows.
    void SetText(Text _label, LocIDs _locID, string[] _options)
    {
        if (_label == null || _locID == LocIDs.None)
            return;

        string text = LocManager.instance.Get(_locID);
        _label.text = _options == null ? text : string.Format(text, _options);
    }
}
