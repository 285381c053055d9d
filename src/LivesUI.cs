/*
 * Shows the player's lives as a row of heart images, plus a countdown to the next life. Several
 * callers can ask for the panel at the same time. Each one passes an id to Show and Hide, and the
 * panel stays up and subscribed to LivesManager's change event until every id has been released.
 * SetLives marks each heart as filled, empty or blinking, then reorders the hearts in the
 * hierarchy once the fill delay has passed. Pressing the button opens the refill offer, or plays a
 * punch animation when no refill applies.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;

public class LivesUI : MonoBehaviour {

    public static LivesUI lui;
    public Transform buttonTrans;

    [Header("Hearts")]
    public HeartImage[] hearts;
    public Sprite heartRed;
    public Sprite heartBroken;

    [Header("Timer")]
    public GameObject timerPanel;
    public TextMeshProUGUI lifeTimerText;

    DoozyUI.UIElement element;
    /// <summary>
    /// Holds -1 until SetLives first runs. IsBlinkingHeart compares against this value, so the
    /// blinking heart follows the last count passed to SetLives.
    /// </summary>
    int displayedLives = -1;
    /// <summary>
    /// Ids of the callers that currently want the panel shown. It is a set, so a repeated Show with
    /// the same id counts only once.
    /// </summary>
    HashSet<string> currentlyShowing = new HashSet<string>();


    private void Awake()
    {
        lui = this;
        element = GetComponent<DoozyUI.UIElement>();

        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i].Initialize(heartRed, heartBroken);
        }
    }

    void Start()
    {
        SetLives(LivesManager.lm.Lives, false);
    }

    public void Show(string id)
    {
        // Add returns false for an id that is already present, so a repeated Show does nothing and
        // cannot subscribe a second handler.
        if (!currentlyShowing.Add(id)) return;
        // Only the first caller shows the element and subscribes to the event; later ids just join
        // the set.
        if (currentlyShowing.Count == 1)
        {
            UIManager.ShowUiElement(element.elementName, element.elementCategory);
            // Refreshes without animation, because lives may have changed while the panel was
            // hidden and not listening.
            SetLives(LivesManager.lm.Lives, false);
            LivesManager.OnLivesChangedMethods += OnLivesChanged;
        }
    }

    public void Hide(string id)
    {
        currentlyShowing.Remove(id);
        // The panel is torn down as soon as the set is empty, so removing an unknown id while the
        // set is empty hides the element and removes the handler again.
        if (currentlyShowing.Count == 0)
        {
            UIManager.HideUiElement(element.elementName, element.elementCategory);
            LivesManager.OnLivesChangedMethods -= OnLivesChanged;

            for (int i = 0; i < hearts.Length; i++)
            {
                hearts[i].EndBlinkAnim(false);
            }
        }
    }

    void OnLivesChanged(int lives)
    {
        SetLives(lives, true);
    }

    void SetLives(int lives, bool animateTransition = true)
    {
        displayedLives = lives;
        float delay = animateTransition ? 0.5f : 0;

        for (int i = 0; i < hearts.Length; i++)
        {
            bool fill, blink;

            // With no lives, every heart is empty and blinks. Otherwise, hearts below the count
            // are filled and the last filled one blinks. For example, with five hearts and lives =
            // 3, indices 0–2 are filled, index 2 blinks, and 3–4 are empty.
            if (lives == 0)
            {
                fill = false;
                blink = true;
            }
            else
            {
                fill = i < lives;
                blink = IsBlinkingHeart(i);
            }

            hearts[i].SetHeartSettings(fill, delay, blink);

        }

        // The reorder waits for the same delay as the fill animation, so it happens after the
        // hearts change.
        StartCoroutine(SetCorrectHeartOrder(delay));
    }

    IEnumerator SetCorrectHeartOrder(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The loop walks down from the last index and moves each non-blinking heart to the first
        // sibling slot. For example, with five hearts and heart 2 blinking, the order becomes
        // 0,1,3,4,2, which leaves the blinking heart last and drawn on top. With 0 lives no index
        // matches, so the hearts end in plain index order.
        for (int i = hearts.Length - 1; i >= 0; i--)
        {
            if (!IsBlinkingHeart(i))
            {
                hearts[i].transform.SetAsFirstSibling();
            }
        }
    }

    bool IsBlinkingHeart(int index)
    {
        return index == displayedLives - 1;
    }

    public void SetTimerText(int timer)
    {
        lifeTimerText.text = Lordarex.Utils.GetTimerFormatted(timer);
    }

    public void ShowTimerPanel(bool show)
    {
        timerPanel.SetActive(show);
    }

    public void OnPressButton()
    {
        // Completing any running tween first keeps repeated presses from stacking shakes or
        // punches on a half-moved button.
        buttonTrans.DOKill(true);

        if (ShouldShowRefillLives())
        {
            buttonTrans.DOShakeScale(0.5f, 0.2f, 8);
            RefillLivesUI.rlui.Show();

            // Off the map, the refill panel opens but the world UI is left alone.
            if (!BoardManager.bm.IsOnMap)
                return;

            WorldDefaultUI.wdui.Hide();
        }
        else
        {
            float duration = UnityEngine.Random.Range(0.3f, 0.5f);
            // A punch of 100 units to the left or right, with the sign chosen at random.
            Vector3 punch = Vector3.right * 100 * Lordarex.Utils.GetRandomPosOrNeg();
            buttonTrans.DOPunchPosition(punch, duration);
        }
    }

    bool ShouldShowRefillLives()
    {
        // A refill is offered only below max lives, and only when neither the refill panel nor the
        // no-lives panel is already showing.
        if (!LivesManager.lm.IsBelowMaxLives()) return false;
        if (RefillLivesUI.rlui.isShowing) return false;
        if (NoLivesUI.nlui.isShowing) return false;

        return true;
    }
}
