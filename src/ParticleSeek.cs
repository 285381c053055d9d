/*
 * Each LateUpdate, pulls every live particle toward a target transform, or a fixed world position
 * when none is set, by how far through its lifetime it is. It also runs in edit mode.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem)), ExecuteInEditMode]
public class ParticleSeek : MonoBehaviour
{
	public Transform targetTrans;
	public Vector3 targetWorldPos;
	public bool customAnimationCurve;
	public AnimationCurve animCurve;
		
	private ParticleSystem ps;
		
	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}
			
	void LateUpdate()
	{
		// Reads all live particles into a new array each frame and writes them back after moving
		// them.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
		ps.GetParticles(particles);
		ParticleSystem.Particle particle;
		
		Vector3 targetPos = targetTrans != null ? targetTrans.position : targetWorldPos;
		
		for (int i = 0; i < particles.Length; i++)
		{
			particle = particles[i];
			Vector3 startPos = particle.position;
			
			if (customAnimationCurve)
			{
				// With the custom curve, the lifetime fraction is mapped through animCurve to get
				// the blend toward the target.
				particle.position = Vector3.Lerp(startPos, targetPos, animCurve.Evaluate(GetLifeTimePercentage(particle)));
			}
			else
			{
				// Without a curve, the eased fraction picks an intermediate point and the plain
				// fraction blends toward it, so the pull starts gently and tightens near the end
				// of life.
				Vector3 targetLerpPos = Vector3.Lerp(startPos, targetPos, GetLifeTimePercentage(particle).EaseInExpo());
                particle.position = Vector3.Lerp(startPos, targetLerpPos, GetLifeTimePercentage(particle));
			}
		
			particles[i] = particle;
		}
		
		ps.SetParticles(particles, particles.Length);
	}
		
	static float GetLifeTimePercentage(ParticleSystem.Particle particle)
	{
		// 0 when a particle is born, rising to 1 as its remaining lifetime runs out.
		return 1 - (particle.remainingLifetime / particle.startLifetime);
	}
}
