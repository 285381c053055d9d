using UnityEngine;

/// <summary>
/// A sound cue asset: something SoundEffectManager can play. Each kind of cue decides which sound
/// effect plays when it is asked for.
/// </summary>
public abstract class SoundQue : ScriptableObject {

    /// <summary>
    /// The sound effect to play this time.
    /// </summary>
    public abstract SoundEffect GetSoundEffect();
}
