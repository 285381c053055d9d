/*
 * Tracks the player's level progress per route and answers unlock questions from it. Routes
 * register themselves by name, and saved progress comes from the PlayerDataManager on the same
 * GameObject. The current route's 1-based level number, clamped to the route's length, drives the
 * unlock checks, which scan the route's level data up to that level. It also saves completed
 * levels and moves a leaf-spiral particle to the current level's button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionManager : MonoBehaviour
{
	public static ProgressionManager pm;

	public ParticleSystem leafSpiralParticle;

	const string dailyPuzzleUnlockId = "dailyPuzzleUnlock";
	const string coinbagUnlockId = "Coinbag";

	public Dictionary<string, LevelRoute> routes = new Dictionary<string, LevelRoute>();

	PlayerDataManager pdm;

	public LevelRoute GetCurrentRoute()
	{
		string currentRoute = pdm.playerData.currentRoute;
		return routes[currentRoute];
	}

	public bool IsDailyUnlocked()
	{
		LevelRoute route = GetCurrentRoute();
		// Index i is level i+1, so at current level 5 this scans levels 1–5, including the
		// uncompleted current level.
		for (int i = 0; i < GetCurrentLevel(); i++) {
			if (string.Equals(route.routeData.levels[i].MapEvent, dailyPuzzleUnlockId)) {
				return true;
			}
		}

		return false;
	}

	public bool ShouldUnlockCoinbag()
	{
		LevelRoute route = GetCurrentRoute();
		// Stops one level earlier than the daily check: at current level 5 only completed levels
		// 1–4 count.
		for (int i = 0; i < GetCurrentLevel() - 1; i++) {
			if (string.Equals(route.routeData.levels[i].reward, coinbagUnlockId)) {
				return true;
			}
		}

		return false;
	}

	public bool ShouldUnlockWateringCan()
	{
		LevelRoute route = GetCurrentRoute();
		for (int i = 0; i < GetCurrentLevel(); i++) {
			if (route.routeData.levels[i].LevelBlueprint == typeof(ThreeFreeCansLB)) {
				return true;
			}
		}

		return false;
	}

	void Awake()
	{
		pm = this;
		// Every progress read goes through pdm, so PlayerDataManager must sit on the same
		// GameObject.
		pdm = GetComponent<PlayerDataManager>();
	}

	public int GetUnlockDailyLevel()
	{
		LevelRoute route = GetCurrentRoute();
		for (int i = 0; i < route.routeData.levels.Length; i++) {
			if (string.Equals(route.routeData.levels[i].MapEvent, dailyPuzzleUnlockId)) {
				return i + 1;
			}
		}

		string exceptionText = string.Format("mainRoute doesn't contain {0}", dailyPuzzleUnlockId);
		Debug.LogException(exceptionText.ToException());
		return -1;
	}

	public void RegisterRoute(string routeName, LevelRoute route)
	{
		// The route is added first because GetCurrentLevel reads its Length from routes; a
		// repeated name makes Add throw.
		routes.Add(routeName, route);

		int currentLevel = pm.GetCurrentLevel(routeName);
		route.SetLevelsLockedOrUnlocked(currentLevel);
	}

	void Start()
	{
		// Replaces the prefab reference with a scene instance, which the position updates then
		// move.
		leafSpiralParticle = Instantiate(leafSpiralParticle);
		SetSunnyAndLeafParticlePosition();
	}

	void SetSunnyAndLeafParticlePosition()
	{
		Vector3 currentLevelPosition = GetCurrentLevelWorldPosition();
		leafSpiralParticle.transform.position = currentLevelPosition;
	}

	public Vector3 GetCurrentLevelWorldPosition()
	{
		return GetCurrentRoute().GetLevelButton(GetCurrentLevel()).transform.position;
	}

	public int GetCurrentLevel()
	{
		return GetCurrentLevel(pdm.playerData.currentRoute);
	}

	public int GetCurrentLevel(string routeName)
	{
		// Debug builds with a positive override return it unclamped.
		if (Debug.isDebugBuild)
			if (Variables.unlockedLevelOverride.IntValue > 0)
				return Variables.unlockedLevelOverride.IntValue;

		// With no saved entry the level is 1; a saved 25 on a 20-level route comes back as 20.
		int currentLevel = 1;
		if (pdm.playerData.currentLevel.ContainsKey(routeName)) {
			currentLevel = pdm.playerData.currentLevel[routeName];
		}

		if (currentLevel > routes[routeName].Length) {
			currentLevel = routes[routeName].Length;
		}

		return currentLevel;
	}

	public void UpdatePath()
	{
		string routeName = BoardManager.bm.Puzzle.levelButton.RouteName;
		// The level after the one just played becomes the furthest unlocked level.
		int currentLevel = BoardManager.bm.Puzzle.levelButton.LevelNumber + 1;
		routes[routeName].SetLevelsLockedOrUnlocked(currentLevel);

		Vector3 nextLevelPosition = routes[routeName].GetLevelButton(currentLevel).transform.position;
		leafSpiralParticle.transform.position = nextLevelPosition;
	}

	public bool SaveLevelCompleted(string routeName)
	{
		int previousLevel = BoardManager.bm.Puzzle.GetLevelNumber();
		pdm.SaveStarsGotInLevel(routeName, previousLevel, StarMeter.sm.Stars);
		int newLevel = previousLevel + 1;

		// Replays don't advance progress. With 7 saved, finishing level 5 gives 6 ≤ 7 and returns
		// false, though its stars were already saved above; finishing level 7 saves 8 and logs
		// completion.
		if (newLevel <= pdm.playerData.currentLevel[routeName]) {
			return false;
		}

		pdm.SaveProgressionSet(routeName, newLevel);

		LordarexAnalytics.Progression.LogLevelComplete();
		return true;
	}

	public LevelButton GetCurrentLevelButton()
	{
		string completedRouteName = pdm.playerData.currentRoute;
		// Reads the saved level directly, without the debug override or the clamp that
		// GetCurrentLevel applies.
		int currentLevel = pdm.playerData.currentLevel[completedRouteName];
		LevelRoute currentRoute = routes[completedRouteName];

		return currentRoute.GetLevelButton(currentLevel);
	}

	public bool IsDailyAvailable()
	{
		return DateTime.Today.DateToInt() > pdm.playerData.latestCompletedDailyDate;
	}

	public bool IsPlayingCompletedLevel()
	{
		// A daily puzzle never counts as completed, and IsPlayingUncompletedLevel treats it as
		// uncompleted.
		if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
			return false;
		}

		int currentLevel = pdm.playerData.currentLevel[pdm.playerData.currentRoute];
		return BoardManager.bm.Puzzle.GetLevelNumber() < currentLevel;
	}

	public bool IsPlayingUncompletedLevel()
	{
		if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
			return true;
		}

		int currentLevel = pdm.playerData.currentLevel[pdm.playerData.currentRoute];
		return BoardManager.bm.Puzzle.GetLevelNumber() >= currentLevel;
	}

	public int GetStarHighScore(int levelNumber)
	{
		string route = pdm.playerData.currentRoute;
		if (!pdm.playerData.savedRouteData.ContainsKey(route)) {
			return 0;
		}

		if (!pdm.playerData.savedRouteData[route].ContainsKey(levelNumber)) {
			return 0;
		}

		return pdm.playerData.savedRouteData[route][levelNumber].numberOfStars;
	}

	public void UnlockCoinbagWithCorrectAmountOfStars(int levelNumber)
	{
		// Sums the star high scores of levels before levelNumber: stars 3, 2 and 0 at 10 coins
		// each give 50, and with Claimable 30 the clamp gives 28, which is stored as 29.
		int amount = 0;
		for (int i = 1; i < levelNumber; i++) {
			amount += GetStarHighScore(i) * CoinbagManager.oneStarWorthOfCoins;
		}

		amount = Mathf.Clamp(amount, 0, CoinbagManager.cm.Claimable - 2);

		//it cannot be claimed directly, since it rejects 0 amount
		amount++;

		pdm.SaveCoinsInBagChange(amount);
	}

	public List<Type> GetUnlockedPowerups()
	{
		if (Debug.isDebugBuild && Variables.GetUnlockedPowerupsOverride() >= 0)
			return Lordarex.Utils.GetPowerups(Variables.GetUnlockedPowerupsOverride());

		var res = new List<Type>();

		var route = GetCurrentRoute();
		var levelCap = GetCurrentLevel() - 1;
		// Only completed levels count; levels whose reward doesn't resolve to a type are skipped.
		for (int i = 0; i < levelCap; i++) {
			Type rewardType;
			bool success = route.routeData.levels[i].TryGetRewardAsType(out rewardType);
			if (!success)
				continue;

			if (rewardType.IsSameOrSubclassOf<Powerup>())
				res.Add(rewardType);
		}

		return res;
	}
}
