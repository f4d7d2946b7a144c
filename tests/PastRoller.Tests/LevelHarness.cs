/*
 * Runs a playable level without a level scene: it signs player one in through the main menu when
 * needed, loads a PlayGameState, and once the state has its player submits a spawn point, a flat
 * collision strip, the level end, an optional music object and any extra entities to the SunBurn
 * object manager. Start returns only after the title is dismissed and the ball moves, so callers
 * begin in live play. The other helpers read the ball position, the HUD's hearts and gauge, labels
 * and queued time events through Seen's reflection, and pick the shrink key for the current
 * keyboard layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using PastRoller.Components.Sunburn;
using PastRoller.Managers;
using PastRoller.SceneEntities;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.Tests
{
    /// <summary>
    /// Plays a level as the game joins it, with the entities an engine scene would hold: ground
    /// at Y 2 (the ball of radius 1 rolls at Y 3), spawn at X 0, the level end and the music object.
    /// </summary>
    public static class LevelHarness
    {
        public const float Y = 3f;
        /// <summary>
        /// Passed as musicX to leave the music object out; Start tests it with float.IsNaN because
        /// NaN never compares equal to itself.
        /// </summary>
        public const float NoMusic = float.NaN;

        /// <summary>
        /// Places any entity at the given X on the rolling height Y, with no rotation.
        /// </summary>
        public static T At<T>(float x) where T : SceneEntity, new()
        {
            return new T { World = Matrix.CreateTranslation(x, Y, 0) };
        }

        private static SceneObject Music(float x)
        {
            var music = new SceneObject("Music") { World = Matrix.CreateTranslation(x, Y, 0) };
            music.Components.Add(new MusicComponent());
            return music;
        }

        // Frames of 0.1 s where nothing is judged: full-screen menus and overlays draw slowly here.
        public static void WaitUntil(GameFixture f, Func<bool> condition)
        {
            // At 0.1 s per frame, the 20 s limit allows 200 frames before the assertion fails.
            f.PlayUntil(condition, 20f, 0.1f);
        }

        public static void Wait(GameFixture f, float seconds)
        {
            f.Play(seconds, 0.1f);
        }

        public static void Identify(GameFixture f)
        {
            // The fixture game persists across tests, so sign-in is skipped when a player is
            // already identified and PlayerInput is set.
            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null && GameApplication.PlayerInput != null)
                return;
            f.Game.LoadGameState(new MainMenuGameState(f.Game, false, false), new LevelLoadingGameState(f.Game, GameConfig.MAIN_MENU));
            WaitUntil(f, () => Application.GameState.IsLoadingComplete);
            f.Press(Keys.Space);
            WaitUntil(f, () => GameApplication.PlayerInput != null && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null);
            // Gives the prompt time to fade and the menu to open, the same 1.2 s OpenMenu waits.
            Wait(f, 1.2f);
        }

        /// <summary>Loads the level, submits the scene once the session has its player, presses Space past the title.</summary>
        public static PlayGameState Start(GameFixture f, int level, Difficulty difficulty, float speedUp, float endX, float musicX, params SceneEntity[] entities)
        {
            Identify(f);
            // Clears any pause and managers left by an earlier test; the menu mapping is set
            // before loading so Space can dismiss the title.
            GameApplication.EndPause();
            f.Game.ClearManagers();
            f.Game.updateInputMapping(GameApplication.InputMappingType.Menu);
            var state = new PlayGameState(f.Game, level, difficulty, speedUp);
            f.Game.LoadGameState(state, new LevelLoadingGameState(f.Game, level));
            // Entities are only submitted once loading is done and the state has its Player, as
            // the summary requires.
            WaitUntil(f, () => state.IsLoadingComplete && state.Player != null);

            // The ground shares its vertex buffer with another mesh placed before it, 50 units higher.
            var ground = new[] { Y + 49, Y - 1 }.SelectMany(y => new[] { -100f, 0f, 5000f }.Select(x => new VertexPositionNormalTextureBump { Position = new Vector3(x, y, 0) })).ToArray();
            // Six vertices: three at Y 52 (Y + 49) for the mesh placed before, then three at Y 2
            // (Y - 1) spanning X -100, 0 and 5000.
            var buffer = new VertexBuffer(f.Game.GraphicsDevice, VertexPositionNormalTextureBump.VertexDeclaration, ground.Length, BufferUsage.None);
            buffer.SetData(ground);
            var collision = new LevelCollision();
            // VertexBase 3 skips the higher mesh, so collision reads only the strip at Y 2; with 0
            // the ground would sit at Y 52.
            collision.RenderableMeshes.Add(new RenderableMesh { VertexBuffer = buffer, VertexBase = 3, VertexCount = 3, MeshBoundingSphere = new BoundingSphere(Vector3.Zero, 1) });
            var scene = new List<SceneEntity> { At<SpawnPoint>(0), collision, At<EndLevel>(endX) };
            if (!float.IsNaN(musicX))
                scene.Add(Music(musicX));
            foreach (SceneEntity entity in scene.Concat(entities))
                Application.SunBurn.ObjectManager.Submit(entity);

            // Waits until the ball has been placed past X -1000, near the spawn at X 0, and the
            // HUD shows the level title.
            WaitUntil(f, () => BallX(state) > -1000 && Hud(state).LevelTitleActivated);
            f.Press(Keys.Space);
            // Unlike WaitUntil this steps at 1/60 s, so the first moving frame is caught closely.
            f.PlayUntil(() => state.PlayerBall.IsMoving);
            return state;
        }

        public static float BallX(PlayGameState state)
        {
            return state.PlayerBall.World.Translation.X;
        }

        public static void RollTo(GameFixture f, PlayGameState state, float x)
        {
            f.PlayUntil(() => BallX(state) >= x);
        }

        public static UI.HUDMenu Hud(PlayGameState state)
        {
            // Two reflected hops: the state's private _hudLayer, then that layer's _hudMenu.
            return Seen.Get<UI.HUDMenu>(Seen.Get<object>(state, "_hudLayer"), "_hudMenu");
        }

        public static int Hearts(PlayGameState state)
        {
            // Hearts are counted as the visible life images, not read from a lives field.
            return Seen.Get<Control[]>(Hud(state), "_livesImages").Count(c => c.IsVisible);
        }

        public static int Gauge(PlayGameState state)
        {
            Control gauge = Seen.Get<Control>(Hud(state), "_gauge");
            // Returns -1 while the gauge is hidden, otherwise the animation frame it shows.
            return gauge.IsVisible ? Seen.Get<int>(gauge, "currentFrame") : -1;
        }

        public static string Text(object screen, string label)
        {
            return Seen.Get<Label>(screen, label).Text;
        }

        public static List<TimeEvent> TimeEvents()
        {
            // Events are stored per float time key; this flattens every list into one, in
            // dictionary order.
            return Seen.Get<Dictionary<float, List<TimeEvent>>>(Application.SunBurn.GetManager<TimeEventManager>(true), "_timeEvents").Values.SelectMany(l => l).ToList();
        }

        public static Keys ShrinkKey
        {
            // The shrink action sits on Q with AZERTY and on A otherwise, matching where the
            // layout puts the same key.
            get { return GameApplication.CurrentKeyboardType == GameApplication.KeyboardType.Azerty ? Keys.Q : Keys.A; }
        }
    }
}
