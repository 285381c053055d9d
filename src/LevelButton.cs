using UnityEngine;
using TMPro;
using DG.Tweening;
using Lordarex;

/// <summary>
/// One level on the map, a child of its LevelRoute (child i is level i + 1). It is found by a tap
/// through the Collider2D on the same GameObject, and loads its level onto the puzzle board.
/// LevelRoute fills it through SetLevelData whenever the path is updated.
/// </summary>
public class LevelButton : MonoBehaviour {

	public enum LevelButtonState { Locked, LastUnlocked, Completed }

	const float shortStartDelay = 0.5f;

	[Header("In hierarchy")]
	public TMP_Text levelNumberText;
	public GameObject lockVisual;
	/// <summary>
	/// Star i shows when the best result has more than i stars.
	/// </summary>
	public GameObject[] stars = new GameObject[0];
	/// <summary>
	/// Only levels whose reward is "Chest" show a chest: closed until completed, then opened.
	/// </summary>
	public GameObject chestClosed;
	public GameObject chestOpened;

	/// <summary>
	/// Null lets BackgroundGenerator pick a random theme.
	/// </summary>
	[Header("Project refs")]
	public BackgroundTheme backgroundTheme;

	int index;
	LevelButtonState state;
	int starHighScore;
	LevelRoute route;
	/// <summary>
	/// Null for buttons past the end of the route's level list.
	/// </summary>
	LevelData levelData;


	// PUBLIC METHODS

	public int LevelNumber {
		get { return index + 1; }
	}

	/// <summary>
	/// The route's key in ProgressionManager.routes and in the save.
	/// </summary>
	public string RouteName {
		get { return route.routeData.name; }
	}

	public bool IsLocked {
		get { return state == LevelButtonState.Locked; }
	}

	public void SetLevelData(int index, LevelButtonState state, int starHighScore, LevelRoute route, LevelData levelData) {
		this.index = index;
		this.state = state;
		this.starHighScore = starHighScore;
		this.route = route;
		this.levelData = levelData;

		levelNumberText.SetText(LevelNumber.ToString());
		lockVisual.SetActive(IsLocked);
		UpdateStarVisuals();
		SetChestVisuals(state == LevelButtonState.Completed);
	}

	public void StartLevel() {
		SetPuzzleBoardValues();
		BoardManager.bm.RunMapToPuzzleTrans();
	}

	/// <summary>
	/// Used after buying or earning a life in NoLivesUI, so the panel closes before the map zooms
	/// in.
	/// </summary>
	public void StartAfterShortDelay() {
		StartCoroutine(Utils.ExecuteAfterDelay(shortStartDelay, StartLevel));
	}

	/// <summary>
	/// Loads this level onto the puzzle board. The reward is left to PuzzleBoard.UpdateReward, which
	/// sets it only for uncompleted levels; levelData is kept for replays too, since the level
	/// blueprint and the start tutorial also run on completed levels.
	/// </summary>
	public void SetPuzzleBoardValues() {
		PuzzleBoard puzzle = BoardManager.bm.Puzzle;

		puzzle.levelButton = this;
		puzzle.levelID = levelData.id;
		puzzle.levelJSON = levelData.JsonTextAsset.text;
		puzzle.levelData = levelData;
		puzzle.levelBackgroundTheme = backgroundTheme;
	}

	/// <summary>
	/// Reads the saved best result again, after a level was played.
	/// </summary>
	public void UpdateStarsGotInLevel() {
		starHighScore = ProgressionManager.pm.GetStarHighScore(LevelNumber);
		UpdateStarVisuals();
	}

	/// <summary>
	/// The chest was just claimed, so it shows opened.
	/// </summary>
	public void UpdateChest() {
		SetChestVisuals(true);
	}

	public void LockedAnimation() {
		// Completing a running shake first restores the scale, so quick repeated taps don't build up
		// distortion.
		transform.DOKill(true);
		transform.DOShakeScale(0.5f, 0.2f, 10, 90, true);
	}

	void UpdateStarVisuals() {
		for (int i = 0; i < stars.Length; i++) {
			stars[i].SetActive(i < starHighScore);
		}
	}

	void SetChestVisuals(bool opened) {
		bool hasChest = levelData != null && levelData.HasChestReward;

		chestClosed.SetActive(hasChest && !opened);
		chestOpened.SetActive(hasChest && opened);
	}
}
