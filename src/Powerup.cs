/*
 * Base for power-up bubbles: sets the face's eye and mouth sprites for one of three moods and
 * resets mood and activation flags when the object returns to the pool. The face transform and its
 * three renderers are found by child name on first use and reused afterwards. Subclasses override
 * GetAOE, which yields an empty list here, and can use the shared camera shake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Powerup : BubbleGridObj {
  [Header("Asleep")]
  public Sprite eyeLeftAspleep;
  public Sprite eyeRightAspleep;
  public Sprite mounthAspleep;

  [Header("Happy")]
  public Sprite eyeLeftHappy;
  public Sprite eyeRightHappy;
  public Sprite mounthHappy;

  [Header("Angry")]
  public Sprite eyeLeftAngry;
  public Sprite eyeRightAngry;
  public Sprite mounthAngry;

  public SoundQue angrySQ;

  #region Powerup

  public enum Mood {
    Asleep,
    Happy,
    Angry
  }

  [Space(10)]
  Mood mood;

  SpriteRenderer eyeLeft;
  SpriteRenderer eyeRight; 
  SpriteRenderer mounth;
  Transform _face = null;
  
  Transform face {
    get {
      // Looked up once by child name under spriteTrans and cached.
      if (_face == null) _face = spriteTrans.Find("Face");
      return _face;
    }
  }

  protected bool powerupHasAddedTargetsToDamage = false;
  protected bool powerupHasBeenActivated = false;

  public override void Pooled() {
    base.Pooled();
    // Reused objects start Happy with both activation flags cleared.
    SetMood(Mood.Happy);

    powerupHasBeenActivated = false;
    powerupHasAddedTargetsToDamage = false;
  }

  public virtual void SetMood(Mood newMood) {
    mood = newMood;

    // The null check on eyeLeft guards all three renderer lookups, so they run on the first call
    // only.
    if (eyeLeft == null) {
      eyeLeft = face.Find("Eye_left").GetComponent<SpriteRenderer>();
      eyeRight = face.Find("Eye_right").GetComponent<SpriteRenderer>();
      mounth = face.Find("Mounth").GetComponent<SpriteRenderer>();
    }

    switch (mood) {
      case Mood.Asleep:
        eyeLeft.sprite = eyeLeftAspleep;
        eyeRight.sprite = eyeRightAspleep;
        mounth.sprite = mounthAspleep;
        break;

      case Mood.Happy:
        eyeLeft.sprite = eyeLeftHappy;
        eyeRight.sprite = eyeRightHappy;
        mounth.sprite = mounthHappy;
        break;

      case Mood.Angry:
        eyeLeft.sprite = eyeLeftAngry;
        eyeRight.sprite = eyeRightAngry;
        mounth.sprite = mounthAngry;
        break;
    }
  }
  #endregion

  #region PowerupUtilities

  protected virtual void PowerUpShake() {
    EZCameraShake.CameraShaker.Instance.ShakeOnce(2, 1, 0, 1f);
  }

  public virtual List<int> GetAOE(GridSlot startingSlot, Vector2 angle) {
    return new List<int>();
  }

  #endregion

  /// <summary>
  /// A fixed sorting order of 200 keeps the power-up drawn above everything else.
  /// </summary>
  protected override void MoveToTop() {
    // always display above everything else
    sortingGroupComp.sortingOrder = 200;
  }
}
