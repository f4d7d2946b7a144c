/*
 * Provides the abstract base for gameplay states. The constructor sizes the state to the saved
 * resolution, opens a single-player session and subscribes to the session manager's close and
 * player log-off events. Initialize adds a log-off notice layer and a hidden buttons layer, and
 * records the highest level reached for the chosen difficulty. Subclasses leave a level by calling
 * OnNextLevel or OnReturnToMainMenu; both close the session, and the subclass's OnSessionClosed
 * handler then reads Level to decide where to go. A log-off that arrives before loading finishes
 * is stored and replayed from OnLoadingCompleted.
 */
using System;
using System.IO;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using PastRoller.Layers;
using PastRoller.Managers;
using SynapseGaming.LightingSystem.Core;
using LannoRix.Utils;



namespace PastRoller
{
    public abstract class BaseGameState : GameState
    {
        #region Private fields and constants

        protected readonly Difficulty _difficulty;
        private PlayerLogOffLayer _playerLogOffLayer;
        #endregion

        protected ButtonsLayer _buttonsLayer;
        /// <summary>
        /// Starts true and is cleared only on the log-off path, just before OnReturnToMainMenu, so
        /// subclasses can tell a log-off exit from a normal one.
        /// </summary>
        protected bool _onReturnToMainMenuSkipPressStart;
        /// <summary>
        /// Holds the arguments of a log-off that came in during loading, so OnLoadingCompleted can
        /// pass them back to OnPlayerLogOff.
        /// </summary>
        private IdentifiedPlayerEventArgs _identifiedPlayerEventArgs;
        protected bool _isLogOffDuringLoading;
        protected bool _isLogOff;

        protected abstract void OnSessionClosed(object sender, EventArgs e);
        protected abstract void PauseSession();
        protected abstract void ResumeSession();

        #region Public Properties
        public float SpeedUp { get; protected set; }
        public int Level { get; protected set; }
        public bool GameStarted { get; protected set; }
        /// <summary>
        /// The cast throws InvalidCastException if the hosting application is not a
        /// GameApplication.
        /// </summary>
        public GameApplication GameApplication { get { return (GameApplication)Application; } }
        #endregion

        /// <summary>
        /// The base call reads the render width and height from the saved configuration, so the
        /// state always matches the resolution the player chose.
        /// </summary>
        public BaseGameState(Application application, int level, Difficulty difficulty, float speedUp)
            : base("LannoRix", application, false, (int)((GameApplication)application).SaveConfig.GetResolution().X, (int)((GameApplication)application).SaveConfig.GetResolution().Y, DetailPreference.Low, DetailPreference.Low)
        {
            Level = level;
            SpeedUp = speedUp;
            _difficulty = difficulty;
            _onReturnToMainMenuSkipPressStart = true;
            _isLogOffDuringLoading = false;

            // The session is created before the handlers are attached, and each new state attaches
            // its own handlers.
            SunBurn.GetManager<ISessionManager>().CreateSinglePlayerSession();

            SunBurn.GetManager<ISessionManager>().SessionClosed += OnSessionClosed;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff += OnPlayerLogOff;
        }

        // Flag to detect redundant calls 
        private bool disposed = false;

        /// <summary>
        /// The handlers must be detached here, because the session manager's events keep a
        /// reference to this state and would still call a disposed state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _playerLogOffLayer = null;
                    _buttonsLayer =null;
                    ResetEvents();
                }

                // Note disposing has been done.
                disposed = true;
            }

            base.Dispose(disposing);            
        }

        private void ResetEvents()
        {
            SunBurn.GetManager<ISessionManager>().SessionClosed -= OnSessionClosed;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= OnPlayerLogOff;
        }

        public override void Initialize()
        {
            _playerLogOffLayer = new PlayerLogOffLayer(this);
            AddLayer(_playerLogOffLayer);

            _buttonsLayer = new ButtonsLayer(this) { IsVisible = false };
            AddLayer(_buttonsLayer);

            SaveGame saveGame = ((GameApplication) Application).SaveGame;

            // This only ever raises the record. For example, with a stored max of 3, starting
            // level 5 stores 5 and saves, while replaying level 2 leaves the save file untouched.
            if (saveGame.GetMaxLevel(_difficulty) < Level)
            {
                saveGame.SetMaxLevel(_difficulty, Level);
                saveGame.Save();
            }
        }

        private void OnPlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            // A null player counts as this game's own player, so an unidentified log-off still
            // ends the game.
            if (e.IdentifiedPlayer == null || e.IdentifiedPlayer.Input.PlayerIndex == GameApplication.PlayerInput.PlayerIndex)
            {
                // Once loading is done, gameplay stops at once, the per-level time-event and
                // marker managers are cleared, and the notice shows before the delayed return to
                // the main menu.
                if (IsLoadingComplete)
                {
                    _isLogOff = true;
                    GameStarted = false;

                    PauseSession();

                    Application.SunBurn.GetManager<TimeEventManager>().Reset();
                    Application.SunBurn.GetManager<MarkerManager>().Reset();

                    _playerLogOffLayer.Activate(5);
                    Timer.Create(5f, false, waitingForTimer =>
                                                {
                                                    _onReturnToMainMenuSkipPressStart = false;
                                                    OnReturnToMainMenu();
                                                });
                }
                else {
                    // While still loading, only the request is recorded, and OnLoadingCompleted
                    // handles it later.
                    _identifiedPlayerEventArgs = e;
                    _isLogOffDuringLoading = true;
                }
            }
        }

        public void OnNextLevel()
        {
            Application.FadeOut(Color.Black, 1f);
            // The music volume falls from 1 to 0 and playback stops when that finishes. The
            // session is closed right away rather than after the fade, and Level keeps its real
            // value.
            Interpolator.Create(1f, 0f, 0.1f, step =>
                                                {
                                                    MediaPlayer.Volume = step.Value;
                                                },
                                                completed => { MediaPlayer.Stop(); }
            );
            
            Application.SunBurn.GetManager<ISessionManager>().CloseSession();
        }

        public void OnReturnToMainMenu()
        {
            Application.FadeOut(Color.Black, 1f);
            // Level is set before CloseSession, so the OnSessionClosed handler sees NONE_LEVEL
            // instead of a real level.
            Level = GameConfig.NONE_LEVEL;
            Application.SunBurn.GetManager<ISessionManager>().CloseSession();
        }

        protected void ActivateNextButton()
        {
            // Only the A button gets a label; the other three entries are left empty.
            string[] buttonText = new[] {GameTools.localize("NEXT"), "", "", ""};
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, buttonText);
        }

        protected void ActivateRetryAndMainMenuButtons()
        {
            string[] buttonText = new[] {GameTools.localize("RETRY"), GameTools.localize("MAIN MENU"), "", ""};
            // Each offset pairs with the button text at the same index, placing RETRY and MAIN
            // MENU at separate heights.
            int[] yOffset = new[] {-150, -330, 0, 0};
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A | ButtonsLayer.ScreenButton.B, buttonText, yOffset);
        }

        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            // GameStarted is cleared first, then the stored log-off is run now that
            // IsLoadingComplete is true.
            if(_isLogOffDuringLoading)
            {
                GameStarted = false;
                OnPlayerLogOff(this, _identifiedPlayerEventArgs);
            }
        }
    }
}
