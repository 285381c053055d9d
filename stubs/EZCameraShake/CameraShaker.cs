// Stand-in for EZ Camera Shake (EZCameraShake): ShakeOnce does nothing visible. Instance is the CameraShaker the
// host put in a scene, or else a plain one made on first use, so it is never null.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        static CameraShaker instance;

        public static CameraShaker Instance
        {
            get { if (instance == null) instance = new CameraShaker(); return instance; }
        }

        void Awake() { instance = this; }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime) => new CameraShakeInstance();
    }

    public class CameraShakeInstance { }
}
