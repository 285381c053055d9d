using UnityEngine;

/// <summary>
/// Plays sound effects, each on its own PoolableAudioSource from the PoolManager, so sounds can
/// overlap.
/// </summary>
public class SoundEffectManager : MonoBehaviour {
    public static SoundEffectManager sem;

    private void Awake() {
        sem = this;
    }

    /// <summary>
    /// Plays the cue's sound effect for this time. Returns the source it plays on.
    /// </summary>
    public PoolableAudioSource PlaySound(SoundQue soundQue) {
        return PlaySound(soundQue.GetSoundEffect());
    }

    public PoolableAudioSource PlaySound(SoundEffect soundEffect) {
        PoolableAudioSource source = PoolManager.pm.RequestFromPool<PoolableAudioSource>(transform.position, true);
        source.Play(soundEffect);
        return source;
    }
}
