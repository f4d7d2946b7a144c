/*
 * Wraps one HUDMenu, so PlayGameState drives the HUD only through this layer. Each Activate,
 * Deactivate and Activated member passes straight through to the menu. Update also advances the
 * menu with the frame time. The menu is pre-loaded in the constructor and added to the GUI manager
 * once the state's loading completes.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using PastRoller.SceneEntities;
using PastRoller.UI;

namespace PastRoller.Layers
{
    /// <summary>
    /// Hosts the HUD menu for PlayGameState and refreshes it every frame.
    /// </summary>
    public class HUDLayer : Layer
    {
        private readonly HUDMenu _hudMenu;

        public HUDLayer(PlayGameState gameState) : base(gameState)
        {
            _hudMenu = new HUDMenu();
            GameState.PreLoad(_hudMenu);
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        /// <summary>
        /// This 'new' property hides Layer.IsVisible. The setter keeps the layer and the menu in
        /// step, but the getter reads only the menu. Code that sets IsVisible through a Layer
        /// reference reaches only the base property and leaves the menu as it was.
        /// </summary>
        public new bool IsVisible
        {
            get { return _hudMenu.IsVisible; }
            set { base.IsVisible = value; _hudMenu.IsVisible = value; }
        }

        public bool LevelTitleActivated { get { return _hudMenu.LevelTitleActivated; } }
        public bool ScoringActivated { get { return _hudMenu.ScoringActivated; } }
        public bool NarrationActivated { get { return _hudMenu.NarrationActivated; } }

        public void ActivateLevelTitle() { _hudMenu.ActivateLevelTitle(); }
        public void ActivateHUD() { _hudMenu.ActivateHUD(); }
        public void ActivateScoring() { _hudMenu.ActivateScoring(); }
        public void ActivateNewRecord() { _hudMenu.ActivateNewRecord(); }
        public void ActivateLivePoints(float multiplier, int livePoints) { _hudMenu.ActivateLivePoints(multiplier, livePoints); }
        public void ActivateFeed(Marker.MarkerState markerState) { _hudMenu.ActivateFeed(markerState); }
        public void ActivateControllerLocked() { _hudMenu.ActivateControllerLocked(); }
        public void DeactivateControllerLocked() { _hudMenu.DeactivateControllerLocked(); }
        public void ActivateNarrationstartImage(int life) { _hudMenu.ActivateNarrationStartImage(life); }

        /// <summary>
        /// HideAll clears the menu's individual parts first. The layer and the menu are then both
        /// hidden through the property above.
        /// </summary>
        public void Deactivate()
        {
            _hudMenu.HideAll();
            IsVisible = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The menu is advanced after the layer's own update, every frame, whatever the menu's
            // visibility.
            _hudMenu.UpdateMenu(gameTime);
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // Unsubscribing first means the menu is added to the GUI manager only once.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_hudMenu);
        }
    }
}
