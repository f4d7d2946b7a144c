// Stand-in for the Indiefreaks framework's layers: a state's drawing layer, and the SunBurn layer
// that loads a level's content repository and scene and renders the scene every frame with the
// active camera (the plain renderer draws no 3D).
using System;
using System.IO;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering
{
    public class Layer
    {
        public Layer(GameState gameState)
        {
            GameState = gameState;
            IsVisible = true;
        }

        public GameState GameState { get; private set; }
        public Application Application { get { return GameState.Application; } }
        public bool IsVisible { get; set; }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void BeginDraw(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    public class SunBurnLayer : Layer, IContentHost
    {
        private readonly string _contentRepositoryName;
        private readonly string _sceneName;

        public SunBurnLayer(GameState gameState, string contentRepositoryName, string sceneName)
            : base(gameState)
        {
            _contentRepositoryName = contentRepositoryName;
            _sceneName = sceneName;
        }

        public ContentRepository Repository { get; private set; }

        // Engine scenes are not shipped: without the scene file an empty scene is submitted.
        public virtual void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Repository = manager.Load<ContentRepository>(_contentRepositoryName);
            bool sceneShipped = File.Exists(Path.Combine(AppContext.BaseDirectory, manager.RootDirectory, _sceneName + ".xnb"));
            GameState.SunBurn.ObjectManager.Submit(sceneShipped ? manager.Load<Scene>(_sceneName) : new Scene());
        }

        public virtual void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            ICameraManager cameras = GameState.SunBurn.GetManager<ICameraManager>(false);
            Camera3D camera = cameras == null ? null : cameras.ActiveCamera;
            SceneState state = new SceneState { GameTime = gameTime };
            if (camera != null)
            {
                state.View = camera.View;
                state.Projection = camera.Projection;
            }
            GameState.SunBurn.Render(state);
        }
    }
}
