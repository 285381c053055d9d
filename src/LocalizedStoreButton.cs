/*
 * Shows the coin count of the parent purchase button's item, formatted into the localized
 * "store_button_coin" text.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class LocalizedStoreButton : LocalizedElement {
    TMP_Text textComponent;
    int numberOfCoins;

    protected override void GetComponents() {
        textComponent = GetComponent<TMP_Text>();
        numberOfCoins = (int) Purchaser.p.GetElementData(GetComponentInParent<Lordarex.PurchaseButton>().iapId);
    }

    protected override void UpdateLocalizedElement() {
        SetText(textComponent, LocalizationManager.lm, numberOfCoins);
    }

    public override void UpdateLocalizedElement(LocalizationManager lm) {
        // Does not use the values cached in Start; it reads the count from the "Data" column of
        // the IAPData resource, and int.Parse throws if that cell is not a whole number.
        string stringValue = Resources.Load<TextAsset>("IAPData").text;
        var number = CSVParser.GetElement(GetComponentInParent<Lordarex.PurchaseButton>().iapId, "Data", stringValue);
        SetText(GetComponent<TMP_Text>(), lm, int.Parse(number));
    }

    private static void SetText(TMP_Text textComponent, LocalizationManager lm, int numberOfCoins) {
        textComponent.SetTextAndAutoSize(string.Format(lm.GetLocalizedText("store_button_coin"), numberOfCoins));
    }
}
