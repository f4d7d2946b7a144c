/*
 * Shows the level-loading screen: a background, a rotating tip line, two spinning images and a
 * progress bar, all on one GUI screen that the constructor registers with the GUI manager.
 * BeginDraw clears the frame to black. Throttled to 25 updates per second, it advances the
 * spinners, stretches the progress bar from the game state's LoadingPercentage and swaps the tip
 * every seven seconds of accumulated ticks. RemoveUI takes the screen back off the GUI manager;
 * nothing else in the layer does, so it must be called when loading ends.
 */
using System;
using System.Collections.Generic;
using LannoRix.Utils;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Game;
using PastRoller.SceneEntities;

namespace PastRoller.Layers
{
    public class LevelLoadingLayer : Layer
    {
        /// <summary>
        /// Seconds each tip stays on screen before the next one replaces it.
        /// </summary>
        private const float CUSTOM_TEXT_DURATION = 7;
        private List<string> customTexts;
        /// <summary>
        /// Index of the tip on screen; it wraps to 0 after _maxTextIndex, the last valid index of
        /// customTexts.
        /// </summary>
        private int _customTextIndex;
        private int _maxTextIndex;
        private float customTextsElapsedTime;
        private readonly Image _backgroundImage;
        private readonly Image _loading1Image;
        private readonly Image _loading2Image;
        private readonly Image _progressBarImage;
        private readonly Label _customText;
        private readonly Screen _pleaseWaitScreen;
        /// <summary>
        /// Seconds accumulated since the last throttled update in BeginDraw.
        /// </summary>
        private float _tick;
        /// <summary>
        /// Updates per second for the spinners, progress bar and tip timer; 25 gives a period of
        /// 0.04 s.
        /// </summary>
        private float _frequencyValue = 25;
        public LevelLoadingLayer(GameState gameState, int level)
            : base(gameState)
        {
            this.customTexts = new List<string>();
            this.customTexts.Add(GameTools.localize("VEGAH ALWAYS STARTS A LEVEL WITH 2 HEARTS"));
            this.customTexts.Add(GameTools.localize("1 SUCCESSFUL ACTION ADDS 1 QUADRANT TO THE GAUGE"));
            this.customTexts.Add(GameTools.localize("5 SUCCESSFUL ACTIONS FILL THE GAUGE AND ADD 1 HEART"));
            this.customTexts.Add(GameTools.localize("1 FAILED ACTION RESETS THE GAUGE AND REMOVES 1 HEART"));
            this.customTexts.Add(GameTools.localize("THE MORE HEARTS, THE MORE DIALOGS YOU UNLOCK AT THE END OF A LEVEL"));
            this.customTexts.Add(GameTools.localize("REPLAY LEVELS TO IMPROVE YOUR HARMONY AND SCORE"));
            this.customTexts.Add(GameTools.localize("THERE ARE 4 TYPES OF MARKERS IN THE GAME"));
            this.customTexts.Add(GameTools.localize("GREEN (JUMP) AND YELLOW (LEAP) MARKERS REQUIRE PRESSING \"A\" AND \"Y\""));
            this.customTexts.Add(GameTools.localize("BLUE (SHRINK) AND RED (SWELL) MARKERS REQUIRE HOLDING \"X\" AND \"B\""));
            this.customTexts.Add(GameTools.localize("TRAVEL THROUGH TIME TO LOCATE THE MAGICAL ARTIFACT"));
            this.customTexts.Add(GameTools.localize("BE CAREFUL NOT TO DISRUPT THE FLOW OF TIME DURING YOUR JOURNEY"));
            this.customTexts.Add(GameTools.localize("BRING BACK THE ARTIFACT AND SAVE THE OLLOPAS FROM A TERRIBLE FATE"));
            this.customTexts.Add(GameTools.localize("OLLOPAS ARE HARMONIOUS BEINGS MADE FROM MUSIC"));
            this.customTexts.Add(GameTools.localize("THE \"MUSIC OF THE SPHERES\" THEORY STATES THAT THE UNIVERSE IS RULED BY MUSIC"));
            this.customTexts.Add(GameTools.localize("COMPLETE A LEVEL WITH 5 HEARTS TO DOWNLOAD ITS MUSIC FOR FREE! <3"));
            this.customTexts.Add(GameTools.localize("CHARACTERS MET AT THE END OF LEVELS REFLECT THE SPIRIT OF THEIR TIME"));
            this.customTexts.Add(GameTools.localize("OLLOPAS LOVE TO ROLL INTO A BALL TO ACHIEVE SEAMLESS MOVEMENTS"));
            this.customTexts.Add(GameTools.localize("EARTH IS AN ANCIENT BIZARRE PLANET, SAY THE OLLOPAS"));
            this.customTexts.Add(GameTools.localize("VIBRATION'S INTENSITY MIRRORS YOUR LEVEL OF HARMONY"));
            this.customTexts.Add(GameTools.localize("BEAT THE STORY TO UNLOCK THE \"STORY+\" MODE!"));
            this.customTexts.Add(GameTools.localize("\"STORY+\" MODE FEATURES FTL SPEED, NEW QR CODES AND A SURPRISE!"));
            this.customTexts.Add(GameTools.localize("COMPARE YOUR RANKINGS LOCALLY IN THE LEADERBOARDS"));
            this.customTexts.Add(GameTools.localize("LOSING ALL YOUR HEARTS IN \"STORY+\" MODE TRIGGERS A TEMPORAL PARADOX"));
            // Shuffled once per layer, so the tips come in a reordered sequence and are then
            // stepped through in order.
            this.customTexts.Shuffle();

            _customTextIndex = 0;
            _maxTextIndex = customTexts.Count - 1;

            // Build the GUI screen we will be using.
            _pleaseWaitScreen = new Screen(true, false, null);

            // Create our background image.
            _backgroundImage = new Image("Textures/UI/" + GameApplication.ISOLanguage + "/LannoRix_Loading") { Scale = new Vector2(1, 1) };
            // Y sits 160 pixels above the bottom of the viewport. X stays 0 here so that BeginDraw
            // can detect that the first text has not been centered yet.
            _customText = new Label("Fonts/FontBold", "") { Scale = new Vector2(1, 1), X = 0, Y = gameState.Application.GraphicsDevice.Viewport.Height - 160 };

            // Create our please wait image.
            _loading1Image = new Image("Textures/UI/Loading1") { Scale = new Vector2(1, 1), X = 406, Y = 622, Origin = new Vector2(16, 16) };
            _loading1Image.Invalidate();
            
            // Drawn at the same position and origin as _loading1Image, so the two images overlap
            // and rotate about one point.
            _loading2Image = new Image("Textures/UI/Loading2") { Scale = new Vector2(1, 1), X = 406, Y = 622, Origin = new Vector2(16, 16) };
            _loading2Image.Invalidate();

            // Create our loading bar image.
            _progressBarImage = new Image("Textures/UI/1pixel") { X = 42, Y = 652, Scale = new Vector2(1, 20) };

            // Level 1 shows its own line instead of a tip. The first swap then moves to
            // customTexts[1], so customTexts[0] only appears after the list wraps.
            if (level == 1)
            {
                this._customText.Text = GameTools.localize("IT TAKES A LONG TIME FOR AN OLLOPA TO TRAVEL TO EARTH LEVEL 1 ;)");
            }
            else
            {
                this._customText.Text = customTexts[this._customTextIndex];
            }

            // Add the controls to our screen.
            _pleaseWaitScreen.Add(_backgroundImage);
            _pleaseWaitScreen.Add(_customText);
            _pleaseWaitScreen.Add(_loading1Image);
            _pleaseWaitScreen.Add(_loading2Image);
            _pleaseWaitScreen.Add(_progressBarImage);

            // Preload the content for all our controls.
            base.GameState.PreLoad(_backgroundImage);
            base.GameState.PreLoad(_customText);
            base.GameState.PreLoad(_loading1Image);
            base.GameState.PreLoad(_loading2Image);
            base.GameState.PreLoad(_progressBarImage);

            // Add the screen to be processed by the GuiManager.
            base.GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pleaseWaitScreen);


        }
        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);
            // Centers the opening text on the first draw; every later swap sets X itself. For
            // example, a 1280-wide screen and text 400 wide after GameTools.Scale gives X = 440.
            if(this._customTextIndex == 0 && this._customText.X == 0)
            {
                this._customText.X = (GameConfig.ScreenWidth - (int)(this._customText.Font.MeasureString(this._customText.Text).X * GameTools.Scale)) / 2;
            }

            // Clears color to black, depth to 0 and stencil to 0 each frame.
            GameState.Application.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 0, 0);

            _tick += (float)gameTime.ElapsedGameTime.TotalSeconds;
            float frequency = 1 / this._frequencyValue;// Frequency has to be less than 30

            // Resetting _tick to 0 drops any overshoot, so a slow frame yields one update rather
            // than several catch-up steps.
            if (_tick >= frequency)
            {
                _tick = 0;
                float TWO_PI = (float)(Math.PI * 2.0);

                // Each update turns _loading1Image back by 0.24 rad and _loading2Image by 0.04
                // rad, about 6 and 1 rad per second at 25 updates. The remainder by TWO_PI keeps
                // each angle within one turn.
                _loading1Image.Rotation -= frequency * 6;
                _loading1Image.Rotation = _loading1Image.Rotation % TWO_PI;
                this._loading2Image.Rotation -= frequency;
                this._loading2Image.Rotation = this._loading2Image.Rotation % TWO_PI;

                // When you change the LoadingPercentage of a GameState, the GameState will send a GuiInvalidationMessage that will cause the Application to redraw all layers and controls.
                _progressBarImage.Scale = new Vector2(GameApplication.GameState.LoadingPercentage / 100 * 1196, 20);
                // The width set above reaches 1196 pixels when LoadingPercentage is 100;
                // invalidating makes the stretched bar redraw.
                _progressBarImage.Invalidate();
                // Each tick adds its whole period, so tips change every 7 seconds whenever frames
                // are shorter than the period.
                customTextsElapsedTime += frequency;
                if (customTextsElapsedTime >= LevelLoadingLayer.CUSTOM_TEXT_DURATION)
                {
                    // Subtracting instead of zeroing carries the leftover fraction of a period
                    // toward the next tip.
                    customTextsElapsedTime -= LevelLoadingLayer.CUSTOM_TEXT_DURATION;
                    this._customTextIndex++;
                    // Advances to the next shuffled tip, or wraps to the first after the last.
                    // Both branches re-center the label and invalidate it so that the new text is
                    // redrawn.
                    if (this._customTextIndex <= this._maxTextIndex)
                    {
                        this._customText.Text = this.customTexts[_customTextIndex];
                        this._customText.X = (GameConfig.ScreenWidth - (int)(this._customText.Font.MeasureString(this._customText.Text).X * GameTools.Scale)) / 2;
                        this._customText.Invalidate();
                    }
                    else
                    {
                        this._customTextIndex = 0;
                        this._customText.Text = this.customTexts[_customTextIndex];
                        this._customText.X = (GameConfig.ScreenWidth - (int)(this._customText.Font.MeasureString(this._customText.Text).X * GameTools.Scale)) / 2;
                        this._customText.Invalidate();
                    }

                }
            }

        }

        /// <summary>
        /// Removes the loading GUI Screen from the Gui Manager
        /// </summary>
        public void RemoveUI()
        {
            // Undoes the AddScreen from the constructor; until this runs, the loading screen stays
            // with the GUI manager.
            base.GameState.SunBurn.GetManager<IGuiManager>(true).RemoveScreen(_pleaseWaitScreen);
        }

    }
}
