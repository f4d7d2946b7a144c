/*
 * Builds a strip of up to four on-screen prompts, each a button icon with a text label beside it,
 * for the A, B, X and Y actions along the bottom of the screen. The constructor picks gamepad or
 * keyboard icons, creates everything hidden, preloads each element through the game state and puts
 * them all on one GUI screen. That screen is handed to the GUI manager only after the game state
 * reports loading complete. Activate then shows the prompts named by a flag combination and sets
 * their labels, and Deactivate hides everything, including the layer.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using System;
using LannoRix.Utils;

namespace PastRoller.Layers
{
    public class ButtonsLayer : Layer
    {
        #region Screen Buttons
        /// <summary>
        /// GUI screen holding all eight prompt elements; it is registered with the GUI manager in
        /// OnLoadingComplete.
        /// </summary>
        readonly Screen buttonsScreen;
        readonly Image buttonA;
        readonly Label textA;
        readonly Image buttonB;
        readonly Label textB;
        readonly Image buttonX;
        readonly Label textX;
        readonly Image buttonY;
        readonly Label textY;

        /// <summary>
        /// Bit flags, so prompts can be combined; for example A | X is 5 and shows only the A and X
        /// prompts.
        /// </summary>
        [Flags]
        public enum ScreenButton
        {
            None = 0,
            A = 1,
            B = 2,
            X = 4,
            Y = 8
        }
        #endregion Screen Buttons
        
        public ButtonsLayer (GameState gameState)
            : base (gameState)
        {
            #region Screen Buttons
            buttonsScreen = new Screen(true, false, null);
            // Icons depend on the input device at construction time; the X positions 1050, 820,
            // 590 and 360 are the same in both branches.
            if (GameApplication.GamePadIsConnected)
            {     
                buttonA = new Image("Textures/Buttons/xboxControllerButtonA") {IsVisible = false, Scale = new Vector2(1, 1), X = 1050, Y = 680};
                buttonY = new Image("Textures/Buttons/xboxControllerButtonY") {IsVisible = false, Scale = new Vector2(1, 1), X = 360, Y = 680};
                buttonX = new Image("Textures/Buttons/xboxControllerButtonX") {IsVisible = false, Scale = new Vector2(1, 1), X = 590, Y = 680};
                buttonB = new Image("Textures/Buttons/xboxControllerButtonB") {IsVisible = false, Scale = new Vector2(1, 1), X = 820, Y = 680};
            }
            else
            {
                buttonA = new Image("Textures/Buttons/key_space") {IsVisible = false, Scale = new Vector2(1, 1), X = 1050, Y = 680};
                buttonY = new Image("Textures/Buttons/xboxControllerButtonY") {IsVisible = false, Scale = new Vector2(1, 1), X = 360, Y = 680};
                // On an AZERTY layout the X action shows the q key icon, otherwise the a key icon.
                if (GameApplication.CurrentKeyboardType == GameApplication.KeyboardType.Azerty)
                    buttonX = new Image("Textures/Buttons/key_q") {IsVisible = false, Scale = new Vector2(1, 1), X = 590, Y = 680};
                else 
                    buttonX = new Image("Textures/Buttons/key_a") {IsVisible = false, Scale = new Vector2(1, 1), X = 590, Y = 680};
                
                buttonB = new Image("Textures/Buttons/key_escape") {IsVisible = false, Scale = new Vector2(1, 1), X = 820, Y = 680};
            }
            // Each label sits 40 units right of and 3 units below its icon, for example icon A at
            // 1050,680 and label A at 1090,683.
            textA = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1, 1), X = 1090, Y = 683 };
            textY = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1, 1), X = 400, Y = 683 };
            textX = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1, 1), X = 630, Y = 683 };
            textB = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1, 1), X = 860, Y = 683 };
            // Every element is preloaded before being added to the screen, so its content is
            // handled by the game state's loading pass.
            GameState.PreLoad(buttonA);
            GameState.PreLoad(buttonB);
            GameState.PreLoad(buttonX);
            GameState.PreLoad(buttonY);
            gameState.PreLoad(textA);
            gameState.PreLoad(textB);
            gameState.PreLoad(textX);
            gameState.PreLoad(textY);
            
            buttonsScreen.Add(buttonA);
            buttonsScreen.Add(buttonB);
            buttonsScreen.Add(buttonX);
            buttonsScreen.Add(buttonY);
            buttonsScreen.Add(textA);
            buttonsScreen.Add(textB);
            buttonsScreen.Add(textX);
            buttonsScreen.Add(textY);
            #endregion Screen Buttons
            // The screen is added to the GUI manager only once loading finishes; see
            // OnLoadingComplete.
            GameState.LoadingCompleted += OnLoadingComplete;
        }

        /// <summary>
        /// Shows the layer and each prompt whose flag is set. The texts must hold at least four
        /// entries, in the order A, B, X, Y, even for hidden prompts; fewer throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void Activate(ScreenButton buttons, params string[] texts)
        {
            IsVisible = true;

            // Each icon and its label use the same flag test, for example buttons = B | Y shows
            // only the B and Y pairs.
            buttonA.IsVisible = ((buttons & ScreenButton.A) == ScreenButton.A);
            buttonB.IsVisible = ((buttons & ScreenButton.B) == ScreenButton.B);
            buttonX.IsVisible = ((buttons & ScreenButton.X) == ScreenButton.X);
            buttonY.IsVisible = ((buttons & ScreenButton.Y) == ScreenButton.Y);
            textA.IsVisible = ((buttons & ScreenButton.A) == ScreenButton.A);
            textA.Text = texts[0];
            textB.IsVisible = ((buttons & ScreenButton.B) == ScreenButton.B);
            textB.Text = texts[1];
            textX.IsVisible = ((buttons & ScreenButton.X) == ScreenButton.X);
            textX.Text = texts[2];
            textY.IsVisible = ((buttons & ScreenButton.Y) == ScreenButton.Y);
            textY.Text = texts[3];
        }
        
        /// <summary>
        /// Same as the other Activate, then shifts each icon and label pair horizontally from its
        /// default position; offsets need four entries in A, B, X, Y order. For example offsets[0]
        /// = -20 moves icon A to 1030 and label A to 1070. These positions stay in place until
        /// another offset call, because the plain Activate never resets them.
        /// </summary>
        public void Activate(ScreenButton buttons, string[] texts, int[] offsets)
        {
            Activate(buttons, texts);
            buttonA.X = 1050 + offsets[0];
            buttonB.X = 820 + offsets[1];
            buttonX.X = 590 + offsets[2];
            buttonY.X = 360 + offsets[3];
            
            textA.X = 1090 + offsets[0];
            textB.X = 860 + offsets[1];
            textX.X = 630 + offsets[2];
            textY.X = 400 + offsets[3];
        }

        /// <summary>
        /// Hides every icon and label as well as the layer itself; labels keep their text.
        /// </summary>
        public void Deactivate()
        {
            buttonA.IsVisible = false;
            buttonB.IsVisible = false;
            buttonX.IsVisible = false;
            buttonY.IsVisible = false;
            textA.IsVisible = false;
            textB.IsVisible = false;
            textX.IsVisible = false;
            textY.IsVisible = false;
            IsVisible = false;
        }
        
        private void OnLoadingComplete(object sender, EventArgs e)
        {
            // Unsubscribes first so the screen is added to the GUI manager only once.
            GameState.LoadingCompleted -= OnLoadingComplete;

            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(buttonsScreen);
        }
       
    }
}
