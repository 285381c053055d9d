/*
 * Holds the state of the level being played and runs its session. Launch parses the JSON from
 * levelID and levelJSON, sets the reward and previous star high score, then starts
 * StartLevelSession. That session builds the grid, background and ammo, initialises the game mode,
 * shows the brief and tutorial, and calls StartPlaying. A null levelButton marks a daily puzzle
 * throughout.
 */
using UnityEngine;
using System.Collections.Generic;

using static LordarexAnalytics;

[RequireComponent(typeof(PuzzleController))]
public class PuzzleBoard : Board {

	public delegate void OnStartPlaying();
	/// <summary>
	/// Raised by StartPlaying after GameUI is shown and before the shooter loads.
	/// </summary>
	public event OnStartPlaying StartPlayingMethods;
	
	public delegate void OnRemoveLevel();
	/// <summary>
	/// Raised by both RemoveLevel and RetryLevel, so subscribers clean up when a level ends and
	/// before a retry.
	/// </summary>
	public event OnRemoveLevel RemoveLevelMethods;

    [SerializeField] Transform sunnyParent;

	[HideInInspector] public LevelButton levelButton;
	[HideInInspector] public string levelID;
	[HideInInspector] public string levelJSON;
	[HideInInspector] public LevelData levelData; // Temporary Reference. Only for uncompleted levels.
	[HideInInspector] public BackgroundTheme levelBackgroundTheme;
	[HideInInspector] public LevelJsonData jsonData;
	[HideInInspector] public string reward;
	[HideInInspector] public bool isPlaying;
	[HideInInspector] public GameStats stats;

	int previousStarHighScore;
	public int PreviousStarHighScore {
		get { return previousStarHighScore; }
	}
	
	LevelBlueprint levelBP;


	// PUBLIC METHODS

	public bool HasChestReward {
        get { return string.Equals(reward, "Chest"); }
	}

	public bool HasCoinbagReward {
        get { return string.Equals(reward, "Coinbag"); }
	}

    protected override void Awake() {
        base.Awake();

        playerController = GetComponent<PuzzleController>();
    }

    public override void Prepare() {
        base.Prepare();

        SunnyAnimation.sunnyAnim.ChangedScene(BoardEnum.Puzzle, sunnyParent);
	}
	
	public override void Launch() {
        base.Launch();

        jsonData = JSONPuzzleParser.ParseJSON (levelID, levelJSON);

        // Daily puzzles drop any powerup from the JSON and use a previous star high score of 0.
        if (IsPlayingDaily()) jsonData.activePowerup = null;

        if (levelData != null) UpdateReward();

		if (IsPlayingDaily()) {
			previousStarHighScore = 0;
		} else {
			previousStarHighScore = ProgressionManager.pm.GetStarHighScore (GetLevelNumber ());
		}
		
		StartCoroutine (StartLevelSession ());
    }

	/// <summary>
	/// Applies only to uncompleted levels. An empty levelData.reward becomes the magpie_complete
	/// coin amount as a string, which GetRewardAsCoins parses back.
	/// </summary>
	void UpdateReward() {
		// This function updates if the level is uncompleted.
		if (!ProgressionManager.pm.IsPlayingUncompletedLevel()) return;

		if (string.IsNullOrEmpty (levelData.reward)) {
			reward = CoinManager.GetCoinReward("magpie_complete").ToString ();
		} else {
			reward = levelData.reward;
		}
	}

	System.Collections.IEnumerator StartLevelSession() {
		MusicManager.mm.StartPlayingTrack (MusicManager.mm.gameMusic);
		
		LivesManager.lm.StartUpdatingLevelFlag();

        LevelGenerator.lg.GenerateLevel (jsonData);
		PuzzleGrid.pg.UpdateLastCamFocusGridObj ();

		BackgroundGenerator.bg.GenerateBackground(levelBackgroundTheme);

        Slingshot.ss.SetAmmoStash(jsonData.ammoStash);

        // OPTIONAL level blueprint.
        if (levelData != null && levelData.LevelBlueprint != null) {
            // Attaches the blueprint type as a new component on the game mode's object. Its
            // BeforeLevelStart runs after the brief and tutorial.
            levelBP = (GameMode.gm.gameObject.AddComponent(levelData.LevelBlueprint)) as LevelBlueprint;
        }

        AdManager.ads.RequestAd(FyberPlugin.AdFormat.INTERSTITIAL);
		// The rewarded video is requested only when one life or fewer remains.
		if (LivesManager.lm.Lives <= 1) {
			AdManager.ads.RequestAd(FyberPlugin.AdFormat.REWARDED_VIDEO);
		}

		stats = new GameStats ();

		if (ProgressionManager.pm.IsPlayingUncompletedLevel()) {
			Progression.LogLevelStarted (GetLevelNumber ());
		}

		GameUI.gu.Init(GameMode.gm.objectiveIcon);
		StarMeter.sm.Init ();

        yield return StartCoroutine(GameMode.gm.InizializeMode(jsonData.gameModeSettings));
        
        // Debug early.
		if (ShouldSkipLevelBrief()) {
            // With no powerup set, a random one is assigned so the slot machine still runs.
            if (jsonData.activePowerup == null) {
                jsonData.activePowerup = Lordarex.Utils.allPowerupTypes.GetRandomItem();
            }

            StartPlaying();
			yield break;
        }

        ShowLevelBrief();
        while (PuzzleBriefUI.pbui.isShowing) yield return null;
        
        // Normal level.
        if (LevelHasTutorial()) {
            GenericPopup.PopupData popupData = new GenericPopup.PopupData() { id = levelData.tutorialAtStart };
            
            // A completed level shows a non-blocking tiny tutorial when allowed. Otherwise the
            // full tutorial popup is shown and waited on.
            if (ProgressionManager.pm.IsPlayingCompletedLevel() && TinyTutorialUI.tt.CanShowPopup(popupData)) {
                TinyTutorialUI.tt.PopupData = popupData;
                TinyTutorialUI.tt.Show();
            } else {
				TutorialPopupUI.tp.ShowPopup(popupData);
				while (TutorialPopupUI.tp.isShowing) yield return null;
            }           
        }

        // Optional blueprint
        if (levelBP != null) {
            yield return StartCoroutine(levelBP.BeforeLevelStart());
        }

		StartPlaying ();
    }

    void ShowLevelBrief() {
        PuzzleBriefUI.pbui.LocalizationKey = GameMode.gm.briefLocalizationKey;
        PuzzleBriefUI.pbui.BriefIcon = GameMode.gm.briefIcon;
        PuzzleBriefUI.pbui.Show();
    }

	public void StartPlaying() {
		// Runs when the level sets a powerup or any powerup is unlocked, so activePowerup may be
		// null here.
		if (jsonData.activePowerup != null || ProgressionManager.pm.GetUnlockedPowerups().Count > 0) {
			SlotMachine.sm.Play (jsonData.activePowerup);
        }

		isPlaying = true;
		GameUI.gu.Show ();
		
		if (StartPlayingMethods != null) StartPlayingMethods ();

		Slingshot.ss.LoadShooter();
	}

	public override void Leave() {
        base.Leave();

		GameUI.gu.Hide ();
	}

	/// <summary>
	/// Clears the level fields; IsPlayingDaily reports true afterwards because levelButton is null.
	/// </summary>
	public void RemoveLevel() {
		levelButton = null;
		levelID = string.Empty;
		levelJSON = string.Empty;
		levelData = null;
		levelBackgroundTheme = null;
		jsonData = null;
		reward = null;
		stats = null;
		isPlaying = false;
		levelBP = null;

		if (RemoveLevelMethods != null) RemoveLevelMethods();
	}

	/// <summary>
	/// Keeps jsonData and the other level fields, so the session rebuilds from the same parsed
	/// data, including a powerup assigned earlier.
	/// </summary>
	public void RetryLevel() {
		if (RemoveLevelMethods != null) RemoveLevelMethods ();

		StartCoroutine (StartLevelSession ());
	}

	public int GetLevelNumber() {
		if (levelButton == null) return -1;
		
		return levelButton.LevelNumber;
	}

    public bool IsPlayingDaily() {
        return levelButton == null;
    }

	public bool HasReward() {
		return !string.IsNullOrEmpty(reward);
	}

	public bool IsCoinReward() {
		return GetRewardAsCoins () > 0;
	}

	/// <summary>
	/// Example: a reward of "25" gives 25, while "Chest", "-5" and null each give 0.
	/// </summary>
	public int GetRewardAsCoins() {
		if (!HasReward ()) return 0;

		int parsedInt;
		if (!int.TryParse (reward, out parsedInt)) return 0;

		if (parsedInt <= 0) return 0;

		return parsedInt;
	}

	static bool ShouldSkipLevelBrief() {
		return Debug.isDebugBuild && Variables.skipLevelBrief;
	}

	bool LevelHasTutorial() {
		if (levelData == null) return false;
		if (string.IsNullOrEmpty (levelData.tutorialAtStart)) return false;

		return true;
	}
	 
	/// <summary>
	/// Example: on a route of length 50, level 50 unlocks nothing and level 49 unlocks the next
	/// level.
	/// </summary>
	public bool UnlocksNewLevel() {
		// Daily doesn't unlock.
		if (IsPlayingDaily ()) return false;

		// Can't unlock past already unlocked.
		if (GetLevelNumber () == ProgressionManager.pm.GetCurrentRoute().Length) return false;

		return true;
	}
}
