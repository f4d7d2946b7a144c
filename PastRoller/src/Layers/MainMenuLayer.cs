/*
 * Builds every main-menu screen up front: the root menu, two level-choice screens and the rankings
 * screen. All are pre-loaded and then added to the GUI manager when loading completes. Opening a
 * sub-screen hides the root menu and fades the sub-screen in over half a second; focus is given
 * only when the fade ends. Back fades it out and then returns focus to the root menu. The button
 * hints on MainMenuGameState are switched to match whichever screen is open. Level buttons past
 * the saved maximum for their difficulty start locked, and UpdateUnlockedLevels opens them later.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using LannoRix.Utils;
using PastRoller.UI;

namespace PastRoller.Layers
{
    /// <summary>
    /// Hosts RootMainMenu, the level choices of STORY and STORY+ and the rankings, and shows the
    /// button hints that go with each screen.
    /// </summary>
    public class MainMenuLayer : Layer
    {
        private readonly MainMenuGameState _mainMenuGameState;
        private readonly RootMainMenu _rootMainMenu;
        /// <summary>
        /// Index d holds difficulty (Difficulty)(d + 1): 0 is STORY (Normal) and 1 is STORY+
        /// (Plus).
        /// </summary>
        private readonly HorizontalMenuScreen[] _levelMenus;
        /// <summary>
        /// Indexed [difficulty index, level - 1], so level 1 of STORY+ is [1, 0].
        /// </summary>
        private readonly LevelSelectionButton[,] _levelButtons;
        private readonly Label _storyPlusSpeedLabel;
        private readonly HighScoresMenu _highScoresMenu;

        public MainMenuLayer(MainMenuGameState gameState) : base(gameState)
        {
            _mainMenuGameState = gameState;

            _rootMainMenu = new RootMainMenu();
            // These handlers read _levelMenus and _highScoresMenu, which are assigned further
            // down. That works because the handlers run only on a click, after the constructor has
            // finished.
            _rootMainMenu.StoryClicked += (sender, e) => OpenMenu(_levelMenus[0], true);
            _rootMainMenu.StoryPlusClicked += (sender, e) => OpenMenu(_levelMenus[1], true);
            _rootMainMenu.RankingsClicked += (sender, e) => { _highScoresMenu.RefreshScores(); OpenMenu(_highScoresMenu, false); };
            // For HOW TO, OPTIONS and CREDITS this layer only switches the button hints; each Back
            // restores the default hints.
            _rootMainMenu.HowToClicked += (sender, e) => _mainMenuGameState.ActivateCreditsButtons();
            _rootMainMenu.OptionsClicked += (sender, e) => _mainMenuGameState.ActivateCreditsButtons();
            _rootMainMenu.CreditsClicked += (sender, e) => _mainMenuGameState.ActivateCreditsButtons();
            _rootMainMenu.HowToBackClicked += (sender, e) => _mainMenuGameState.ActivateDefaultButtons();
            _rootMainMenu.OptionsBackClicked += (sender, e) => _mainMenuGameState.ActivateDefaultButtons();
            _rootMainMenu.CreditsBackClicked += (sender, e) => _mainMenuGameState.ActivateDefaultButtons();
            GameState.PreLoad(_rootMainMenu);

            // One level choice per difficulty: STORY plays Normal at 100%, STORY+ plays Plus at 125%.
            _levelMenus = new HorizontalMenuScreen[2];
            _levelButtons = new LevelSelectionButton[2, GameConfig.MAX_LEVEL];
            for (int d = 0; d < 2; d++)
            {
                // d = 0 gives Normal (1) and d = 1 gives Plus (2), matching the enum values.
                var difficulty = (Difficulty)(d + 1);
                var menu = new HorizontalMenuScreen { IsVisible = false };
                for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
                {
                    // A button is locked when its level is above the saved maximum. For example,
                    // with a saved maximum of 3, buttons 4 and up are locked. Buttons are spaced
                    // 290 pixels apart: level 1 sits at X 70 and level 2 at 360.
                    var button = new LevelSelectionButton(i + 1, i + 1 > GetMaxLevel(difficulty)) { Tag = i + 1, Scale = new Vector2(1f, 1f), X = 70 + 290 * i, Y = 240 };
                    // button and difficulty are declared inside the loops, so each handler
                    // captures its own button and difficulty, not the last ones.
                    button.Clicked += (sender, e) => OnLevelSelected(button.Tag, difficulty);
                    GameState.PreLoad(button);
                    menu.Add(button);
                    _levelButtons[d, i] = button;
                }
                // menu is a fresh variable on every pass, so each Back closes its own screen.
                menu.BackClicked += (sender, e) => CloseMenu(menu);
                _levelMenus[d] = menu;
            }

            _storyPlusSpeedLabel = new Label("Fonts/04b03b", GameTools.localize("STORY+ MODE : 125%")) { Scale = new Vector2(1f, 1f), X = 70, Y = 560 };
            GameState.PreLoad(_storyPlusSpeedLabel);
            // Only the STORY+ screen shows the speed label.
            _levelMenus[1].Add(_storyPlusSpeedLabel);

            _highScoresMenu = new HighScoresMenu { IsVisible = false };
            _highScoresMenu.BackClicked += (sender, e) => CloseMenu(_highScoresMenu);
            GameState.PreLoad(_highScoresMenu);

            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        /// <summary>
        /// A fresh save holds 0 for both difficulties, so Math.Max keeps level 1 open at all times.
        /// </summary>
        private int GetMaxLevel(Difficulty difficulty)
        {
            return Math.Max(1, ((GameApplication)GameState.Application).SaveGame.GetMaxLevel(difficulty));
        }

        public void Activate()
        {
            IsVisible = true;
            _rootMainMenu.IsVisible = true;
            _rootMainMenu.SetFocus();
        }

        public void Deactivate()
        {
            IsVisible = false;
            _rootMainMenu.LoseFocus();
            _rootMainMenu.IsVisible = false;
            _rootMainMenu.LoseControlsExplainedFocus(true);
            _rootMainMenu.LoseOptionsFocus(true);
            _rootMainMenu.LoseCreditsFocus(true);
            // Every sub-screen is unfocused and hidden as well, so no open level choice or
            // rankings screen is left behind.
            foreach (Screen menu in new Screen[] { _levelMenus[0], _levelMenus[1], _highScoresMenu })
            {
                menu.LoseFocus();
                menu.IsVisible = false;
            }
        }

        public void SetPlayerInput(PlayerInput playerInput)
        {
            _rootMainMenu.SetPlayerInput(playerInput);
            _levelMenus[0].PlayerInput = playerInput;
            _levelMenus[1].PlayerInput = playerInput;
            _highScoresMenu.PlayerInput = playerInput;
        }

        /// <summary>
        /// Only unlocks buttons: one whose level is now within the saved maximum is unlocked, and
        /// none is locked again here.
        /// </summary>
        public void UpdateUnlockedLevels()
        {
            _rootMainMenu.UpdateUnlockedContent();
            for (int d = 0; d < 2; d++)
            {
                for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
                {
                    if (i + 1 <= GetMaxLevel((Difficulty)(d + 1)))
                        _levelButtons[d, i].Unlock();
                }
            }
        }

        public void SetCreditsFocus()
        {
            _rootMainMenu.LoseFocus();
            _rootMainMenu.SetCreditsFocus();
        }

        /// <summary>
        /// The root menu disappears at once while the sub-screen fades from 0 to 1 over 0.5 s.
        /// Focus is given only when the fade completes, so the sub-screen does not take input while
        /// fading.
        /// </summary>
        private void OpenMenu(Screen menu, bool isLevelChoice)
        {
            _rootMainMenu.IsVisible = false;
            menu.Alpha = 0f;
            menu.IsVisible = true;
            Interpolator.Create(0f, 1f, 0.5f, step => { menu.Alpha = step.Value; }, completed => { menu.SetFocus(); });

            if (isLevelChoice)
                _mainMenuGameState.ActivateButtons(ButtonsLayer.ScreenButton.A | ButtonsLayer.ScreenButton.B, new[] { GameTools.localize("NEXT"), GameTools.localize("BACK"), "", "" });
            else
                _mainMenuGameState.ActivateCreditsButtons();
        }

        /// <summary>
        /// Focus is dropped and the default hints return at once. The root menu becomes visible and
        /// focused again only after the 0.5 s fade-out has finished.
        /// </summary>
        private void CloseMenu(Screen menu)
        {
            menu.LoseFocus();
            ((GameApplication)GameState.Application).SoundAndVibrationOnBackButtonClick();
            _mainMenuGameState.ActivateDefaultButtons();
            Interpolator.Create(1f, 0f, 0.5f, step => { menu.Alpha = step.Value; }, completed =>
            {
                menu.IsVisible = false;
                _rootMainMenu.SetFocus();
                _rootMainMenu.IsVisible = true;
            });
        }

        private void OnLevelSelected(int level, Difficulty difficulty)
        {
            // Level 1 starts with the introduction narration.
            _mainMenuGameState.OnLevelSelected(level == 1 ? GameConfig.INTRO_LEVEL : level, difficulty, difficulty == Difficulty.Plus ? 1.25f : 1f);
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            // The root menu's HOW TO, OPTIONS and CREDITS screens are registered alongside it, so
            // they are rendered too.
            var gui = Application.SunBurn.GetManager<IGuiManager>(true);
            gui.AddScreen(_rootMainMenu);
            gui.AddScreen(_rootMainMenu.ControlsExplainedMenu);
            gui.AddScreen(_rootMainMenu.OptionsMenu);
            gui.AddScreen(_rootMainMenu.CreditsMenu);
            gui.AddScreen(_levelMenus[0]);
            gui.AddScreen(_levelMenus[1]);
            gui.AddScreen(_highScoresMenu);
        }
    }
}
