/// <summary>
/// Holds the per-level figures that the analytics stats events read. MovesUsed and WaterCansUsed
/// are set from outside. MovesLeft, MovesUsedPercent, Stars and TimesBoughtExtraMoves are read live
/// from the slingshot, board, star meter and coin purchaser singletons each time their getter runs.
/// </summary>
public class GameStats {
    private float movesUsed;
    private float movesLeft;
    private float movesUsedPercent;
    private float stars;
    private float waterCansUsed;
    private float timesBoughtExtraMoves;

    public float MovesUsed {
        get { return movesUsed; }
        set { movesUsed = value; }
    }
    public float MovesLeft {
        get {
            movesLeft = Slingshot.ss.ammoMagazine.Count;
            return movesLeft;
        }
    }

    public float MovesUsedPercent {
        get {
            float ammoLoaded = BoardManager.bm.Puzzle.jsonData.ammoStash.Length;
            // This is the fraction of the level's ammo stash spent: 12 used out of a 20-entry
            // stash gives 0.6. With an empty stash, float division yields Infinity, or NaN when
            // nothing was used.
            movesUsedPercent = MovesUsed / ammoLoaded;
            return movesUsedPercent;
        }
    }
    public float Stars {
        get { return StarMeter.sm.Stars; }
    }
    public float WaterCansUsed {
        get { return waterCansUsed; }
        set { waterCansUsed = value; }
    }
    public float TimesBoughtExtraMoves {
        get {
            timesBoughtExtraMoves = CoinPurchaser.cp.timesExtraMovesBoughtThisLevelSession;
            return timesBoughtExtraMoves;
        }
    }
}
