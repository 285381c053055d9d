using UnityEngine;

/// <summary>
/// A cue that plays one of its sound effects, picked at random each time, so repeated sounds such
/// as bubble pops vary.
/// </summary>
[CreateAssetMenu(fileName = "RandomSound", menuName = "Lordarex/RandomSound", order = 1000)]
public class RandomSound : SoundQue {
    public SoundEffect[] soundEffects;

    public override SoundEffect GetSoundEffect() {
        return soundEffects[Random.Range(0, soundEffects.Length)];
    }
}
