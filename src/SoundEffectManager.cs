using DoozyUI;
using UnityEngine;

/// <summary>
/// Plays sound effects, each on its own PoolableAudioSource from the PoolManager, so sounds can
/// overlap. The pool lives in the puzzle scene; until it exists no sound is played.
/// </summary>
public class SoundEffectManager : MonoBehaviour {
    public static SoundEffectManager sem;

    private void Awake() {
        sem = this;
    }

    /// <summary>
    /// Plays the cue's sound effect for this time. Returns the source it plays on, or null when
    /// nothing was played.
    /// </summary>
    public PoolableAudioSource PlaySound(SoundQue soundQue) {
        if (soundQue == null) return null;
        return PlaySound(soundQue.GetSoundEffect());
    }

    public PoolableAudioSource PlaySound(SoundEffect soundEffect) {
        if (soundEffect == null || PoolManager.pm == null) return null;

        PoolableAudioSource source = PoolManager.pm.RequestFromPool<PoolableAudioSource>(transform.position, true);
        source.Play(soundEffect);
        return source;
    }

    /// <summary>
    /// The player's sound setting, which SettingsUI keeps in DoozyUI's UIManager.
    /// </summary>
    public static bool IsSoundOn() {
        return UIManager.Instance.isSoundOn;
    }
}
