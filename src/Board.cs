using UnityEngine;

/// <summary>
/// Base of the map and puzzle boards. Each board registers itself with BoardManager under boardId,
/// which is set in the inspector, and BoardManager.ChangeBoard then calls Leave on the old board and
/// Prepare on the new one. Launch hands input to the board's controller; Leave takes it back.
/// </summary>
public abstract class Board : MonoBehaviour {

	/// <summary>
	/// Inactive until the board is prepared; Active only once it is launched and takes input.
	/// </summary>
	public enum BoardState { Inactive, Prepared, Active }

	public delegate void OnLeaveBoard();
	public event OnLeaveBoard OnLeaveBoardMethods;

	public BoardEnum boardId;
	/// <summary>
	/// Parent of the board's camera. BoardManager moves it during transitions.
	/// </summary>
	public Transform cameraHolder;

	[HideInInspector] public PlayerController playerController;
	[HideInInspector] public BoardState boardState = BoardState.Inactive;


	// PUBLIC METHODS

	/// <summary>
	/// Subclasses set playerController after calling this.
	/// </summary>
	protected virtual void Awake() {
		BoardManager.bm.RegisterBoard(boardId, this);
	}

	/// <summary>
	/// Shows the board through its own camera; input stays off until Launch.
	/// </summary>
	public virtual void Prepare() {
		SetCamerasEnabled(true);
		boardState = BoardState.Prepared;
	}

	public virtual void Launch() {
		playerController.RegisterGestures();
		boardState = BoardState.Active;
	}

	/// <summary>
	/// Gestures are only removed if Launch registered them, since the first board can be left
	/// before it was ever launched (a fresh save goes straight into level 1).
	/// </summary>
	public virtual void Leave() {
		if (boardState == BoardState.Active) {
			playerController.UnregisterGestures();
		}

		boardState = BoardState.Inactive;
		SetCamerasEnabled(false);

		if (OnLeaveBoardMethods != null) OnLeaveBoardMethods();
	}

	/// <summary>
	/// Camera.main must be the active board's camera, so only that board's cameras are on.
	/// </summary>
	void SetCamerasEnabled(bool value) {
		foreach (Camera cam in cameraHolder.GetComponentsInChildren<Camera>(true)) {
			cam.enabled = value;
		}
	}
}
