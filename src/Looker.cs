/*
 * Turns this transform to face a target, either once or every frame for a set duration through a
 * coroutine helper.
 */
using UnityEngine;

public class Looker : MonoBehaviour
{
	public Transform target;
	
	public void SetTarget(Transform target)
	{
		this.target = target;
	}
	
	public void LookAtTargetForDuration(float duration)
	{
        StartCoroutine(Lordarex.Utils.ExecuteEveryFrameForDuration(duration, LookAtTarget));
	}

	/// <summary>
	/// Stores the new target first, so the per-frame looks use it.
	/// </summary>
	public void LookAtTargetForDuration(Transform target, float duration)
	{
		this.target = target;
        StartCoroutine(Lordarex.Utils.ExecuteEveryFrameForDuration(duration, LookAtTarget));
	}

    /// <summary>
    /// Logs a warning instead of rotating when no target is set.
    /// </summary>
    public void LookAtTarget()
	{
		if (target)
		{
			transform.LookAt(target);
		}
		else
		{
			Debug.LogWarning("Looker.cs has no target to look at!");
		}
	}

	public void LookAtTarget(Transform target)
	{
		this.target = target;
		transform.LookAt(target);
	}

}
