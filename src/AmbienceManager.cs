using UnityEngine;

/// <summary>
/// Loops the background ambience of the board the player is on, on its own AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AmbienceManager : MonoBehaviour {
    public static AmbienceManager am;

    public SoundEffect mapAmbience;
    public SoundEffect puzzleAmbience;

    private AudioSource ambienceSource;
    private SoundEffect currentAmbience;

    private void Awake() {
        am = this;
        ambienceSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The ambience already playing is kept going; a board without ambience stops it.
    /// </summary>
    public void StartPlayingAmbience(BoardEnum board) {
        SoundEffect ambience = board == BoardEnum.Map ? mapAmbience : board == BoardEnum.Puzzle ? puzzleAmbience : null;
        if (ambience == currentAmbience && ambienceSource.isPlaying) return;

        currentAmbience = ambience;
        if (ambience == null) {
            ambienceSource.Stop();
            return;
        }

        ambience.PlayOn(ambienceSource, true);
    }
}
