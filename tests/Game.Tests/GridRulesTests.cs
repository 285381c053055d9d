/*
 * Checks how the hex grid numbers its slots, where each slot sits and which slots border it, and
 * checks that CSV sheets are indexed by column first and then by line. Test parallelization is
 * turned off for the whole assembly because HostRun swaps the process-wide Console.Out and the
 * game runs through shared static singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The hex grid the aim snaps to and matches are counted on, and the CSV sheets the economy reads.</summary>
    public class GridRulesTests
    {
        [Fact]
        public void SlotsAlternateElevenAndTenPerRowWithOddRowsShiftedHalfACellAndKnowTheirNeighbours()
        {
            Assert.Equal(new Vector2Int(10, 0), GridSlotManager.GetGridSlot(10).coordinate);
            var firstOfSecondRow = GridSlotManager.GetGridSlot(11);
            Assert.Equal(new Vector2Int(0, -1), firstOfSecondRow.coordinate);
            // Odd rows are shifted half a cell to the right, and rows sit 0.86 units apart going
            // down.
            Assert.Equal(new Vector2(0.5f, -0.86f), firstOfSecondRow.localPosition);
            // Row 1 holds only ten slots (11 to 20), so slot 21 starts row 2.
            Assert.Equal(new Vector2Int(0, -2), GridSlotManager.GetGridSlot(21).coordinate);
            // A point near slot 11's centre snaps to the same slot object.
            Assert.Same(firstOfSecondRow, GridSlotManager.GetGridSlot(new Vector2(0.6f, -0.8f)));
            Assert.Equal(new[] { 0, 1, 12, 21, 22 }, GridSlotManager.GetNeighbourSlotsIndexes(11, true).OrderBy(i => i));
        }

        [Fact]
        public void CsvSheetIsIndexedByColumnThenLine()
        {
            var sheet = CSVParser.GetSheet("id,coins\ndaily_complete,30\nmagpie_complete,10");
            Assert.Equal("magpie_complete", sheet[0, 2]);
            Assert.Equal("30", sheet[1, 1]);
            Assert.Equal("10", CSVParser.GetElement("magpie_complete", "coins", "id,coins\ndaily_complete,30\nmagpie_complete,10"));
            // The blank CRLF lines produce no entries.
            Assert.Equal("30", CSVParser.GetColumnAsDict("coins", "id,coins\r\n\r\ndaily_complete,30\r\n\r\n")["daily_complete"]);
        }
    }
}
