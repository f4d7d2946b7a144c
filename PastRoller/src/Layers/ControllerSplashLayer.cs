/*
 * Shows a full-width splash image until player one presses Start or A or more than five seconds
 * have passed, then sets a completion flag and starts a fade out and a fade in to black. The
 * constructor creates the sprite batch, and LoadContent picks the texture by the application's
 * language code. BeginDraw adds up elapsed time and checks input each frame, and Draw stretches
 * the texture over the screen.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.Layers
{
    public class ControllerSplashLayer : Layer, IContentHost
    {
        #region Variables

        private SpriteBatch _spriteRenderer;
        private Texture2D _backgroundTexture;

        /// <summary>
        /// Only ever set to true in BeginDraw; nothing in this class clears it.
        /// </summary>
        private bool _displayComplete;

        #endregion

        public bool DisplayComplete
        {
            get { return _displayComplete; }
        }
        private float elapsedTime;

        public ControllerSplashLayer(GameState gameState) : base(gameState)
        {
            _spriteRenderer = new SpriteBatch(GameState.Application.GraphicsDeviceManager.GraphicsDevice);
            elapsedTime = 0f;
        }

        /// <summary>
        /// Both resources are released in the finalizer; the texture is only set once LoadContent
        /// has run, so it is released only if it was loaded.
        /// </summary>
        ~ControllerSplashLayer()
        {
            _spriteRenderer.Dispose();
            if (_backgroundTexture != null)
                _backgroundTexture.Dispose();
        }

        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // The asset name ends with the language code; for a code of "en" it would load
            // "Textures/controller_splash_en".
            _backgroundTexture = manager.Load<Texture2D>("Textures/controller_splash_" + GameApplication.ISOLanguage);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            // Seconds are summed frame by frame, so at 60 frames per second about 300 frames pass
            // before the five-second limit is exceeded.
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            PlayerInput input = Application.Input.GetPlayerInput(PlayerIndex.One);
            // Any one of the three triggers ends the display. The timer is never reset, so once it
            // passes five seconds the branch is entered again on every later frame.
            if (elapsedTime > 5f || input.Buttons.Start.IsPressed || input.Buttons.A.IsPressed)
            {
                _displayComplete = true;
                Application.FadeOut(Color.Black, 0.25f);
                Application.FadeIn(Color.Black, 0.25f, 0.25f);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Sets each of the first eight sampler slots to point filtering with clamped
            // addressing before the sprite batch begins.
            for (int i = 0 ; i < 8 ; i++)
            {
                Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
            }
            _spriteRenderer.Begin();
            // The width comes from the configured screen width and the height from the current
            // viewport, so the texture is stretched to that rectangle whatever its own size.
            _spriteRenderer.Draw(_backgroundTexture, new Rectangle(0, 0, GameConfig.ScreenWidth, _spriteRenderer.GraphicsDevice.Viewport.Height), Color.White);
            _spriteRenderer.End();
        }
    }
}
