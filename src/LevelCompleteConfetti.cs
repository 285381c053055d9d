using UnityEngine;

/// <summary>
/// The confetti behind the level complete screen: every particle system plays while the screen
/// shows and stops when it hides.
/// </summary>
public class LevelCompleteConfetti : MonoBehaviour
{
    public ParticleSystem[] confettiParticles;

    public void Play()
    {
        for (int i = 0; i < confettiParticles.Length; i++)
        {
            confettiParticles[i].Play();
        }
    }

    public void Stop()
    {
        for (int i = 0; i < confettiParticles.Length; i++)
        {
            confettiParticles[i].Stop();
        }
    }
}
