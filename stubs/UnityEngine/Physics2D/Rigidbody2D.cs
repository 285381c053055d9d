// Stand-in for UnityEngine.Rigidbody2D (headless engine stand-in): the body type and velocity are held as values;
// there is no simulation (dropped grid objects only fall for looks, and are pooled after a timed pop).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] float m_Mass = 1f;
        Vector2 m_Velocity;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set { m_BodyType = value; if (value == RigidbodyType2D.Static) m_Velocity = Vector2.zero; }
        }
        public Vector2 velocity { get => m_Velocity; set { if (m_BodyType != RigidbodyType2D.Static) m_Velocity = value; } }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            m_Velocity += force / m_Mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
    }
}
