/*
 * Builds a hidden game over screen with a localised image and two buttons. Their content is
 * pre-loaded through the game state, and the screen is handed to the GUI manager only once that
 * state's loading has completed. Activate shows and focuses the screen. Each button first hides
 * and unfocuses it, then passes control to the owning state. That state must be a PlayGameState
 * for the casts in the handlers to work.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using LannoRix.Utils;
using PastRoller.UI;

namespace PastRoller.Layers
{
    /// <summary>
    /// Game over page of Story+ (every heart lost): retry the level or go back to the main menu.
    /// </summary>
    public class GameOverLayer : Layer
    {
        private readonly Screen _gameOverScreen;
        private readonly Image _gameOverImage;
        private readonly MenuButton _retryMenuItem;
        private readonly MenuButton _mainMenuMenuItem;

        public GameOverLayer(GameState gameState) : base(gameState)
        {
            // Starts hidden and unfocused; nothing shows until Activate is called.
            _gameOverScreen = new Screen(true, true, GameApplication.PlayerInput) { IsVisible = false };
            _gameOverImage = new Image("Textures/UI/" + GameApplication.ISOLanguage + "/LannoRix_GameOver") { Scale = new Vector2(1f, 1f) };
            _retryMenuItem = new MenuButton(GameTools.localize("RETRY")) { Scale = new Vector2(1f, 1f), X = 70, Y = 560 };
            _retryMenuItem.Clicked += OnRetryClicked;
            _mainMenuMenuItem = new MenuButton(GameTools.localize("MAIN MENU")) { Scale = new Vector2(1f, 1f), X = 70, Y = 600 };
            _mainMenuMenuItem.Clicked += OnMainMenuClicked;

            GameState.PreLoad(_gameOverImage);
            GameState.PreLoad(_retryMenuItem);
            GameState.PreLoad(_mainMenuMenuItem);

            _gameOverScreen.Add(_gameOverImage);
            _gameOverScreen.Add(_retryMenuItem);
            _gameOverScreen.Add(_mainMenuMenuItem);

            // The screen cannot be added to the GUI manager yet, so OnGameStateLoadingCompleted
            // adds it after the pre-loaded content is ready.
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        public void Activate()
        {
            IsVisible = true;
            _gameOverScreen.IsVisible = true;
            _gameOverScreen.SetFocus();
        }

        /// <summary>
        /// Reverses Activate: focus is dropped before the screen and the layer are hidden.
        /// </summary>
        private void Deactivate()
        {
            _gameOverScreen.LoseFocus();
            _gameOverScreen.IsVisible = false;
            IsVisible = false;
        }

        private void OnRetryClicked(object sender, EventArgs e)
        {
            // The page is closed before the state is told to retry, so it is already hidden when
            // the level restarts.
            Deactivate();
            ((PlayGameState)GameState).OnTryAgain();
        }

        private void OnMainMenuClicked(object sender, EventArgs e)
        {
            Deactivate();
            ((PlayGameState)GameState).OnReturnToMainMenu();
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // Unsubscribing first means the screen is added only once, even if the state raises
            // LoadingCompleted again.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_gameOverScreen);
        }
    }
}
