/*
 * Tutorial popup that shows body text for a popup id. When a visual prefab exists for the id, it
 * also spawns the visual and uses the small text field. The confirm button scales in after a
 * delay. Closing passes the same data to the tiny tutorial, so the hint can stay on screen.
 */
using System.Collections;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class TutorialPopupUI : GenericPopup
{
    public static TutorialPopupUI tp;
    public TMP_Text smallText;
    public TMP_Text bigText;
    public RectTransform animationHolder;
	
    public TutorialVisualsDict visualsDict;

    GameObject currentVisual;
    bool showedFromTinyTutorial;

    void Awake()
    {
        tp = this;
    }

    public bool ShowedFromTinyTutorial { set { showedFromTinyTutorial = value; } }

    protected override string GetElementName()
    {
        return "TutorialPopup";
    }

    public override void ShowPopup(GenericPopup.PopupData popupData)
    {
        // A tiny tutorial that is showing is closed before this popup opens.
        if (TinyTutorialUI.tt.isShowing)
            TinyTutorialUI.tt.Hide();

        base.ShowPopup(popupData);
        UIManager.ShowUiElement(GetElementName(), "Global");
        pressConfirm = popupData.pressConfirm;

        TMP_Text thisTextGo, otherTextGo;
        if (visualsDict.ContainsKey(popupData.id))
        {
            // The visual spawns 0.1 seconds later, and the small text field is used; without a
            // visual, the big field is used.
            StartCoroutine(SpawnTutorial(0.1f));

            thisTextGo = smallText;
            otherTextGo = bigText;
        }
        else
        {
            thisTextGo = bigText;
            otherTextGo = smallText;
        }
        
        thisTextGo.gameObject.SetActive(true);
        SetTextMesh(popupData.id, "_body", popupData.bodyArgs, thisTextGo);
        otherTextGo.gameObject.SetActive(false);
        
        confirmBigGO.SetActive(false);
        // Delay before the confirm button appears: 3 seconds normally, 1 when replaying a
        // completed level or when opened from the tiny tutorial, and 0.15 in debug builds with
        // skipLevelBrief set.
        float delay = 3;
        if (ProgressionManager.pm.IsPlayingCompletedLevel())
            delay = 1;
        if (showedFromTinyTutorial)
            delay = 1;
        if (Debug.isDebugBuild && Variables.skipLevelBrief)
            delay = 0.15f;
        
        StartCoroutine(ShowButtonAfterDelay(delay));
    }

    IEnumerator SpawnTutorial(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        currentVisual = Instantiate(visualsDict.GetPrefab(popupData.id), animationHolder);
        currentVisual.AddComponent<SortingGroup>().sortingOrder = GetComponent<Canvas>().sortingOrder + 10;
    }

    IEnumerator ShowButtonAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        confirmBigGO.SetActive(true);
        confirmBigGO.transform.localScale = Vector3.zero;
        confirmBigGO.transform.DOScale(1, 0.6f).SetEase(Ease.OutBack);
    }

    protected override void ClearAndHide()
    {
        Destroy(currentVisual);
        confirmBigGO.transform.DOKill();
        confirmBigGO.transform.localScale = Vector3.one;

        // The flag is reset here so the shorter delay applies only to the opening that set it.
        showedFromTinyTutorial = false;

        if (TinyTutorialUI.tt.CanShowPopup(popupData))
        {
            TinyTutorialUI.tt.PopupData = popupData;
            TinyTutorialUI.tt.Show();
        }
        
        base.ClearAndHide();
    }
}
