/*
 * Fills in and shows the global popup from a PopupData. The header, body and button texts are
 * looked up by the popup's id plus a suffix, and the confirm, decline and close callbacks are
 * taken from the data. Input is disabled under a key built from the id while the popup is up. A
 * request that arrives while a popup is already showing goes to ShowPopupAfterDelay instead of
 * replacing the current one.
 */
using UnityEngine;
using DoozyUI;
using TMPro;
using UnityEngine.UI;

public class PopupUI : GenericPopup
{
    public static PopupUI pui;

    public TMP_Text header;
    public TMP_Text body;
    public TMP_Text confirmBig;
    public TMP_Text confirmSmall;
    public TMP_Text decline;

    public GameObject headerGO;
    public GameObject confirmSmallGO;
    public GameObject declineGO;
    public GameObject closeButton;

    private void Awake()
    {
        pui = this;
    }

    protected override string GetElementName()
    {
        return "Popup";
    }

    public override void ShowPopup(PopupData popupData)
    {
        if (isShowing)
        {
            StartCoroutine(ShowPopupAfterDelay(popupData));
            return;
        }

        this.popupData = popupData;
        
        // The key is the popup id plus a fixed suffix, so each popup disables input under its own
        // key.
        PlayerController.DisableInput(popupData.id + "disableInput");

        isShowing = true;

        if (popupData.showCoins)
        {
            CoinsUI.cui.Show(GetElementName());
        }

        // Setup texts
        if (LocalizationManager.lm.HasLocalization(popupData.id + "_header"))
        {
            GenericPopup.SetTextMesh(popupData.id, "_header", popupData.headerArgs, header);
            headerGO.SetActive(true);
        }
        else
        {
            headerGO.SetActive(false);
        }

        GenericPopup.SetTextMesh(popupData.id, "_body", popupData.bodyArgs, body);

        // A decline text switches to the two-button layout, showing decline and the small confirm
        // while hiding the big confirm. Without a decline text, only the big confirm shows.
        if (LocalizationManager.lm.HasLocalization(popupData.id + "_decline"))
        {
            GenericPopup.SetTextMesh(popupData.id, "_decline", popupData.declineArgs, decline);
            declineGO.SetActive(true);

            GenericPopup.SetTextMesh(popupData.id, "_confirm", popupData.confirmArgs, confirmSmall);
            confirmSmallGO.SetActive(true);

            confirmBigGO.SetActive(false);
 
        }
        else
        {
            declineGO.SetActive(false);

            GenericPopup.SetTextMesh(popupData.id, "_confirm", popupData.confirmArgs, confirmBig);
            confirmBigGO.SetActive(true);

            confirmSmallGO.SetActive(false);
        }

        // Callbacks are assigned only when the data provides them; a null leaves the field with
        // whatever it already held.
        if (popupData.pressConfirm != null)
        {
            pressConfirm = popupData.pressConfirm;
        }

        if (popupData.pressDecline != null)
        {
            pressDecline = popupData.pressDecline;
        }

        // The close button appears only when a close callback is given.
        if (popupData.pressClose != null)
        {
            closeButton.SetActive(true);
            pressClose = popupData.pressClose;
        }
        else
        {
            closeButton.SetActive(false);
        }

        // The element is shown only after every text and button state has been set.
        UIManager.ShowUiElement(GetElementName(), "Global");
    }

    protected override void ClearAndHide()
    {
        isShowing = false;
        base.ClearAndHide();
    }
}
