/*
 * Switches between the map and puzzle boards and plays the camera, particle, sound and overlay
 * animations that cover each switch. Boards register into a dictionary keyed by BoardEnum.
 * ChangeBoard calls Leave on the outgoing board and Prepare on the incoming one, and each
 * transition calls Launch at its end. Most transitions swap the board or reset cameras while
 * OverlayInOut holds the screen fully white, so camera tween timings and overlay timings depend on
 * each other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class BoardManager : MonoBehaviour {

	public static BoardManager bm;

	public Image overlayImg;
	public GameObject windLeafTunnelOne;
	public GameObject windLeafTunnelTwo;
	public SoundEffect mapToPuzzleSound;
	public SoundEffect transitionSoundNoClick;

	BoardEnum currentBoard;
	/// <summary>
	/// Filled by RegisterBoard. Puzzle, Map and ChangeBoard index this dictionary directly, so
	/// using a board that never registered throws KeyNotFoundException.
	/// </summary>
	Dictionary<BoardEnum, Board> boards = new Dictionary<BoardEnum, Board> ();


	// PUBLIC METHODS

	public bool IsOnMap { get {
			return (currentBoard == BoardEnum.Map);
		} }

	public bool IsOnPuzzleBoard { get {
			return (currentBoard == BoardEnum.Puzzle);
		} }

	public PuzzleBoard Puzzle { get {
			return boards [BoardEnum.Puzzle] as PuzzleBoard;
		} }

	public MapBoard Map { get {
			return boards [BoardEnum.Map] as MapBoard;
		} }

    private void Awake() {
		bm = this;

		if (!SceneManager.GetSceneByName("WorldMap").IsValid()) {
			SceneManager.LoadScene("WorldMap", LoadSceneMode.Additive);
        }

		if (!SceneManager.GetSceneByName("GameScene").IsValid()) {
			SceneManager.LoadScene("GameScene", LoadSceneMode.Additive);
        }
    }

	/// <summary>
	/// The first registration for an id is kept. A duplicate is reported through Debug.LogException
	/// and not stored.
	/// </summary>
	public void RegisterBoard(BoardEnum boardId, Board board) {
		if (!boards.ContainsKey(boardId)) {
			boards.Add(boardId, board);
        } else {
			Debug.LogException(string.Format("Board {0} is already registered. Ignoring.", boardId).ToException());
		}
	}

	
	/// <summary>
	/// Opens the map board first. It then either starts a level directly, for the debug start level
	/// or for level 1, or shows the coin bag and watering can unlocks one after another, waiting
	/// while each UI shows, before launching the map. Both direct-start paths end with yield break,
	/// so Map.Launch is not reached on them.
	/// </summary>
	IEnumerator Start () {
		ChangeBoard (BoardEnum.Map);

		// Resumes one frame later, after the scenes requested with SceneManager.LoadScene in Awake
		// have finished loading.
		yield return null;
		
		// For quicker testing in debug builds.
		if (Debug.isDebugBuild && (int) Variables.startInLevel > 0) {
			ProgressionManager.pm.routes[PlayerDataManager.pdm.playerData.currentRoute].GetLevelButton((int) Variables.startInLevel).StartLevel ();
			yield break;
		}

		// First tutorial level. Newcomers don't get any challenges.
		if (ProgressionManager.pm.GetCurrentLevel() == 1) {
			ProgressionManager.pm.routes[PlayerDataManager.pdm.playerData.currentRoute].GetLevelButton(1).StartLevel ();
			yield break;
		}

		if (!PlayerDataManager.pdm.playerData.IsCoinBagUnlocked() && ProgressionManager.pm.ShouldUnlockCoinbag()) {
			ProgressionManager.pm.UnlockCoinbagWithCorrectAmountOfStars(ProgressionManager.pm.GetCurrentLevel());
			GotCoinbagUI.gcb.Show();
			while (GotCoinbagUI.gcb.isShowing) yield return null;
		}
		
		if (!PlayerDataManager.pdm.playerData.IsWateringCanUnlocked() && ProgressionManager.pm.ShouldUnlockWateringCan()) {
			PlayerDataManager.pdm.UnlockWateringCan();
			ThreeFreeCansUI.threeCansUI.Show();
			while (ThreeFreeCansUI.threeCansUI.isShowing) yield return null;
		}

		Map.Launch ();
	}

	/// <summary>
	/// Leave runs on the old board before Prepare runs on the new one. currentBoard is updated
	/// last, so Leave targets the outgoing board. Launch is not called here; callers call it once
	/// their animation ends.
	/// </summary>
	void ChangeBoard(BoardEnum toBoard) {
		// If this is ourselves.
		if (toBoard == currentBoard) return;

		// If this is the first scene, don't tell the current scene leave.
		if (currentBoard != BoardEnum.none) {
			boards[currentBoard].Leave();
        }

		// Prepare new board.
        boards[toBoard].Prepare();

		// Change.
		currentBoard = toBoard;
    }


	//Map to and from puzzle scene transition

	public void RunMapToPuzzleTrans() {
		if (Variables.skipLevelBrief) {
            ChangeBoard(BoardEnum.Puzzle);
            Puzzle.Launch();
            AmbienceManager.am.StartPlayingAmbience(BoardEnum.Puzzle);
            return;
		}

		MusicManager.mm.FadeOutCurrentTrack (1f);

		if (Puzzle.levelButton == null) {
			StartCoroutine (MapToPuzzleTransitionDaily ());
		} else {
			StartCoroutine (MapToPuzzleTransitionLevelButton ());
		}
	}

	/// <summary>
	/// X and Y glide to the button over 1.2 s. Meanwhile Z moves to 25 units before the button in
	/// 0.6 s, then to 2 units before it in 0.35 s. The overlay fades in over those same 0.35 s, so
	/// at 0.95 s the screen is white when the camera is reset and the puzzle takes over.
	/// </summary>
	IEnumerator MapToPuzzleTransitionLevelButton() {
		PlayerController.DisableInput("MapToPuzzle");
		WorldDefaultUI.wdui.Hide();

		SoundEffectManager.sem.PlaySound (mapToPuzzleSound);

		Transform worldCamHolder = Map.cameraHolder;
		Vector3 worldCamHolderOrigin = worldCamHolder.position;

		Vector3 pos = Puzzle.levelButton.transform.position;
		pos = new Vector3 (pos.x, pos.y, pos.z - 1f);

		// SPAWN THE PARTICLE EFFECT FROM THE BUTTON PIXELPERFECTLY
		GameObject particleGameObj = Instantiate (windLeafTunnelOne, pos, Quaternion.identity);
		Looker particleLooker = particleGameObj.GetComponent<Looker>();
		particleLooker.LookAtTargetForDuration(Camera.main.transform, 2);

		// TRANSLATE CAM TO BUTTON
		pos = Puzzle.levelButton.transform.position;
		worldCamHolder.DOMoveX(pos.x, 1.2f).SetEase(Ease.InOutSine);
		worldCamHolder.DOMoveY (pos.y, 1.2f).SetEase(Ease.InOutSine);

		// MOVE CAM TOWARDS BUTTON

		// 1 stage zoom
		yield return worldCamHolder.DOMoveZ(pos.z - 25, 0.6f).SetEase(Ease.OutCubic).WaitForCompletion();
		worldCamHolder.DOMoveZ(pos.z - 2, 0.35f).SetEase(Ease.InOutSine);


		StartCoroutine (OverlayInOut(Color.white, 0.35f, 0.3f));

		yield return new WaitForSeconds (0.35f);

		// RESET WORLD CAM
		worldCamHolder.DOKill();
		worldCamHolder.position = worldCamHolderOrigin;
		Destroy(particleGameObj);

		PlayerController.EnableInput("MapToPuzzle");
        // ENABLE LEVEL SCREEN
        ChangeBoard(BoardEnum.Puzzle);
        AmbienceManager.am.StartPlayingAmbience(currentBoard);
		Puzzle.Launch();
	}

	/// <summary>
	/// The camera follows a two-point CatmullRom path for 0.6 s. The fade starts at 0.27 s and is
	/// fully white at 0.60 s, when the path is killed and the camera is restored. The board swaps
	/// once OverlayInOut begins its fade-out.
	/// </summary>
	IEnumerator MapToPuzzleTransitionDaily() {
		PlayerController.DisableInput("MapToPuzzle");
		WorldDefaultUI.wdui.Hide();

		SoundEffectManager.sem.PlaySound (transitionSoundNoClick);

		Transform cam = Map.cameraHolder;
		Vector3 camStartPos = cam.position;

		Vector3[] pathPositions = {
			cam.position + new Vector3(0, -1, 5),
			cam.position + new Vector3(0, 2, 10),
		};

		cam.DOPath (pathPositions, 0.6f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase (Ease.InSine);

		yield return new WaitForSeconds (0.27f);

		// For longer in-transitions.
		var waitForFadeIn = StartCoroutine (OverlayInOut (Color.white, 0.33f, 0.3f));
		
		yield return new WaitForSeconds (0.33f);

        cam.DOKill();
        cam.position = camStartPos;

		yield return waitForFadeIn;

		// ENABLE LEVEL SCREEN
		PlayerController.EnableInput("MapToPuzzle");
        ChangeBoard(BoardEnum.Puzzle);
        AmbienceManager.am.StartPlayingAmbience(currentBoard);
		Puzzle.Launch();
	}


	/// <summary>
	/// The path is updated before the coroutine starts, and only when a new level was completed and
	/// the puzzle can unlock another. The skip shortcut removes the level and opens the map with no
	/// animation.
	/// </summary>
	public void PuzzleToMapTransition(bool completedNewLevel) {
		if (Variables.skipLevelBrief) {
            Puzzle.RemoveLevel();
            ChangeBoard(BoardEnum.Map);
            Map.Launch();
            return;
		}

		MusicManager.mm.FadeOutCurrentTrack (1f);

		if (completedNewLevel && Puzzle.UnlocksNewLevel()) {
			ProgressionManager.pm.UpdatePath();
		}
		StartCoroutine (PuzzleToMapCoroutine (completedNewLevel));
	}

	/// <summary>
	/// RemoveLevel runs last because the daily check, both return animations and UnlocksNewLevel
	/// all read the puzzle's levelButton. The unlock animation is started without waiting for it.
	/// </summary>
	IEnumerator PuzzleToMapCoroutine(bool completedNewLevel) {
		// This is seamless so can start new coroutine and stuff.
		yield return StartCoroutine (LeavePuzzleBoardTransition ());

		if (Puzzle.IsPlayingDaily ()) {
			yield return StartCoroutine (PuzzleToMapTransitionDaily(completedNewLevel));
		} else {
			yield return StartCoroutine (PuzzleToMapTransitionLevelButton ());
		}

		if (completedNewLevel && Puzzle.UnlocksNewLevel()) {
			StartCoroutine (UnlockNewLevelAnimation ());
		}

		Puzzle.RemoveLevel();
		Map.Launch();
	}


	/// <summary>
	/// The particle sits 10 units ahead of the puzzle camera on z and is destroyed after 1 s. The
	/// map board is swapped in while the overlay is white. The coroutine ends as the fade-out
	/// starts, at 1.63 s, so callers begin their map animation as the white clears.
	/// </summary>
	IEnumerator LeavePuzzleBoardTransition() {
		SoundEffectManager.sem.PlaySound (transitionSoundNoClick);
		
		Transform cam = Puzzle.cameraHolder;

		Vector3 camStartPos = cam.position;
		Vector3 particlePos = camStartPos + new Vector3(0f, 0f, 10);

		GameObject particleGameObj = Instantiate (windLeafTunnelOne, particlePos, Quaternion.identity);
		Looker particleLooker = particleGameObj.GetComponent<Looker>();
		particleLooker.LookAtTarget(cam);
		Destroy(particleGameObj, 1);
		
		// The 1s InBack pull-back is killed and reset at 1s below, under the full white overlay.
		cam.DOMoveZ(camStartPos.z - 20f, 1f).SetEase (Ease.InBack);

		yield return new WaitForSeconds (0.67f);

		// For longer in-transitions.
		var waitForFadeIn = StartCoroutine(OverlayInOut (Color.white, 0.33f, 0.3f));

		yield return new WaitForSeconds (0.33f);
		
		cam.DOKill();
		cam.position = camStartPos;

		ChangeBoard (BoardEnum.Map);

		yield return waitForFadeIn;
	}

	/// <summary>
	/// The holder starts 2.5 units in front of the button at the button's height. X then glides
	/// back to the saved origin over 1.2 s, while Z goes 10 units behind the origin in 0.75 s, 5
	/// units past it in 0.5 s, and eases onto it with OutBack in 0.5 s. The final assignment snaps
	/// the holder exactly to the origin.
	/// </summary>
	IEnumerator PuzzleToMapTransitionLevelButton() {
		Puzzle.levelButton.UpdateStarsGotInLevel ();

		Vector3 lvlPos = Puzzle.levelButton.transform.position;

		// YOU NEED TO PERFECTLY MATCH THE CAMERA HOLDER Y COORD
		Map.cameraHolder.parent.SetPositionY(lvlPos.y);
		Transform camHolder = Map.cameraHolder;
		Vector3 worldCamHolderOrigin = camHolder.position;
		camHolder.position = lvlPos + new Vector3(0, 0, -2.5f);
		
		GameObject particleGameObj = Instantiate (windLeafTunnelTwo, lvlPos, Quaternion.identity);
		Looker particleLooker = particleGameObj.GetComponent<Looker>();
		particleLooker.LookAtTargetForDuration(camHolder, 2);
		
		camHolder.DOMoveX(worldCamHolderOrigin.x, 1.2f).SetEase(Ease.InOutSine);

		// 1 STAGE ZOOM
		yield return camHolder.DOMoveZ(worldCamHolderOrigin.z - 10f, 0.75f).SetEase(Ease.OutCubic).WaitForCompletion();
		yield return camHolder.DOMoveZ(worldCamHolderOrigin.z + 5f, 0.5f).SetEase(Ease.InOutSine).WaitForCompletion();
		yield return camHolder.DOMoveZ(worldCamHolderOrigin.z, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
		camHolder.position = worldCamHolderOrigin;
	}
	
	/// <summary>
	/// The map camera starts 5 units further along z and eases back over 0.6 s. The daily reward
	/// popup appears only when completedNewLevel is true.
	/// </summary>
	IEnumerator PuzzleToMapTransitionDaily(bool completedNewLevel) {
		Transform cam = Map.cameraHolder;
		Vector3 camDefaultPos = cam.position;
		cam.SetPositionZ (cam.position.z + 5);
		
		yield return cam.DOMoveZ (camDefaultPos.z, 0.6f).SetEase (Ease.OutSine).WaitForCompletion();

        if (completedNewLevel) {
            // REWARDS
            CoinRewardUI.crui.SetId ("daily_complete");
            CoinRewardUI.crui.SetAmount(CoinManager.GetCoinReward ("daily_complete"));
            CoinRewardUI.crui.Show ();
        }
	}
	
	IEnumerator UnlockNewLevelAnimation() {
		Vector3 buttonPosition = ProgressionManager.pm.GetCurrentLevelButton().transform.position;
		Transform sunnyTrans = SunnyAnimation.sunnyAnim.transform;
		yield return sunnyTrans.DOMove(buttonPosition + new Vector3(3, 0, 0), 2).WaitForCompletion();
	}

	

	// COMMON STUFF W PUZZLE BOARD\\

	IEnumerator OverlayInOut(Color color, float colorFadeDuration = 0.33f, float waitDuration = 0.3f) {
        Color noAlpha = new Color(color.r, color.g, color.b, 0);
        overlayImg.color = noAlpha;
        
        yield return overlayImg.DOColor(color, colorFadeDuration).WaitForCompletion();
        yield return new WaitForSeconds(waitDuration);
        overlayImg.DOColor(noAlpha, colorFadeDuration);
	}


	// MULTI SHOT

	public void ExitLevelAndStartNext() {
		StartCoroutine (ExitLevelAndStartNextLevel ());
	}

	/// <summary>
	/// After leaving the puzzle, the camera glides for 3 s from the finished button to the next
	/// one. The particle and sound start at 1.5 s, and the fade starts at 2.67 s. The screen is
	/// fully white at 3.0 s, when the glide ends and the cameras are reset. The next puzzle
	/// launches when the fade-out begins.
	/// </summary>
	IEnumerator ExitLevelAndStartNextLevel() {
		PlayerController.DisableInput("ExitAndStartNext");
		MusicManager.mm.FadeOutCurrentTrack (1f);
		ProgressionManager.pm.UpdatePath();
		Puzzle.levelButton.UpdateStarsGotInLevel ();

		// ZOOM OUT BACK TO MAP
		yield return StartCoroutine (LeavePuzzleBoardTransition ());

		// GLIDE TO NEW LEVEL
		Vector3 startPos = Puzzle.levelButton.transform.position;
		Puzzle.RemoveLevel ();
		ProgressionManager.pm.GetCurrentLevelButton ().SetPuzzleBoardValues ();
		Vector3 endPos = Puzzle.levelButton.transform.position;

		Transform camHolder = Map.cameraHolder;

		camHolder.parent.SetPositionY(startPos.y);

		Vector3 worldCamHolderOrigin = camHolder.position;
		camHolder.position = startPos + new Vector3(0, 0, -2.5f);

		camHolder.DOMoveX(endPos.x, 3);
		camHolder.DOMoveY(endPos.y, 3);
		camHolder.DOMoveZ(worldCamHolderOrigin.z, 3).SetEase(Ease.OutFlash, 2, 0);

		// SPAWN IN UNLOCK NEW LEVEL
		StartCoroutine (UnlockNewLevelAnimation());

		yield return new WaitForSeconds (1.5f);

		// NOW PERFORM CHANGEOVER
		Vector3 pos = Puzzle.levelButton.transform.position;
		pos = new Vector3 (pos.x, pos.y, pos.z - 1f);
		GameObject particleGameObj = Instantiate (windLeafTunnelOne, pos, Quaternion.identity);
		Looker particleLooker = particleGameObj.GetComponent<Looker>();
		particleLooker.LookAtTargetForDuration(Camera.main.transform, 2);
		Destroy (particleGameObj, 3);
		
		SoundEffectManager.sem.PlaySound (mapToPuzzleSound);

		// YIELD RETURN UNTIL CAM HOLDER IS ALMOST AT TARGET (NOW)
		yield return new WaitForSeconds(1.17f);

		// For longer in-transitions.
		var waitForFadeIn = StartCoroutine (OverlayInOut (Color.white, 0.33f, 0.3f));

		yield return new WaitForSeconds (0.33f);

		// THIS OCCURS AT PEAK
		// RESET BOTH CAMS
		camHolder.position = worldCamHolderOrigin;
		Transform worldCamHolder = Map.cameraHolder;
		worldCamHolderOrigin = worldCamHolder.position;
		worldCamHolder.DOKill();
		worldCamHolder.position = worldCamHolderOrigin;

		yield return waitForFadeIn;
		
		// START LEVEL SCREEN
		ChangeBoard(BoardEnum.Puzzle);

		PlayerController.EnableInput("ExitAndStartNext");
        
        AmbienceManager.am.StartPlayingAmbience(currentBoard);
		Puzzle.Launch ();
	}
}
