using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGuestReachesTheMainScreen()
        {
            using (var game = Game.AtMain("용사"))
            {
                Assert.Contains("ui_gnb_main", game.Host.Show("UI Root"));
            }
        }
    }
}
