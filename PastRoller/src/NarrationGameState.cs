/*
 * Shows a sequence of narration slides between levels, then moves on to the next game state.
 * LoadContent reads the slide array for the current level, language and difficulty.
 * OnLoadingCompleted wraps each slide in a NarrationLayer, activates the first one and starts the
 * narration song. Each A press in Update then advances inside the current layer, moves to the next
 * layer behind a fade, or calls OnNextLevel. When the session closes, OnSessionClosed uses Level
 * to choose the first play level, the next level, the outro or the main menu.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using PastRoller.Layers;
using Microsoft.Xna.Framework.Media;
using PastRollerSharedContent;

namespace PastRoller
{
    public class NarrationGameState : BaseGameState, IContentHost
    {
        public Song NarrationSong { get; private set; }
        private readonly int _life;
        private readonly bool _isPerfectLife;
        private readonly bool _isLevelGameState;
        private readonly bool _standalone;

        private List<NarrationSlide> _narrationSlides;
        private List<NarrationLayer> _transitionLayers;

        /// <summary>
        /// List&lt;T&gt;.Enumerator is a struct, so it must stay in this field and only be advanced
        /// through it; a copy would not move this one.
        /// </summary>
        private List<NarrationLayer>.Enumerator _enumerator;
        /// <summary>
        /// Set while a step is running so that extra A presses are ignored until that step's timer
        /// clears it. It stays set once OnNextLevel has been called.
        /// </summary>
        private bool narrationInProcessing = false;
        private bool disposed;

        public NarrationGameState(Application application, int level, int life, bool standalone, Difficulty difficulty, float speedUp)
            : base(application, level, difficulty, speedUp)
        {
            _life = life;
            // Perfect means holding MAX_LIFE lives. Only then does a play level show the slides
            // after its first one.
            _isPerfectLife = (_life == GameConfig.MAX_LIFE);
            _standalone = standalone;
            // Levels 1 to 4 are play levels; 0 comes before level 1, 5 follows level 4, and
            // NONE_LEVEL returns to the main menu.
            _isLevelGameState = (1 <= level && level <= GameConfig.MAX_LEVEL);
            _narrationSlides = new List<NarrationSlide>();
            _transitionLayers = new List<NarrationLayer>();
            narrationInProcessing = false;
        }

        /// <summary>
        /// The song and the enumerator are disposed only on the first explicit dispose; base
        /// disposal runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    NarrationSong.Dispose();
                    _enumerator.Dispose();
                }

                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses the same fade-out, switch and fade-in sequence as
        /// GameApplication.PlayMainThemeSong, and returns early if the narration song is already
        /// active.
        /// </summary>
        public void PlayNarrationSong()
        {
            if (MediaPlayer.Queue.ActiveSong == this.NarrationSong) return;

            MediaPlayer.IsRepeating = true;

            Interpolator.Create(1f, 0f, 1f,
                fadeout => MediaPlayer.Volume = fadeout.Value,
                fadeoutCompleted =>
                {
                    MediaPlayer.Play(this.NarrationSong);
                    Interpolator.Create(0f, 1f, 1f, fadein => MediaPlayer.Volume = fadein.Value, null);
                });
        }

        public override void Initialize()
        {
            SunBurn.GetManager<IGuiManager>(true).Clear();

            ((GameApplication)Application).updateInputMapping(GameApplication.InputMappingType.Menu);

            // Polls once a second until SessionManager has a session, then starts it and stops
            // polling.
            Timer.Create(1f, true, waitingForSessionCreated =>
            {
                if (SessionManager.CurrentSession != null)
                {
                    SessionManager.CurrentSession.StartSession();
                    waitingForSessionCreated.Stop();
                }
            });

            PreLoad(this);
            base.Initialize();

            // Update handles no input until GameStarted is set.
            this.GameStarted = true;
        }

        protected override void OnSessionClosed(object sender, EventArgs e)
        {
            // Waits one second, clears the SunBurn managers, then loads the next state together
            // with a LevelLoadingGameState.
            Timer.Create(1f, false, tick =>
            {
                ((GameApplication)Application).ClearManagers();

                // A standalone narration always returns to the main menu, whatever its Level.
                if (_standalone)
                {
                    Application.LoadGameState(new MainMenuGameState(Application, true, false),
                    new LevelLoadingGameState(Application, this.Level));
                    return;
                }

                if (this.Level == GameConfig.OUTRO_LEVEL)
                {
                    // On a déverrouillé le mode Plus grace à la fin du Niveau 4
                    SaveGame save = ((GameApplication)Application).SaveGame;
                    // The save is written only when the difficulty actually changes, so replaying
                    // the outro doesn't rewrite it.
                    if (save.Difficulty != Difficulty.Plus)
                    {
                        save.Difficulty = Difficulty.Plus;
                        save.Save();
                    }
                    Application.LoadGameState(new MainMenuGameState(Application, true, true),
                    new LevelLoadingGameState(Application, this.Level));
                    return;
                }
                else
                {
                    // With MAX_LEVEL 4, Level 2 leads to PlayGameState for level 3 and Level 4
                    // leads to the outro narration. A Level matching none of these branches loads
                    // no state after the managers are cleared.
                    int life = GameConfig.DEFAULT_LIFE;
                    int lv = 1;
                    if (this.Level == GameConfig.INTRO_LEVEL)
                    {
                        Application.LoadGameState(new PlayGameState(Application, lv, _difficulty, SpeedUp),
                            new LevelLoadingGameState(Application, 1));
                    }
                    else if (1 <= this.Level && this.Level < GameConfig.MAX_LEVEL)
                    {
                        lv = this.Level + 1;
                        Application.LoadGameState(new PlayGameState(Application, lv, _difficulty, SpeedUp),
                            new LevelLoadingGameState(Application, lv));
                    }
                    else if (this.Level == GameConfig.MAX_LEVEL)
                    {
                        lv = GameConfig.OUTRO_LEVEL;
                        life = GameConfig.DEFAULT_LIFE;
                        // Built with standalone false so that closing the outro follows the
                        // OUTRO_LEVEL branch above; its loader is given the current level rather
                        // than the outro.
                        Application.LoadGameState(new NarrationGameState(Application, lv, life, false, _difficulty, SpeedUp),
                            new LevelLoadingGameState(Application, this.Level));
                    }
                    else if (this.Level == GameConfig.NONE_LEVEL)
                    {
                        // The skip flag inherited from the base state decides whether the main
                        // menu skips its press-start screen.
                        Application.LoadGameState(new MainMenuGameState(Application, _onReturnToMainMenuSkipPressStart, false),
                            new LevelLoadingGameState(Application, GameConfig.MAIN_MENU));
                    }
                }
            });
        }

        public override void Update(GameTime gameTime)
        {
            // Input is ignored while the player is logged off or was logged off during loading.
            if (!_isLogOffDuringLoading && !_isLogOff)
            {
                if (GameStarted && !narrationInProcessing)
                {
                    if (GameApplication.PlayerInput.Buttons.A.IsPressed)
                    {
                        narrationInProcessing = true;
                        ((GameApplication)Application).SoundAndVibrationOnButtonClick();
                        // The current layer first tries to advance internally. True means it
                        // showed more of the slide, so this press is finished and input reopens
                        // after 0.5 s.
                        if (_enumerator.Current != null && _enumerator.Current.Next())
                        {
                            Timer.Create(0.5f, false, tick => { narrationInProcessing = false; });
                            return;
                        }

                        // Captured before MoveNext changes Current, so the timer can still hide
                        // the outgoing layer.
                        NarrationLayer currentTransitionLayer = _enumerator.Current;

                        // Get next slide for current level or next level
                        if ((_isLevelGameState && _isPerfectLife) || !_isLevelGameState)
                        {
                            // A play level finished with fewer than MAX_LIFE lives skips all later
                            // slides and goes straight to OnNextLevel; other narrations play every
                            // slide.
                            if (_enumerator.MoveNext())
                            {
                                // The layers are swapped while the screen is black: the 0.5 s
                                // timer matches the fade-out, then the fade-in reveals the new
                                // slide.
                                Application.FadeOut(Color.Black, 0.5f);

                                Timer.Create(0.5f, false, tick =>
                                {
                                    Application.FadeIn(Color.Black, 0.5f);

                                    currentTransitionLayer.Deactivate();
                                    currentTransitionLayer.IsVisible = false;

                                    // Active new level narration slide
                                    _enumerator.Current.Activate();

                                    ActivateNextButton();
                                    narrationInProcessing = false;
                                });
                                return;
                            }
                        }

                        // Game state loading must be after the latest narration slide
                        if (Level >= 1)
                        {
                            // With no slides there is no layer to hide.
                            Timer.Create(1f, false, tick =>
                            {
                                if (currentTransitionLayer != null)
                                {
                                    currentTransitionLayer.Deactivate();
                                    currentTransitionLayer.IsVisible = false;
                                }
                            });

                            // For Level 1 and above, the last layer is hidden one second after
                            // OnNextLevel is called; for lower levels it stays visible.
                            OnNextLevel();
                            return;
                        }

                        OnNextLevel();
                    }
                }
            }
        }

        /// <summary>
        /// Pausing only sets the shared static flag; resuming also forces a collection through
        /// EndPause.
        /// </summary>
        protected override void PauseSession()
        {
            GameApplication.BeginPause();
        }

        protected override void ResumeSession()
        {
            GameApplication.EndPause();
        }

        #region IContentHost

        public void LoadContent(Indiefreaks.Xna.Core.IContentCatalogue catalogue, Microsoft.Xna.Framework.Content.ContentManager manager)
        {
            NarrationSong = manager.Load<Song>("Sounds/narration");
            // The path is language folder, then level name, then file. NarrationPlus is used only
            // when Level is not 0 and the difficulty is Plus, so Level 0 always reads Narration.
            this._narrationSlides.AddRange(manager.Load<NarrationSlide[]>("Narration/" + GameApplication.ISOLanguage + "/" + LannoRix.Utils.GameTools.LevelNameFactory(Level) + ((Level != 0 && _difficulty == Difficulty.Plus) ? "/NarrationPlus" : "/Narration")));
        }

        /// <summary>
        /// Nothing is released here; the song and enumerator are disposed in Dispose.
        /// </summary>
        public void UnloadContent(Indiefreaks.Xna.Core.IContentCatalogue catalogue)
        {
        }

        #endregion

        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            int counter = 0;

            foreach (NarrationSlide slide in this._narrationSlides)
            {
                // counter++ == 0 is true only for the first slide, so on a play level only the
                // first layer shows the speed-up text; for other levels the && short-circuits to
                // false.
                bool showSpeedUpText = (1 <= Level && Level <= GameConfig.MAX_LEVEL) && (counter++ == 0);

                var transitionLayer = new NarrationLayer(this, Level, _life, slide, showSpeedUpText);
                this._transitionLayers.Add(transitionLayer);
                this.AddLayer(transitionLayer);
            }

            // Taken after all layers are added, because changing _transitionLayers afterwards
            // would invalidate this enumerator.
            _enumerator = _transitionLayers.GetEnumerator();

            // With no slides nothing is activated and Current stays null, which Update checks
            // before calling Next.
            if (_enumerator.MoveNext())
            {
                _enumerator.Current.Activate();
            }

            // Play transition song during level loading
            MediaPlayer.Stop();
            Application.FadeIn(Color.Black, 1f, 1f);

            // The next button is activated one second after loading completes.
            Timer.Create(1f, false, tick => ActivateNextButton());

            PlayNarrationSong();
        }
    }
}
