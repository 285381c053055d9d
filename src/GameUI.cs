/*
 * Runs the in-game HUD: score and objective counters that tween toward new values, a star meter
 * slider, star slots, celebration particles and sounds, and a top bar that slides away while any
 * hider is registered. Star awards are queued. ShowGetStarWhenReady waits while a star is flying,
 * then ShowGetStar takes a flying star from the pool, animates it to its slot and fills that slot.
 * Top hiders are kept in a set, so the bar moves up on the first hider and returns after the last
 * one is removed. Show clears the set and resets the bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lordarex;
using TMPro;
using DoozyUI;
using DG.Tweening;

public class GameUI : Lordarex.UIElement
{
    /// <summary>
    /// These bounds are the slider range used for partial progress. Zero progress snaps to
    /// minSliderValue, and full progress tweens to 1.
    /// </summary>
    const float minSliderValue = 0.1f;
    const float maxSliderValue = 0.93f;

    public static GameUI gu;

    [Header("Project references")]
    public Sprite starSmallYellow;
    public Sprite starSmallHollow;
    public Sprite starBigYellow;
    public Sprite starBigHollow;
    public GameObject flyingStarPrefab;

    [Header("Sounds")]
    public SoundEffect[] showStarSounds;
    public SoundEffect[] starReachHUDSounds;
    public SoundEffect plingEchoSE;
    public SoundEffect plingChordSE;
    public SoundQue confettiExplosion;

    [Header("Scene references")]
    public TMP_Text scoreText;
    public Slider starMeter;
    public Image[] starImages;
    public Image objectiveIcon;
    public ParticleSystem youWinParticle;
    public ParticleSystem almostThereParticle;
    public ParticleSystem kudosTextParticle;
    public ParticleSystem buyMovesParticle;
    public TMP_Text objectiveText;
    public Lordarex.UIButton settingsButton;

    public RectTransform topHolder;
    
    int scoreOnDisplay = 0;
    Tween scoreTextAnim;

    int objectiveNumberOnDisplay = 0;
    Tween objectiveNumberAnim;

    int starsInQueue = 0;
    bool isShowingStar = false;
    /// <summary>
    /// True while a star is flying or waiting its turn, so callers can wait for every star
    /// animation to finish.
    /// </summary>
    public bool IsShowingStarOrStarsInQueue { get { if (starsInQueue > 0) return true; return isShowingStar; } }

    /// <summary>
    /// Objects that currently want the top bar hidden. It is a set, so the same hider counts only
    /// once.
    /// </summary>
    readonly HashSet<MonoBehaviour> topHiders = new HashSet<MonoBehaviour>();

    void Awake()
    {
        gu = this;
    }

    public void Init(Sprite icon)
    {
        objectiveIcon.sprite = icon;
        objectiveIcon.SetNativeSize();
    }

    public override void Show()
    {
        base.Show();

        settingsButton.gameObject.SetActive(true);

        ResetTopHiders();
    }
    
    public override void Hide()
    {
        base.Hide();

        // Clearing the flag releases any star coroutines that are waiting in the queue.
        isShowingStar = false;
    }

    public void SetObjectiveText(int number, bool animate = true)
    {
        // Killing the running count tween keeps it from overwriting the new value.
        objectiveNumberAnim.Kill();

        if (animate)
        {
            objectiveText.transform.DOKill(true);
            objectiveText.transform.DOPunchScale(Vector3.one * 0.2f, 0.8f, 10);

            // Speed based, so the count moves 50 units per second. A change of 200 takes four
            // seconds.
            objectiveNumberAnim = DOTween.To(() => objectiveNumberOnDisplay, x => objectiveNumberOnDisplay = x, number, 50f)
                .SetEase(Ease.Linear).SetSpeedBased()
                .OnUpdate(SetObjectiveScoreText);
        }
        else
        {
            objectiveNumberOnDisplay = number;
            SetObjectiveScoreText();
        }
    }

    void SetObjectiveScoreText()
    {
        objectiveText.SetText(objectiveNumberOnDisplay.ToString("N0"));
    }
    
    public void SetStarMeter(float percentage)
    {
        // Killing without completing stops the meter where it is, so the new tween starts from the
        // current position.
        starMeter.DOKill(false);

        if (percentage <= 0f)
        {
            starMeter.value = minSliderValue;
            return;
        }

        if (percentage < 1f)
        {
            // Partial progress is mapped by Remap01 using the slider bounds before the tween runs.
            float val = ExtensionMethods.Remap01(percentage, minSliderValue, maxSliderValue);
            starMeter.DOValue(val, 0.8f, false).SetEase(Ease.OutElastic, 1f, 0f);
        }
        else
        {
            starMeter.DOValue(1f, 0.8f, false).SetEase(Ease.OutElastic, 1f, 0f);
        }
    }

    // Score

    public void SetScore(int score, bool animate = true)
    {
        scoreText.transform.DOKill(true);
        // The old count is killed without completing, so a new animation starts from the score
        // currently displayed.
        if (scoreTextAnim != null) scoreTextAnim.Kill();

        if (animate)
        {
            scoreText.transform.DOPunchScale(Vector3.one * 0.2f, 0.8f, 10);
            // The displayed score counts toward the target over one second, easing out.
            scoreTextAnim = DOTween.To(() => scoreOnDisplay, x => scoreOnDisplay = x, score, 1f).SetEase(Ease.OutQuint).OnUpdate(SetScoreText);
        }
        else
        {
            scoreOnDisplay = score;
            SetScoreText();
        }
    }

    void SetScoreText()
    {
        scoreText.SetText(scoreOnDisplay.ToString("N0"));
    }

    // Stars

	public void ResetStars()
	{
		for (int i = 0; i < starImages.Length; i++)
		{
			// Slot index 2 uses the big star sprites. ShowGetStar treats star number 3, which is
			// the same slot, the same way.
			if (i != 2)
			{
				starImages[i].sprite = starSmallHollow;
			}
			else
			{
				starImages[i].sprite = starBigHollow;
			}
		}
    }

    public IEnumerator ShowGetStarWhenReady(int starNumber)
    {
        // The star counts as queued while it waits, which keeps IsShowingStarOrStarsInQueue true
        // until its animation starts.
        starsInQueue++;
        while (isShowingStar) yield return null;
        starsInQueue--;

        // ShowGetStar sets isShowingStar before its first yield, so another queued star that
        // resumes in the same frame keeps waiting.
        StartCoroutine(ShowGetStar(starNumber));
    }

	IEnumerator ShowGetStar(int starNumber)
    {
        isShowingStar = true;

		FlyingStar flyingStar = PoolManager.pm.RequestFromPool<FlyingStar>(Vector3.zero, false);
		RectTransform flyingStarRect = flyingStar.GetComponent<RectTransform>();
		flyingStarRect.SetParent(transform);

		// Star numbers start at 1, so star 1 uses slot and sound index 0.
		int starIndex = starNumber - 1;
		Vector3 endPos = starImages[starIndex].rectTransform.position;
        yield return StartCoroutine(flyingStar.ShowGetStar(endPos, showStarSounds[starIndex]));

        SoundEffectManager.sem.PlaySound(starReachHUDSounds[starIndex]);

        starImages[starIndex].sprite = (starNumber != 3) ? starSmallYellow : starBigYellow;
        starImages[starIndex].rectTransform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 8);

        // Releases the next queued star.
        isShowingStar = false;
	}

	public void ShowYouWin()
	{
		youWinParticle.Play();

		SoundEffectManager.sem.PlaySound(confettiExplosion);
	}

    public void ShowAlmostThere()
    {
        almostThereParticle.Play();
    }

	public void PlayKudosTextParticle()
	{
		kudosTextParticle.Play();
	}

	public void PlayBuyMovesParticle()
	{
        SoundEffectManager sem = SoundEffectManager.sem;
        float particleDuration = buyMovesParticle.main.duration;

        buyMovesParticle.Play();
        sem.PlaySound(confettiExplosion);
        // The echo pling plays 0.45 s in, and the chord plays once the particle's main duration
        // has passed.
        StartCoroutine(Utils.ExecuteAfterDelay(0.45f, () => sem.PlaySound(plingEchoSE)));
        StartCoroutine(Utils.ExecuteAfterDelay(particleDuration, () => sem.PlaySound(plingChordSE)));
    }

    public void HideSettingsButton()
    {
        settingsButton.gameObject.SetActive(false);
    }

    public bool IsHidingTop(MonoBehaviour value)
    {
        return topHiders.Contains(value);
    }

    public void AddTopHider(MonoBehaviour hider)
    {
        topHiders.Add(hider);

        // Only the first hider slides the bar up, by 200 units over 0.2 s.
        if (topHiders.Count == 1)
        {
            topHolder.DOKill();
            topHolder.DOAnchorPosY(200, 0.2f, false);
        }
    }

    public void RemoveTopHider(MonoBehaviour hider)
    {
        topHiders.Remove(hider);
        if (topHiders.Count == 0)
        {
            // The bar returns after a one-second delay. A hider added within that second kills
            // this tween through DOKill.
            topHolder.DOAnchorPosY(0, 0.3f, false).SetDelay(1).SetEase(Ease.OutBack);
        }
    }

    void ResetTopHiders()
    {
        topHiders.Clear();
        // Only y is reset, and x keeps its current value.
        Vector2 top = new Vector2(topHolder.anchoredPosition.x, 0);
        topHolder.anchoredPosition = top;
    }
}
