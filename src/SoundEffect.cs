using UnityEngine;

/// <summary>
/// One clip with the volume and pitch it is played at.
/// </summary>
[CreateAssetMenu(fileName = "SoundEffect", menuName = "Lordarex/SoundEffect", order = 1000)]
public class SoundEffect : SoundQue {
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume = 1f;
    public float pitch = 1f;

    public override SoundEffect GetSoundEffect() {
        return this;
    }

    /// <summary>
    /// Plays this effect on the source from the source's current time.
    /// </summary>
    public void PlayOn(AudioSource source, bool loop) {
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();
    }
}
