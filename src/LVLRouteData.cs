/*
 * Stores a route's levels as an Odin-serialized LevelData array and looks them up by 1-based
 * number; SheetData holds the raw string fields a LevelData is built from.
 */
using Lordarex;
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

[CreateAssetMenu(fileName = "LVLRouteData", menuName = "Lordarex/Level Route", order = 1000)]
public class LVLRouteData : SerializedScriptableObject
{ 
	[NonSerialized, OdinSerialize]
	public LevelData[] levels;

	public bool TryGetLevelData(int levelNumber, out LevelData levelMetaData)
	{
		levelMetaData = null;
		// Level n is stored at index n-1.
		if (levelNumber > levels.Length) return false;
		levelMetaData = levels[levelNumber-1];
		return true;
	}
	
	[Serializable]
	public class SheetData
	{
		public string id;
		public string gameMode;
		public string levelBlueprint;
		public string reward;
		public string tutorialAtStart;
		public string mapEvent;
	}
}
