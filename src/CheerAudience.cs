/*
 * Cheers when a score event reports the maximum score, firing every hand, the particle system, a
 * sound and a UI kudos effect. The event handler is hooked in OnEnable and removed in OnDisable,
 * and a five-second debounce on timeAtCheer limits how often it fires.
 */
using UnityEngine;
using DG.Tweening;

public class CheerAudience : MonoBehaviour
{
    public SoundQue cheerSound;

    public ParticleSystem ps;

    private CheerHand[] cheerHands;

    /// <summary>
    /// Starts at 0, so no score-triggered cheer happens in the first five seconds of play.
    /// </summary>
    private float timeAtCheer;


    void Awake()
    {
        cheerHands = transform.GetComponentsInChildren<CheerHand> ();
    }

    void OnEnable()
    {
        ScoreManager.OnGotScoreMethods += ScoreManager_OnGotScoreMethods;
    }

    void OnDisable()
    {
        ScoreManager.OnGotScoreMethods -= ScoreManager_OnGotScoreMethods;
    }

    void ScoreManager_OnGotScoreMethods(int scoreGot)
    {
        if (ScoreManager.IsMaxScore(scoreGot))
        {
            if (IsReadyToCheer ())
            {
                Cheer ();                   
            }
        }
    }

    bool IsReadyToCheer ()
    {
        float cheerTimeDebounceInSeconds = 5;
        return Time.time > timeAtCheer + cheerTimeDebounceInSeconds;
    }

    /// <summary>
    /// The context-menu path skips the debounce but still restarts it.
    /// </summary>
    [ContextMenu ("Cheer")]
    public void Cheer ()
    {
        for (int i = 0; i < cheerHands.Length; i++)
        {
            cheerHands [i].Cheer ();
        }

        ps.Play ();        

        SoundEffectManager.sem.PlaySound (cheerSound);

        GameUI.gu.PlayKudosTextParticle ();

        timeAtCheer = Time.time;
    }
}
