using UnityEngine;

/// <summary>
/// Base for text components that fill themselves on Start; subclasses find their components first,
/// then set the text.
/// </summary>
public class LocalizedElement : MonoBehaviour {

    protected virtual void Start() {
        GetComponents();
        UpdateLocalizedElement();
    }

    protected virtual void GetComponents() {}

    protected virtual void UpdateLocalizedElement() {}

    /// <summary>
    /// Can be called from outside to update localization
    /// </summary>
    /// <param name="lm">Containing the language that will be used for translations</param>
    public virtual void UpdateLocalizedElement(LocalizationManager lm) {}
}
