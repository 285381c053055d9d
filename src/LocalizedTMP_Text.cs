/*
 * Fills a TextMeshPro text from the localization key, using the global manager on Start or a given
 * manager when updated from outside.
 */
using TMPro;

public class LocalizedTMP_Text : LocalizedElementWithKey {
    TMP_Text textComponent;

    protected override void GetComponents() {
        textComponent = GetComponent<TMP_Text>();
    }

    protected override void UpdateLocalizedElement() {
        textComponent.SetTextAndAutoSize(LocalizationManager.lm.GetLocalizedText(key));
    }

    public override void UpdateLocalizedElement(LocalizationManager lm) {
        GetComponent<TMP_Text>().SetTextAndAutoSize(lm.GetLocalizedText(key));
    }
}
