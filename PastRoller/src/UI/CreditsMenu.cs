/*
 * Shows a credits screen in which labels and logo images scroll up over a dimmed background. The
 * constructor splits each credits entry on ';' into one label per line and stores every starting Y
 * in _positions: first the labels in order, then the five logos. Nothing is shown until
 * LoadContent makes the controls visible and centres them horizontally. Gaining focus starts a
 * repeating timer that moves everything upward and raises EndCredits once the last label has
 * scrolled off the top. Losing focus stops the timer and restores the stored positions, so the
 * next visit starts from the beginning.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PastRoller.Managers;
using LannoRix.Utils;
using Application = Indiefreaks.Xna.Core.Application;

namespace PastRoller.UI
{
    public class CreditsMenu : Screen, IContentHost
    {
        #region Screen Credits Variables
        private Timer _scrollTimer = null;
        private readonly Image _backgroundImage;
        private readonly Image _bepuPhysicsImage;
        private readonly Image _pmImage;
        private readonly Image _ciriusImage;
        private readonly Image _igfImage;
        private readonly Image _sunBurnImage;
        private readonly List<Label> _labels;
        /// <summary>
        /// Indices line up with _labels for the first _labels.Count entries, and the last five hold
        /// the logo positions in the order pm, cirius, igf, sunBurn, bepu; ResetPositions relies on
        /// that order.
        /// </summary>
        private readonly List<int> _positions;
        private readonly Image buttonB;
        private readonly Label textB;

        public event EventHandler EndCredits;

        /// <summary>
        /// Each ';' starts a new line. An entry made only of semicolons splits into one more empty
        /// label than it has semicolons, which leaves blank rows in the scroll.
        /// </summary>
        private readonly string[] _creditsText = new [] {
            GameTools.localize("CREATED BY PIXEL LANLEZA:"),
            GameTools.localize("PAUL VERNIER (DESIGN/PROD);LUC MOREAU (2D ART);MARC DUVAL (DEV);HUGO LEFEVRE (3D ART)"), 
            "STUDIO.EXAMPLE", 
            " ", ";;;;;;;", 
            " ",
            GameTools.localize("MUSIC KINDLY PROVIDED BY NOVAWAVE:"),
            "SOUNDCLOUD.COM/NOVABEATS", 
            " ", ";;;;;;;;;;", 
            " ",
            GameTools.localize("POWERED BY:"), 
            " ", 
            ";;;;;;;;;;;;;;;;;", 
            " ",
            GameTools.localize("SPECIAL THANKS TO:"),
            GameTools.localize("SIMON ROUX (IGF);CLAIRE BLANC (LOCALIZATION);DRTONE (SFXR);KENTA MORI (04B 03B FONT)"), 
            GameTools.localize("SOPHIE GIRARD (MARC'S WIFE);OUR FRIENDS AND FAMILIES"), 
            GameTools.localize("THANK YOU FOR YOUR PATIENCE AND SUPPORT"), 
            "FREESOUND.ORG", 
            GameTools.localize("UNDER CREATIVE COMMONS LICENSE;LIST OF USED SOUND EFFECTS @LANNORIX.COM/FX"),
            GameTools.localize("AND ESPECIALLY YOU FOR PLAYING THE GAME! <3"),
            " ",
            "COPYRIGHT 2013 SAMPLE STUDIO",
        };
        #endregion

        public CreditsMenu() 
            : base(true, true, GameApplication.PlayerInput)
        {
            #region Screen Credits Initialization
            // The screen starts fully transparent.
            Alpha = 0f;

            _backgroundImage = new Image("Textures/UI/1pixel")
                                    {
                                        IsVisible = false,
                                        Color = Color.Black * 0.75f
                                    };

            _labels = new List<Label>();
            _positions = new List<int>();

            // nb counts rows; it goes up once per line and once more after each entry, which
            // leaves a blank row between entries.
            int nb=0;
            for(int i = 0; i < _creditsText.Length;i++)
            {
                var subStrings = _creditsText[i].Split(';');
                for (int j = 0; j < subStrings.Length; j++)
                {
                    // Labels start below the bottom edge, 25 scaled pixels apart. With Scale 1, a
                    // one-line first entry sits at ScreenHeight, and the next entry starts at
                    // ScreenHeight + 50 because of the gap row.
                    int y = GameConfig.ScreenHeight + (int)(nb * 25 * GameTools.Scale);
                    _positions.Add(y);
                    _labels.Add(new Label("Fonts/04b03b", subStrings[j])
                    {
                        IsVisible = false,
                        Scale = new Vector2(GameTools.Scale),
                        Y = y,
                    });
                    nb++;
                }
                nb++;
            }
            
            _pmImage = new Image("Textures/UI/CreditsPM")
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale)
            };
            // The first three logos use fixed Y values, unlike the labels, which are placed
            // relative to ScreenHeight.
            int z = 970;
            _positions.Add(z);
            _pmImage.Y = z;


            _ciriusImage = new Image("Textures/UI/CreditsCirius")
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale)
            };
            z = 1395;
            _positions.Add(z);
            _ciriusImage.Y = z;

            _igfImage = new Image("Textures/UI/CreditsIGF")
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale)
            };
            z = 1845;
            _positions.Add(z);
            _igfImage.Y = z;

            _sunBurnImage = new Image("Textures/UI/CreditsSunBurn")
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale)
            };
            // The last two logos are stacked under the one before them, with 25 pixels between
            // them, using the heights the images report at this point.
            z = _igfImage.Y + _igfImage.Height + 25;
            _positions.Add(z);
            _sunBurnImage.Y = z;

            _bepuPhysicsImage = new Image("Textures/UI/CreditsBepu")
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale)
            };
            z = _sunBurnImage.Y + _sunBurnImage.Height + 25;
            _positions.Add(z);
            _bepuPhysicsImage.Y = z;
            #endregion

            #region Adding controls
            //adding controls into screen
            Add(_backgroundImage);
            // The labels are added after the background so they are drawn over it.
            foreach (var label in _labels)
            {
                Add(label);
            }
            Add(_pmImage);
            Add(_ciriusImage);
            Add(_igfImage);
            Add(_sunBurnImage);
            Add(_bepuPhysicsImage);
            #endregion

            #region Exit Button Images
            // The exit hint shows the gamepad B button when a controller is connected and the
            // Escape key otherwise.
            string image = GameApplication.GamePadIsConnected ? 
                "Textures/Buttons/xboxControllerButtonB" : "Textures/Buttons/key_escape";
            buttonB = new Image(image)
            {
                IsVisible = false,
                Scale = new Vector2(GameTools.Scale),
                X = 820,
                Y = 680,
            };

            // Unlike every other control, this label is not created hidden.
            textB = new Label("Fonts/04b03b", GameTools.localize("BACK"))
            {
                Scale = new Vector2(GameTools.Scale),
                X = 860,
                Y = 683,
            };
            Add(buttonB);
            Add(textB);
            #endregion
        }

        /// <summary>
        /// Forwards to EndCredits subscribers, if there are any.
        /// </summary>
        private void OnEndCredits(object sender, EventArgs e)
        {
            if(EndCredits != null)
            {
                EndCredits(sender, e);
            }
        }

        public override void OnFocusAcquired()
        {
            base.OnFocusAcquired();

            //our ilussion scroll timer
            //we modify our coordinnates directly
            _scrollTimer = Timer.Create(0.033f, true, tick =>
                {
                    for (int i = 0; i < _labels.Count; i++)
                    {
                        _labels[i].Y -= (int)GameTools.Scale * 2;
                    }
                    _pmImage.Y -= (int)GameTools.Scale * 2;
                    _ciriusImage.Y -= (int)GameTools.Scale * 2;
                    _igfImage.Y -= (int)GameTools.Scale * 2;
                    _sunBurnImage.Y -= (int)GameTools.Scale * 2;
                    _bepuPhysicsImage.Y -= (int)GameTools.Scale * 2;
                    
                    // The last label is the lowest line, so once it is above Y = -25 all the text
                    // has left the screen.
                    if (_labels[_labels.Count - 1].Y < -25)
                    {
                        OnEndCredits(this, EventArgs.Empty);
                    }
                }
            );
        }

        public override void OnFocusLost()
        {
            base.OnFocusLost();

            // Positions are reset before the timer is dropped; the next OnFocusAcquired creates a
            // new timer and starts from the original layout.
            ResetPositions();

            if (_scrollTimer != null)
            {
                _scrollTimer.Stop();
                _scrollTimer = null;
            }
        }

        private void ResetPositions()
        {
            for (int i = 0; i < _labels.Count; i++)
            {
                _labels[i].Y = _positions[i];
            }
            // The logos take the last five entries of _positions, matching the order they were
            // added in the constructor.
            _pmImage.Y = _positions[_positions.Count-5];
            _ciriusImage.Y = _positions[_positions.Count - 4];
            _igfImage.Y = _positions[_positions.Count - 3];
            _sunBurnImage.Y = _positions[_positions.Count - 2];
            _bepuPhysicsImage.Y = _positions[_positions.Count - 1];
        }

        public void LoadContent(IContentCatalogue catalogue,ContentManager manager)
        {
            _backgroundImage.IsVisible = true;
            catalogue.Add(_backgroundImage);

            foreach (var label in _labels)
            {
                catalogue.Add(label);
                label.IsVisible = true;
            }

            _pmImage.IsVisible = true;
            catalogue.Add(_pmImage);

            _ciriusImage.IsVisible = true;
            catalogue.Add(_ciriusImage);

            _igfImage.IsVisible = true;
            catalogue.Add(_igfImage);

            _sunBurnImage.IsVisible = true;
            catalogue.Add(_sunBurnImage);

            _bepuPhysicsImage.IsVisible = true;
            catalogue.Add(_bepuPhysicsImage);

            // The background's scale is set to twice the centre coordinates, stretching it from
            // the origin across the full screen area.
            _backgroundImage.Scale = new Vector2(GameTools.CenterX * 2, GameTools.CenterY * 2);

            foreach (var label in _labels)
            {
                // Each label is centred using its measured text width times Scale. For example,
                // with CenterX 640 and a 200-pixel-wide text at Scale 1, X = 640 - 100 = 540.
                label.X = (int)GameTools.CenterX - (int)(label.Font.MeasureString(label.Text).X * GameTools.Scale) / 2;
            }
            // The logos are centred by their own reported width, with no extra scale factor.
            _pmImage.X = (int)GameTools.CenterX - _pmImage.Width / 2;
            _ciriusImage.X = (int)GameTools.CenterX - _ciriusImage.Width / 2;
            _igfImage.X = (int)GameTools.CenterX - _igfImage.Width / 2;
            _sunBurnImage.X = (int)GameTools.CenterX - _sunBurnImage.Width / 2;
            _bepuPhysicsImage.X = (int)GameTools.CenterX - _bepuPhysicsImage.Width / 2;

            buttonB.IsVisible = true;
            catalogue.Add(buttonB);
            catalogue.Add(textB);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
