// The start: the scene loads, first-run defaults are saved and the splash shows.
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheSplashAndSavesDefaults()
        {
            using var game = new Game();
            string screen = game.Screen();
            Assert.Contains("[Splash]", screen);
            Assert.Contains("TAP TO START", screen);
            Assert.DoesNotContain("exception", screen);
            string prefs = game.Prefs();
            Assert.Contains("CurrentCharacter = character_default", prefs);
            Assert.Contains("UnlockedTorches = torch_default;", prefs);
        }
    }
}
