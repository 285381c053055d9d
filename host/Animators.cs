using UnityEngine;

namespace Host
{
    /// <summary>
    /// The animator controllers the code drives, declared as data: the states it asks about, how long each
    /// lasts, and the animation events and state behaviours it waits on.
    /// </summary>
    static class Animators
    {
        /// <summary>Sunny: a one-shot layer whose bubble throw releases the bubble half way through.</summary>
        public static RuntimeAnimatorController Sunny()
        {
            var c = new RuntimeAnimatorController { name = "Sunny" };
            var body = c.AddLayer("Base Layer", "Idle");
            body.AddState("Idle", 1f).Looping();
            body.AddState("Flying", 1f).WhenBool("IsFlying").Looping();
            body.AddState("Sad", 1f).WhenBool("IsSad").Looping();
            var oneShot = c.AddLayer("OneShot", "Empty");
            oneShot.AddState("Empty", 0.1f).Looping();
            oneShot.AddState("Wave", 1f).WhenInt("OneShotAnim", 0);
            oneShot.AddState("Cheer", 1f).WhenInt("OneShotAnim", 1);
            oneShot.AddState("ThrowBubble", 0.5f).WhenInt("OneShotAnim", 2).AddEvent(0.25f, "OnBubbleReleased");
            c.Default("OneShotAnim", -1);
            return c;
        }

        public static RuntimeAnimatorController Slingshot()
        {
            var c = new RuntimeAnimatorController { name = "Slingshot" };
            var layer = c.AddLayer("Base Layer", "Slingshot_Idle");
            layer.AddState("Slingshot_Idle", 1f).Looping();
            layer.AddState("Slingshot_Shoot", 0.25f).WhenBool("Shoot");
            layer.AddState("Slingshot_Aim", 1f).WhenBool("IsAiming").Looping();
            return c;
        }

        /// <summary>The plant grows in, then its leaves open and close; the leaves' state behaviours clear the plant's wait flags.</summary>
        public static RuntimeAnimatorController PowerupPlant()
        {
            var c = new RuntimeAnimatorController { name = "PowerupPlant" };
            var plant = c.AddLayer("Base Layer", "Plant_Idle");
            plant.AddState("Plant_Idle", 1f).Looping();
            plant.AddState("PlantIn", 0.8f).WhenTrigger("PlantIn");
            var leaves = c.AddLayer("Leaves", "Leaves_Idle");
            leaves.AddState("Leaves_Idle", 1f).Looping();
            leaves.AddState("LeavesIn", 0.6f).WhenTrigger("LeavesIn")
                .AddBehaviour(LeavesEnd(PlantLeavesAnimEnd.LeavesAnim.In));
            leaves.AddState("LeavesOut", 0.6f).WhenTrigger("LeavesOut")
                .AddBehaviour(LeavesEnd(PlantLeavesAnimEnd.LeavesAnim.Out));
            return c;
        }

        static PlantLeavesAnimEnd LeavesEnd(PlantLeavesAnimEnd.LeavesAnim which)
        {
            var behaviour = ScriptableObject.CreateInstance<PlantLeavesAnimEnd>();
            behaviour.leavesAnim = which;
            return behaviour;
        }

        public static RuntimeAnimatorController Colibri()
        {
            var c = new RuntimeAnimatorController { name = "Colibri" };
            var layer = c.AddLayer("Base Layer", "Colibri_idle");
            layer.AddState("Colibri_idle", 1f).Looping();
            layer.AddState("Colibri_startMoving", 0.3f);
            return c;
        }
    }
}
