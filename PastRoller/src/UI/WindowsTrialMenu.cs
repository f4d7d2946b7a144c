/*
 * Trial purchase screen with a localized background, an unlock button, a return button, and A/B
 * button prompts. Return and the back button both raise PurchaseCancelled for the owner to handle.
 * Unlock removes the screen's handlers, opens the game's web page with Process.Start and exits the
 * application. LoadContent registers every visual element with the content catalogue so it gets
 * loaded.
 */
using System;
using System.Diagnostics;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LannoRix.Utils;

namespace PastRoller.UI
{
    public class WindowsTrialMenu : Screen, IContentHost
    {
        readonly Image _backgroundImage = null;
        MenuButton _buyGameMenuItem = null;
        MenuButton _cancelMenuItem = null;
        readonly Image buttonA;
        readonly Label textA;
        readonly Image buttonB;
        readonly Label textB;

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check.
        /// </summary>
        public event EventHandler PurchaseCancelled = delegate { };
        public event EventHandler PurchaseCompleted = delegate { };

        public WindowsTrialMenu ()
            : base (true, true, GameApplication.PlayerInput)
        {
            // The screen starts fully transparent.
            Alpha = 0.0f;
            // The background texture path includes the current language code, so each language
            // needs its own BuyScreen texture.
            _backgroundImage = new Image("Textures/UI/" + GameApplication.ISOLanguage + "/BuyScreen") {Scale = new Vector2 (1, 1)};
            _buyGameMenuItem = new MenuButton(GameTools.localize("UNLOCK FULL GAME")) {Scale = new Vector2(1,1), X = 49, Y = 300};
            _buyGameMenuItem.Clicked += OnBuyGameMenuItemClickked;
            _cancelMenuItem = new MenuButton(GameTools.localize("RETURN TO MAIN MENU")) {Scale = new Vector2(1,1), X = 49, Y = 500};
            _cancelMenuItem.Clicked += OnCancelMenuItemClicked;
            // The back button shares the cancel handler, so it behaves like the return button.
            BackButtonPressed += OnCancelMenuItemClicked;
            
            Add (_backgroundImage);
            Add (_buyGameMenuItem);
            Add (_cancelMenuItem);
            
            // Prompt icons depend on the input device at construction: gamepad A/B or the space
            // and escape key images, at the same positions either way.
            if (GameApplication.GamePadIsConnected)
            {
                buttonA = new Image("Textures/Buttons/xboxControllerButtonA") {Scale = new Vector2(1, 1), X = 1050, Y = 680};
                buttonB = new Image("Textures/Buttons/xboxControllerButtonB") {Scale = new Vector2(1, 1), X = 820, Y = 680};
            }
            else
            {
                buttonA = new Image("Textures/Buttons/key_space") {Scale = new Vector2(1, 1), X = 1050, Y = 680};
                buttonB = new Image("Textures/Buttons/key_escape") {Scale = new Vector2(1, 1), X = 820, Y = 680};
            }
            textA = new Label("Fonts/04b03b", GameTools.localize("NEXT")) {Scale = new Vector2(1, 1), X = 1090, Y = 683};
            textB = new Label("Fonts/04b03b", GameTools.localize("BACK")) {Scale = new Vector2(1, 1), X = 860, Y = 683};
            
            Add(buttonA);
            Add(buttonB);
            Add(textA);
            Add(textB);
        }

        /// <summary>
        /// Removes the three subscriptions made in the constructor, so this screen's buttons no
        /// longer raise its handlers.
        /// </summary>
        void ResetEvents()
        {
            _buyGameMenuItem.Clicked -= OnBuyGameMenuItemClickked;
            _cancelMenuItem.Clicked -= OnCancelMenuItemClicked;
            BackButtonPressed -= OnCancelMenuItemClicked;
        }
        

        private void OnCancelMenuItemClicked(object sender, EventArgs e)
        {
            PurchaseCancelled(this, EventArgs.Empty);
        }
        
        private void OnBuyGameMenuItemClickked(object sender, EventArgs e)
        {
            // Handlers are detached before the web page opens and the application exits.
            ResetEvents();
            Process.Start("http://www.game-studio.example");
            Application.Instance.Exit();
        }

        #region IContentHost Members
        /// <summary>
        /// Registers all seven elements the constructor adds; an element added in the constructor
        /// but not here would not be loaded through this catalogue.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_backgroundImage);
            catalogue.Add(_buyGameMenuItem);
            catalogue.Add(_cancelMenuItem);
            catalogue.Add(buttonA);
            catalogue.Add(buttonB);
            catalogue.Add(textA);
            catalogue.Add(textB);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
        #endregion
    }
}
