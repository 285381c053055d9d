/// <summary>
/// Reward kinds; none is 0, so it is the default value.
/// </summary>
public enum RewardType
{
    none,
    Coin,
    WateringCan
}
