// Stand-in for Anima2D's SpriteMeshAnimation: holds the frame index the scripts set; nothing is drawn.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshAnimation : MonoBehaviour
    {
        [SerializeField] int m_Frame;

        public int frame { get => m_Frame; set => m_Frame = value; }
    }
}
