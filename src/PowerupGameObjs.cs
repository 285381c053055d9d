using System;

/// <summary>
/// The objects a route shows for its powerup rewards (LevelRoute.powerupRewardGameObjs). Nothing in
/// the game reads it yet, so it holds nothing.
/// </summary>
[Serializable]
public class PowerupGameObjs {
}
