using Xunit;

namespace Game.Tests
{
    /// <summary>Play in a level, from the start program.</summary>
    public class PlayTests
    {
        [Fact]
        public void AShotStraightUpLandsBetweenTwoRedsAndTheThreePopWithScore()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            string before = game.Run("grid");
            Assert.Contains("15:RedBubble 16:RedBubble", before);
            Assert.Contains("magazine RedBubble YellowBubble ammo 12 score 0", before);

            string after = game.Run("drag 540 1000 540 1400 0.3", "wait 4", "grid");
            Assert.DoesNotContain("15:", after);
            Assert.DoesNotContain("16:", after);
            Assert.Contains("magazine YellowBubble", after);
            Assert.Contains("ammo 11 score 45", after);
        }
    }
}
