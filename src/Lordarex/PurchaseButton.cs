/*
 * A purchase button that displays the store price for iapId. If the purchaser is already
 * initialized, Start writes the live localized price. Otherwise it shows the cached price and
 * subscribes to the initialization event, which replaces the cached price once.
 */
using TMPro;
using UnityEngine;

namespace Lordarex
{
	public class PurchaseButton : UIButton
	{
		public string iapId;
		public TMP_Text priceTextComp;

		protected override void Start()
		{
			base.Start();
			// Skips the store lookup when the game is not in play mode.
			if (!Application.isPlaying)
			{
				return;
			}
			if(Purchaser.p.IsInitialized())
			{
				SetPriceText();
			}
			else
            {
				string previousPrice = Purchaser.p.GetCachedLocalizedPrice(iapId);
				priceTextComp.SetText(previousPrice);
				Purchaser.OnInitializedPurchaserMethods += SetPriceText;
            }
		}

		private void SetPriceText()
		{
			// Unsubscribes first, so the price is written once whether this runs directly from
			// Start or from the initialization event.
			Purchaser.OnInitializedPurchaserMethods -= SetPriceText;

			string price = Purchaser.p.GetLocalizedPrice(iapId);
			priceTextComp.SetText(price);
		}
	}

}
