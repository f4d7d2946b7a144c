/*
 * Owns a trial purchase menu, fades it in and out, and reacts to how the purchase ends. The
 * constructor builds the menu hidden and hooks its events. The menu joins the GUI manager only
 * after the game state finishes loading, and the content catalogue in LoadContent. Activate and
 * Deactivate run half-second alpha fades.
 */
using System;
using LannoRix.Utils;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using PastRoller;
using PastRoller.UI;

namespace PastRoller.Layers
{
    public class TrialLayer : Layer, IContentHost
    {
        private readonly WindowsTrialMenu _trialMenu;

        public TrialLayer(GameState gameState) : base(gameState)
        {
            _trialMenu = new WindowsTrialMenu
            {
                IsVisible = false
            };

            _trialMenu.PurchaseCancelled += OnPurchaseCancelled;
            _trialMenu.PurchaseCompleted += OnPurchaseCompleted;

            GameState.LoadingCompleted += OnGameStateLoadingComplete;
        }

        private void ResetEvents()
        {
            _trialMenu.PurchaseCancelled -= OnPurchaseCancelled;
            _trialMenu.PurchaseCompleted -= OnPurchaseCompleted;
        }

        public void Activate()
        {
            // Alpha starts at 0 so the fade always begins from invisible, whatever a previous fade
            // left behind.
            _trialMenu.Alpha = 0.0f;
            _trialMenu.IsVisible = true;

            Interpolator.Create(0, 1, 0.5f, delegate(Interpolator step)
            {
                _trialMenu.Alpha = step.Value;
            },
                                delegate(Interpolator completed)
                                {
                                    // Focus is granted only once the menu is fully faded in.
                                    _trialMenu.SetFocus();
                                });
        }

        public void Deactivate()
        {
            _trialMenu.Alpha = 1.0f;
            // Unlike Activate, focus is removed immediately rather than when the fade ends.
            _trialMenu.LoseFocus();

            Interpolator.Create(1, 0, 0.5f, delegate(Interpolator step)
            {
                _trialMenu.Alpha = step.Value;
            },
                                delegate(Interpolator completed)
                                {
                                    _trialMenu.IsVisible = false;
                                });
        }

        private void OnPurchaseCancelled(object sender, EventArgs e)
        {
            Deactivate();

            // Only a BaseGameState is sent back to the main menu; any other state just sees the
            // menu fade out.
            if (GameState is BaseGameState)
                ((BaseGameState)GameState).OnReturnToMainMenu();
        }

        private void OnPurchaseCompleted(object sender, EventArgs e)
        {
            // Both purchase handlers are unhooked after a completed purchase, while a cancel keeps
            // them attached so the menu still responds next time.
            ResetEvents();

            Deactivate();
            
        }

        

        private void OnGameStateLoadingComplete(object sender, EventArgs e)
        {
            // Unsubscribing first means the screen is added at most once, even if loading
            // completes again.
            GameState.LoadingCompleted -= OnGameStateLoadingComplete;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_trialMenu);
        }


        public void LoadContent(IContentCatalogue catalogue, Microsoft.Xna.Framework.Content.ContentManager manager)
        {
            catalogue.Add(_trialMenu);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
