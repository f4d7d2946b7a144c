/*
 * Shows a log-off menu with a countdown. The menu is created hidden, preloaded through the game
 * state, and added to the GUI manager once loading completes. Activate then drives the countdown
 * from a repeating timer until the menu hides itself.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using PastRoller.UI;
using Indiefreaks.Xna.Rendering.Gui;
using LannoRix.Utils;

namespace PastRoller.Layers
{
    public class PlayerLogOffLayer : Layer
    {
        private PlayerLogOffMenu _playerLogOffMenu = null;
        
        public PlayerLogOffLayer(GameState gameState)
            : base(gameState)
        {
            _playerLogOffMenu = new PlayerLogOffMenu() {IsVisible = false};

            GameState.PreLoad(_playerLogOffMenu);
            GameState.LoadingCompleted += OnLoadingCompleted;
        }

        /// <summary>
        /// Shows the menu with the starting value, then on each timer tick decrements and
        /// redisplays it. For example, seconds = 3 shows 3, 2, 1, 0, then hides the menu and stops
        /// the timer. A start of 0 or less is hidden at the first tick.
        /// </summary>
        public void Activate(int seconds)
        {
            _playerLogOffMenu.IsVisible = true;
            _playerLogOffMenu.UpdateLogOffTimer(seconds);
            Timer.Create(1, true, delegate (Timer waitingForTimer)
            {
               _playerLogOffMenu.UpdateLogOffTimer(--seconds);
               if (seconds <= 0)
               {
                   _playerLogOffMenu.IsVisible = false;
                   waitingForTimer.Stop();
               }
            });
        }
        
        private void OnLoadingCompleted(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnLoadingCompleted;
            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_playerLogOffMenu);
        }
    }
}
