/*
 * Runs the level complete screen. Show reads the score and stars, marks stars earned before, picks
 * the continue label and starts LevelCompletedAnim. The animation counts the score up while it
 * pops each earned star. When the coin bag is unlocked, stars beyond the previous high score feed
 * the bag through CoinsUI, and CoinsUI.IsFillingBag blocks the bag button until the final fill
 * finishes. The continue and close buttons appear only at the end, and the button pressed is
 * stored in SelectedCloseAction before the screen hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;
using Lordarex;
using DG.Tweening;

public class LevelCompleteUI : Lordarex.UIElement
{
    /// <summary>
    /// none is the value until a button is pressed. It is not reset by Show.
    /// </summary>
    public enum CloseAction
    {
        none, Continue, X
    }

    public static LevelCompleteUI lcui;

    [Header("In hierarcy")]
    public Image[] starImages;
    public TMP_Text scoreText;
    public Lordarex.UIButton continueButton;
    public Lordarex.UIButton closeButton;
    public TMP_Text continueButtonText;
    public ParticleSystem starParticle;
    public LevelCompleteConfetti confetti;

    [Header("In project folder")]
    public Sprite starYellow;
    public Sprite starHollow;

    int score;
    int stars;

    int displayedScore;
    string scoreLocalized;

    void Awake()
    {
        lcui = this;
    }

    bool completedLevelFirstTime = false;
    public void SetCompletedLevelFirstTime(bool value) { completedLevelFirstTime = value; }

    CloseAction selectedCloseAction;
    public CloseAction SelectedCloseAction { get { return selectedCloseAction; } }

    public override void Show()
    {
        base.Show();

		confetti.Play();

        score = ScoreManager.sm.GetScore();
        stars = StarMeter.sm.Stars;
        scoreLocalized = LocalizationManager.lm.GetLocalizedText("score");

        if (score == 0)
        {
            Debug.Log("No score, settings to random for debug");
            score = 23940;
            stars = 2;
        }

        continueButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);

        for (int i = 0; i < starImages.Length; i++)
        {
            // Stars earned on earlier plays start yellow. The rest start hollow and are popped by
            // the animation.
            if (i < BoardManager.bm.Puzzle.PreviousStarHighScore)
            {
                starImages[i].sprite = starYellow;
            }
            else
            {
                starImages[i].sprite = starHollow;
            }
        }

        displayedScore = 0;

        // The next-level label shows only when the puzzle unlocks a new level and it was completed
        // for the first time.
        string continueText = ConfirmButtonShouldStartNextLevel() ? "game_winlevel_firsttime_confirm" : "game_winlevel_oldlevel_confirm";
        continueButtonText.SetTextAndAutoSize(LocalizationManager.lm.GetLocalizedText(continueText));

        StartCoroutine(LevelCompletedAnim());
    }

    bool ConfirmButtonShouldStartNextLevel()
    {
        if (BoardManager.bm.Puzzle.UnlocksNewLevel())
        {
            return completedLevelFirstTime;
        }
        return false;
    }

    IEnumerator LevelCompletedAnim()
    {
		CoinsUI.cui.IsFillingBag = true;

        // The count-up length grows with the number of stars so that it spans the star pops. For
        // example, 3 stars give 0.5 + 1.8 = 2.3 s, which matches the 0.5 s wait plus 0.6 s per
        // star.
        float scoreDisplayCountUpTime = 0.5f + 0.6f * stars;
        float timeWhenScoreDisplayDone = Time.time + scoreDisplayCountUpTime;
        DOTween.To(() => displayedScore, x => displayedScore = x, score, scoreDisplayCountUpTime)
            .SetEase(Ease.OutQuint).OnUpdate(UpdateScoreText);

        yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < stars; i++)
		{
			PopStar(i);
			PlayStarSound(i);

            // Only stars above the previous high score become coins. Older stars just play the
            // star particle.
            if (PlayerDataManager.pdm.playerData.IsCoinBagUnlocked() && i >= BoardManager.bm.Puzzle.PreviousStarHighScore)
            {
                CoinsUI.cui.ConvertStarToCoins(starImages[i].transform.position);
            }
            else
            {
                starParticle.transform.position = starImages[i].transform.position;
                starParticle.Play();
            }

			yield return new WaitForSeconds(0.6f);
		}

        // Waits out whatever remains of the score count-up.
        while (Time.time < timeWhenScoreDisplayDone)
        {
            yield return null;
        }

		scoreText.transform.DOPunchScale(Vector3.one * 0.2f, 0.6f, 8, 1f);
		// The score punch plays the sound one index past the last star.
		PlayStarSound(stars);

        yield return new WaitForSeconds(0.6f);

        // The bag fill is finished only when new stars were earned, which matches the stars that
        // were converted to coins above.
        if (PlayerDataManager.pdm.playerData.IsCoinBagUnlocked() && stars > BoardManager.bm.Puzzle.PreviousStarHighScore)
        {
            float completeBagFillTime = CoinsUI.cui.CompleteBagFill();
            yield return new WaitForSeconds(completeBagFillTime);
        }
        
        // Unblocks the coin bag button before the buttons appear.
        CoinsUI.cui.IsFillingBag = false;
        ShowButton(continueButton);
        ShowButton(closeButton);
    }

    void UpdateScoreText()
    {
        // The localized word is shown in a smaller size on the line above the number.
        scoreText.SetText(string.Format("<size=-40>{0}:</size>\n{1}", scoreLocalized, displayedScore));
    }

    void PopStar(int index)
    {
        starImages[index].sprite = starYellow;
        starImages[index].GetComponent<RectTransform>().DOPunchScale(Vector3.one * 0.2f, 0.6f, 8, 1f);
    }

    void PlayStarSound(int index)
    {
        SoundEffect soundEffect = GameUI.gu.showStarSounds[index];
        SoundEffectManager.sem.PlaySound(soundEffect);
    }

    void ShowButton(Lordarex.UIButton button)
    {
        button.gameObject.SetActive(true);
        button.transform.localScale = Vector3.zero;
        button.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
    
    public void PressedContinue()
    {
        selectedCloseAction = CloseAction.Continue;
        Hide();
    }

    public void PressedClose()
    {
        selectedCloseAction = CloseAction.X;
        Hide();
    }

    public override void Hide()
    {
		confetti.Stop();

        base.Hide();
    }
}
