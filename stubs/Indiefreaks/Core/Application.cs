// Stand-in for the Indiefreaks framework's application: a MonoGame Game that loads game states
// (showing a loading state meanwhile), runs input, timers, interpolators, the SunBurn managers,
// the current state and its layers, draws the GUI screens and a full-screen fade overlay.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    public class Application : Game
    {
        private static Interpolator _fade;
        private static Timer _fadeDelay;
        private static Color _fadeColor;
        private static float _fadeAlpha;
        private readonly List<GameState> _replaced = new List<GameState>();
        private GameState _loadingState;
        private SpriteBatch _spriteBatch;
        private Texture2D _pixel;

        public Application(string name, string contentRoot)
        {
            Instance = this;
            GraphicsDeviceManager = new GraphicsDeviceManager(this);
            // GUI controls may draw into their own render targets mid-frame: keep the back buffer.
            GraphicsDeviceManager.PreparingDeviceSettings += (sender, e) =>
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            Content.RootDirectory = contentRoot;
            Input = new InputManager();
            Storage = new StorageManager(name);
        }

        public static Application Instance { get; private set; }
        // The state being loaded or played.
        public static GameState GameState { get; private set; }
        public static SceneInterface SunBurn { get; private set; }
        public static InputManager Input { get; private set; }
        public static StorageManager Storage { get; private set; }
        public static GraphicsDeviceManager Graphics { get { return Instance.GraphicsDeviceManager; } }

        public GraphicsDeviceManager GraphicsDeviceManager { get; private set; }
        public Color ClearDeviceColor { get; set; }

        public static void Run<T>() where T : Application, new()
        {
            using (T application = new T())
            {
                application.Run();
            }
        }

        public static void FadeIn(Color color, float duration)
        {
            FadeIn(color, duration, 0f);
        }

        public static void FadeIn(Color color, float duration, float delay)
        {
            Fade(color, 0f, duration, delay);
        }

        public static void FadeOut(Color color, float duration)
        {
            Fade(color, 1f, duration, 0f);
        }

        // The overlay goes from its current opacity to the target one; a new fade replaces the
        // running one (a delayed fade replaces it once its delay is over).
        private static void Fade(Color color, float to, float duration, float delay)
        {
            if (_fadeDelay != null)
            {
                _fadeDelay.Stop();
            }
            if (delay > 0f)
            {
                _fadeDelay = Timer.Create(delay, false, tick => Fade(color, to, duration, 0f));
                return;
            }
            if (_fade != null)
            {
                _fade.Stop();
            }
            _fadeColor = color;
            _fade = Interpolator.Create(_fadeAlpha, to, duration, step => _fadeAlpha = step.Value, null);
        }

        public void LoadGameState(GameState gameState)
        {
            LoadGameState(gameState, null);
        }

        // The new state is initialised and its pre-loaded hosts load one per frame while the
        // loading state (loaded at once) is updated and drawn; the replaced states and the loading
        // state are disposed when it has finished. A new state starts without fade overlay.
        public void LoadGameState(GameState gameState, GameState loadingState)
        {
            if (GameState != null)
            {
                _replaced.Add(GameState);
            }
            if (_loadingState != null)
            {
                _replaced.Add(_loadingState);
            }
            if (_fadeDelay != null)
            {
                _fadeDelay.Stop();
            }
            if (_fade != null)
            {
                _fade.Stop();
            }
            _fadeAlpha = 0f;
            GameState = gameState;
            _loadingState = loadingState;
            gameState.Initialize();
            if (loadingState != null)
            {
                loadingState.Initialize();
                while (!loadingState.LoadNext())
                {
                }
                loadingState.CompleteLoading();
            }
        }

        protected override void Initialize()
        {
            SunBurn = new SceneInterface();
            SunBurn.AddManager(new CameraManager(SunBurn));
            InitializeSunBurn();
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _pixel = new Texture2D(GraphicsDevice, 1, 1);
            _pixel.SetData(new[] { Color.White });
            base.Initialize();
        }

        // Full screen is entered again from a window of the back buffer's size, so that the window
        // also fills the screen where nothing honours the full-screen request (Xvfb).
        protected override void BeginRun()
        {
            base.BeginRun();
            if (GraphicsDeviceManager.IsFullScreen)
            {
                GraphicsDeviceManager.IsFullScreen = false;
                GraphicsDeviceManager.ApplyChanges();
                GraphicsDeviceManager.IsFullScreen = true;
                GraphicsDeviceManager.ApplyChanges();
            }
        }

        // Adds the game's managers to SunBurn.
        protected virtual void InitializeSunBurn()
        {
        }

        // XNA's form of OnExiting, which the game overrides.
        protected virtual void OnExiting(object sender, EventArgs args)
        {
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
            OnExiting(sender, (EventArgs)args);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Input.Update(gameTime);
            Timer.Update(elapsed);
            Interpolator.Update(elapsed);
            SunBurn.Update(gameTime);

            GameState state = GameState;
            if (state == null)
            {
                return;
            }
            if (state.IsLoadingComplete)
            {
                state.UpdateWithLayers(gameTime);
                return;
            }
            if (_loadingState != null)
            {
                _loadingState.UpdateWithLayers(gameTime);
            }
            if (state.LoadNext())
            {
                if (_loadingState != null)
                {
                    _replaced.Add(_loadingState);
                    _loadingState = null;
                }
                state.CompleteLoading();
                GameState[] replaced = _replaced.ToArray();
                _replaced.Clear();
                foreach (GameState old in replaced)
                {
                    old.Dispose();
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(ClearDeviceColor);
            GameState state = GameState != null && !GameState.IsLoadingComplete ? _loadingState : GameState;
            if (state != null)
            {
                state.DrawLayers(gameTime);
            }
            IGuiManager gui = SunBurn.GetManager<IGuiManager>(false);
            if (gui != null)
            {
                gui.Render(_spriteBatch);
            }
            if (_fadeAlpha > 0f)
            {
                _spriteBatch.Begin();
                _spriteBatch.Draw(_pixel, GraphicsDevice.Viewport.Bounds, _fadeColor * _fadeAlpha);
                _spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
