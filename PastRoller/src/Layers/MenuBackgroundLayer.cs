/*
 * Builds a GUI screen holding one menu background image and preloads the image through the owning
 * game state. The screen is registered with the GUI manager only after the game state reports that
 * loading has completed. Alpha reads and writes the screen's opacity.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;

namespace PastRoller.Layers
{
    public class MenuBackgroundLayer : Layer
    {
        #region Properties

        private readonly Screen _backgroundScreen;
        private readonly Image _backgroundImage;

        public float Alpha
        {
            get { return _backgroundScreen.Alpha; }
            set { _backgroundScreen.Alpha = value; }
        }

        public MenuBackgroundLayer(GameState gameState) : base(gameState)
        {
            _backgroundScreen = new Screen(true, false, null);

            _backgroundImage = new Image("Textures/UI/LannoRix_Menu") { Scale = new Vector2(1f, 1f) };
            GameState.PreLoad(_backgroundImage);

            _backgroundScreen.Add(_backgroundImage);

            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        private void OnGameStateLoadingCompleted(object sender, System.EventArgs e)
        {
            // The handler removes itself first, so the screen is added only once even if
            // LoadingCompleted is raised again.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_backgroundScreen);
        }

        #endregion
    }
}
