/*
 * Runs the world map board. Prepare places Sunny 3 units right of the played level's button, or of
 * the current level after a daily puzzle. Launch starts map audio, then a coroutine that shows the
 * spin wheel, the daily-puzzle unlock popup and a notifications prompt in turn before activating
 * the board.
 */
using System.Collections;
using UnityEngine;

using static LordarexAnalytics;

[RequireComponent(typeof(MapController))]
public class MapBoard : Board {

	
	// PUBLIC METHODS
	
	public MapBoard() {
		
	}
	
	/// <summary>
	/// Requires progress past level 1 and a DateToInt value for today greater than the saved spin
	/// date. Saving today's value therefore blocks another spin until that value grows.
	/// </summary>
	private bool IsSpinWheelAvailable() {
        if (ProgressionManager.pm.GetCurrentLevel() <= 1) return false;
        int dateToday = System.DateTime.Today.DateToInt();
        return dateToday > PlayerDataManager.pdm.playerData.latestDailySpinDate;
    }
	
	protected override void Awake() {
        base.Awake();
		
		playerController = GetComponent<MapController>();
	}

    public override void Prepare() {
        base.Prepare();

        Vector3 sunnyPos;

		if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
			sunnyPos = ProgressionManager.pm.GetCurrentLevelWorldPosition();
		} else {
			sunnyPos = BoardManager.bm.Puzzle.levelButton.transform.position;
		}
		
		sunnyPos += new Vector3 (3, 0, 0);

        SunnyAnimation.sunnyAnim.ChangedScene(BoardEnum.Map, sunnyPos);
	}

	override public void Launch() {
		AmbienceManager.am.StartPlayingAmbience(BoardEnum.Map);
		MusicManager.mm.StartPlayingTrack(BoardEnum.Map);

		StartCoroutine (LaunchMap());
	}

    /// <summary>
    /// Each popup is waited on before the next one shows. The spin date and the popup flag are
    /// saved before showing, so neither is offered twice. boardState becomes Active only at the
    /// end.
    /// </summary>
    IEnumerator LaunchMap() {
	    if (IsSpinWheelAvailable()) {
		    yield return new WaitForSeconds (0.5f);
		    PlayerDataManager.pdm.SaveLatestDailySpinDate(System.DateTime.Today.DateToInt());
		    SpinWheelUI.sw.Show ();
		    while (SpinWheelUI.sw.isShowing) yield return null;
	    }
		
	    if (!PlayerDataManager.pdm.playerData.hasShownDailyPopup && ProgressionManager.pm.IsDailyUnlocked()) {
		    yield return new WaitForSeconds (0.5f);
            PlayerDataManager.pdm.SaveHasShownDailyPopup(true);

            GenericPopup.PopupData popupData = new GenericPopup.PopupData() { id = "popup_unlockdailypuzzle" };
            PopupUI.pui.ShowPopup(popupData);
            while (PopupUI.pui.isShowing) yield return null;
            
            yield return new WaitForSeconds (0.7f);
	    }

        NotificationsPrompt notifPrompt = new NotificationsPrompt();
        if (notifPrompt.ShouldShowPopup()) {
            notifPrompt.ShowPopup();

            while (notifPrompt.IsShowingPopup) yield return null;
        }

	    base.Launch ();

	    WorldDefaultUI.wdui.Show ();
	    boardState = BoardState.Active;
    }
    
    /// <summary>
    /// When focus returns, an already active map can offer the spin wheel, for example when the app
    /// resumes on a later day.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
	    if (!focus) return;
	    
	    if (boardState != BoardState.Active) return;
	    if (!IsSpinWheelAvailable()) return;

	    PlayerDataManager.pdm.SaveLatestDailySpinDate(System.DateTime.Today.DateToInt());
	    SpinWheelUI.sw.Show();
    }

	public override void Leave() {
        base.Leave();

        WorldDefaultUI.wdui.Hide();
	}
}
