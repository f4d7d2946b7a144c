/*
 * Shows one full-screen texture until a timeout or a button press, then sets a completion flag.
 * The constructor creates the sprite batch, LoadContent loads the texture, and Draw stretches that
 * texture across the screen, so LoadContent must run before Draw. BeginDraw adds up frame time and
 * reads player one's input. After more than five seconds, or on Start or A, it sets
 * DisplayComplete and starts a fade out and a fade in to black.
 */
using Microsoft.Xna.Framework;
using XNA = Microsoft.Xna.Framework.Graphics;

using Indiefreaks.Xna.Core;
using SynapseGaming.LightingSystem.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Rendering;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.Layers
{
    ///<Summary>
    /// Splash layer that shows a full screen image until a timeout or a button press.
    ///<Summary>
    public class IxreRelLayer : Layer, IContentHost
	{
        XNA.SpriteBatch _spriteRenderer;
        XNA.Texture2D _backgroundTexture;
        /// <summary>
        /// Only BeginDraw sets this, and only to true, so once set it stays true for the life of
        /// the layer.
        /// </summary>
        bool _displayComplete;

        public bool DisplayComplete
        {
            get { return this._displayComplete;  }
        }

        /// <summary>
        /// Seconds summed across BeginDraw calls and compared with the five-second timeout.
        /// </summary>
        float elapsedTime;

		public IxreRelLayer(GameState gameState)
            : base(gameState)
		{
            // Created once here and released only in the finalizer.
            this._spriteRenderer = new XNA.SpriteBatch(base.GameState.Application.GraphicsDeviceManager.GraphicsDevice);
            this.elapsedTime = 0.0f;
		}

        /// <summary>
        /// The finalizer frees graphics objects; the texture is null unless LoadContent ran, and is
        /// then left alone.
        /// </summary>
        ~IxreRelLayer()
        {
            _spriteRenderer.Dispose();
            if (_backgroundTexture != null)
                _backgroundTexture.Dispose();
        }

        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
            this._backgroundTexture = manager.Load<XNA.Texture2D>("Textures/t1280x720");
        }

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}

		#endregion

        #region Overrided Methods (BeginDraw, Draw)

        /// <summary>
        /// Completes the layer after a timeout or when Start or A is pressed
        /// </summary>
        public override void BeginDraw(GameTime gameTime)
		{
            base.BeginDraw ( gameTime );
            // At 60 frames per second each frame adds about 0.0167. After about 300 frames the
            // total passes 5, and the strict greater-than test then ends the display.
            this.elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            PlayerInput p = Application.Input.GetPlayerInput(PlayerIndex.One);

            if (this.elapsedTime > 5 || p.Buttons.Start.IsPressed || p.Buttons.A.IsPressed)
            {
                this._displayComplete = true;
                Application.FadeOut(Color.Black, 0.25f);
                Application.FadeIn(Color.Black, 0.25f, 0.25f);
            }
		}

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            for (int i = 0; i < 8; i++)
            {
                Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
            }
    
            this._spriteRenderer.Begin();
            // The width comes from GameConfig.ScreenWidth but the height comes from the current
            // viewport, so the texture is stretched to that size whatever its own dimensions.
            this._spriteRenderer.Draw(this._backgroundTexture, new Rectangle(0, 0, GameConfig.ScreenWidth, this._spriteRenderer.GraphicsDevice.Viewport.Height), Color.White);
            this._spriteRenderer.End();
        }

        #endregion
    }
}
