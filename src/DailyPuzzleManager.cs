using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the daily puzzle. The daily levels are the level JSON files Resources/DailyLevels/daily_0,
/// daily_1, … (numbered without gaps), and the day's date key picks one of them. A daily is a level
/// on the puzzle board without a level button, which is how PuzzleBoard.IsPlayingDaily tells it
/// apart; it has no LevelData, so no route reward, tutorial or blueprint. Its coin reward
/// ("daily_complete") is paid by BoardManager on the way back to the map.
/// </summary>
public class DailyPuzzleManager : MonoBehaviour {

	public static DailyPuzzleManager dpm;

	const string dailyLevelsPath = "DailyLevels/daily_";

	List<TextAsset> dailyLevels;

	void Awake() {
		dpm = this;
	}

	// PUBLIC METHODS

	public void StartDailyLevel() {
		int dateToday = DateTime.Today.DateToInt();
		List<TextAsset> levels = GetDailyLevels();

		if (levels.Count == 0) {
			Debug.LogException("No daily levels found in Resources".ToException());
			return;
		}

		TextAsset levelAsset = levels[dateToday % levels.Count];

		PuzzleBoard puzzle = BoardManager.bm.Puzzle;
		puzzle.levelButton = null;
		puzzle.levelID = levelAsset.name;
		puzzle.levelJSON = levelAsset.text;
		puzzle.levelData = null;
		// Null lets BackgroundGenerator pick a random theme.
		puzzle.levelBackgroundTheme = null;

		BoardManager.bm.RunMapToPuzzleTrans();
	}

	/// <summary>
	/// Loaded once, on the first daily: daily_0, daily_1, … until a number is missing.
	/// </summary>
	List<TextAsset> GetDailyLevels() {
		if (dailyLevels != null) return dailyLevels;

		dailyLevels = new List<TextAsset>();
		TextAsset levelAsset = Resources.Load<TextAsset>(dailyLevelsPath + dailyLevels.Count);
		while (levelAsset != null) {
			dailyLevels.Add(levelAsset);
			levelAsset = Resources.Load<TextAsset>(dailyLevelsPath + dailyLevels.Count);
		}

		return dailyLevels;
	}
}
