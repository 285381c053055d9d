/*
 * Shows a celebration popup for getting the coin bag. After 0.12 s it rattles with confetti,
 * sounds and a shake, and after 1.5 s it reveals the confirm button, which hides the popup when
 * pressed.
 */
using UnityEngine;
using Lordarex;
using DG.Tweening;

public class GotCoinbagUI : UIElement
{
    public static GotCoinbagUI gcb;

    public Transform coinbagTrans;
    public GameObject confirmButton;
    public ParticleSystem confetti;
    public SoundQue confettiSQ;
    public SoundQue rattleSQ;

    void Awake()
    {
        gcb = this;
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();
        // The button starts inactive at zero scale so that ShowConfirmButton can grow it in.
        confirmButton.SetActive(false);
        confirmButton.transform.localScale = Vector3.zero;
        StartCoroutine(Utils.ExecuteAfterDelay(1.5f, ShowConfirmButton));
        StartCoroutine(Utils.ExecuteAfterDelay(0.12f, Rattle));
    }

    void ShowConfirmButton()
    {
        confirmButton.SetActive(true);
        confirmButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
    }

    public void Rattle()
    {
        confetti.Play();
        SoundEffectManager.sem.PlaySound(confettiSQ);
        SoundEffectManager.sem.PlaySound(rattleSQ);
        coinbagTrans.DOShakeScale(0.6f, 0.2f, 10, 90, true);
    }

    public void PressConfirm()
    {
        Hide();
    }
}
