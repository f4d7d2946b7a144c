/*
 * Drives the shared game's menus, saves, loading screen and narration with simulated keys and
 * reads the results by reflection. Seen walks a control's type chain for fields or properties and
 * lists the GUI manager's screens, their items and their texts. MenuTestBase resets shared state
 * before and after each test: it clears running timers and interpolators, deletes the save files
 * and installs fresh SaveGame and SaveConfig objects, and signs player one in; OpenMenu, Choose,
 * Wait and Back hold the menu timings every test relies on. Since one game serves every test, each
 * leaves keys released, no pause and fresh saves, and MenuTests also clears the exit flag the EXIT
 * test raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using InputManager = Indiefreaks.Xna.Input.InputManager;
using LannoRix.Utils;
using Microsoft.Xna.Framework.Input;
using PastRoller.Layers;
using PastRoller.UI;
using PastRollerSharedContent;
using SynapseGaming.LightingSystem.Core;
using Xunit;

namespace PastRoller.Tests
{
    /// <summary>What the player sees: the stand-in GUI keeps its screens and controls internal.</summary>
    static class Seen
    {
        /// <summary>
        /// Each level of the chain is searched with DeclaredOnly, from the runtime type down to
        /// object, so private members declared on base classes are found too; at each level a field
        /// wins over a property of the same name.
        /// </summary>
        public static T Get<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                var field = t.GetField(name, flags);
                if (field != null) return (T)field.GetValue(o);
                var property = t.GetProperty(name, flags);
                if (property != null) return (T)property.GetValue(o);
            }
            // Reached only when no type in the chain declares the name; a found member of the
            // wrong type fails in the cast instead.
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Copied to a list so later screen changes do not disturb callers that enumerate it.
        /// </summary>
        public static List<Screen> Screens() => Get<IEnumerable<Screen>>(Application.SunBurn.GetManager<IGuiManager>(true), "Screens").ToList();
        /// <summary>
        /// Takes the most recently added screen of that type when several exist.
        /// </summary>
        public static T Screen<T>() where T : Screen => Screens().OfType<T>().Last();
        public static List<Control> Items(Screen s) => Get<List<Control>>(s, "Items");
        /// <summary>
        /// Only labels and buttons have text here; any other control gives null.
        /// </summary>
        public static string Text(Control c) => c is Label l ? l.Text : (c as Button)?.Text;
        /// <summary>
        /// Only visible controls on visible screens count; non-text controls add null entries.
        /// </summary>
        public static List<string> Shown() => Screens().Where(s => s.IsVisible).SelectMany(Items).Where(c => c.IsVisible).Select(Text).ToList();
        /// <summary>
        /// Single throws when no item or more than one item has focus.
        /// </summary>
        public static string Focused(Screen s) => Text(Items(s).Single(c => c.HasFocus));
        public static bool Open(Screen s) => s.IsVisible && s.HasFocus;
    }

    /// <summary>Starts each test with a signed-in player on fresh saves, and leaves fresh saves behind.</summary>
    public abstract class MenuTestBase : IDisposable
    {
        /// <summary>
        /// Sits under the XDG_DATA_HOME folder the fixture sets before the game starts.
        /// </summary>
        protected static readonly string SaveDir = Path.Combine(GameFixture.DataHome, "LannoRix");
        protected readonly GameFixture F;

        protected MenuTestBase(GameFixture fixture)
        {
            F = fixture;
            StopTimers();
            FreshSaves();
            // Set directly so tests can assume a player; the menu is opened only when the session
            // has no identified player, since its Space press signs one in.
            GameApplication.PlayerInput = Application.Input.PlayerOne;
            if (Indiefreaks.Xna.Sessions.SessionManager.GetIdentifiedPlayer(Indiefreaks.Xna.Sessions.LogicalPlayerIndex.One) == null)
                OpenMenu();
        }

        protected TestGame Game => F.Game;

        public virtual void Dispose()
        {
            // Lifts any key a failed test left held and plays one frame so the release is seen.
            F.Release();
            GameApplication.EndPause();
            FreshSaves();
            StopTimers();
        }

        /// <summary>
        /// Timers and interpolators outlive their states: a level left before it starts keeps a timer
        /// that throws each second and drops that frame's input. Tests start and end without them.
        /// </summary>
        private static void StopTimers()
        {
            // Both types keep a private static Running list; clearing it in place drops every
            // leftover instance.
            foreach (var type in new[] { typeof(Timer), typeof(Interpolator) })
                ((System.Collections.IList)type.GetField("Running", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        private void FreshSaves()
        {
            // Only files that exist are deleted; the in-memory saves are then replaced and
            // UpdateSunBurn applies the fresh config.
            foreach (var file in new[] { "SaveGame/SaveGame.sav", "SaveConfig/SaveConfig.sav" }.Select(f => Path.Combine(SaveDir, f)).Where(File.Exists))
                File.Delete(file);
            Game.SaveGame = new SaveGame();
            Game.SaveConfig = new SaveConfig();
            Game.UpdateSunBurn();
        }

        protected void Load(GameState state, int level)
        {
            Game.ClearManagers();
            Game.LoadGameState(state, new LevelLoadingGameState(Game, level));
            // Requires the new state to be current as well as loaded, so a previous state that is
            // still loaded cannot end the wait early.
            F.PlayUntil(() => Application.GameState == state && state.IsLoadingComplete);
        }

        /// <summary>Opens the main menu as the player reaches it: PRESS SPACE, then Space.</summary>
        protected RootMainMenu OpenMenu()
        {
            Load(new MainMenuGameState(Game, false, false), GameConfig.MAIN_MENU);
            // 0.2 s lets the PRESS SPACE prompt appear before Space; 1.2 s lets it fade and the
            // root menu take focus.
            Wait(0.2f);
            F.Press(Keys.Space);
            Wait(1.2f);
            return Seen.Screen<RootMainMenu>();
        }

        /// <summary>Moves down the main menu, confirms, and waits for the blink and the fade.</summary>
        protected void Choose(int downs)
        {
            // Counts Downs from the current focus; tests call it right after OpenMenu, so by the
            // order checked below Choose(3) lands on OPTIONS.
            for (int i = 0; i < downs; i++) F.Press(Keys.Down);
            F.Press(Keys.Space);
            Wait(1.7f);
        }

        /// <summary>Plays the given game time in 0.1 s frames, for waits without keys.</summary>
        protected void Wait(float seconds) => F.Play(seconds, 0.1f);

        protected void Back()
        {
            F.Press(Keys.Escape);
            // 0.7 s covers the fade back to the menu that opened this one.
            Wait(0.7f);
        }
    }

    [Collection("Game")]
    public class MenuTests : MenuTestBase
    {
        public MenuTests(GameFixture fixture) : base(fixture) { }

        public override void Dispose()
        {
            // Leaving EXIT sets the framework's private _shouldExit on the shared game; it is
            // cleared so later frames still run.
            typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, false);
            base.Dispose();
        }

        [Fact]
        public void ASaveWrittenBeforeIsLoadedWhenTheSplashesHandOverToTheMenu()
        {
            // Written to disk before the intro runs; the test expects these values loaded once the
            // splashes hand over.
            var save = new SaveGame { Difficulty = Difficulty.Plus, PlayerName = "ADA" };
            save.SetMaxLevel(Difficulty.Normal, 3);
            save.AddScore(2, "ADA", 4321, 4, Difficulty.Normal);
            save.Save();
            var config = new SaveConfig();
            config.SetConfigValue(ConfigItem.OptionType.anisotropy, 16);
            config.Save();

            Game.ClearManagers();
            Game.LoadGameState(new IntroductionGameState(Game));
            Wait(0.5f);
            // Two Space presses, half a second apart, skip the splash screens.
            F.Press(Keys.Space);
            Wait(0.5f);
            F.Press(Keys.Space);
            F.PlayUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete);

            // The anisotropy of 16 reaching SunBurn's preferences shows the config was applied as
            // well as read.
            Assert.Equal(("ADA", 3, 16), (Game.SaveGame.PlayerName, Game.SaveGame.GetMaxLevel(Difficulty.Normal), SunBurnSystemPreferences.MaxAnisotropy));
            Assert.Equal(4321, Game.SaveGame.GetHighScoreItems(Difficulty.Normal, 2)[0].Score);
            Wait(0.5f);
            F.Press(Keys.Space);
            Wait(1.2f);
            F.Press(Keys.Down);
            // A save at Difficulty Plus makes STORY+ a selectable entry, so one Down from STORY
            // lands on it.
            Assert.Equal("STORY+", Seen.Focused(Seen.Screen<RootMainMenu>()));
        }

        [Fact]
        public void SpaceSignsThePlayerInThenTheMenuAndItsHintsAppear()
        {
            // With no player input the main menu stays hidden behind the PRESS SPACE prompt.
            GameApplication.PlayerInput = null;
            var state = new MainMenuGameState(Game, false, false);
            Load(state, GameConfig.MAIN_MENU);
            Wait(0.5f);
            var root = Seen.Screen<RootMainMenu>();
            Assert.Contains("PRESS SPACE", Seen.Shown());
            Assert.False(root.IsVisible);

            F.Press(Keys.Space);
            // A single Space press assigns player one at once, before the prompt finishes.
            Assert.Same(Application.Input.PlayerOne, GameApplication.PlayerInput);
            var label = Seen.Screens().SelectMany(Seen.Items).OfType<Label>().Single(l => l.Text == "PRESS SPACE");
            var colours = new HashSet<Microsoft.Xna.Framework.Color>();
            // Samples the label's colour over 30 frames of 1/60 s; more than one distinct colour
            // means it blinks.
            for (int i = 0; i < 30; i++)
            {
                F.Play(1f / 60f);
                colours.Add(label.TextColor);
            }
            Assert.True(colours.Count > 1, "the label does not blink");
            Wait(0.6f);

            Assert.DoesNotContain("PRESS SPACE", Seen.Shown());
            Assert.True(Seen.Open(root));
            Assert.Equal("STORY", Seen.Focused(root));
            Assert.Contains("NEXT", Seen.Shown());
            // The hidden prompt no longer listens for logins: the session manager outlives it.
            var logins = Seen.Get<Delegate>(Application.SunBurn.GetManager<Indiefreaks.Xna.Sessions.ISessionManager>(true), "PlayerLogin");
            // A null delegate means no handlers are left, so an empty array stands for its
            // targets.
            Assert.DoesNotContain(Seen.Get<object>(state, "_pressStartLayer"), logins == null ? new object[0] : logins.GetInvocationList().Select(d => d.Target));
        }

        [Fact]
        public void UpAndDownMoveThroughTheMenuAndExitFadesOutAndCloses()
        {
            var root = OpenMenu();
            var seen = new List<string> { Seen.Focused(root) };
            for (int i = 0; i < 6; i++)
            {
                F.Press(Keys.Down);
                seen.Add(Seen.Focused(root));
            }
            // Seven entries for the first focus and six Downs: the last Down stays on EXIT, so
            // focus does not wrap, and STORY+ is shown but skipped while locked.
            Assert.Equal(new[] { "STORY", "RANKINGS", "HOW TO", "OPTIONS", "CREDITS", "EXIT", "EXIT" }, seen);
            Assert.Contains("STORY+", Seen.Shown());
            F.Press(Keys.Up);
            Assert.Equal("CREDITS", Seen.Focused(root));

            // Down back to EXIT, then Space: the exit is still pending at 1.2 s and requested by
            // 1.6 s, after the fade.
            F.Press(Keys.Down);
            F.Press(Keys.Space);
            Wait(1.2f);
            Assert.False(Seen.Get<bool>(Game, "_shouldExit"));
            Wait(0.4f);
            Assert.True(Seen.Get<bool>(Game, "_shouldExit"), "the game was not asked to exit");
        }

        [Theory]
        [InlineData(Difficulty.Normal, "RANKINGS")]
        [InlineData(Difficulty.Plus, "STORY+")]
        public void StoryPlusCanBeChosenOnlyOnceUnlocked(Difficulty difficulty, string belowStory)
        {
            Game.SaveGame.Difficulty = difficulty;
            var root = OpenMenu();
            var storyPlus = Seen.Items(root).Where(c => c.IsVisible && Seen.Text(c) == "STORY+").ToList();
            // Exactly one visible STORY+ control exists either way; it is a Button only once Plus
            // is the saved difficulty.
            Assert.Equal(difficulty == Difficulty.Plus, storyPlus.Single() is Button);
            F.Press(Keys.Down);
            Assert.Equal(belowStory, Seen.Focused(root));
        }

        [Fact]
        public void OptionsStepThroughTheirValuesAndBackSavesAndAppliesThem()
        {
            var root = OpenMenu();
            Choose(3);
            var options = root.OptionsMenu;
            Assert.True(Seen.Open(options));
            var labels = Seen.Items(options).OfType<Label>().ToList();
            // Waits 0.25 s after each press so every press counts as a separate step.
            void Step(Keys key) { F.Press(key); Wait(0.25f); }

            F.Press(Keys.Down);
            // The second label holds the effect detail value: three Lefts from LOW end on HIGH.
            Assert.Equal("LOW", labels[1].Text);
            Step(Keys.Left);
            Step(Keys.Left);
            Step(Keys.Left);
            Assert.Equal("HIGH", labels[1].Text);
            F.Press(Keys.Down);
            F.Press(Keys.Down);
            Step(Keys.Right);
            Step(Keys.Right);
            Step(Keys.Right);
            // The fourth label holds anisotropy: three Rights reach 16, one Left goes back to 8.
            Assert.Equal("16", labels[3].Text);
            Step(Keys.Left);
            Assert.Equal("8", labels[3].Text);

            Back();
            Assert.True(File.Exists(Path.Combine(SaveDir, "SaveConfig", "SaveConfig.sav")));
            // Back both saves and applies: the file exists and SunBurn's preferences already hold
            // High and 8.
            Assert.Equal((DetailPreference.High, 8), (SunBurnSystemPreferences.EffectDetail, SunBurnSystemPreferences.MaxAnisotropy));
            var reloaded = new SaveConfig();
            reloaded.Load();
            // A fresh SaveConfig reads the file, where High is stored as 3 and anisotropy as 8.
            Assert.Equal((3, 8), (reloaded.GetConfigValue(ConfigItem.OptionType.effectDetail), reloaded.GetConfigValue(ConfigItem.OptionType.anisotropy)));
            Assert.False(options.IsVisible);
            Assert.True(Seen.Open(root));
        }

        [Fact]
        public void CreditsScrollUpAndReturnOnBackOrAtTheirEnd()
        {
            var root = OpenMenu();
            Choose(4);
            var credits = root.CreditsMenu;
            var labels = Seen.Items(credits).OfType<Label>().ToList();
            Assert.True(Seen.Open(credits));
            Assert.DoesNotContain(labels, l => l.Text.Contains("??"));
            Assert.Contains("BACK", Seen.Shown());
            Assert.True(Seen.Get<Control>(credits, "buttonB").IsVisible);
            // Labels move up as Y shrinks, so a lower Y after 0.5 s shows scrolling.
            int top = labels[0].Y;
            Wait(0.5f);
            Assert.True(labels[0].Y < top, "the credits do not scroll");

            Back();
            Assert.True(Seen.Open(root));
            Assert.False(credits.IsVisible);
            Assert.Contains("NEXT", Seen.Shown());

            Choose(0);
            Assert.True(Seen.Open(credits));
            // Plays 0.2 s frames for up to 60 s until the credits close on their own at their end,
            // then waits for the root menu to regain focus.
            for (float t = 0; credits.IsVisible && t < 60f; t += 0.2f) Game.Frame(0.2f);
            Wait(0.6f);
            Assert.True(Seen.Open(root));
        }

        [Fact]
        public void AMenuClicksItsRemainingItemAfterItsFocusedLastItemIsRemoved()
        {
            // Built outside the GUI manager, so this test feeds input by hand.
            var menu = new HorizontalMenuScreen();
            var first = new Button("Fonts/04b03b", "FIRST");
            int clicks = 0;
            first.Clicked += (sender, e) => clicks++;
            menu.Add(first);
            menu.Add(new Button("Fonts/04b03b", "LAST"));
            void Step(params Keys[] keys)
            {
                InputManager.SimulatedKeyboard = new KeyboardState(keys);
                // Sets the keyboard, runs the InputManager's private Update so the key change is
                // registered, then lets the menu handle it.
                typeof(InputManager).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Application.Input, new object[] { new Microsoft.Xna.Framework.GameTime() });
                menu.HandleInput(Application.Input.PlayerOne, new Microsoft.Xna.Framework.GameTime());
            }
            Step(Keys.Right);
            // Each key step is followed by an empty one so the key is seen going up before the
            // next press.
            Step();
            Assert.Equal("LAST", Seen.Focused(menu));
            // Removes LAST while it has focus; the following Space must reach FIRST, counted once.
            menu.Remove(Seen.Items(menu)[1]);
            Step(Keys.Space);
            Step();
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void HowToShowsTheControlsUntilBack()
        {
            var root = OpenMenu();
            Choose(2);
            Assert.True(Seen.Open(root.ControlsExplainedMenu));
            Assert.False(root.IsVisible);
            Back();
            Assert.False(root.ControlsExplainedMenu.IsVisible);
            Assert.True(Seen.Open(root));
        }

        [Fact]
        public void RankingsShowTheSavedScoresPerLevelAndSlideBetweenLevels()
        {
            var root = OpenMenu();
            // Saved after the menu was built: opening the rankings must read them afresh.
            var save = Game.SaveGame;
            save.SetMaxLevel(Difficulty.Normal, 2);
            // Six Normal scores of 100 to 600 and one Plus score of 50, all on level 1, plus one
            // on level 2, written after the menu was built.
            for (int i = 1; i <= 6; i++) save.AddScore(1, "N" + i, i * 100, 2, Difficulty.Normal);
            save.AddScore(1, "P", 50, 2, Difficulty.Plus);
            save.AddScore(2, "L2", 700, 3, Difficulty.Normal);
            Choose(1);
            var ranks = Seen.Screen<HighScoresMenu>();
            Assert.True(Seen.Open(ranks));
            var names = Seen.Get<List<Label>>(ranks, "_nameLabels");
            var scores = Seen.Get<List<Label>>(ranks, "_scoreLabels");
            var none = GameTools.localize("NONE");
            // Ten rows: the five best Normal scores, then the Plus score, then NONE with 0 for the
            // rest; N1's 100 is not listed.
            Assert.Equal(new[] { "N6", "N5", "N4", "N3", "N2", "P", none, none, none, none }, names.Select(l => l.Text));
            Assert.Equal(new[] { "600", "500", "400", "300", "200", "50", "0", "0", "0", "0" }, scores.Select(l => l.Text));
            var unlocked = Seen.Get<Image[]>(ranks, "_levelImagesUnlocked");
            // With maximum level 2 only the first two level images show as unlocked.
            Assert.Equal(new[] { true, true, false, false }, unlocked.Select(i => i.IsVisible));

            var images = Seen.Get<Image[]>(ranks, "_levelImages");
            void Slide(Keys key) { F.Press(key); Wait(0.3f); }
            Slide(Keys.Right);
            // One Right slides to level 2, whose only score is L2 with 700.
            Assert.Equal(("L2", "700"), (names[0].Text, scores[0].Text));
            Slide(Keys.Right);
            Slide(Keys.Right);
            Slide(Keys.Right);
            // After three more Rights the fourth image sits at X 50; four Lefts bring the first
            // image back there with level 1's table.
            Assert.Equal(50, images[3].X);
            for (int i = 0; i < 4; i++) Slide(Keys.Left);
            Assert.Equal(50, images[0].X);
            Assert.Equal("N6", names[0].Text);

            Back();
            Assert.False(ranks.IsVisible);
            Assert.True(Seen.Open(root));
        }

        [Theory]
        [InlineData(Difficulty.Normal, 1, 0)]
        [InlineData(Difficulty.Normal, 2, 2)]
        [InlineData(Difficulty.Plus, 2, 2)]
        public void StoryStartsAnUnlockedLevelBehindTheLoadingScreen(Difficulty difficulty, int button, int expectedLevel)
        {
            Game.SaveGame.Difficulty = difficulty;
            // Maximum level 2 leaves the first two level buttons unlocked and the last two locked.
            Game.SaveGame.SetMaxLevel(difficulty, 2);
            OpenMenu();
            // Normal picks STORY with no Down and Plus picks STORY+ with one; the same index picks
            // the matching level screen below.
            Choose((int)difficulty - 1);
            // Level screens are plain HorizontalMenuScreen instances, not subclasses, kept in menu
            // order.
            var levels = Seen.Screens().Where(s => s.GetType() == typeof(HorizontalMenuScreen)).ElementAt((int)difficulty - 1);
            var buttons = Seen.Items(levels).OfType<LevelSelectionButton>().ToList();
            Assert.True(Seen.Open(levels));
            Assert.Equal(new[] { false, false, true, true }, buttons.Select(b => b.Normal.BackgroundTexturePath.EndsWith("Locked")));

            F.Press(Keys.Right);
            F.Press(Keys.Right);
            // Two Rights reach the first locked button; Space there starts nothing, so after 2.5 s
            // the main menu state remains.
            F.Press(Keys.Space);
            Wait(2.5f);
            Assert.IsType<MainMenuGameState>(Application.GameState);
            // Steps back to the chosen button: button 1 takes two Lefts and starts the level 0
            // narration, button 2 takes one and starts level 2 play.
            for (int i = button; i < 3; i++) F.Press(Keys.Left);
            F.Press(Keys.Space);
            F.PlayUntil(() => Application.GameState is BaseGameState, 3f);

            var state = (BaseGameState)Application.GameState;
            // Story+ runs at 1.25 times speed, Story at normal speed.
            var speed = difficulty == Difficulty.Plus ? 1.25f : 1f;
            Assert.Equal((expectedLevel == 0 ? typeof(NarrationGameState) : typeof(PlayGameState), expectedLevel, speed), (state.GetType(), state.Level, state.SpeedUp));
            var wait = Seen.Screens().Last();
            var tip = Seen.Items(wait).OfType<Label>().Single();
            Assert.True(wait.IsVisible && tip.Text.Length > 0 && !tip.Text.Contains("??"));
            var bar = Seen.Items(wait).OfType<Image>().Last();
            var widths = new List<float>();
            // Up to 200 frames of 0.05 s, 10 s of game time; the bar must take more than two
            // widths, stay within 1196, never shrink, and the wait screen must be gone once
            // loading completes.
            for (int i = 0; i < 200 && !state.IsLoadingComplete; i++)
            {
                Game.Frame(0.05f);
                widths.Add(bar.Scale.X);
            }
            Assert.True(widths.Distinct().Count() > 2 && widths.Max() <= 1196, "the progress bar does not grow");
            Assert.Equal(widths.OrderBy(w => w), widths);
            Assert.DoesNotContain(wait, Seen.Screens());
        }

        private static List<string> AllTexts(NarrationGameState state) =>
            Seen.Get<List<NarrationSlide>>(state, "_narrationSlides").SelectMany(s => s.texts).Select(t => t.text).ToList();

        /// <summary>Presses Space through the narration, noting each text shown and the heart counter (0 when hidden).</summary>
        private List<(string Text, int Hearts)> PageThrough(NarrationGameState state)
        {
            var pages = new List<(string, int)>();
            // At most 20 pages; the loop ends as soon as the narration hands over to another
            // state.
            for (int i = 0; i < 20 && Application.GameState == state; i++)
            {
                var layer = Seen.Get<List<NarrationLayer>>(state, "_transitionLayers").Single(l => Seen.Get<bool>(l, "_isActivated"));
                // The heart counter is recorded as 0 when the layer hides it.
                pages.Add((Seen.Get<NarrationText>(layer, "currentNarrationText").text, Seen.Get<bool>(layer, "_showNarrationIndex") ? Seen.Get<int>(layer, "_currentNarrationIndex") : 0));
                F.Press(Keys.Space);
                Wait(1.1f);
            }
            return pages;
        }

        [Theory]
        [InlineData(GameConfig.INTRO_LEVEL, 2, 1)]
        [InlineData(2, 3, 3)]
        public void NarrationPagesOnSpaceThenTheNextLevelLoads(int level, int hearts, int nextLevel)
        {
            var state = new NarrationGameState(Game, level, hearts, false, Difficulty.Normal, 1f);
            Load(state, level);
            var pages = PageThrough(state);
            // The intro shows every text; a level shows one text per heart kept, with the heart counter.
            var texts = AllTexts(state).Take(level == GameConfig.INTRO_LEVEL ? 99 : hearts).ToList();
            Assert.Equal(texts, pages.Select(p => p.Text));
            Assert.Equal(texts.Select((t, i) => level == GameConfig.INTRO_LEVEL ? 0 : hearts - i), pages.Select(p => p.Hearts));
            // The intro leads to level 1 and level 2's narration to level 3, each as play.
            var next = Assert.IsType<PlayGameState>(Application.GameState);
            Assert.Equal(nextLevel, next.Level);
            F.PlayUntil(() => next.IsLoadingComplete);
        }

        [Fact]
        public void TheLastNarrationLeadsThroughTheOutroToTheCreditsAndUnlocksStoryPlus()
        {
            // The final level's narration leads to the outro narration, then to the main menu with
            // the credits open.
            var state = new NarrationGameState(Game, GameConfig.MAX_LEVEL, GameConfig.MAX_LIFE, false, Difficulty.Normal, 1f);
            Load(state, GameConfig.MAX_LEVEL);
            Assert.Equal(AllTexts(state), PageThrough(state).Select(p => p.Text));
            var outro = Assert.IsType<NarrationGameState>(Application.GameState);
            Assert.Equal(GameConfig.OUTRO_LEVEL, outro.Level);
            F.PlayUntil(() => outro.IsLoadingComplete);
            Assert.Equal(AllTexts(outro), PageThrough(outro).Select(p => p.Text));

            F.PlayUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete);
            Wait(1f);
            var root = Seen.Screen<RootMainMenu>();
            Assert.True(Seen.Open(root.CreditsMenu));
            Assert.Contains("BACK", Seen.Shown());
            var saved = new SaveGame();
            saved.Load();
            // The save on disk must already show Story+ unlocked and the outro level reached on
            // Normal.
            Assert.Equal((Difficulty.Plus, GameConfig.OUTRO_LEVEL), (saved.Difficulty, saved.GetMaxLevel(Difficulty.Normal)));
            Back();
            F.Press(Keys.Down);
            Assert.Equal("STORY+", Seen.Focused(root));
        }
    }
}
