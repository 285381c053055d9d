/*
 * Drives a route's level buttons on the map. On Awake it registers with ProgressionManager under
 * its route asset's name. SetLevelsLockedOrUnlocked fills the buttons array from the child
 * transforms, so GetLevelButton works only after that call. Each child gets a state, a star score
 * and its level data, and the particle lifetime and path follow the current level.
 */
using Lordarex;
using BLINDED_AM_ME;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class LevelRoute : MonoBehaviour
{
	public int Length
	{
		get
		{
			return routeData.levels.Length;
		}
	}

	public LVLRouteData routeData;
	public PowerupGameObjs powerupRewardGameObjs;
	
	LevelButton[] buttons;

	const int currentLevelInEditorDebug = 10; 

	void Awake()
	{
		if (ProgressionManager.pm != null)
		{
			ProgressionManager.pm.RegisterRoute(routeData.name, this);
		}
		else
		{
			Debug.LogException("Progression manager not found, check script execution order.".ToException());
		}
	}

	public LevelButton GetLevelButton(int levelNumber)
	{
		return buttons[levelNumber - 1]; 
	}

	public void SetLevelsLockedOrUnlocked(int currentLevel)
	{
		buttons = new LevelButton[transform.childCount]; 

		for(int i = 0; i < transform.childCount; i++) 
		{
			buttons[i] = transform.GetChild(i).GetComponent<LevelButton>();

			LevelButton.LevelButtonState levelButtonState;

			// With currentLevel 3, children 0 and 1 (levels 1 and 2) are Completed, child 2 is
			// LastUnlocked and the rest are Locked.
			if(i + 1 > currentLevel)
			{
				levelButtonState = LevelButton.LevelButtonState.Locked; 
			}
			else if (i + 1 == currentLevel)
			{
				levelButtonState = LevelButton.LevelButtonState.LastUnlocked; 
			}
			else
			{
				levelButtonState = LevelButton.LevelButtonState.Completed; 
			}
		
			int starHighScore = 0; 
			
			// Outside play mode, as with the editor context menu, ProgressionManager is not
			// queried and stars stay 0.
			if(Application.isPlaying)
			{
				starHighScore = ProgressionManager.pm.GetStarHighScore(i + 1); 
			}

			LevelData levelData;
			routeData.TryGetLevelData(i+1, out levelData);

			buttons[i].SetLevelData(i, levelButtonState, starHighScore, this, levelData);
		}

		var ps = GetComponent<ParticleSystem>();
		var main = ps.main;
		if (currentLevel < 2)
		{
			main.startLifetime = 0f;
		}
		else
		{
			// Level 4, for example, gives a start lifetime of 12.
			main.startLifetime = currentLevel * 3f;
		}

		GetComponent<Path_Comp>().UpdatePath(currentLevel);
	}


	[ContextMenu("Update Path")]
	void UpdatePath()
	{
		SetLevelsLockedOrUnlocked(currentLevelInEditorDebug); 
	}
}
