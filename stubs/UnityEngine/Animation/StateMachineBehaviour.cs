// Stand-in for UnityEngine.StateMachineBehaviour and UnityEngine.AnimatorStateInfo (headless engine stand-in):
// the Animator calls a state's behaviours as it leaves the state.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_FullPath;

        /// <summary>True for the state's name ("State") or its path ("Layer.State").</summary>
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return m_FullPath != 0 && (h == m_Name || h == m_FullPath);
        }
    }
}
