/*
 * Small tutorial hint for a popup id that has a visual prefab; PopupData must be set before Show.
 * It closes itself after eight seconds, when the level is removed or the board is left, or on
 * click, which opens the full tutorial popup.
 */
using System.Collections;
using Lordarex;
using UnityEngine;
using UnityEngine.Rendering;

public class TinyTutorialUI : UIElement
{
	public static TinyTutorialUI tt;
    public Transform animationHolder;

    GameObject currentVisualGO;
    GenericPopup.PopupData popupData;
    const float showTime = 8;

    void Awake()
    {
    	tt = this;
    }

    public GenericPopup.PopupData PopupData { set { popupData = value; } }

    public bool CanShowPopup(GenericPopup.PopupData popupData)
    {
        return TutorialVisualsDict.tvd.ContainsKey(popupData.id);
    }

    public override void Show()
    {
        if(!CanShowPopup(popupData))
            return;
        
        base.Show();
        
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevelOrLeaveBoard;
        BoardManager.bm.Puzzle.OnLeaveBoardMethods += OnRemoveLevelOrLeaveBoard;
        
        currentVisualGO = Instantiate(TutorialVisualsDict.tvd.GetPrefab(popupData.id), animationHolder);
        // The sorting group puts the visual ten orders above this canvas so it draws over the UI.
        currentVisualGO.AddComponent<SortingGroup>().sortingOrder = GetComponent<Canvas>().sortingOrder + 10;

        StartCoroutine(HideAfterDuration());
    }

    IEnumerator HideAfterDuration()
    {
        yield return new WaitForSeconds(showTime);
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        Destroy(currentVisualGO);
        popupData = null;
        
        // These removals undo the subscriptions made in Show.
        BoardManager.bm.Puzzle.RemoveLevelMethods -= OnRemoveLevelOrLeaveBoard;
        BoardManager.bm.Puzzle.OnLeaveBoardMethods -= OnRemoveLevelOrLeaveBoard;
    }

    public void OnClick()
    {
	    TutorialPopupUI.tp.ShowedFromTinyTutorial = true;
	    // ShowPopup runs before Hide because Hide sets popupData to null.
	    TutorialPopupUI.tp.ShowPopup(popupData);
	    Hide();
    }
    
    void OnRemoveLevelOrLeaveBoard()
    {
    	Hide();
    }
}
