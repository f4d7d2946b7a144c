/*
 * Checks the game's built content and text helpers against the running game that GameFixture
 * provides. Narration slides and level data must load and agree with the localized texts.
 * Narration markup must be stripped, colored and placed as asserted, and hex colors, level names
 * and localization lookups must give the listed values. Each content test makes its own
 * ContentManager through NewContent and disposes it at its end. The markup test draws into a
 * render target on the game's graphics device and reads the pixels back to check color and
 * placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoRix.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Game;
using PastRoller.Layers;
using PastRollerSharedContent;
using SynapseGaming.LightingSystem.Core;
using Xunit;

namespace PastRoller.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameFixture _fixture;

        public ContentTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A separate ContentManager over the game's services and content root: disposing it
        /// unloads only what this test loaded, and the game's own Content cache is left as it was.
        /// </summary>
        private ContentManager NewContent()
        {
            return new ContentManager(_fixture.Game.Services, _fixture.Game.Content.RootDirectory);
        }

        [Theory]
        [InlineData("en")]
        [InlineData("fr")]
        public void NarrationsHoldSlidesOfTextsLocalizationHolds(string language)
        {
            // Every localized value of this language; each slide text must equal one of them
            // exactly.
            var lines = Localization.getInstance().languageTexts[language].Values.ToHashSet();
            // Eleven files: the intro's Narration plus Narration and NarrationPlus for each of the
            // five other levels (1 + 5 × 2).
            var files = new[] { "Level_Intro/Narration" }.Concat(new[] { "Level_1", "Level_2", "Level_3", "Level_4", "Level_Outro" }
                .SelectMany(level => new[] { level + "/Narration", level + "/NarrationPlus" }));
            using (var content = NewContent())
            {
                foreach (var file in files)
                {
                    var slides = content.Load<NarrationSlide[]>("Narration/" + language + "/" + file);
                    Assert.NotEmpty(slides);
                    // At least one slide per file must show more than one text.
                    Assert.Contains(slides, slide => slide.texts.Count > 1);
                    foreach (var slide in slides)
                    {
                        Assert.NotEmpty(slide.texts);
                        Assert.All(slide.texts, text => Assert.Contains(text.text, lines));
                        // Loading the image is the check: a missing asset makes Load throw and
                        // fails the test.
                        content.Load<Texture2D>(slide.image.src);
                    }
                }
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void LevelDataLoadsWithEventsMusicComponentAccepts(int level)
        {
            using (var content = NewContent())
            {
                var events = content.Load<TimeEvent[]>("Events/Level_" + level + "/Events");
                // Each level needs at least one event of each kind below with valid fields; motor
                // and action names are compared as exact strings.
                Assert.Contains(events, e => e is SoundEvent sound && sound.difficulty == "normal");
                Assert.Contains(events, e => e is VibrationEvent vibration && vibration.bpm > 0 && new[] { "Left", "Right", "Both", "Alternate" }.Contains(vibration.motor));
                Assert.Contains(events, e => e is FogEvent);
                Assert.Contains(events, e => e is HDREvent);
                Assert.Contains(events, e => e is ControlEvent control && new[] { "None", "Jump", "HightJump", "Shrink", "Expand" }.Contains(control.action));
                Assert.Contains(events, e => e is AnimationEvent);

                // The environment and both content repositories only have to load to something
                // non-null.
                Assert.NotNull(content.Load<SceneEnvironment>("Environment/Environment_Level" + level));
                Assert.NotNull(content.Load<ContentRepository>("Content-Level" + level));
                Assert.NotNull(content.Load<ContentRepository>("Content-Shared"));
                var ball = content.Load<Model>("Models/Level_" + level + "/ball");
                // The ball needs at least one mesh, and its first mesh needs a positive bounding
                // sphere radius.
                Assert.True(ball.Meshes.Count > 0 && ball.Meshes[0].BoundingSphere.Radius > 0);
                foreach (var font in new[] { "Fonts/04b03b", "Fonts/Font", "Fonts/FontBold" })
                {
                    // Measuring accented letters checks that each font can lay them out with
                    // positive width; XNA's SpriteFont throws on characters it lacks when it has
                    // no default character.
                    Assert.True(content.Load<SpriteFont>(font).MeasureString("Éé").X > 0);
                }
            }
        }

        [Fact]
        public void NarrationMarkupIsMeasuredWithoutTagsColoredAndMalformedMarkupThrows()
        {
            // Only the tags are dropped: the spaces around them stay, so the text measures as it
            // is shown.
            Assert.Equal("A RED AND BOLD LINE", NarrationLayer.CleanFormattedText("A [color:#FF0000]RED[/color] AND [b]BOLD[/b] LINE"));

            var device = _fixture.Game.GraphicsDevice;
            using (var content = NewContent())
            using (var batch = new SpriteBatch(device))
            using (var target = new RenderTarget2D(device, 512, 32))
            {
                // Fonts keyed by tag name; the bold width check below relies on the [b] run
                // drawing with the font under b.
                var fonts = new Dictionary<string, SpriteFont> { { "default", content.Load<SpriteFont>("Fonts/Font") }, { "b", content.Load<SpriteFont>("Fonts/FontBold") } };
                device.SetRenderTarget(target);
                try
                {
                    // Cleared to transparent black, so every untouched pixel has zero green and
                    // zero alpha and only drawn glyphs can pass the checks below.
                    device.Clear(Color.Transparent);
                    batch.Begin();
                    // White tint with a red color tag around bold text: only red pixels may
                    // appear, so the tag must override the tint inside the bold run.
                    NarrationLayer.DrawTextLine(batch, fonts["default"], "[color:#FF0000][b]MM[/b][/color]", Vector2.Zero, Color.White, fonts, 1f);
                    batch.End();
                }
                finally
                {
                    // Restored in finally so a failed draw does not leave the target bound for the
                    // checks that follow.
                    device.SetRenderTarget(null);
                }
                // Called after End: Assert.Throws wants exactly Exception, and drawing with an
                // ended SpriteBatch throws another type, so an unclosed b or color tag must be
                // rejected before anything is drawn.
                Assert.Equal("Malformed text", Assert.Throws<Exception>(() => NarrationLayer.DrawTextLine(batch, fonts["default"], "A [b]OPEN", Vector2.Zero, Color.White, fonts, 1f)).Message);
                Assert.Equal("Malformed text", Assert.Throws<Exception>(() => NarrationLayer.DrawTextLine(batch, fonts["default"], "A [color:#FF0000]OPEN", Vector2.Zero, Color.White, fonts, 1f)).Message);
                var pixels = new Color[512 * 32];
                target.GetData(pixels);
                // Red above 128 with zero green and blue shows the color tag tinted the glyphs;
                // any green would mean the white tint came through.
                Assert.Contains(pixels, pixel => pixel.R > 128 && pixel.G == 0 && pixel.B == 0);
                Assert.DoesNotContain(pixels, pixel => pixel.G > 0);

                // The text after a bold part starts where the wider bold part ends.
                string bold = new string('M', 20);
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                batch.Begin();
                NarrationLayer.DrawTextLine(batch, fonts["default"], "[b]" + bold + "[/b].", Vector2.Zero, Color.White, fonts, 1f);
                batch.End();
                device.SetRenderTarget(null);
                target.GetData(pixels);
                // i % 512 is a pixel's column, and the rightmost lit column must lie past the bold
                // run's measured width, which only the trailing period can reach. Example: if the
                // bold Ms measure 300 pixels, a period placed at the narrower default width of the
                // same text would land short of 300 and fail.
                Assert.True(Enumerable.Range(0, pixels.Length).Where(i => pixels[i].A > 0).Max(i => i % 512) > fonts["b"].MeasureString(bold).X);
            }
        }

        [Fact]
        public void HexColorsReadSixOrEightDigits()
        {
            // Eight digits are read alpha first: 80 gives alpha 128 and FF0000 red; the leading #
            // is optional, six digits give full alpha, and three digits throw.
            Assert.Equal(new Color(255, 0, 0, 128), "#80FF0000".ToColor());
            Assert.Equal(new Color(0, 255, 0, 255), "00FF00".ToColor());
            Assert.Throws<InvalidOperationException>(() => "FFF".ToColor());
        }

        [Fact]
        public void LevelNamesCoverIntroToCreditsOnly()
        {
            // Numbers 0, 5 and 6 name the intro, outro and credits, and 1 and 4 give Level_1 and
            // Level_4.
            Assert.Equal(new[] { "Level_Intro", "Level_1", "Level_4", "Level_Outro", "Level_Credits" },
                new[] { 0, 1, 4, 5, 6 }.Select(level => GameTools.LevelNameFactory(level)));
            // Numbers outside 0 to 6 throw a plain Exception.
            Assert.Throws<Exception>(() => GameTools.LevelNameFactory(-1));
            Assert.Throws<Exception>(() => GameTools.LevelNameFactory(7));
        }

        [Fact]
        public void BothLanguagesHoldTheSameKeysAndAMissingKeyShowsQuestionMarks()
        {
            var texts = Localization.getInstance().languageTexts;
            // Keys are sorted before comparing, so the key sets must match but their order need
            // not.
            Assert.Equal(texts["en"].Keys.OrderBy(key => key), texts["fr"].Keys.OrderBy(key => key));
            // localize reads the table of the current ISOLanguage.
            Assert.Equal(texts[GameApplication.ISOLanguage]["NONE"], GameTools.localize("NONE"));
            // A missing key returns ?? instead of throwing.
            Assert.Equal("??", GameTools.localize("NO SUCH TEXT"));
        }
    }
}
