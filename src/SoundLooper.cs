using UnityEngine;

/// <summary>
/// Loops one sound effect on its own AudioSource until told to stop, e.g. the slingshot's aiming
/// sound while the player drags.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundLooper : MonoBehaviour {
    public SoundEffect loopSound;

    private AudioSource source;

    private void Awake() {
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Called every frame while aiming, so a loop that is already playing is left alone.
    /// </summary>
    public void StartLooping() {
        if (loopSound == null || source.isPlaying) return;

        loopSound.PlayOn(source, true);
    }

    public void StopLooping() {
        source.Stop();
    }
}
