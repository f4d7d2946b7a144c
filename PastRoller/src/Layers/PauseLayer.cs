/*
 * Wraps a pause menu that starts hidden, is preloaded with the game state, and is added to the GUI
 * manager once loading completes. Activate and Deactivate switch its visibility and focus. Each
 * one is guarded, so calling it twice in a row does nothing. The menu's resume, retry and
 * main-menu clicks are passed on to the owning game state, which the handlers cast to
 * PlayGameState.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using PastRoller.UI;

namespace PastRoller.Layers
{
    public class PauseLayer : Layer
    {
        #region Properties

        private readonly PauseMenu _pauseMenu;

        #endregion

        public PauseLayer(GameState gameState) : base(gameState)
        {
            _pauseMenu = new PauseMenu { IsVisible = false };
            _pauseMenu.ResumeClicked += OnContinueButtonClicked;
            _pauseMenu.MainMenuClicked += OnReturnToMainMenuButtonClicked;
            _pauseMenu.RetryClicked += OnTryAgainButtonClicked;
            GameState.PreLoad(_pauseMenu);

            // wait for gameState to finish loading
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        /// <summary>
        /// Detaches all three click handlers. Only the main-menu path calls this, so after it runs
        /// the menu's buttons no longer reach this layer.
        /// </summary>
        private void ResetEvents()
        {
            _pauseMenu.ResumeClicked -= OnContinueButtonClicked;
            _pauseMenu.MainMenuClicked -= OnReturnToMainMenuButtonClicked;
            _pauseMenu.RetryClicked -= OnTryAgainButtonClicked;
        }

        #region PauseMenu

        public void Activate()
        {
            if (!_pauseMenu.IsVisible)
            {
                _pauseMenu.IsVisible = true;
                // The menu is made visible before it takes focus.
                _pauseMenu.SetFocus();
            }
        }

        public void Deactivate()
        {
            if (_pauseMenu.IsVisible)
            {
                // Focus is dropped before the menu is hidden, the reverse of the order in
                // Activate.
                _pauseMenu.LoseFocus();
                _pauseMenu.IsVisible = false;
            }
        }

        /// <summary>
        /// Unlike the other two handlers, this one does not call Deactivate; it only asks the game
        /// state to hide the pause menu.
        /// </summary>
        private void OnContinueButtonClicked(object sender, System.EventArgs e)
        {
            ((PlayGameState)GameState).HidePauseMenu();
        }

        private void OnTryAgainButtonClicked(object sender, System.EventArgs e)
        {
            // The menu is hidden before the retry is requested, and its handlers stay attached for
            // later pauses.
            Deactivate();
            ((PlayGameState)GameState).OnTryAgain();
        }

        private void OnReturnToMainMenuButtonClicked(object sender, System.EventArgs e)
        {
            // Handlers are removed before hiding and leaving, so no later click on this menu can
            // call back into the game state.
            ResetEvents();
            Deactivate();
            ((PlayGameState)GameState).OnReturnToMainMenu();
        }

        #endregion

        private void OnGameStateLoadingCompleted(object sender, System.EventArgs e)
        {
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pauseMenu);
        }
    }
}
