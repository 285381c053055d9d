/*
 * Holds one level's settings, built from a SheetData row plus its JSON text asset. The game mode
 * and blueprint strings are resolved to Types with Type.GetType. The reward string is read either
 * as the literal "Chest" or as a type name.
 */
using Lordarex;
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class LevelData
{
	public readonly string id;
	public Type gameMode;
	[SerializeField] private readonly Type levelBlueprint;
	public readonly string reward; 
	public readonly string tutorialAtStart; 
	[SerializeField] private readonly string mapEvent;

	[SerializeField] 
	private readonly TextAsset jsonTextAsset; 

	public LevelData(LVLRouteData.SheetData sheetData, TextAsset jsonTextAsset)
	{
		this.id = sheetData.id; 
		// Type.GetType returns null for a name it cannot resolve, so gameMode and levelBlueprint
		// can end up null.
		this.gameMode = Type.GetType(sheetData.gameMode);
		this.levelBlueprint = Type.GetType(sheetData.levelBlueprint);
		this.reward = sheetData.reward;
		this.tutorialAtStart = sheetData.tutorialAtStart;
		this.mapEvent = sheetData.mapEvent;
		this.jsonTextAsset = jsonTextAsset; 
	}

	public Type LevelBlueprint
	{
		get
		{
			return levelBlueprint;
		}
	}

	public TextAsset JsonTextAsset
	{
		get
		{
			return jsonTextAsset;
		}
	}

	public bool HasChestReward
	{
		get
		{
			return String.Equals(reward, "Chest"); 
		}
	}

	public string MapEvent
	{
		get
		{
			return mapEvent;
		}
	}
	
	public bool TryGetRewardAsType(out Type rewardType)
	{
		rewardType = null;
		// A chest reward is not a type name, so this returns false without trying to resolve it.
		if (String.Equals(reward, "Chest")) return false;
		rewardType = Type.GetType(reward);
		return rewardType != null;
	}
}
