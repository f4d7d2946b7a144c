/*
 * A level-select button with four skins, locked and unlocked, each in a normal and a selected
 * form; LoadContent loads every skin's texture and font, then picks the pair matching the lock
 * state, and Unlock switches to the unlocked pair. Clicking a locked button does nothing. Clicking
 * an unlocked one clears the parent's focus, plays the click feedback, and toggles the selected
 * skin's text colour and background every 0.1 s; after 1 s a one-shot timer stops the blinking,
 * restores the skin and only then runs the base click.
 */
namespace PastRoller.UI
{
    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Rendering.Gui;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class LevelSelectionButton : Button
    {
        /// <summary>
        /// The blink alternates the selected skin's text colour between these two values.
        /// </summary>
        private static readonly Color NormalColor = Color.White;
        private static readonly Color BlinkColor = Color.Aquamarine;
        private readonly ButtonSkin _lockedSkinNormal;
        private readonly ButtonSkin _lockedSkinSelected;
        private readonly ButtonSkin _unlockedSkinNormal;
        private readonly ButtonSkin _unlockedSkinSelected;
        private readonly int _level;
        private bool _locked;

        public int Tag { get; set; }

        /// <summary>
        /// The button is built with a font and empty text; its look comes from the skins.
        /// </summary>
        public LevelSelectionButton(int level, bool locked)
            : base("Fonts/04b03b", "")
        {
            _level = level;
            _locked = locked;
            // Locked
            _lockedSkinNormal = new ButtonSkin("Textures/UI/LannoRix_Level_Locked", "Fonts/04b03b")
            {
                BackgroundTextureAlpha = 1f,
                TextOffset = new Vector2(0, 0),
            };

            // The locked selected skin uses the same texture as the locked normal one, only at
            // half opacity.
            _lockedSkinSelected = new ButtonSkin("Textures/UI/LannoRix_Level_Locked", "Fonts/04b03b")
            {
                BackgroundTextureAlpha = 0.5f,
                TextOffset = new Vector2(0, 0),
            };
            // Unlocked
            _unlockedSkinNormal = new ButtonSkin("Textures/UI/LannoRix_SelectLevel" + level, "Fonts/04b03b")
            {
                BackgroundTextureAlpha = 1f,
                TextOffset = new Vector2(0, 0),
            };

            // Only this texture path has a language folder, e.g. level 3 gives "Textures/UI/" +
            // ISOLanguage + "/LannoRix_SelectLevel3_Over".
            _unlockedSkinSelected = new ButtonSkin("Textures/UI/" + GameApplication.ISOLanguage + "/LannoRix_SelectLevel" + level + "_Over", "Fonts/04b03b")
            {
                BackgroundTextureAlpha = 1f,
                TextOffset = new Vector2(0, 0),
            };
        }
        
        /// <summary>
        /// The skins are swapped directly, so their textures and fonts must already have been
        /// loaded by LoadContent.
        /// </summary>
        public void Unlock()
        {
            _locked = false;
            Normal = _unlockedSkinNormal;
            Selected = _unlockedSkinSelected;
        }

        public override void OnClicked()
        {
            if (!_locked)
            {
                // Focus is cleared at once, while the base click waits one second for the timer
                // below.
                Parent.HasFocus = false;
                ((GameApplication)Application.Instance).SoundAndVibrationOnButtonClick();
                // Blink and Load only once!
                // Start it of blinking
                var blinkTimer = Timer.Create(0.1f, true, tick =>
                                                              {
                                                                  // White becomes Aquamarine and back; alpha is
                                                                  // compared with exactly 0, so any other value
                                                                  // becomes 0 and 0 becomes 1. Invalidate makes the
                                                                  // button redraw after each toggle.
                                                                  Selected.TextColor = Selected.TextColor == NormalColor ? BlinkColor : NormalColor;
                                                                  Selected.BackgroundTextureAlpha = Selected.BackgroundTextureAlpha == 0 ? 1f : 0;
                                                                  Invalidate();
                                                              });
                // Create the unlock timer
                Timer.Create(1.0f, false, tick =>
                                                    {
                                                        // The blink is stopped before the base click so it
                                                        // does not keep changing a skin after the click is
                                                        // handled; text colour and background alpha are
                                                        // reset.
                                                        blinkTimer.Stop();
                                                        Selected.TextColor = NormalColor;
                                                        Selected.BackgroundTextureAlpha = 1f;
                                                        base.OnClicked();
                                                    });
            }
        }

        protected override void OnFocusAcquired()
        {
            base.OnFocusAcquired();
            // Invalidate lets the button redraw with the selected skin as soon as it gains focus.
            Invalidate();
            ((GameApplication)Application.Instance).SoundAndVibrationOnButtonFocus();
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // Locked
            if (!string.IsNullOrEmpty(_lockedSkinNormal.BackgroundTexturePath))
            {
                // Each asset loads only if its path is set; the two locked skins name the same
                // texture, which the ContentManager returns from its cache the second time.
                _lockedSkinNormal.BackgroundTexture = manager.Load<Texture2D>(_lockedSkinNormal.BackgroundTexturePath);
            }

            if (!string.IsNullOrEmpty(_lockedSkinSelected.BackgroundTexturePath))
            {
                _lockedSkinSelected.BackgroundTexture = manager.Load<Texture2D>(_lockedSkinSelected.BackgroundTexturePath);
            }
            // Unlocked
            if (!string.IsNullOrEmpty(_unlockedSkinNormal.BackgroundTexturePath))
            {
                _unlockedSkinNormal.BackgroundTexture = manager.Load<Texture2D>(_unlockedSkinNormal.BackgroundTexturePath);
            }

            if (!string.IsNullOrEmpty(_unlockedSkinSelected.BackgroundTexturePath))
            {
                _unlockedSkinSelected.BackgroundTexture = manager.Load<Texture2D>(_unlockedSkinSelected.BackgroundTexturePath);
            }

            // Locked
            if (!string.IsNullOrEmpty(_lockedSkinNormal.FontPath))
            {
                _lockedSkinNormal.Font = manager.Load<SpriteFont>(_lockedSkinNormal.FontPath);
            }
            if (!string.IsNullOrEmpty(_lockedSkinSelected.FontPath))
            {
                _lockedSkinSelected.Font = manager.Load<SpriteFont>(_lockedSkinSelected.FontPath);
            }
            // Unlocked
            if (!string.IsNullOrEmpty(_unlockedSkinNormal.FontPath))
            {
                _unlockedSkinNormal.Font = manager.Load<SpriteFont>(_unlockedSkinNormal.FontPath);
            }
            if (!string.IsNullOrEmpty(_unlockedSkinSelected.FontPath))
            {
                _unlockedSkinSelected.Font = manager.Load<SpriteFont>(_unlockedSkinSelected.FontPath);
            }

            // Skins are assigned after loading, so the active pair already has its textures and
            // fonts before the refresh below.
            if (_locked)
            {
                Normal = _lockedSkinNormal;
                Selected = _lockedSkinSelected;
            }
            else
            {
                Normal = _unlockedSkinNormal;
                Selected = _unlockedSkinSelected;
            }

            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }
    }
}
