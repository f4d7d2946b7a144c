/*
 * Builds the game's root main menu: a column of localized buttons, and three sub-menus (controls
 * explained, options, credits) that start hidden. The second story entry comes in two forms, a
 * clickable button or a gray label, and the save game's difficulty decides which one is shown.
 * Most clicks are forwarded as public events with this menu as sender. The exit button instead
 * fades the game out and quits. Opening a sub-menu hides the root screen and fades the sub-menu
 * in; its back action fades it out and hands focus back to the root. LoadContent registers and
 * positions every control, and UpdateUnlockedContent re-checks the unlock afterwards.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LannoRix.Utils;

namespace PastRoller.UI
{
    public sealed class RootMainMenu : Screen, IContentHost
    {
        private readonly MenuButton _storyMenuItem;
        /// <summary>
        /// Typed as Control because it holds a non-clickable Label rather than a MenuButton. Once
        /// LoadContent or UpdateUnlockedContent has run, it is shown instead of the unlocked
        /// button.
        /// </summary>
        private readonly Control _storyPlusMenuItemLocked;
        private readonly MenuButton _storyPlusMenuItemUnlocked;
        private readonly MenuButton _highScoresMenuItem;
        private readonly MenuButton _controlsMenuItem;
        private readonly MenuButton _optionsMenuItem;
        private readonly MenuButton _creditsMenuItem;
        private readonly MenuButton _exitMenuItem;
        /// <summary>
        /// These sub-menus are not added to this screen's controls. They are registered with the
        /// catalogue in LoadContent, exposed through the properties below, and shown or hidden by
        /// the focus methods.
        /// </summary>
        private readonly ControlsExplainedMenu _controlsExplainedMenu;
        private readonly OptionsMenu _optionsMenu;
        private readonly CreditsMenu _creditsMenu;
        
        /// <summary>
        /// Every event here is raised with this menu as sender and EventArgs.Empty, and only after
        /// any fade has been started.
        /// </summary>
        public event EventHandler StoryClicked;
        public event EventHandler StoryPlusClicked;
        public event EventHandler RankingsClicked;
        public event EventHandler HowToClicked;
        public event EventHandler OptionsClicked;
        public event EventHandler CreditsClicked;
        /// <summary>
        /// The back events fire while the sub-menu's fade-out is still running, not when it ends.
        /// </summary>
        public event EventHandler HowToBackClicked;
        public event EventHandler OptionsBackClicked;
        public event EventHandler CreditsBackClicked;
        
        public ControlsExplainedMenu ControlsExplainedMenu { get { return _controlsExplainedMenu; } }
        public OptionsMenu OptionsMenu { get { return _optionsMenu; } }
        public CreditsMenu CreditsMenu { get { return _creditsMenu; } }

        /// <summary>
        /// Each item is created, wired to its handler and added to the screen. Both story-plus
        /// variants start hidden, so neither appears until LoadContent or UpdateUnlockedContent
        /// picks one.
        /// </summary>
        public RootMainMenu() : base(true, true, GameApplication.PlayerInput)
        {
            _storyMenuItem = new MenuButton(GameTools.localize("STORY")) { Scale = new Vector2(1f, 1f) };
            _storyMenuItem.Clicked += OnStoryMenuItemClicked;
            Add(_storyMenuItem);

            _storyPlusMenuItemUnlocked = new MenuButton(GameTools.localize("STORY+")) { IsVisible = false, Scale = new Vector2(1f, 1f) };
            _storyPlusMenuItemUnlocked.Clicked += OnStoryPlusMenuItemClicked;
            Add(_storyPlusMenuItemUnlocked);

            // The locked variant is grayed out and gets no click handler, so selecting it does
            // nothing.
            _storyPlusMenuItemLocked = new Label("Fonts/04b03b", GameTools.localize("STORY+")) { IsVisible = false, Scale = new Vector2(1f, 1f) };
            ((Label)_storyPlusMenuItemLocked).TextColor = Color.Gray;
            Add(_storyPlusMenuItemLocked);

            _highScoresMenuItem = new MenuButton(GameTools.localize("RANKINGS")) { Scale = new Vector2(1f, 1f) };
            _highScoresMenuItem.Clicked += OnRankingsMenuItemClicked;
            Add(_highScoresMenuItem);

            _controlsMenuItem = new MenuButton(GameTools.localize("HOW TO")) { Scale = new Vector2(1f, 1f) };
            _controlsMenuItem.Clicked += OnControlsMenuItemClicked;
            Add(_controlsMenuItem);

            _optionsMenuItem = new MenuButton(GameTools.localize("OPTIONS")) { Scale = new Vector2(1f, 1f) };
            _optionsMenuItem.Clicked += OnOptionsMenuItemClicked;
            Add(_optionsMenuItem);

            _creditsMenuItem = new MenuButton(GameTools.localize("CREDITS")) { Scale = new Vector2(1f, 1f) };
            _creditsMenuItem.Clicked += OnCreditsMenuItemClicked;
            Add(_creditsMenuItem);

            _exitMenuItem = new MenuButton(GameTools.localize("TO DASHBOARD")) { Scale = new Vector2(1f, 1f) };
            _exitMenuItem.Clicked += OnApplicationExit;
            Add(_exitMenuItem);

            _creditsMenu = new CreditsMenu { IsVisible = false };
            _creditsMenu.BackButtonPressed += OnCreditsMenuBackButtonClicked;
            // The end of the credits uses the same handler as the back button, so it returns to
            // the root menu in the same way, with the back sound and vibration.
            _creditsMenu.EndCredits += OnCreditsMenuBackButtonClicked;

            _controlsExplainedMenu = new ControlsExplainedMenu { IsVisible = false };
            _controlsExplainedMenu.BackButtonPressed += OnControlsExplainedMenuBackButtonClicked;

            _optionsMenu = new OptionsMenu { IsVisible = false };
            _optionsMenu.BackButtonPressed += OnOptionsMenuBackButtonClicked;
        }

        /// <summary>
        /// Detaches every handler attached in the constructor; the locked label had none.
        /// </summary>
        ~RootMainMenu()
        {
            ResetEvents();
        }

        private void ResetEvents()
        {
            _storyMenuItem.Clicked -= OnStoryMenuItemClicked;
            _storyPlusMenuItemUnlocked.Clicked -= OnStoryPlusMenuItemClicked;
            _highScoresMenuItem.Clicked -= OnRankingsMenuItemClicked;
            _controlsMenuItem.Clicked -= OnControlsMenuItemClicked;
            _creditsMenuItem.Clicked -= OnCreditsMenuItemClicked;
            _exitMenuItem.Clicked -= OnApplicationExit;
            _optionsMenuItem.Clicked -= OnOptionsMenuItemClicked;
            _creditsMenu.BackButtonPressed -= OnCreditsMenuBackButtonClicked;
            _creditsMenu.EndCredits -= OnCreditsMenuBackButtonClicked;
            _controlsExplainedMenu.BackButtonPressed -= OnControlsExplainedMenuBackButtonClicked;
            _optionsMenu.BackButtonPressed -= OnOptionsMenuBackButtonClicked;
        }

        /// <summary>
        /// Replaces the input source on this screen and on all three sub-menus together. This way
        /// whichever of them holds focus reads from the same player.
        /// </summary>
        public void SetPlayerInput(PlayerInput playerInput)
        {
            PlayerInput = playerInput;
            _creditsMenu.PlayerInput = playerInput;
            _optionsMenu.PlayerInput = playerInput;
            _controlsExplainedMenu.PlayerInput = playerInput;
        }

        /// <summary>
        /// The difficulty is compared as an int: 2 or above shows the clickable button, while 0 or
        /// 1 shows the gray label. Both flags are set explicitly, so calling this again after a
        /// save change switches cleanly.
        /// </summary>
        public void UpdateUnlockedContent()
        {
            if ((int)((GameApplication)Application.GameState.Application).SaveGame.Difficulty > 1)
            {
                _storyPlusMenuItemUnlocked.IsVisible = true;
                _storyPlusMenuItemLocked.IsVisible = false;
            }
            else
            {
                _storyPlusMenuItemUnlocked.IsVisible = false;
                _storyPlusMenuItemLocked.IsVisible = true;
            }
        }

        /// <summary>
        /// Fades to black over 0.5 seconds and schedules the exit on a timer with the same
        /// 0.5-second delay, so the game closes as the fade completes.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            Application.FadeOut(Color.Black, 0.5f);
            Timer.Create(0.5f, false, delegate { ((Microsoft.Xna.Framework.Game)Application.Instance).Exit(); });
        }

        private void OnStoryMenuItemClicked(object sender, EventArgs e) { if (StoryClicked != null) StoryClicked(this, EventArgs.Empty); }
        private void OnStoryPlusMenuItemClicked(object sender, EventArgs e) { if (StoryPlusClicked != null) StoryPlusClicked(this, EventArgs.Empty); }
        private void OnRankingsMenuItemClicked(object sender, EventArgs e) { if (RankingsClicked != null) RankingsClicked(this, EventArgs.Empty); }

        /// <summary>
        /// The sub-menu is shown before HowToClicked is raised, so listeners see the root already
        /// hidden.
        /// </summary>
        private void OnControlsMenuItemClicked(object sender, EventArgs e)
        {
            SetControlsExplainedFocus();
            if (HowToClicked != null) HowToClicked(this, EventArgs.Empty); 
        }

        private void OnOptionsMenuItemClicked(object sender, EventArgs e)
        {
            SetOptionsFocus();
            if (OptionsClicked != null) OptionsClicked(this, EventArgs.Empty);        
        }

        private void OnCreditsMenuItemClicked(object sender, EventArgs e)
        {
            SetCreditsFocus();
            if (CreditsClicked != null) CreditsClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// The order is fade-out first, then back-button sound and vibration, then the public
        /// event.
        /// </summary>
        private void OnControlsExplainedMenuBackButtonClicked(object sender, EventArgs e)
        {
            LoseControlsExplainedFocus(false);
            ((GameApplication)Application.Instance).SoundAndVibrationOnBackButtonClick();
            if (HowToBackClicked != null) HowToBackClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// LoseFocus is always called first. With immediate set, the sub-menu is simply hidden and
        /// the root is neither shown nor refocused, so the caller must do that. Otherwise alpha
        /// runs from 1 to 0 over 0.5 seconds; when it finishes, the sub-menu is hidden and the root
        /// screen regains focus and visibility.
        /// </summary>
        public void LoseControlsExplainedFocus(bool immediate)
        {
            _controlsExplainedMenu.LoseFocus();
            if (immediate){_controlsExplainedMenu.IsVisible = false;return;}
            Interpolator.Create(1f, 0f, 0.5f, step => { _controlsExplainedMenu.Alpha = step.Value; },completed => 
            {
                _controlsExplainedMenu.IsVisible = false;
                SetFocus(); IsVisible = true;
            });
        }

        /// <summary>
        /// Hides the root at once and shows the sub-menu while its alpha climbs from 0 to 1 over
        /// 0.5 seconds. The sub-menu is given focus only in the completion callback, after the
        /// fade.
        /// </summary>
        public void SetControlsExplainedFocus()
        {
            Interpolator.Create(0f, 1f, 0.5f, step => { _controlsExplainedMenu.Alpha = step.Value; },completed => 
            { 
                _controlsExplainedMenu.SetFocus(); 
            });
            IsVisible = false;
            _controlsExplainedMenu.IsVisible = true;
        }

        private void OnOptionsMenuBackButtonClicked(object sender, EventArgs e)
        {
            LoseOptionsFocus(false);
            ((GameApplication)Application.Instance).SoundAndVibrationOnBackButtonClick();
            if (OptionsBackClicked != null) OptionsBackClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same fade-in and focus order as SetControlsExplainedFocus, applied to the options menu.
        /// </summary>
        public void SetOptionsFocus()
        {
            Interpolator.Create(0f, 1f, 0.5f, step => { _optionsMenu.Alpha = step.Value; },completed => 
            { 
                _optionsMenu.SetFocus(); 
            });
            IsVisible = false;
            _optionsMenu.IsVisible = true;
        }

        /// <summary>
        /// Same as LoseControlsExplainedFocus for the options menu: immediate hides it without
        /// restoring the root.
        /// </summary>
        public void LoseOptionsFocus(bool immediate)
        {
            _optionsMenu.LoseFocus();
            if (immediate) { _optionsMenu.IsVisible = false; return; }
            Interpolator.Create(1f, 0f, 0.5f, step => { _optionsMenu.Alpha = step.Value; }, completed =>
            {
                _optionsMenu.IsVisible = false;
                SetFocus(); IsVisible = true;
            });
        }

        private void OnCreditsMenuBackButtonClicked(object sender, EventArgs e)
        {
            LoseCreditsFocus(false);
            ((GameApplication)Application.Instance).SoundAndVibrationOnBackButtonClick();
            if (CreditsBackClicked != null) CreditsBackClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same as LoseControlsExplainedFocus for the credits menu. Both the back button and the
        /// end of the credits reach it with immediate false.
        /// </summary>
        public void LoseCreditsFocus(bool immediate)
        {
            _creditsMenu.LoseFocus();
            if (immediate) { _creditsMenu.IsVisible = false; return; }
            Interpolator.Create(1f, 0f, 0.5f, step => { _creditsMenu.Alpha = step.Value; }, completed =>
            {
                _creditsMenu.IsVisible = false;
                SetFocus(); IsVisible = true;
            });
        }

        /// <summary>
        /// Same fade-in and focus order as SetControlsExplainedFocus, applied to the credits menu.
        /// </summary>
        public void SetCreditsFocus()
        {
            Interpolator.Create(0f, 1f, 0.5f, step => { _creditsMenu.Alpha = step.Value; }, completed =>
            {
                _creditsMenu.SetFocus();
            });

            IsVisible = false;
            _creditsMenu.IsVisible = true;
        }

        /// <summary>
        /// Registers each menu item and all three sub-menus with the catalogue, then positions the
        /// buttons. Most buttons share the X value from MainMenuConfig and take their own Y from
        /// it.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_storyMenuItem);
            catalogue.Add(_storyPlusMenuItemLocked);
            catalogue.Add(_storyPlusMenuItemUnlocked);
            catalogue.Add(_highScoresMenuItem);
            catalogue.Add(_controlsMenuItem);
            catalogue.Add(_controlsExplainedMenu);
            catalogue.Add(_optionsMenuItem);
            catalogue.Add(_optionsMenu);
            catalogue.Add(_creditsMenuItem);
            catalogue.Add(_creditsMenu);
            catalogue.Add(_exitMenuItem);

            _storyMenuItem.X = MainMenuConfig.mainMenuButtonX; _storyMenuItem.Y = MainMenuConfig.mainMenuStoryY;
            _storyPlusMenuItemUnlocked.X = MainMenuConfig.mainMenuButtonX; _storyPlusMenuItemUnlocked.Y = MainMenuConfig.mainMenuStoryPlusY;
            // The locked label uses fixed coordinates instead of the MainMenuConfig values used by
            // the unlocked button.
            _storyPlusMenuItemLocked.X = 138; _storyPlusMenuItemLocked.Y = 300;
            // Uses the same difficulty rule as UpdateUnlockedContent, but only turns one variant
            // on. It relies on both starting hidden from the constructor.
            if ((int)((GameApplication)Application.GameState.Application).SaveGame.Difficulty > 1)
                _storyPlusMenuItemUnlocked.IsVisible = true;
            else
                _storyPlusMenuItemLocked.IsVisible = true;
            _highScoresMenuItem.X = MainMenuConfig.mainMenuButtonX; _highScoresMenuItem.Y = MainMenuConfig.mainMenuHighscoreY;
            _controlsMenuItem.X = MainMenuConfig.mainMenuButtonX; _controlsMenuItem.Y = MainMenuConfig.mainMenuControlsY;
            _optionsMenuItem.X = MainMenuConfig.mainMenuButtonX; _optionsMenuItem.Y = MainMenuConfig.mainMenuOptionsY;
            _creditsMenuItem.X = MainMenuConfig.mainMenuButtonX; _creditsMenuItem.Y = MainMenuConfig.mainMenuCreditsY;
            _exitMenuItem.X = MainMenuConfig.mainMenuButtonX; _exitMenuItem.Y = MainMenuConfig.mainMenuExitY;
        }

        /// <summary>
        /// Nothing is released here.
        /// </summary>
        public void UnloadContent(IContentCatalogue catalogue) { }
    }
}
