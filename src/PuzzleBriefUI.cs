/*
 * Shows the brief before a puzzle. It displays the level number, or a daily-challenge title with
 * today's date when the puzzle has no level button, plus the game mode's localized text and icon
 * and the stars already earned. LocalizationKey and BriefIcon must be set before Show, which logs
 * and refuses otherwise. Hide clears both, so they have to be set again before each showing.
 */
using DG.Tweening;
using DoozyUI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleBriefUI : Lordarex.UIElement
{
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI briefGamemodeText;
    public Image briefGamemodeIcon;
    public RectTransform button;
    public Image[] starImages;

    public Sprite starHollow;
    public Sprite starYellow;

    public static PuzzleBriefUI pbui;
    string localizationKey;
    Sprite briefIcon;

    private void Awake()
    {
        pbui = this;
    }

    public string LocalizationKey { set { localizationKey = value; } }
    public Sprite BriefIcon { set { briefIcon = value; } }

    public override void Show()
    {
        if (localizationKey == null)
        {
            Debug.LogException(("localizationKey is null").ToException());
            return;
        }

        if (briefIcon == null)
        {
            Debug.LogException(("briefIcon is null").ToException());
            return;
        }

        base.Show();

        int lvlNr = BoardManager.bm.Puzzle.GetLevelNumber();

        if(BoardManager.bm.Puzzle.levelButton != null)
        {
            // Set level text
            levelText.SetText(string.Format("{0} {1}", LocalizationManager.lm.GetLocalizedText("level"), lvlNr));
        }
        else
        {
            // Puzzle is Daily Challenge! => show DC text
            levelText.SetText(string.Format(LocalizationManager.lm.GetLocalizedText("puzzlebrief_daily"), DateTime.Today.ToString("MMM d")));
        }

        // Set gamemode/quest text
        briefGamemodeText.SetTextAndAutoSize(LocalizationManager.lm.GetLocalizedText(localizationKey));
        briefGamemodeIcon.sprite = briefIcon;
        briefGamemodeIcon.SetNativeSize();

        // Level number -1 gets zero stars without a high-score lookup. Otherwise a high score of 2
        // with three star images turns indices 0 and 1 yellow and leaves index 2 hollow.
        int stars = lvlNr == -1 ? 0 : ProgressionManager.pm.GetStarHighScore(lvlNr);
        for (int i = 0; i < starImages.Length; i++)
        {
            starImages[i].sprite = i < stars ? starYellow : starHollow;
        }
    }

    public override void Hide()
    {
        base.Hide();
        localizationKey = null;
        briefIcon = null;

        // The negative punch briefly shrinks the button by 0.1 on x and y over one second.
        button.DOPunchScale(new Vector3(-0.1f, -0.1f), 1, 5, 1);
    }
}
