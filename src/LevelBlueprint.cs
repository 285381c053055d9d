using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-level hook component. It is registered as the static instance and destroys itself when the
/// level is removed.
/// </summary>
public class LevelBlueprint : MonoBehaviour {
  public static LevelBlueprint lb;

  void Awake() {
    lb = this;
  }

  void Start() {
    BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
  }

  void OnRemoveLevel() {
    BoardManager.bm.Puzzle.RemoveLevelMethods -= OnRemoveLevel;

    if(lb == this)
      lb = null;

    // This destroys only the component, not its GameObject.
    GameObject.Destroy(this);
  }

  /// <summary>
  /// Use this method to add things that need time to setup before the level starts.
  /// </summary>
  public virtual IEnumerator BeforeLevelStart() {
    yield break;
  }

  protected virtual void OnEnable() {
    
  }

  protected virtual void OnDisable() {
    
  }
}
