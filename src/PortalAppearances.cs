using UnityEngine;

/// <summary>
/// The look of each portal pair, one per group letter: index 0 is group A.
/// </summary>
[CreateAssetMenu(fileName = "PortalAppearances", menuName = "Lordarex/Portal Appearances", order = 1000)]
public class PortalAppearances : ScriptableObject
{
    public PortalAppearance[] portalAppearances;

    /// <summary>
    /// Indexes past the end, or below zero for a non-letter group, wrap around the array as the
    /// lock sprites do.
    /// </summary>
    public PortalAppearance GetPortalAppearance(int index)
    {
        return portalAppearances[ExtensionMethods.Mod(index, portalAppearances.Length)];
    }
}
