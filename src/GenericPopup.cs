/*
 * Base class for popups driven by a PopupData record. ShowPopup marks the popup as showing, keeps
 * the data, and disables game input under a key made from the popup id. Each press handler invokes
 * its stored callback, then ClearAndHide re-enables that same key, clears the callbacks, hides
 * coins if requested, and hides the element named by GetElementName. SetTextMesh fills a text
 * field with the localized text keyed by popup id plus an element suffix.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lordarex;
using DoozyUI;

public class GenericPopup : MonoBehaviour
{
    public class PopupData
    {
        public string id;
        /// <summary>
        /// The argument arrays default to empty, so SetTextMesh uses the plain localized text when
        /// none are given.
        /// </summary>
        public object[] headerArgs = new object[0];
        public object[] bodyArgs = new object[0];
        public object[] confirmArgs = new object[0];
        public object[] declineArgs = new object[0];
        public bool showCoins = false;
        public Action pressConfirm;
        public Action pressDecline;
        public Action pressClose;
    }

    public GameObject confirmBigGO;
    [HideInInspector]
    public bool isShowing = false;
    protected Action pressConfirm;
    protected Action pressDecline;
    protected Action pressClose;
    protected PopupData popupData;

    protected virtual string GetElementName()
    {
        return string.Empty;
    }

    #region Show methods
    public virtual void ShowPopup(PopupData popupData)
    {
        isShowing = true;
        this.popupData = popupData;
        // ClearAndHide re-enables this same key. For that reason popupData, and with it the id, is
        // cleared only after EnableInput has run.
        PlayerController.DisableInput(popupData.id + "disableInput");
    }

    protected IEnumerator ShowPopupAfterDelay(PopupData popupData)
    {
        // Waits a fixed half second before showing. It must be started as a coroutine.
        yield return new WaitForSeconds(0.5f);
        ShowPopup(popupData);
    }

    protected static void SetTextMesh(string id, string element, object[] args, TMP_Text elemtRef)
    {
        // When id plus element has no localization, the lookup falls back to game_popup plus the
        // same element suffix.
        if (!LocalizationManager.lm.HasLocalization(id + element))
        {
            // Default to the generic popup if we are missing localziation.
            id = "game_popup";
        }

        if(args != null && args.Length > 0)
        {
            // Only a non-empty argument array makes the text go through string.Format.
            elemtRef.text = string.Format(LocalizationManager.lm.GetLocalizedText(id + element), args);
        }
        else
        {
            elemtRef.text = LocalizationManager.lm.GetLocalizedText(id + element);
        }
    }
    #endregion

    #region Listeners
    public void OnPressedConfirm()
    {
        pressConfirm?.Invoke();
        ClearAndHide();
    }

    public void OnPressedDecline()
    {
        pressDecline?.Invoke();
        ClearAndHide();
    }

    public void OnPressedClose()
    {
        pressClose(); // Always supply a general on close method. This correlates to one of the handlers above and wont fire if not supplied.
        ClearAndHide();
    }
    #endregion

    protected virtual void ClearAndHide()
    {
        isShowing = false;
        PlayerController.EnableInput(popupData.id + "disableInput");
        pressConfirm = null;
        pressDecline = null;
        pressClose = null;
        if (popupData.showCoins)
        {
            CoinsUI.cui.Hide(GetElementName());
        }
        // popupData is cleared only after its id and showCoins were read above.
        popupData = null;
        DoozyUI.UIManager.HideUiElement(GetElementName(), "Global");
    }
}
