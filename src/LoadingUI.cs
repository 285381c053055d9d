/*
 * Shows the global loading screen and keeps spinning and pulsing its icon and the icon's shadow
 * until LoadingDone is called. The loop then finishes its current cycle and hides the screen.
 */
using DG.Tweening;
using DoozyUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour {

    public static LoadingUI lui;

    public Image iconImageSlot;
    public Image iconImageSlotShadow;

    /// <summary>
    /// Cleared by LoadingDone but checked only at the top of each cycle, so the screen can stay up
    /// for up to one more cycle, about 0.6 + 0.6 = 1.2 seconds.
    /// </summary>
    bool looping;

    const float tweenDuration = 0.6f;
    const float waitDuration = 0.6f;
    const int vibrato = 8;

    private void Awake()
    {
        lui = this;
    }
    

    public void ShowLoadingScreen()
    {
        looping = true;
        UIManager.ShowUiElement("LoadingScreen", "Global");

        StartCoroutine(LoadingLoop());
    }

    IEnumerator LoadingLoop()
    {

        while (looping)
        {
            // LocalAxisAdd adds a half turn to the current rotation each cycle, so the icon keeps
            // turning instead of snapping back to a fixed angle.
            iconImageSlotShadow.rectTransform.DOLocalRotate(new Vector3(0, 0, -180), tweenDuration, RotateMode.LocalAxisAdd).SetEase(Ease.InOutBack);
            iconImageSlot.rectTransform.DOLocalRotate(new Vector3(0, 0, -180), tweenDuration, RotateMode.LocalAxisAdd).SetEase(Ease.InOutBack);

            iconImageSlotShadow.rectTransform.DOPunchScale(Vector3.one * 0.2f, tweenDuration, vibrato).WaitForCompletion();
            // The loop waits only on the icon's punch; the shadow's punch runs for the same
            // duration beside it.
            yield return iconImageSlot.rectTransform.DOPunchScale(Vector3.one * 0.2f, tweenDuration, vibrato).WaitForCompletion();

            yield return new WaitForSeconds(waitDuration);
        }

        UIManager.HideUiElement("LoadingScreen", "Global");
    }

    public void LoadingDone()
    {
        looping = false;
    }
}
