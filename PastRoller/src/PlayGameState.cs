using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;    //XNA sound
using Microsoft.Xna.Framework.Graphics; //XNA 2D renderer
using Microsoft.Xna.Framework.Media;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Logic;    //logic engine
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Sessions;

using SynapseGaming.LightingSystem.Core;
using LannoRix.Utils;
using PastRoller.SceneEntities;
using Indiefreaks.Xna.Rendering.Particles;
using PastRoller.Layers;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller
{
    /// <summary>
    /// Core play object for the game. This class configures the task objects for
    /// the control sequence of the game then executes those tasks
    /// </summary>
    public class PlayGameState : BaseGameState
    {
        #region Layers
        HUDLayer _hudLayer;
        GameOverLayer _gameOverLayer;
        PauseLayer _pauseLayer;
        GameLayer _gameLayer;
        PlayerNameLayer _playerNameLayer;
        #endregion

        #region Public Properties (SpawnPoint, Player)

        public Vector3 SpawnPoint { get; set; }

        public Logic.Player Player { get; set; }

        public PastRoller.SceneEntities.PlayerBall PlayerBall { get; set; }

        private ChaseCamera3D _camera;

        private bool disposed;

        #endregion

        #region Public Constructor

        public PlayGameState(Application application, int level, Difficulty difficulty, float speedUp) : base(application, level, difficulty, speedUp)
        {
            this.GameStarted = false;

            // Any controller disconnect pauses the level; ResetEvents removes this handler on
            // dispose.
            GameApplication.PlayerInput.Disconnected += OnDisconection;
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
                    // Unsubscribe before the layers are nulled, since ResetEvents still reads
                    // _playerNameLayer.
                    this.ResetEvents();

                    // dispose the renderers
                    this._gameLayer.Repository.Dispose();
                    // Renderers are disposed first and only then cleared from the repository.
                    this._gameLayer.Repository.Clear();

                    this._hudLayer = null;
                    this._gameOverLayer = null;
                    this._pauseLayer = null;
                    this._gameLayer = null;
                    this._playerNameLayer = null;

                    // Drop the camera's hold on the ball before both references are released.
                    this._camera.TargetEntity = null;
                    this._camera = null;

                    this.Player = null; 
                    this.PlayerBall = null;	
				}

				disposed = true;
			}

			base.Dispose(disposing);
		}

        #endregion

        #region Private Methods

        private void ResetEvents()
        {
            // Disconnection
            GameApplication.PlayerInput.Disconnected -= this.OnDisconection;

            // Sessions
            if (SessionManager.CurrentSession != null)
            {
                // Same three handlers Initialize attaches; removing them keeps a closed session
                // from calling back into a disposed state.
                SessionManager.CurrentSession.Starting -= OnSessionStarting;
                SessionManager.CurrentSession.Started -= OnSessionStarted;
                SessionManager.CurrentSession.Ended -= OnSessionEnded;
            }

            // Name Layer
            this._playerNameLayer.PlayerNameEntered -= this.OnPlayerNameEntered;
        }

        private void OnDisconection(object sender, EventArgs e)
        {
            // The pause menu already know how to disable the input.
            this.ShowPauseMenu();
        }

        public void OnGameOver()
        {
            this.GameStarted = false;
            
            this._gameOverLayer.Activate();
            this.GameApplication.updateInputMapping(GameApplication.InputMappingType.Menu);
            // Pausing also disables the player and stops the ball.
            this.PauseSession();
        }

        public void ActivateLivePoints()
        {
            // Passes the current multiplier and live points to the HUD.
            this._hudLayer.ActivateLivePoints(this.Player.Multiplier, this.Player.LivePoints);
        }

        public void ActivateFeed(PastRoller.SceneEntities.Marker.MarkerState markerState)
        {
            this._hudLayer.ActivateFeed(markerState);
        }

        public void ActivateControllerLocked()
        {
            this._hudLayer.ActivateControllerLocked();
        }

        public void DeactivateControllerLocked()
        {
            this._hudLayer.DeactivateControllerLocked();
        }

        #endregion

        #region Overrided Methods (Initialize, Update)

        public override void Initialize()
		{

            // Add the loading Task for the content that we are going to need

            this.PlayerBall = new PastRoller.SceneEntities.PlayerBall(this.SpeedUp) { World = Matrix.CreateTranslation(-9999, 0, 0), UpdateType = UpdateType.Process };
            // The ball is created far off at x = -9999 so it stays out of view until the spawn
            // point is known.
            base.PreLoad(this.PlayerBall);

            // wait for the session to be created
            Timer.Create(1, true, delegate(Timer waitingForSessionCreated)
            {
                // Polls every second until a session exists, then hooks its events and starts it
                // exactly once.
                if (SessionManager.CurrentSession != null)
                {
                    SessionManager.CurrentSession.Starting += OnSessionStarting;
                    SessionManager.CurrentSession.Started += OnSessionStarted;
                    SessionManager.CurrentSession.Ended += OnSessionEnded;
                    SessionManager.CurrentSession.StartSession();
                    waitingForSessionCreated.Stop();
                    return;
                }

                // Polling stops on log-off too, otherwise it would run forever with no session to
                // wait for.
                if (this._isLogOffDuringLoading || this._isLogOff)
                    waitingForSessionCreated.Stop();
            });

            // we add the game layers
            this._gameLayer = new GameLayer(this);
            // Layers are added in draw order, so the pause layer added last sits on top.
            this.AddLayer(this._gameLayer);

            this._playerNameLayer = new PlayerNameLayer(this) { IsVisible = false };
            this.AddLayer(this._playerNameLayer);

            this._hudLayer = new HUDLayer(this);
            this.AddLayer(this._hudLayer);

            this._gameOverLayer = new GameOverLayer(this) { IsVisible = false };
            this.AddLayer(this._gameOverLayer);

            this._pauseLayer = new PauseLayer(this) { IsVisible = false };
            this.AddLayer(this._pauseLayer);

			// camera follow the ball
			this._camera = new ChaseCamera3D(this.Application.GraphicsDevice.Viewport.AspectRatio, MathHelper.PiOver4, 0.1f, 1000.0f);
            this._camera.Position = Vector3.Zero;
            this._camera.TargetPosition = Vector3.Zero;
            // A faster game needs a stiffer camera to keep up, e.g. SpeedUp 1.5 makes it 1.5 times
            // stiffer.
            this._camera.Stiffness *= this.SpeedUp;
            this.SunBurn.GetManager<ICameraManager>(true).Submit(this._camera);

            // particle emitters includes all particles used in the whole game.
            ParticleSystemManager psm = this.SunBurn.GetManager<ParticleSystemManager>(true);
            // Every particle system the game uses is registered once here.
            psm.SubmitParticleSystem(new ParticleSystem("Particles/ballTrail")); // ball trail
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerA"));   // marker feedback A
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerB"));   // marker feedback B
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerX"));   // marker feedback X
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerY"));   // marker feedback Y
            psm.SubmitParticleSystem(new ParticleSystem("Particles/fall1"));     // falling
            psm.SubmitParticleSystem(new ParticleSystem("Particles/SmokeWar1")); // wall hit
            psm.SubmitParticleSystem(new ParticleSystem("Particles/SmokeWar2")); // wall hit
            psm.SubmitParticleSystem(new ParticleSystem("Particles/explosion1"));   // particle hit level 1
            psm.SubmitParticleSystem(new ParticleSystem("Particles/BasicExplosion"));   // particle hit level 2
            psm.SubmitParticleSystem(new ParticleSystem("Particles/bird1")); // birds
            psm.SubmitParticleSystem(new ParticleSystem("Particles/fish1")); // Fish
            psm.SubmitParticleSystem(new ParticleSystem("Particles/bubble")); // bubble
            psm.SubmitParticleSystem(new ParticleSystem("Particles/firework1")); // Firework
            psm.SubmitParticleSystem(new ParticleSystem("Particles/nightclub1")); // Light showon the floor
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerTrailB")); // Trail that follow the player (B)
            psm.SubmitParticleSystem(new ParticleSystem("Particles/markerTrailX")); // Trail that follow the player (X)
            psm.SubmitParticleSystem(new ParticleSystem("Particles/butterfly")); // Butterfly
            psm.SubmitParticleSystem(new ParticleSystem("Particles/dust")); // Dust
            

			base.Initialize();
		}

        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // just quit update during loading and logoff
            if (!this._isLogOffDuringLoading &&
                !this._isLogOff &&
                SessionManager.CurrentSession != null &&
                (SessionManager.CurrentSession.Status == SessionState.InProgress ||
                SessionManager.CurrentSession.Status == SessionState.Paused) &&
                this.IsLoadingComplete)
            {
                // we check to see if we want to show the pause menu.
                if (this.GameStarted && (GameApplication.PlayerInput.Buttons.Back.IsPressed || GameApplication.PlayerInput.Buttons.Start.IsPressed))
                {
                    // Back or Start toggles pause, so the same button both opens and closes the
                    // menu.
                    if (GameApplication.IsPaused)
                        this.HidePauseMenu();
                    else
                        this.ShowPauseMenu();
                } // here we handle input reivew. Press A or Start to go forward to the next narration block.
                else if (!this.GameStarted && (GameApplication.PlayerInput.Buttons.A.IsPressed || GameApplication.PlayerInput.Buttons.Start.IsPressed))
                {
                    // Without a started game, A or Start walks the screens in order: level title,
                    // then scoring, then narration.
                    if (this._hudLayer.LevelTitleActivated)
                    {
                        this.GameApplication.SoundAndVibrationOnButtonClick();
                        this.GameStarted = true;
                        // Return so the same press does not also reach a later branch this frame.
                        return;
                    }
                    else if (this._hudLayer.ScoringActivated)
                    {
                        this.GameApplication.SoundAndVibrationOnButtonClick();
                        Application.FadeIn(Color.Black, 1f);

                        this._hudLayer.ActivateNarrationstartImage(this.Player.Lives);

                        // Out of lives offers retry and main menu instead of next.
                        if (this.Player.Lives > 0)
                            this.ActivateNextButton();
                        else
                            this.ActivateRetryAndMainMenuButtons();
                    }
                    else if (this._hudLayer.NarrationActivated)
                    {
                        this.GameApplication.SoundAndVibrationOnButtonClick();
                        
                        // From the narration screen the press either moves to the next level or
                        // retries, depending on lives left.
                        if (this.Player.Lives > 0)
                            this.OnNextLevel();
                        else
                            this.OnTryAgain();
                    }
                }
                // we check to see if we want to exit through the B button (when the player is success)                
                else if (!this.GameStarted && (GameApplication.PlayerInput.Buttons.B.IsPressed || GameApplication.PlayerInput.Buttons.Back.IsPressed) && this._hudLayer.NarrationActivated)
                {
                    this.GameApplication.SoundAndVibrationOnBackButtonClick();
                    this.OnReturnToMainMenu();
                }
            }
        }
        
        protected override void OnSessionClosed(object sender, EventArgs e)
        {
            // A closed session must stop calling this state's handlers.
            SessionManager.CurrentSession.Starting -= OnSessionStarting;
            SessionManager.CurrentSession.Started -= OnSessionStarted;
            SessionManager.CurrentSession.Ended -= OnSessionEnded;

            // remove the camera from any targeting.
            this._camera.TargetEntity = null;

            // score and life
            int lives = this.Player.Lives;

            this.PlayerBall.Components.Remove(this.Player);

            Timer.Create(1, false, delegate(Timer tick)
            {
                // clear all managers if there is a level to play.
                this.GameApplication.ClearManagers();

                // Only levels 1 to 4 chain to another level, and only with lives left;
                // NONE_LEVEL marks a return to the main menu.
                if (Level >= 1 && Level <= GameConfig.MAX_LEVEL)
                {   // narration level
                    if (lives > 0)
                        base.Application.LoadGameState(
                            new NarrationGameState(base.Application, Level, lives, false, this._difficulty, this.SpeedUp),
                            new LevelLoadingGameState(base.Application, Level)
                        );
                }
                else if (Level == GameConfig.NONE_LEVEL)
                {   // back to main menu.
                    base.Application.LoadGameState(
                        new MainMenuGameState(base.Application, this._onReturnToMainMenuSkipPressStart, false), 
                        new LevelLoadingGameState(base.Application, GameConfig.MAIN_MENU)
                    );
                }
            });
        }

        protected void OnSessionStarting(object sender, EventArgs e)
        {
            // Each new session builds its own Player for player one and attaches it to the ball.
            this.Player = SessionManager.CurrentSession.CreatePlayerAgent<Logic.Player>(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
            this.Player.Difficulty = this._difficulty;
            this.PlayerBall.Components.Add(this.Player);
        }

        protected void OnSessionStarted(object sender, EventArgs e)
        {
            // we start the game and resume
            GameApplication.EndPause();

            // Deactivate unused layers
            this._buttonsLayer.Deactivate();

            // Show the level indications layer
            this._hudLayer.ActivateLevelTitle();

            // enable their components
            Timer.Create(1, true, delegate(Timer waitingForLoadingComplete)
            {
                // Waits for loading to finish before placing the ball and aiming the camera at the
                // spawn point.
                if (!this._isLogOffDuringLoading && !this._isLogOff && this.IsLoadingComplete)
                {
                    this.PlayerBall.World = Matrix.CreateTranslation(this.SpawnPoint);

                    var pos = this.PlayerBall.World.Translation;

                    // camera
                    this._camera.TargetEntity = this.PlayerBall;
                    // Placing the camera at its offsets straight away stops it sweeping in from
                    // the origin.
                    this._camera.Position = pos + this._camera.DesiredPositionOffset;
                    this._camera.TargetPosition = pos + this._camera.TargetPositionOffset;

                    // We immediately submit the player ball
                    this.SunBurn.ObjectManager.Submit(this.PlayerBall);

                    // the player can now play with the ball
                    this.Player.Enabled = true;

                    // A second poll waits for the player to press past the level title, which sets
                    // GameStarted, before letting the ball move.
                    Timer.Create(
                        1,
                        true, 
                        delegate(Timer tick)
                        {
                            if (!this._isLogOffDuringLoading && !this._isLogOff)
                            {
                                // we reactivate the HUD
                                this._hudLayer.IsVisible = true;
                                this._buttonsLayer.IsVisible = true;
                                
                                // we activate the next button as Press Start
                                this._buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, GameTools.localize("NEXT"), "", "", "");
    
                                // Until GameStarted is set, only the NEXT prompt shows.
                                if (this.GameStarted)
                                {
                                    Application.FadeIn(Color.Black, 1f);
                                    this._buttonsLayer.Deactivate();

                                    // Let the player move
                                    this.PlayerBall.IsMoving = true;
    
                                    // reset the player to its initial values (strafing, forward, etc.)
                                    this._hudLayer.ActivateHUD();
                                    // Restart resets the player's values, and the trail is then
                                    // matched to the remaining lives.
                                    this.Player.Restart();
                                    this.PlayerBall.UpdateTrail(this.Player.Lives);

                                    this.GameApplication.updateInputMapping(GameApplication.InputMappingType.Game);

                                    // stop the tick
                                    tick.Stop();
                                }
                            }
                            else
                                tick.Stop();
                        }
                    );

                    // Stops only once setup has run; the inner timer carries on by itself.
                    waitingForLoadingComplete.Stop();
                }

                if (this._isLogOffDuringLoading || this._isLogOff)
                    waitingForLoadingComplete.Stop();
            });
        }

        protected void OnSessionEnded(object sender, EventArgs e)
        {
            this.GameStarted = false;
            this._camera.TargetEntity = null;
        }

        #region Player Actions (Pause, Continue, etc.)
        public void ShowPauseMenu()
        {
            this._pauseLayer.Activate();
            
            // Change the input mapping
            this.GameApplication.updateInputMapping(GameApplication.InputMappingType.Menu);
            
            this.PauseSession();
        }

        public void HidePauseMenu()
        {
            this._pauseLayer.Deactivate();

            // Change the input mapping
            this.GameApplication.updateInputMapping(GameApplication.InputMappingType.Game);

            this.ResumeSession();
        }

        protected override void PauseSession()
        {
            GameApplication.BeginPause();
            // The ball must stop too, or it would keep rolling while the game is paused.
            this.Player.Enabled = false;
            this.PlayerBall.IsMoving = false;
        }

        protected override void ResumeSession()
        {
            GameApplication.EndPause();
            this.Player.Enabled = true;
            this.PlayerBall.IsMoving = true;
        }

        public void OnTryAgain()
        {
            //if the session has ended (in a success level or game over level), then we start a new session.
            if (SessionManager.CurrentSession.Status == SessionState.Ended)
            {
                // An ended session (after success or game over) just restarts; the reset below is
                // for retrying from the pause menu.
                SessionManager.CurrentSession.StartSession();
                return;
            }

            if (GameApplication.IsPaused)
            {
                this._hudLayer.ActivateLevelTitle();

                // stop player from moving
                this.PlayerBall.IsMoving = false;

                // move the player to its initial position
                // Back to the spawn point, and the time events and markers are reset so nothing
                // carries over into the new session.
                this.PlayerBall.World = Matrix.CreateTranslation(this.SpawnPoint);

                // we remove all messages left in the markers.
                Application.SunBurn.GetManager<PastRoller.Managers.TimeEventManager>(true).Reset();
                Application.SunBurn.GetManager<PastRoller.Managers.MarkerManager>(true).Reset();

                // we end the session and start a new one. A new session is building its narration instance.
                SessionManager.CurrentSession.EndSession();

                // The new session is started a second later, once the end has gone through.
                Timer.Create(1, false, delegate(Timer tick)
                {
                    SessionManager.CurrentSession.StartSession();
                });
            }
        }

        public void OnEndLevel()
        {
            // The enabled check keeps the level from ending twice, since PauseSession disables the
            // player.
            if (this.Player.Enabled)
            {
                this.GameStarted = false;
                this.PauseSession();
                this.GameApplication.updateInputMapping(GameApplication.InputMappingType.Menu);
                Application.FadeOut(Color.Black, 1f);

                // Waits one second for the fade-out to finish before showing the name entry or the
                // score.
                Timer.Create(1, false, delegate(Timer tick)
                {
                    // check if the players in the top 10 score. Don't update if the player lost.
                    SaveGame save = this.GameApplication.SaveGame;
                    
                    // A zero score never enters the table, even if there would be room.
                    if (this.Player.Points > 0 && save.IsHighScore(_difficulty, Level, this.Player.Points))
                    {
                        // The handler is attached only here and detached once the name is entered,
                        // so name entry saves a score only after a real high score, and once.
                        this._playerNameLayer.PlayerNameEntered += OnPlayerNameEntered;
                        this._playerNameLayer.Activate();
                    }
                    else
                        this.ShowScoring();
                });
            }
        }

        private void ShowScoring()
        {
            this._hudLayer.ActivateScoring();
            this.ActivateNextButton();
        }

        private void OnPlayerNameEntered(object sender, EventArgs e)
        {
            this._playerNameLayer.PlayerNameEntered -= OnPlayerNameEntered;
            //we save the new high score
            SaveGame save = this.GameApplication.SaveGame;
            // The score is stored under the profile's display name, which is also kept as the last
            // player name.
            save.AddScore(Level, this.Player.IdentifiedPlayer.DisplayName, this.Player.Points, this.Player.Lives, this._difficulty);
            save.PlayerName = this.Player.IdentifiedPlayer.DisplayName;
            save.Save();
            
            // Show the scoring panel
            Application.FadeOut(Color.Black, 1f);
            // Scoring shows one second later, after the fade-out.
            Timer.Create(1, false, delegate(Timer tick)
            {
                this.ShowScoring();
                this._hudLayer.ActivateNewRecord();
            });
        }

        #endregion Player Actions

        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            // Stop the music
            MediaPlayer.Stop();

            // HDR
            base.SunBurn.PostProcessManager.AddPostProcessor(new HighDynamicRangePostProcessor());

            // Hide the game layer when the player logged off during loading
            if (this._isLogOffDuringLoading)
            {
                // A log-off during loading hides the game and HUD behind the signed-out notice.
                this._gameLayer.IsVisible = false;
                this._hudLayer.Deactivate();
            }
        }

        #endregion
    }
}
