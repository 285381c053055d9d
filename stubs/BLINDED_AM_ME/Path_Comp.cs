// Stand-in for BLINDED_AM_ME's Path_Comp (the map route's path mesh): UpdatePath(int) records the level the
// path was last drawn up to; nothing is drawn.
using UnityEngine;

namespace BLINDED_AM_ME
{
    public class Path_Comp : MonoBehaviour
    {
        /// <summary>The value of the last UpdatePath call (-1 before any).</summary>
        public int updatedToLevel = -1;

        public void UpdatePath(int level) { updatedToLevel = level; }
    }
}
