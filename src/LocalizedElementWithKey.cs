using UnityEngine;

/// <summary> For localized elements that need a key to look up the correct localization text </summary>
public class LocalizedElementWithKey : LocalizedElement {
    /// <summary>
    /// Looked up as is; a missing key shows the key itself.
    /// </summary>
    public string key;
}
