/*
 * Checks that a French locale, set both as the .NET culture and as the C library's LC_ALL, makes a
 * newly built game pick French and the AZERTY layout, map its game keys to match, and show French
 * menu texts and image paths. StartWithLocale builds a second GameApplication under the chosen
 * locale, then writes back the Application statics and the framework's current-game field so the
 * shared fixture game keeps running as before. The finally block calls it again with the saved
 * culture and LC_ALL, so later tests see the original language and keyboard.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PastRoller.Tests
{
    [Collection("Game")]
    public class LanguageTests : MenuTestBase
    {
        public LanguageTests(GameFixture fixture) : base(fixture) { }

        // The user32 stand-in reads the C environment, which Environment.SetEnvironmentVariable leaves alone.
        [DllImport("libc")] private static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] private static extern int unsetenv(string name);
        [DllImport("libc")] private static extern IntPtr getenv(string name);

        // Never disposed nor finalized: disposing a game shuts down the audio all games share, and its
        // window's finalizer would call SDL from the finalizer thread.
        private static readonly List<GameApplication> Started = new List<GameApplication>();

        /// <summary>
        /// Builds another game as the program does at its start, which reads the locale into the
        /// game's statics, without running it; the running game's own statics are put back.
        /// </summary>
        private static void StartWithLocale(CultureInfo culture, string lcAll)
        {
            // Building a GameApplication overwrites these three Application properties and the
            // framework's private current-game field, so all four are read first and written back
            // once the new game exists.
            var statics = new[] { "Instance", "Input", "Storage" }.Select(p => typeof(Application).GetProperty(p)).ToList();
            var kept = statics.Select(p => p.GetValue(null)).ToList();
            var current = typeof(Microsoft.Xna.Framework.Game).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            var game = current.GetValue(null);
            CultureInfo.CurrentCulture = culture;
            if (lcAll == null) unsetenv("LC_ALL"); else setenv("LC_ALL", lcAll, 1);
            // Kept in the static list so the extra game stays referenced for the rest of the run.
            Started.Add(new GameApplication());
            for (int i = 0; i < statics.Count; i++) statics[i].SetValue(null, kept[i]);
            current.SetValue(null, game);
        }

        [Fact]
        public void AFrenchLocaleGivesFrenchTextsAndImagesAndAzertyKeys()
        {
            var culture = CultureInfo.CurrentCulture;
            // When LC_ALL is unset, getenv gives a null pointer and this yields null, which
            // StartWithLocale turns back into unsetenv on restore.
            var lcAll = Marshal.PtrToStringAnsi(getenv("LC_ALL"));
            var language = GameApplication.ISOLanguage;
            var keyboard = GameApplication.CurrentKeyboardType;
            try
            {
                StartWithLocale(new CultureInfo("fr-FR"), "fr_FR.UTF-8");
                Assert.Equal(("fr", GameApplication.KeyboardType.Azerty), (GameApplication.ISOLanguage, GameApplication.CurrentKeyboardType));
                // The mapping reads the keyboard type detected at start: with AZERTY the pad's X
                // and Y land on Q and Z.
                Game.updateInputMapping(GameApplication.InputMappingType.Game);
                var map = Application.Input.PlayerOne.VirtualGamePadMapping;
                Assert.Equal((Keys.Q, Keys.Z), (map.X, map.Y));

                var root = OpenMenu();
                Assert.Equal("HISTOIRE", Seen.Focused(root));
                Assert.Contains("QUITTER", Seen.Shown());
                // Collects texts from every screen the GUI manager holds, hidden ones too, so no
                // untranslated entry can hide in an unopened menu.
                var texts = Seen.Screens().SelectMany(Seen.Items).Select(Seen.Text).Where(t => t != null).ToList();
                Assert.DoesNotContain(texts, t => t.Contains("??"));
                var howTo = Seen.Items(root.ControlsExplainedMenu).OfType<Image>().Single();
                Assert.Equal("Textures/UI/fr/LannoRix_HowTo", Seen.Get<string>(howTo, "_texturePath"));
            }
            finally
            {
                StartWithLocale(culture, lcAll);
                // Other tests expect the menu mapping, which the Game mapping above replaced.
                Game.updateInputMapping(GameApplication.InputMappingType.Menu);
            }
            // Checked after the finally block, so it proves the restore took effect and not just
            // that the try block passed.
            Assert.Equal((language, keyboard), (GameApplication.ISOLanguage, GameApplication.CurrentKeyboardType));
        }
    }
}
