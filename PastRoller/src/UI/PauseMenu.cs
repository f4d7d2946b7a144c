/*
 * Pause screen with a black one-pixel image stretched over the whole screen and three buttons
 * stacked 40 pixels apart. Each button's Clicked is raised again as the screen's own event, with
 * the screen as sender, so listeners subscribe to the screen rather than to the buttons. Content
 * is added to the catalogue through IContentHost.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LannoRix.Utils;

namespace PastRoller.UI
{
    /// <summary>
    /// Pause screen over the darkened game: RESUME, RETRY and MAIN MENU.
    /// </summary>
    public class PauseMenu : Screen, IContentHost
    {
        private readonly Image _backgroundImage;
        private readonly MenuButton _resumeMenuItem;
        private readonly MenuButton _retryMenuItem;
        private readonly MenuButton _mainMenuMenuItem;

        public event EventHandler ResumeClicked;
        public event EventHandler RetryClicked;
        public event EventHandler MainMenuClicked;

        public PauseMenu()
            : base(true, true, GameApplication.PlayerInput)
        {
            // Multiplying Color.Black by 0.75 scales every channel, alpha included, which gives a
            // three-quarters opaque black.
            _backgroundImage = new Image("Textures/UI/1pixel") { Color = Color.Black * 0.75f };
            Add(_backgroundImage);

            _resumeMenuItem = new MenuButton(GameTools.localize("RESUME")) { Scale = new Vector2(1f, 1f), X = 70, Y = 240 };
            // With no subscriber, a click is ignored.
            _resumeMenuItem.Clicked += (sender, e) => { if (ResumeClicked != null) ResumeClicked(this, EventArgs.Empty); };
            Add(_resumeMenuItem);

            _retryMenuItem = new MenuButton(GameTools.localize("RETRY")) { Scale = new Vector2(1f, 1f), X = 70, Y = 280 };
            _retryMenuItem.Clicked += (sender, e) => { if (RetryClicked != null) RetryClicked(this, EventArgs.Empty); };
            Add(_retryMenuItem);

            _mainMenuMenuItem = new MenuButton(GameTools.localize("MAIN MENU")) { Scale = new Vector2(1f, 1f), X = 70, Y = 320 };
            _mainMenuMenuItem.Clicked += (sender, e) => { if (MainMenuClicked != null) MainMenuClicked(this, EventArgs.Empty); };
            Add(_mainMenuMenuItem);
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_backgroundImage);
            // Scale is set right after the image is added to the catalogue. A one-pixel texture
            // scaled by ScreenWidth and ScreenHeight covers the whole screen.
            _backgroundImage.Scale = new Vector2(GameConfig.ScreenWidth, GameConfig.ScreenHeight);

            catalogue.Add(_resumeMenuItem);
            catalogue.Add(_retryMenuItem);
            catalogue.Add(_mainMenuMenuItem);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
