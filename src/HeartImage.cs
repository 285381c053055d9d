using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One heart of LivesUI: red when it holds a life, broken when not. The blinking heart pulses
/// (the last life, or every heart at zero lives).
/// </summary>
[RequireComponent(typeof(Image))]
public class HeartImage : MonoBehaviour
{
    Image image;
    Sprite heartRed;
    Sprite heartBroken;

    bool isFilled;
    Sequence blinkSequence;

    public void Initialize(Sprite red, Sprite broken)
    {
        image = GetComponent<Image>();
        heartRed = red;
        heartBroken = broken;
    }

    /// <summary>
    /// A delay above zero animates the change after that time; zero sets it at once.
    /// </summary>
    public void SetHeartSettings(bool fill, float delay, bool blink)
    {
        StopAllCoroutines();

        if (delay > 0f)
        {
            StartCoroutine(ApplySettingsAfterDelay(fill, delay, blink));
        }
        else
        {
            ApplySettings(fill, blink, false);
        }
    }

    IEnumerator ApplySettingsAfterDelay(bool fill, float delay, bool blink)
    {
        yield return new WaitForSeconds(delay);
        ApplySettings(fill, blink, true);
    }

    void ApplySettings(bool fill, bool blink, bool animate)
    {
        bool changed = fill != isFilled;
        isFilled = fill;
        image.sprite = fill ? heartRed : heartBroken;

        EndBlinkAnim(false);

        if (animate && changed)
        {
            transform.DOPunchScale(Vector3.one * 0.3f, 0.4f, 8);
        }

        if (blink)
        {
            StartBlinkAnim();
        }
    }

    void StartBlinkAnim()
    {
        blinkSequence = DOTween.Sequence();
        blinkSequence.Append(transform.DOScale(Vector3.one * 1.15f, 0.5f).SetEase(Ease.InOutSine))
            .Append(transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// With animate the heart eases back to its size; otherwise it snaps back at once.
    /// </summary>
    public void EndBlinkAnim(bool animate)
    {
        bool wasBlinking = blinkSequence != null;
        // The sequence is killed by reference, as transform.DOKill does not reach a sequence.
        if (wasBlinking)
        {
            blinkSequence.Kill();
            blinkSequence = null;
        }
        transform.DOKill();

        if (animate && wasBlinking)
        {
            transform.DOScale(Vector3.one, 0.2f);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }
}
