using UnityEngine;

/// <summary>
/// Sits on a leaves state of the powerup plant's animator and, when the state ends, clears the
/// PowerupPlant flag that the powerup reload waits on.
/// </summary>
public class PlantLeavesAnimEnd : StateMachineBehaviour {
    public enum LeavesAnim { In, Out }

    public LeavesAnim leavesAnim;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (leavesAnim == LeavesAnim.In) {
            PowerupPlant.pp.isPlayingLeavesInAnim = false;
        } else {
            PowerupPlant.pp.isPlayingLeavesOutAnim = false;
        }
    }
}
