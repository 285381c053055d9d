using System;

/// <summary>
/// A min and max pair set in the inspector.
/// </summary>
[Serializable]
public struct Range {
    public float min;
    public float max;
}
