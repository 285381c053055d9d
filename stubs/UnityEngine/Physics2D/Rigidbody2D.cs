// Stand-in for UnityEngine.Rigidbody2D (headless engine stand-in): the body type is held as a value;
// there is no simulation (dropped grid objects only fall for looks, and are pooled after a timed pop).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { }
    }
}
