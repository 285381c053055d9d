using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one music track at a time, looping, on its own AudioSource: the map's or the puzzle's music,
/// or the win and lose music.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour {
    public static MusicManager mm;

    public SoundEffect mapMusic;
    public SoundEffect gameMusic;
    public SoundEffect winMusic;
    public SoundEffect loseMusic;

    private AudioSource musicSource;
    private SoundEffect currentTrack;
    private Coroutine fadeRoutine;

    private void Awake() {
        mm = this;
        musicSource = GetComponent<AudioSource>();
    }

    public void StartPlayingTrack(BoardEnum board) {
        switch (board) {
            case BoardEnum.Map:
                StartPlayingTrack(mapMusic);
                break;
        }
    }

    /// <summary>
    /// Switches to the track at once. Asking for the track that is already playing keeps it going
    /// instead of starting it over, unless it is fading out.
    /// </summary>
    public void StartPlayingTrack(SoundEffect track) {
        if (track == currentTrack && musicSource.isPlaying && fadeRoutine == null) return;

        StopFade();
        currentTrack = track;
        if (track == null) {
            musicSource.Stop();
            return;
        }

        track.PlayOn(musicSource, true);
    }

    /// <summary>
    /// Fades the current track to silence over the given seconds and stops it.
    /// </summary>
    public void FadeOutCurrentTrack(float seconds) {
        if (!musicSource.isPlaying) return;

        StopFade();
        fadeRoutine = StartCoroutine(FadeOut(seconds));
    }

    private IEnumerator FadeOut(float seconds) {
        float startVolume = musicSource.volume;
        for (float t = 0; t < seconds; t += Time.deltaTime) {
            musicSource.volume = Mathf.Lerp(startVolume, 0, t / seconds);
            yield return null;
        }

        musicSource.Stop();
        currentTrack = null;
        fadeRoutine = null;
    }

    private void StopFade() {
        if (fadeRoutine == null) return;

        StopCoroutine(fadeRoutine);
        fadeRoutine = null;
    }
}
