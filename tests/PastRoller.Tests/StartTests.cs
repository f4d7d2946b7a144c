using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PastRoller.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _fixture;

        public StartTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SplashesEndOnSpaceThenTheMainMenuShowsPressSpace()
        {
            _fixture.Game.LoadGameState(new IntroductionGameState(_fixture.Game));
            _fixture.Play(0.5f);
            Assert.IsType<IntroductionGameState>(Application.GameState);
            _fixture.Press(Keys.Space);
            _fixture.Play(0.5f);
            _fixture.Press(Keys.Space);
            _fixture.PlayUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete);
        }
    }
}
