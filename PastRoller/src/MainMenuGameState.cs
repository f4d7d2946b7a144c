/*
 * Runs the main menu. Initialize stacks the background, press-start, menu, log-off notice and
 * button-hint layers. Once loading completes, the state either shows the menu directly or starts
 * player identification. The session manager's identification-ended and log-off events are
 * subscribed in the constructor and removed in Dispose. A log-off by the current player, or with
 * no player attached, hides the menu, shows a five-second notice, and then returns to press-start
 * and restarts identification. A log-off during loading is stored and replayed when loading
 * completes. Choosing a level fades out and then loads a narration or play state behind a
 * level-loading state.
 */
using System;
using LannoRix.Utils;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using PastRoller.Layers;

namespace PastRoller
{
    /// <summary>
    /// Main menu GameState. Must be sub-classed from "GameState"
    /// </summary>
    public partial class MainMenuGameState : GameState
    {
        private readonly bool _skipStartScreen;
        private bool _showCredits;
        private MainMenuLayer _mainMenuLayer;
        private PressStartLayer _pressStartLayer;
        private MenuBackgroundLayer _titleScreenLayer;
        private PlayerLogOffLayer _playerLogOffLayer;
        private ButtonsLayer _buttonsLayer;
        /// <summary>
        /// Holds the arguments of a log-off that arrived before loading completed, so
        /// OnLoadingCompleted can replay it.
        /// </summary>
        private IdentifiedPlayerEventArgs _identifiedPlayerEventArgs;
        protected bool _isLogOffDuringLoading;
        /// <summary>
        /// Guards Dispose so the managed cleanup and event removal run at most once.
        /// </summary>
        private bool disposed;

        public MainMenuGameState(Indiefreaks.Xna.Core.Application application, bool skipStartScreen, bool showCredits)
            : base("Main Menu", application)
        {
            _skipStartScreen = skipStartScreen;
            _showCredits = showCredits;
            _isLogOffDuringLoading = false;

            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded += OnPlayerIdentificationEnded;
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff += OnPlayerLogOff;
        }

        #region Dispose pattern

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be discarded; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup happens only on the first call and only when disposing is true, but
            // the base Dispose is still called every time.
            if (!disposed)
            {
                if (disposing)
                {
                    // Release managed resources
                    _mainMenuLayer = null;
                    _pressStartLayer = null;
                    _titleScreenLayer = null;
                    _playerLogOffLayer = null;
                    _buttonsLayer = null;

                    ResetEvents();
                }
            }
            // Set whatever the value of disposing, so a call with false also blocks any later
            // managed cleanup.
            disposed = true;

            base.Dispose(disposing);
        }

        #endregion

        private void ResetEvents()
        {
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded -= OnPlayerIdentificationEnded;
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= OnPlayerLogOff;
        }

        /// <summary>
        /// Handles anything you need to do during creation, like setup initial layers.
        /// </summary>
        public override void Initialize()
        {
            // Garbage collect before I keep everything in memory
            GC.Collect();

            ((GameApplication)Application).updateInputMapping(GameApplication.InputMappingType.Menu);
            ((GameApplication)Application).PlayMainThemeSong();

            // The background layer is added first and starts fully opaque.
            _titleScreenLayer = new MenuBackgroundLayer(this) { IsVisible = true, Alpha = 1.0f };
            AddLayer(_titleScreenLayer);

            // The press-start layer is hidden when the state was created with the start screen
            // skipped.
            _pressStartLayer = new PressStartLayer(this) { IsVisible = !_skipStartScreen };
            AddLayer(_pressStartLayer);

            _mainMenuLayer = new MainMenuLayer(this);
            // The menu starts deactivated; ShowMenu is what turns it on.
            _mainMenuLayer.Deactivate();
            AddLayer(_mainMenuLayer);

            _playerLogOffLayer = new PlayerLogOffLayer(this);
            AddLayer(_playerLogOffLayer);

            _buttonsLayer = new ButtonsLayer(this);
            AddLayer(_buttonsLayer);
        }

        public void ActivateButtons(ButtonsLayer.ScreenButton buttons, string[] texts)
        {
            _buttonsLayer.Activate(buttons, texts);
        }

        public void ActivateButtons(ButtonsLayer.ScreenButton buttons, string[] texts, int[] offsets)
        {
            _buttonsLayer.Activate(buttons, texts, offsets);
        }

        public void ActivateDefaultButtons()
        {
            // One label per button slot. Only the first slot gets text, the localized "NEXT", and
            // the A button is the one activated.
            String[] texts = new String[4] { GameTools.localize("NEXT"), String.Empty, String.Empty, String.Empty };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, texts);
        }

        public void ActivateCreditsButtons()
        {
            // Here only the second slot is labelled ("BACK"), matching the B button that is
            // activated.
            String[] texts = new String[4] { String.Empty, GameTools.localize("BACK"), String.Empty, String.Empty };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.B, texts);
        }

        private void OnPlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            // if we already have a player and the one that logged off is not the original player, no need to restart the game
            if (e.IdentifiedPlayer == null || e.IdentifiedPlayer.Input.PlayerIndex == GameApplication.PlayerInput.PlayerIndex)
            {
                // Layers exist and can be switched only after loading, so earlier log-offs take
                // the deferred branch below.
                if (IsLoadingComplete)
                {
                    // Adds the identification-ended handler before identification is restarted
                    // further down.
                    Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded += OnPlayerIdentificationEnded;
                    _buttonsLayer.Deactivate();
                    _mainMenuLayer.Deactivate();
                    // The notice is given 5, matching the five-second timer that follows.
                    _playerLogOffLayer.Activate(5);
                    // After five seconds the screen fades in over one second and press-start
                    // returns. Identification restarts one second later, six seconds after the
                    // log-off in all.
                    Timer.Create(5.0f, false, delegate(Timer waitingForTimer)
                    {
                        Application.FadeIn(Color.Black, 1f);
                        _pressStartLayer.Activate();
                        Timer.Create(1f, false, delegate(Timer tick)
                        {
                            Application.SunBurn.GetManager<ISessionManager>(true).BeginPlayerIdentification();
                        });

                    });
                    
                }
                else
                {
                    // Only the most recent early log-off is kept, because each one overwrites
                    // these arguments.
                    _identifiedPlayerEventArgs = e;
                    _isLogOffDuringLoading = true;
                }
            }
        }

        public void ShowMenu()
        {
            _pressStartLayer.Deactivate();

            // The menu is bound to the application's current player input before its unlocked
            // levels are refreshed and it is activated.
            _mainMenuLayer.SetPlayerInput(GameApplication.PlayerInput);
            _mainMenuLayer.UpdateUnlockedLevels();
            _mainMenuLayer.Activate();

            // When the state was created to show credits, focus goes to the credits and only the B
            // "BACK" hint is shown; otherwise the A "NEXT" hint is shown.
            if (_showCredits)
            {
                _mainMenuLayer.SetCreditsFocus();
                ActivateCreditsButtons();
            }
            else
            {
                ActivateDefaultButtons();
            }
        }

        public void OnLevelSelected(int level, Difficulty difficulty, float speedUp)
        {
            Application.FadeOut(Color.Black, 1f);
            // The delay equals the one-second fade, so the state switch starts after the screen
            // has faded to black.
            Timer.Create(1f, false, delegate(Timer tick)
            {
                // The intro and outro levels load a narration state with the default life count;
                // every other level loads a play state. Both go through a level-loading state for
                // that level.
                if (level == GameConfig.INTRO_LEVEL || level == GameConfig.OUTRO_LEVEL)
                {
                    Application.LoadGameState(new NarrationGameState(Application, level, GameConfig.DEFAULT_LIFE, false, difficulty, speedUp), new LevelLoadingGameState(Application, level));
                }
                else
                {
                    Application.LoadGameState(new PlayGameState(Application, level, difficulty, speedUp), new LevelLoadingGameState(Application, level));
                }
            });
        }

        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            // A log-off stored during loading is replayed in place of the normal start. Credits
            // are turned off so the next ShowMenu uses the default buttons.
            if (_isLogOffDuringLoading)
            {
                _showCredits = false;
                OnPlayerLogOff(this, _identifiedPlayerEventArgs);
            }
            else
            {
                // Normal start: fade in from black, then go straight to the menu when the start
                // screen is skipped, or begin player identification otherwise.
                Application.FadeIn(Color.Black, 1f);

                if (_skipStartScreen)
                {
                    ShowMenu();
                }
                else
                {
                    Application.SunBurn.GetManager<ISessionManager>(true).BeginPlayerIdentification();
                }
            }
        }

        /// <summary>
        /// Matches the timer callback signature and ignores its argument; it simply shows the menu.
        /// </summary>
        private void OnStartBlinkEnded(Timer waitingForStartBlinkToEnd)
        {
            ShowMenu();
        }
    }
}
