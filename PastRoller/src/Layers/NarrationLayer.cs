/*
 * Displays one narration slide: a background image panned across the screen and a series of texts
 * shown one at a time. The constructor selects the first text, and LoadContent loads the
 * background texture and fonts. After Activate, BeginDraw advances the pan and the fade alpha each
 * frame, and Draw renders the image, the current text and an optional "n / 5" counter. Each call
 * to Next fades the current text out, then swaps in the next text and fades it in. Text may
 * contain colour and bold markup, which the static helpers draw recursively and centre
 * horizontally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PastRollerSharedContent;
using System.Text.RegularExpressions;
using PastRoller.Game;
using LannoRix.Utils;

namespace PastRoller.Layers
{
    public class NarrationLayer : Layer, IContentHost
    {
        /// <summary>
        /// Gates Next, BeginDraw and Draw; while false, none of them does anything.
        /// </summary>
        private bool _isActivated = false;

        private readonly int level;

        private readonly int _initialLife;
        /// <summary>
        /// Remaining text budget. In levels 1 to 4 without full life, each Next spends one, and
        /// reaching 0 ends the narration.
        /// </summary>
        private int _life;
        /// <summary>
        /// With full life, Next never spends life, so every text in the slide is shown.
        /// </summary>
        private bool _isPerfectLife;

        private SpriteBatch _spriteRenderer;

        // For transitions
        private bool _fadeActive;
        private float _transitionDuration;
        private float _transitionTime;
        /// <summary>
        /// Multiplier applied to the text colour in DrawTextLine. BeginDraw moves it between the
        /// from and to values while a fade runs.
        /// </summary>
        private float _transitionAlpha;
        private float _fromTransitionAlpha;
        private float _toTransitionAlpha;

        private Texture2D _backgroundTexture;

        private NarrationSlide slide;

        /// <summary>
        /// Top-left corner of the screen-sized source window read from the background texture.
        /// </summary>
        private Vector2 imagePos;

        private float elapsedTime;

        /// <summary>
        /// Filled in LoadContent with the keys "default" and "b". DrawColorFormattedText and
        /// DrawTextLine index both keys directly.
        /// </summary>
        private Dictionary<string, SpriteFont> fonts;

        /// <summary>
        /// List&lt;T&gt;.Enumerator is a struct. Keeping it in a non-readonly field lets each
        /// MoveNext in Next advance this same stored copy.
        /// </summary>
        private List<NarrationText>.Enumerator _textsEnumerator;

        private NarrationText currentNarrationText;

        /// <summary>
        /// Loaded only when the counter is shown, because Draw uses it only then.
        /// </summary>
        private SpriteFont _defaultFont;

        private bool _showNarrationIndex;

        /// <summary>
        /// Number shown in the counter. It starts at the life value and drops by one each time a
        /// new text is swapped in.
        /// </summary>
        private int _currentNarrationIndex;

        public NarrationLayer(GameState gameState, int level, int life, NarrationSlide slide, bool showNarrationIndex)
            : base(gameState)
        {
            this.level = level;

            _initialLife = life;
            _life = life;

            _isPerfectLife = _life == GameConfig.MAX_LIFE;

            this.slide = slide;
            
            imagePos = this.slide.image.startPosition;
            elapsedTime = 0;
            _textsEnumerator = this.slide.texts.GetEnumerator();
            // The first text is taken here, so it is visible as soon as the layer draws. For an
            // empty list, Current is null, and Draw skips the text.
            _textsEnumerator.MoveNext();
            currentNarrationText = _textsEnumerator.Current;

            fonts = new Dictionary<string,SpriteFont>();

            _fadeActive = false;
            _fromTransitionAlpha = 0;
            _toTransitionAlpha = 1;
            // With no fade running, BeginDraw holds the alpha at the to value of 1, so the first
            // text appears fully opaque.
            _transitionAlpha = 1;

            if (showNarrationIndex)
            {
                _showNarrationIndex = showNarrationIndex;
                // The counter starts from the life value, so with 3 life it first reads "3 / 5".
                _currentNarrationIndex = life;
            }

            _spriteRenderer = new SpriteBatch(GameState.Application.GraphicsDevice);
        }

        /// <summary>
        /// The finalizer repeats Deactivate's disposal; the checks skip what Deactivate has
        /// already disposed.
        /// </summary>
        ~NarrationLayer()
        {
            if (!_spriteRenderer.IsDisposed)
                _spriteRenderer.Dispose();
            _textsEnumerator.Dispose();
            if (_backgroundTexture != null && !_backgroundTexture.IsDisposed)
            {
                _backgroundTexture.Dispose();
            }
        }

        public void Activate()
        {
            _isActivated = true;
        }

        /// <summary>
        /// Clears the flag and then disposes the SpriteBatch, the enumerator and the background
        /// texture. The texture check lets the finalizer run the same steps without disposing
        /// twice.
        /// </summary>
        public void Deactivate()
        {
            _isActivated = false;

            _spriteRenderer.Dispose();
            _textsEnumerator.Dispose();
            if (_backgroundTexture != null && !_backgroundTexture.IsDisposed)
            {
                _backgroundTexture.Dispose();
            }
        }

        /// <summary>
        /// Returns true when another text will be shown. It returns false when the layer is
        /// inactive, the texts are used up, or life runs out.
        /// </summary>
        public bool Next()
        {
            bool nextTextExists = false;

            if (_isActivated)
            {
                // The enumerator moves before the life check, so a text can be skipped here even
                // though it exists.
                nextTextExists = _textsEnumerator.MoveNext();

                // Example: level 2 with 3 life. The first Next leaves 2 life, the second leaves 1,
                // and the third reaches 0 and returns false. So three texts are shown, counting
                // the one chosen in the constructor.
                if ((level >= 1 && level <= 4) && !_isPerfectLife)
                {
                    _life -= 1;

                    if (_life == 0)
                    {
                        nextTextExists = false;
                    }
                }

                if (nextTextExists)
                {
                    float fadeTime = NarrationConfig.narrationGapTime;
                    FadeOut(fadeTime);

                    // The text swap, counter decrement and fade-in run in this timer callback,
                    // created with the same fadeTime. This lets the old text fade out before
                    // Current replaces it.
                    Timer.Create(fadeTime, false, (tick) =>
                    {
                        _currentNarrationIndex -= 1;

                        FadeIn(fadeTime);

                        currentNarrationText = _textsEnumerator.Current;

                    });
                }
            }

            return nextTextExists;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // An empty or null source leaves the texture null, and Draw then skips the background.
            if (!string.IsNullOrEmpty(slide.image.src))
            {
                _backgroundTexture = manager.Load<Texture2D>(slide.image.src);
            }

            if (_showNarrationIndex)
            {
                _defaultFont = manager.Load<SpriteFont>("Fonts/04b03b");
            }

            // Dictionary.Add throws on a duplicate key, so calling LoadContent a second time on
            // the same instance fails here.
            fonts.Add("default", manager.Load<SpriteFont>("Fonts/Font"));
            fonts.Add("b", manager.Load<SpriteFont>("Fonts/FontBold"));
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {

        }

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            if (_isActivated)
            {
                float elapsedTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

                elapsedTime += elapsedTimeSeconds;

                // Once elapsedTime reaches movementTime, this block stops running and imagePos
                // keeps its last value.
                if (elapsedTime < slide.image.movementTime)
                {
                    // The Lerp runs from 0 up to 1, so the offset grows as time passes. With start
                    // (0,0), end (100,0) and half the time gone, the offset is (50,0) and imagePos
                    // is (50,0). Early frames sit near the start position.
                    Vector2 _delta = (slide.image.endPosition - slide.image.startPosition) * MathHelper.Lerp(0, 1, Math.Min(1, (elapsedTime / slide.image.movementTime)));

                    imagePos = slide.image.startPosition + _delta;
                }

                if (_fadeActive)
                {
                    _transitionTime += elapsedTimeSeconds;

                    // Fade-in example: from 0 to 1 over 0.5 s. After 0.25 s the alpha is 1 × 0.5 =
                    // 0.5.
                    if (_toTransitionAlpha > _fromTransitionAlpha)
                    {
                        _transitionAlpha = ((_toTransitionAlpha - _fromTransitionAlpha) * Math.Min(1, (_transitionTime / _transitionDuration)));
                    }
                    else
                    {
                        float temp = _fromTransitionAlpha - _toTransitionAlpha;
                        // Fade-out runs from temp down to 0. With from 1, to 0, and 0.25 of 0.5 s
                        // gone, the alpha is 1 − 0.5 = 0.5.
                        _transitionAlpha = temp - (temp * Math.Min(1, (_transitionTime / _transitionDuration)));
                    }

                    // When the fade finishes, the alpha snaps exactly to the target and the timer
                    // resets for the next FadeIn or FadeOut.
                    if (_transitionTime >= _transitionDuration)
                    {
                        _fadeActive = false;
                        _transitionAlpha = _toTransitionAlpha;
                        _transitionTime = 0;
                    }
                }
                else
                {
                    // With no fade running, the alpha rests at the last target: 0 after a fade-out
                    // and 1 after a fade-in.
                    _transitionAlpha = _toTransitionAlpha;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            if (_isActivated)
            {
                //We sets different values for filtering of render texture
                for (int i = 0; i < 8; i++)
                {
                    Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
                }

                _spriteRenderer.GraphicsDevice.Clear(GameState.Application.ClearDeviceColor);
                _spriteRenderer.Begin();

                if (_backgroundTexture != null)
                {
                    // image.height is a percentage of the screen height. With a 720-pixel screen
                    // and 50, the strip is 360 pixels high.
                    int height = GameConfig.ScreenHeight * slide.image.height / 100;
                    // The source and destination rectangles are the same size, so the texture is
                    // drawn 1:1, and imagePos selects which part of it shows.
                    _spriteRenderer.Draw(_backgroundTexture, new Rectangle(0, 0, GameConfig.ScreenWidth, height), new Rectangle((int)imagePos.X, (int)imagePos.Y, GameConfig.ScreenWidth, height), Color.White);
                }

                if (currentNarrationText != null && !string.IsNullOrEmpty(currentNarrationText.text))
                {
                    // top is a percentage of the viewport height. With a 600-pixel viewport and
                    // 80, the text starts at y = 480.
                    int y = _spriteRenderer.GraphicsDevice.Viewport.Height * currentNarrationText.top / 100;

                    DrawColorFormattedText(_spriteRenderer, fonts, currentNarrationText.text, new Vector2(0, y), Color.White, _transitionAlpha);
                }

                // The counter hides once it drops to 0 or below.
                if (_showNarrationIndex && _currentNarrationIndex > 0)
                {
                    string text = _currentNarrationIndex + " / 5";

                    // narrationCounterX is added to the screen width, so it acts as an offset from
                    // the right edge.
                    _spriteRenderer.DrawString(_defaultFont, text, new Vector2(GameConfig.ScreenWidth + NarrationConfig.narrationCounterX, NarrationConfig.narrationCounterY), Color.White, 0f, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0f);
                }

                _spriteRenderer.End();
            }
        }

        /// <summary>
        /// Centres each line horizontally using its markup-free width in the default font. Example:
        /// screen width 800, line width 300, scale 1 gives x = 250.
        /// </summary>
        public static void DrawColorFormattedText(SpriteBatch spriteBatch, Dictionary<string, SpriteFont> fonts, string text, Vector2 position, Color color, float alpha)
        {
            if (text.Contains("\n"))
            {
                // Empty entries are dropped, so consecutive newlines do not add blank rows.
                string[] splittedText = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                int line = 0;
                foreach (string splittedTextPart in splittedText)
                {
                    string cleanedLine = NarrationLayer.CleanFormattedText(splittedTextPart);
                    // Each row is placed 20 × Scale pixels below the previous one, measured from
                    // the given position.
                    Vector2 position2 = position + new Vector2((GameConfig.ScreenWidth - (fonts["default"].MeasureString(cleanedLine).X * GameTools.Scale)) / 2, line * 20 * GameTools.Scale);
                    NarrationLayer.DrawTextLine(spriteBatch, fonts["default"], splittedTextPart, position2, color, fonts, alpha);

                    line++;
                }
            }
            else
            {
                string cleanedText = NarrationLayer.CleanFormattedText(text);
                Vector2 position2 = position + new Vector2((GameConfig.ScreenWidth - (fonts["default"].MeasureString(cleanedText).X * GameTools.Scale)) / 2, 0);
                NarrationLayer.DrawTextLine(spriteBatch, fonts["default"], text, position2, color, fonts, alpha);
            }
        }

        /// <summary>
        /// Draws one line with inline markup by recursion. It splits around the last colour tag, or
        /// the last bold tag if there is no colour tag. The three parts are drawn left to right,
        /// and each x offset is measured on markup-stripped text in the base font, except that the
        /// text after a bold part is offset by that part's width in the bold font.
        /// </summary>
        public static void DrawTextLine(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Dictionary<string, SpriteFont> fonts, float alpha)
        {
            // Taking the last tag means s1 can still hold earlier tags, and the recursive call on
            // s1 handles them.
            int start = text.LastIndexOf("[color:");
            int bold = text.LastIndexOf("[b]");

            if (start != -1)
            {
                int end = start + "[color:".Length;
                int split = text.IndexOf("]", end);
                int end2 = text.IndexOf("[/color]", split + 1);
                string colorString = text.Substring(end, split - end);

                // An unclosed tag or an empty colour name throws instead of drawing the raw
                // markup.
                if (split != -1 && end2 != -1 && colorString != "")
                {
                    string s1 = text.Substring(0, start);
                    string s2 = text.Substring(split + 1, end2 - split - 1);
                    string s3 = text.Substring(end2 + "[/color]".Length);

                    string cleanedS1 = NarrationLayer.CleanFormattedText(s1);
                    string cleanedS2 = NarrationLayer.CleanFormattedText(s2);

                    NarrationLayer.DrawTextLine(spriteBatch, font, s1, position, color, fonts, alpha);
                    // The colour part is drawn in the tag's colour, and the text after it returns
                    // to the caller's colour.
                    NarrationLayer.DrawTextLine(spriteBatch, font, s2, position + new Vector2(font.MeasureString(cleanedS1).X * GameTools.Scale, 0), PastRoller.Game.ColorExtensions.ToColor(colorString), fonts, alpha);
                    NarrationLayer.DrawTextLine(spriteBatch, font, s3, position + new Vector2(font.MeasureString(cleanedS1 + cleanedS2).X * GameTools.Scale, 0), color, fonts, alpha);
                }
                else
                {
                    throw new Exception("Malformed text");
                }

            }
            else if (bold != -1)
            {
                // The search for the closing tag starts just past "[b]", which is 3 characters
                // long.
                int end = text.IndexOf("[/b]", bold + 3);

                if (end != -1)
                {
                    string s1 = text.Substring(0, bold);
                    string s2 = text.Substring(bold + 3, end - bold - 3);
                    string s3 = text.Substring(end + "[/b]".Length);

                    string cleanedS1 = NarrationLayer.CleanFormattedText(s1);
                    string cleanedS2 = NarrationLayer.CleanFormattedText(s2);

                    NarrationLayer.DrawTextLine(spriteBatch, font, s1, position, color, fonts, alpha);
                    // The bold part is drawn in the bold font, and the text after it is offset by
                    // the bold part's width in that font.
                    NarrationLayer.DrawTextLine(spriteBatch, fonts["b"], s2, position + new Vector2(font.MeasureString(cleanedS1).X * GameTools.Scale, 0), color, fonts, alpha);
                    NarrationLayer.DrawTextLine(spriteBatch, font, s3, position + new Vector2((font.MeasureString(cleanedS1).X + fonts["b"].MeasureString(cleanedS2).X) * GameTools.Scale, 0), color, fonts, alpha);
                }
                else
                {
                    throw new Exception("Malformed text");
                }
            }
            else
            {
                // Plain text with no tags ends the recursion. Multiplying the colour by alpha
                // scales all four channels, which produces the fade.
                spriteBatch.DrawString(font, text, position, color * alpha, 0f, new Vector2(0, 0), new Vector2(1, 1), SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Strips markup so widths can be measured. Example: "a [color:#x]b[/color] [b]c[/b]"
        /// becomes "a b c".
        /// </summary>
        public static string CleanFormattedText(string text)
        {
            // The closing tags are removed first. The pattern only matches opening tags whose name
            // starts with '#' and contains no '['.
            text = Regex.Replace(text.Replace("[/color]", ""), @"\[color:#([^\[]*)\]", "");
            text = text.Replace("[/b]", "").Replace("[b]", "");

            return text;
        }

        /// <summary>
        /// The fade always restarts from 0, whatever the current alpha; BeginDraw then advances it
        /// each frame.
        /// </summary>
        public void FadeIn(float length)
        {
            this._fadeActive = true;

            this._fromTransitionAlpha = 0f;
            this._toTransitionAlpha = 1f;

            this._transitionDuration = length;
            this._transitionTime = 0f;
        }

        /// <summary>
        /// Mirrors FadeIn. The fade starts from 1 and ends at 0, so Draw shows the text at alpha 0
        /// once it completes.
        /// </summary>
        public void FadeOut(float length)
        {
            this._fadeActive = true;

            this._fromTransitionAlpha = 1f;
            this._toTransitionAlpha = 0f;

            this._transitionDuration = length;
            this._transitionTime = 0f;
        }
    }
}
