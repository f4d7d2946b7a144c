/*
 * Wraps a PlayerNameMenu in a game layer. The menu is built hidden, preloaded with the game state,
 * and added to the GUI manager once loading completes. Activate fades it in and gives it focus
 * only after the fade ends. When the menu reports a name, the layer fades it out and then raises
 * its own PlayerNameEntered.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using PastRoller.UI;

namespace PastRoller.Layers
{
    public class PlayerNameLayer : Layer
    {
        private readonly PlayerNameMenu _playerNameMenu;
        public event EventHandler PlayerNameEntered;

        public PlayerNameLayer( GameState gameState )
            : base( gameState )
        {
            _playerNameMenu = new PlayerNameMenu { IsVisible = false };
            _playerNameMenu.PlayerNameEntered += OnPlayerNameEntered;

            GameState.PreLoad( _playerNameMenu );
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        ~PlayerNameLayer()
        {
            _playerNameMenu.PlayerNameEntered -= OnPlayerNameEntered;
        }

        void OnGameStateLoadingCompleted( object sender, EventArgs e )
        {
            // Unsubscribing first means the screen is added to the GUI manager only once, even if
            // loading completes again later.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.SunBurn.GetManager<IGuiManager>( true ).AddScreen( _playerNameMenu );
        }

        void OnPlayerNameEntered( object sender, EventArgs e )
        {
            Deactivate();

            if ( PlayerNameEntered != null ) PlayerNameEntered( this, EventArgs.Empty );
        }

        public void Activate()
        {
            _playerNameMenu.IsVisible = true;
            Interpolator.Create( 0f, 1f, 0.5f, step => { _playerNameMenu.Alpha = step.Value; }, completed => { _playerNameMenu.SetFocus(); } );
        }

        public void Deactivate()
        {
            // Focus is dropped at once, before the half-second fade-out starts, so the menu stops
            // taking input while it fades.
            _playerNameMenu.LoseFocus();
            Interpolator.Create( 1f, 0f, 0.5f, step => { _playerNameMenu.Alpha = step.Value; }, completed => { _playerNameMenu.IsVisible = false; } );
        }
    }
}
