/*
 * Before the level starts, a player without the watering can gets it unlocked, sees the three-cans
 * screen and the can, and the start waits until that screen closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThreeFreeCansLB : LevelBlueprint {

    public override IEnumerator BeforeLevelStart() {
        if (PlayerDataManager.pdm.playerData.IsWateringCanUnlocked()) {yield break;}

        PlayerDataManager.pdm.UnlockWateringCan();
        ThreeFreeCansUI.threeCansUI.Show();
        WateringCan.wc.SetActive(true);

        while (ThreeFreeCansUI.threeCansUI.isShowing) {
            yield return null;
        }
    }

}
