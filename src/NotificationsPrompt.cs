/*
 * Decides on and shows a one-time prompt for notifications. It qualifies only on iPhone, only when
 * the player has not been prompted before, and only when one of the first GetCurrentLevel() levels
 * on the current route carries the notifications map event. Showing it saves the prompted flag at
 * once. Confirming schedules a daily reminder and shows a coin reward.
 */
using Lordarex;
using UnityEngine;
using System;

public class NotificationsPrompt
{
	private const string notificationsPromtId = "notificationsPromt";

	public bool IsShowingPopup {
		get { return PopupUI.pui.isShowing; }
	}
	
	public bool ShouldShowPopup()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer) return false;
		
		if (PlayerDataManager.pdm.playerData.meta.hasBeenPromptedForNotifs) return false;

		var currentRoute = ProgressionManager.pm.GetCurrentRoute();

		for (var i = 0; i < ProgressionManager.pm.GetCurrentLevel(); i++)
		{
			if (String.Equals(currentRoute.routeData.levels[i].MapEvent, notificationsPromtId))
			{
				return true;
			}
		}

		return false;
	}
	
	public void ShowPopup()
	{
		GenericPopup.PopupData popupData = new GenericPopup.PopupData()
		{
			id = "notifsprompt",
			pressConfirm = PressConfirm,
			pressClose = () => {}
		};
				
		PopupUI.pui.ShowPopup(popupData);
				
		PlayerDataManager.pdm.SaveHasBeenPromptedForNotifs(true);
	}
	
	private void PressConfirm()
	{
		LocalNotificationManager.localNotifs.ScheduleDailyReminder();
		
		CoinRewardUI.crui.SetId("notifsprompt_subscribe");
		CoinRewardUI.crui.SetAmount(CoinManager.GetCoinReward("notifsprompt_subscribe"));
		CoinRewardUI.crui.Show();
	}
}
