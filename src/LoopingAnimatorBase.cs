using DG.Tweening;
using UnityEngine;

public class LoopingAnimatorBase : MonoBehaviour
{
	protected Sequence loopSequence;
	
	public float duration;
	
	public virtual void InitializeSequence()
	{

	}
	
	public virtual void SetAnimPosition()
	{	
		if (loopSequence == null)
		{
			Debug.Log("Loop Sequence is null!!");
			return;
		}
		
		// Offsets the phase by local position, so neighbouring animators run out of step. Example:
		// at (10, 0) the seed is -0.86 s.
		float seed = transform.localPosition.x * -0.1f * 0.86f;
		seed += transform.localPosition.y * -0.1f * 0.86f;
		
		// Wraps the phase into [0, duration) and then stretches it over one loop of the sequence,
		// which is twice duration for the two-step subclasses.
		float playBackTime = (Time.time + seed).Mod(duration);
		float finalTime = playBackTime.Remap(0, duration, 0, loopSequence.Duration(false));

        loopSequence.fullPosition = finalTime;
	}
	
	public virtual void Play()
	{
        if (loopSequence == null || loopSequence.IsPlaying()) return;

        loopSequence.Play();
	}

	public virtual void ResetValues()
	{
		
	}
}
