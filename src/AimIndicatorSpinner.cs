using UnityEngine;

/// <summary>
/// This is the outer animation/spinning piece of the aim indicator, it's pooled and
/// spins while it is in use, playing its particles.
/// </summary>
public class AimIndicatorSpinner : PoolableObject {

	public Transform spinner;
	public ParticleSystem[] pSystems;

	Vector3 rot;
    bool shouldSpin = true;

	public override void RequestedFromPool() {
		base.RequestedFromPool();
        shouldSpin = true;
        for(int i = 0; i < pSystems.Length; i++) {
            pSystems[i].Play();
        }
    }

    public override void Pooled() {
		base.Pooled();
        shouldSpin = false;
        for(int i = 0; i < pSystems.Length; i++) {
            pSystems[i].Stop();
        }
    }

    void Update() {
        if(shouldSpin) {
            Spin();
        }
    }

    void Spin() {
        // This eases toward 50 degrees ahead each frame, which works out to a steady spin of about
        // 250 degrees per second.
        rot = Vector3.Lerp(rot, new Vector3(rot.x, rot.y, rot.z + 50), Time.deltaTime * 5);
        spinner.localEulerAngles = rot;
    }

    public void SetAnimPos() {
        // This angle is computed but never applied. The rotation comes from time alone, so all
        // spinners line up in phase.
        float angle = (transform.localPosition.x * -.1f) * .86f;
        angle += (transform.localPosition.y * -.1f) * .86f;

        float time = Time.time.Mod(1);
        float newRot = time.Remap(0, 1, 0, 360);
        rot = new Vector3(rot.x, rot.y, newRot);
        spinner.localEulerAngles = rot;
    }
}
