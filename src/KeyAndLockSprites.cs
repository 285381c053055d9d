using UnityEngine;

/// <summary>
/// The key and lock sprites, one per group letter: index 0 is group A. LockGridObj wraps larger
/// indexes around the array.
/// </summary>
[CreateAssetMenu(fileName = "KeyAndLockSprites", menuName = "Lordarex/Key And Lock Sprites", order = 1000)]
public class KeyAndLockSprites : ScriptableObject
{
    public Sprite[] keyAndLockSprites;
}
