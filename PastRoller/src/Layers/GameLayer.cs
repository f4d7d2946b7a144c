/*
 * Loads a level's 3D layer: the content folder and scene name come from the PlayGameState level
 * number, then the level's scene environment is set on the active camera and the camera's far
 * plane is matched to that environment's visible distance. When loading completes, the handler
 * unsubscribes itself and clears the GUI manager.
 */
namespace PastRoller.Layers
{
    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Rendering;
    using Indiefreaks.Xna.Rendering.Camera;
    using Indiefreaks.Xna.Rendering.Gui;
    using Microsoft.Xna.Framework.Content;
    using System;

    public class GameLayer : SunBurnLayer
    {
        /// <summary>
        /// The game state must be a PlayGameState, or the casts throw; level 2 gives
        /// "Content-Level2" and "Scenes/Scene_Level2".
        /// </summary>
        public GameLayer(GameState gameState)
            : base(gameState, "Content-Level" + ((PlayGameState)gameState).Level, "Scenes/Scene_Level" + ((PlayGameState)gameState).Level)
        {
            GameState.LoadingCompleted += OnLoadingComplete;
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            base.LoadContent(catalogue, manager);
            // The environment has to be loaded first because the far plane reads its
            // VisibleDistance; the active camera must be a Camera3D for the cast.
            GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment =
                manager.Load<SynapseGaming.LightingSystem.Core.SceneEnvironment>("Environment/Environment_Level" + ((PlayGameState) GameState).Level);
            ((Camera3D) GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera).FarPlaneDistance =
                GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment.VisibleDistance;
        }

        private void OnLoadingComplete(object sender, EventArgs e)
        {
            // Removing the handler makes the GUI clear happen once, on the first completed load
            // only.
            GameState.LoadingCompleted -= OnLoadingComplete;
            // Fixes the issue with the fading label that stays after loading! (pretty ugley but works)
            GameState.SunBurn.GetManager<IGuiManager>().Clear();
        }
    }
}
