/*
 * Loads coin bag milestone values from a CSV in Awake, keyed by the first column, and exposes
 * three fixed milestones as properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinbagManager : MonoBehaviour {
    public const int oneStarWorthOfCoins = 2;
    public static CoinbagManager cm;

    [Header("Project refs")]
    public TextAsset coinbagCSV;

    private Dictionary<string, int> coinbagMilestones;

    public int Claimable => coinbagMilestones["coinbag_claimable"];
    public int Full => coinbagMilestones["coinbag_full"];
    public int FullWithBonus => coinbagMilestones["coinbag_fullwithbonus"];

    private void Awake() {
        cm = this;

        coinbagMilestones = new Dictionary<string, int>();
        var sheet = CSVParser.GetSheet(coinbagCSV.text);

        //NOTE: Starts at 1, skipping header (keys)
        for (int x = 1; x < sheet.GetLength(1); x++) {
            var key = sheet[0, x];
            // int.Parse throws on a non-numeric cell, and each property throws if its key row is
            // missing.
            var milestone = int.Parse(sheet[1, x]);

            coinbagMilestones.Add(key, milestone);
        }
    }
}
