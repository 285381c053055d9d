/*
 * Level blueprint that shows the "reachedlastlevel" popup on the first slingshot reload while
 * enabled; the handler unsubscribes itself so it shows once, and confirming does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReachedLastLevelLB : LevelBlueprint {

    protected override void OnEnable() {
        Slingshot.OnShooterReloadedMethods += ShopPopup;
    }
    protected override void OnDisable() {
        Slingshot.OnShooterReloadedMethods -= ShopPopup;
    }

    private void ShopPopup(List<BubbleGridObj> ammoMag) {
        Slingshot.OnShooterReloadedMethods -= ShopPopup;
        GenericPopup.PopupData newPopup = new GenericPopup.PopupData() {
            id = "reachedlastlevel",
			pressConfirm = PressConfirm,
        };
        PopupUI.pui.ShowPopup(newPopup);
    }

	private void PressConfirm(){

	}
}
