/*
 * Fills a legacy UI Text with the key's localized string, either on Start or when asked with a
 * given manager.
 */
using UnityEngine.UI;

public class LocalizedText : LocalizedElementWithKey {
    Text textComponent;

    protected override void GetComponents() {
        textComponent = GetComponent<Text>();
    }

    protected override void UpdateLocalizedElement() {
        textComponent.text = LocalizationManager.lm.GetLocalizedText(key);
    }

    public override void UpdateLocalizedElement(LocalizationManager lm) {
        GetComponent<Text>().text = lm.GetLocalizedText(key);
    }
}
