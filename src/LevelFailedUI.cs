/*
 * Records whether the level-failed panel was closed with Retry or Quit and then hides the panel.
 * The choice stays in SelectedCloseAction for other code to read after the panel has closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelFailedUI : Lordarex.UIElement {

    public enum CloseAction { none, Retry, Quit }

    public static LevelFailedUI lfui;

    CloseAction selectedCloseAction;
    public CloseAction SelectedCloseAction { get { return selectedCloseAction; } }

    private void Awake()
    {
        lfui = this;
    }

    public void OnPressedRetry()
    {
        selectedCloseAction = CloseAction.Retry;
        Hide();
    }

    public void OnPressedQuit()
    {
        selectedCloseAction = CloseAction.Quit;
        Hide();
    }
}
