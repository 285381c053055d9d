/*
 * Confirms quitting: if a puzzle is still being played, it is lost through the current game mode,
 * and then the panel hides.
 */
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

public class ReallyQuitUI : Lordarex.UIElement {

    public static ReallyQuitUI rqui;

    private void Awake()
    {
        rqui = this;
    }

    public void OnReallyQuit()
    {
        if(BoardManager.bm.Puzzle.isPlaying)
        {
            GameMode.gm.Lose();
        }

        Hide();
    }
}
