using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps tutorial popup ids to the animated visual prefabs shown in the tutorial popups. An asset
/// referenced by TutorialPopupUI; it also publishes itself in tvd for TinyTutorialUI.
/// </summary>
[CreateAssetMenu(fileName = "TutorialVisualsDict", menuName = "Lordarex/Tutorial Visuals Dict", order = 1000)]
public class TutorialVisualsDict : ScriptableObject
{
    [Serializable]
    public struct TutorialVisual
    {
        public string popupId;
        public GameObject prefab;
    }

    public static TutorialVisualsDict tvd;

    public List<TutorialVisual> visuals = new List<TutorialVisual>();

    void OnEnable()
    {
        tvd = this;
    }

    /// <summary>
    /// An entry without a prefab does not count, so the popup never instantiates null.
    /// </summary>
    public bool ContainsKey(string popupId)
    {
        return GetPrefab(popupId) != null;
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public GameObject GetPrefab(string popupId)
    {
        for (int i = 0; i < visuals.Count; i++)
        {
            if (string.Equals(visuals[i].popupId, popupId))
            {
                return visuals[i].prefab;
            }
        }
        return null;
    }
}
