/*
 * Checks that the game starts cleanly: the introduction splashes end on Space, the main menu then
 * loads, and splash objects that are collected without being loaded do not break the running game.
 */
using System;
using System.Runtime.CompilerServices;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Input;
using PastRoller.Layers;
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
            // Passes only once the main menu has finished loading.
            _fixture.PlayUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete);
        }

        [Fact]
        public void SplashLayersAndImagesCollectedBeforeLoadingLeaveTheGameRunning()
        {
            // NoInlining keeps the objects created in Unloaded out of this method's frame, so the
            // forced collection and finalizers can reclaim them before the next frames run.
            Unloaded(Application.GameState);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            _fixture.Play(0.1f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Unloaded(GameState state)
        {
            new IxreRelLayer(state);
            new ControllerSplashLayer(state);
            new AnimatedImage("Textures/UI/gauge", AnimatedImage.Orientation.horizontal, 6, 6, false);
        }
    }
}
