/*
 * Turns a level's JSON text into LevelJsonData using SimpleJSON. ParseJSON reads metadata,
 * resolves type names with Type.GetType for the game mode, powerup, ammo and grid cells, and
 * gathers per-cell settings and addons. The distinct bubble types in the grid are collected before
 * the grid itself is resolved, because "random" cells draw from that list. Bad entries are logged
 * with Debug.LogException and parsing continues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public class LevelJsonData
{
    public string fileName;

	// Level info
	public string title;
	public string author;
	public string comment;
	public int dateCreated;

	// Game mode
	public Type gameModeType;
	public JSONNode gameModeSettings;

	// powerup
	public Type activePowerup;

	// bubbles
	public List<Type> activeTypes;
	/// <summary>
	/// -1 means not yet counted; the value is cached on first read, so later changes to gridObjects
	/// or ammoStash are not reflected.
	/// </summary>
	private int numberOfGridObjects = -1;
	public int  NumberOfGridObjects
	{
		get
		{
			if (numberOfGridObjects == -1)
			{
				// Counts non-null grid entries that are ColorBubble subclasses plus every ammo
				// slot, including empty ones. Example: one bubble cell among three and five ammo
				// slots gives 6.
				numberOfGridObjects = gridObjects.Count(s => s != null && s.IsSubclassOf<ColorBubble>()) + ammoStash.Length;
			}
			
			return numberOfGridObjects;
		}
	}

	// ammo
	public Type[] ammoStash;

	// grids
	public Type[] gridObjects;

	// specific grids
	public AddonData[] addOnDatas;

	public Dictionary<int, JSONNode> gridObjectSettings;

    /// <summary>
    /// This constructor leaves gridObjectSettings null.
    /// </summary>
    public LevelJsonData()
    {
        
    }
    
    public LevelJsonData(string newLevelId)
    {
        fileName = newLevelId;
        
        gridObjectSettings = new Dictionary<int, JSONNode>();
    }
}

public class AddonData
{
	public Type addonType;
	public int bubbleIndex;
	public JSONNode addonSettings;
}

public static class JSONPuzzleParser
{
	public static LevelJsonData ParseJSON(string levelId, string jsonString)
	{
		JSONNode mainJSON = JSON.Parse (jsonString);
		
		LevelJsonData levelData = new LevelJsonData(levelId);
		levelData.title = mainJSON ["title"].Value;
		levelData.author = mainJSON ["author"].Value;
		levelData.comment = mainJSON ["comment"].Value;
		levelData.dateCreated = mainJSON ["dateCreated"].AsInt;

		levelData.gameModeType = Type.GetType(mainJSON["gameMode"].Value);
		levelData.gameModeSettings = mainJSON ["gameModeSettings"];
		
		// Unresolvable or missing powerup names leave activePowerup null.
		if (Type.GetType (mainJSON ["activePowerup"].Value) != null)
		{
			levelData.activePowerup = Type.GetType (mainJSON ["activePowerup"].Value);
		}
		else
		{
			levelData.activePowerup = null;
		}

		levelData.activeTypes = new List<Type> ();
		// Collects each resolvable ColorBubble subclass named in the grid once, in order of first
		// appearance.
		for (int i = 0; i < mainJSON ["gridObjects"].Count; i++)
		{
			if (Type.GetType (mainJSON ["gridObjects"][i]) != null && Type.GetType (mainJSON ["gridObjects"][i]) .IsSubclassOf (typeof(ColorBubble)) && !levelData.activeTypes.Contains (Type.GetType (mainJSON ["gridObjects"][i])))
			{						
				levelData.activeTypes.Add (Type.GetType (mainJSON ["gridObjects"][i]));
			}
		}

		// Sized by ammoAmount; only the indexes listed in specifiedAmmo get a type, and the others
		// stay null.
		levelData.ammoStash = new Type[mainJSON ["ammoAmount"].AsInt];
		for (int i = 0; i < mainJSON ["specifiedAmmo"].Count; i++)
		{
			levelData.ammoStash [mainJSON ["specifiedAmmo"] [i] ["index"].AsInt] = Type.GetType (mainJSON ["specifiedAmmo"] [i] ["type"].Value);
		}

		// Has to run after activeTypes is filled so that "random" cells have types to pick from.
		levelData.gridObjects = GetNewGridObjectsAndSettings(levelData, mainJSON);
		
		levelData.addOnDatas = GetAddons(levelData, mainJSON);
		
		return levelData;
	}

	/// <summary>
	/// Each cell is a type name, "random" or "null"; unknown names are logged and the cell stays
	/// null. Settings under a key such as "index_3" are stored under cell index 3.
	/// </summary>
	private static Type[] GetNewGridObjectsAndSettings(LevelJsonData levelData, JSONNode jsonNode)
	{
		Type[] gridObjectTypes = new Type[jsonNode ["gridObjects"].Count];
		for (int i = 0; i < jsonNode["gridObjects"].Count; i++)
		{
			if (Type.GetType (jsonNode["gridObjects"][i]) != null)
			{
				gridObjectTypes[i] = Type.GetType (jsonNode["gridObjects"][i]);
			}
			else if (jsonNode["gridObjects"][i].Value == "random")
			{
				if (levelData.activeTypes.Count > 0)
				{
					gridObjectTypes[i] = levelData.activeTypes.GetRandomItem();
				}
				else
				{
					// A level with no bubble types of its own picks from the default bubble type
					// list.
					gridObjectTypes[i] = Lordarex.Utils.defaultBubbleTypes.GetRandomItem();
				}
			}
			else if (jsonNode["gridObjects"][i].Value == "null")
			{
				gridObjectTypes[i] = null;
			}
			else
			{
                // Logged without throwing, so the remaining cells are still parsed.
                Debug.LogException(("Tried to generate invalid gridobject " + jsonNode["gridObjects"][i].Value + " in JSON file: " + levelData.fileName).ToException());
			}
			
			// Only cells that have a settings entry are added to the dictionary.
			if (jsonNode["gridObjectSettings"]["index_" + i] != null)
			{
				levelData.gridObjectSettings.Add(i, jsonNode["gridObjectSettings"]["index_" + i]);
			}
		}
		return gridObjectTypes;
	}

    /// <summary>
    /// Returns null, not an empty array, when the level has no addons.
    /// </summary>
    private static AddonData[] GetAddons(LevelJsonData levelData, JSONNode jsonNode)
	{
		// Specific grids
		AddonData[] addonDatas = new AddonData[jsonNode ["addons"].Count];
		if (addonDatas.Length == 0)
		{
			return null;
		}
		
		for (int i = 0; i < addonDatas.Length; i++)
		{
			addonDatas [i] = new AddonData ();
			string addonTypeStr = jsonNode ["addons"] [i] ["type"];
			if (!String.IsNullOrEmpty(addonTypeStr))
			{
				addonDatas [i].addonType = Type.GetType (addonTypeStr);
			}
			else
			{
                // The type stays null, but bubbleIndex and settings are still read for this addon.
                Debug.LogException(("Invalid type " + jsonNode ["addons"][i]["type"] + " when trying to get AddOns for level " + levelData.fileName).ToException());
			}
			addonDatas [i].bubbleIndex = jsonNode ["addons"] [i] ["bubbleIndex"].AsInt;
			addonDatas [i].addonSettings = jsonNode ["addons"] [i] ["settings"];
		}
		return addonDatas;
	}
}
