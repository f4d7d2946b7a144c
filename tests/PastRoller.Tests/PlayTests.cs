/*
 * Drives a running game through the shared fixture to check play rules end to end: marker judging
 * and scoring, trails and live points, time events under pause, the pause and game-over menus, the
 * level-end flow, sign-out, the player's heart and gauge arithmetic, and ground interpolation.
 * Most tests call the harness's Start with a level, a difficulty, a speed-up, an end distance, a
 * music position and the markers to place. They then advance the game with frames, simulated keys
 * and rolls to an x position, and assert on the player, the HUD controls and the menu screens.
 * Every test in the collection runs on the same game, so Dispose releases held keys and ends any
 * pause before the next test begins.
 */
using System;
using System.Collections;
using System.Linq;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Sessions.Local;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using PastRoller.Game;
using PastRoller.Managers;
using PastRoller.SceneEntities;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;
using static PastRoller.Tests.LevelHarness;
using State = PastRoller.SceneEntities.Marker.MarkerState;

namespace PastRoller.Tests
{
    /// <summary>
    /// The Game collection makes xUnit run these classes one at a time and hand them the same
    /// GameFixture, so whatever one test leaves in the game is what the next one starts from.
    /// </summary>
    [Collection("Game")]
    public class PlayTests : IDisposable
    {
        private readonly GameFixture _f;

        public PlayTests(GameFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// xUnit disposes the instance after each test, including a failed one, so a test that
        /// stops mid-pause or with a key held does not leak that state.
        /// </summary>
        public void Dispose()
        {
            _f.Release();
            GameApplication.EndPause();
        }

        private static TimeEventManager Events
        {
            get { return Application.SunBurn.GetManager<TimeEventManager>(true); }
        }

        /// <summary>
        /// Looks up the layer named by layer on owner, then the screen named by screen on that
        /// layer.
        /// </summary>
        private static Screen Screen(object owner, string layer, string screen)
        {
            return Seen.Get<Screen>(Seen.Get<object>(owner, layer), screen);
        }

        // Up to the first item of the focused menu, down to the index, then Space and the 1 s blink.
        private void Choose(int index)
        {
            _f.Press(Keys.Up);
            _f.Press(Keys.Up);
            for (int i = 0; i < index; i++)
                _f.Press(Keys.Down);
            _f.Press(Keys.Space);
            // The extra 0.1 s past the blink leaves a margin before the caller asserts on the
            // result of the choice.
            Wait(_f, 1.1f);
        }

        private void MainMenuLoads()
        {
            // Both parts are needed: the state type changes before its content has finished
            // loading.
            WaitUntil(_f, () => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete);
        }

        [Theory]
        [InlineData(1, Keys.S)]
        [InlineData(3, Keys.W)]
        public void MarkersScorePerfectEarlyLateByPositionAndAMissTakesAHeart(int level, Keys key)
        {
            // Level 1 is checked with jump markers and S, level 3 with high-jump markers and W.
            Func<float, Marker> marker = x => level == 1 ? At<JumpMarker>(x) : At<HightJumpMarker>(x);
            Marker[] markers = { marker(40.25f), marker(80.25f), marker(120.25f), marker(160.25f) };
            var state = Start(_f, level, Difficulty.Normal, 1f, 1000f, NoMusic, markers);
            // A fresh Normal run starts on the ground at the harness's height Y, with two hearts
            // and an empty gauge.
            Assert.Equal(Y, state.PlayerBall.World.Translation.Y, 2);
            Assert.Equal(2, Hearts(state));
            Assert.Equal(0, Gauge(state));

            // Judged where the ball is on the press: within Margin 0.75 of the centre, before, after.
            foreach (float x in new[] { 39.25f, 78f, 120.75f })
            {
                RollTo(_f, state, x);
                _f.Press(key);
            }
            // The fourth marker is never pressed, so it is still unjudged at this point.
            Assert.Equal(new[] { State.Perfect, State.Early, State.Late, State.None }, markers.Select(m => m.State));
            // At the starting multiplier of 2, a perfect earns 100 and an early or a late earns 50
            // each: 2 × 200 = 400.
            Assert.Equal(2 * (100 + 50 + 50), state.Player.Points);
            Assert.Equal("400", Text(Hud(state), "_pointsLabel"));
            // Three judged presses in a row give a gauge of 3.
            Assert.Equal(3, Gauge(state));

            // Rolling past the last marker without a press judges it a miss, which takes a heart
            // (2 to 1) and empties the gauge.
            RollTo(_f, state, 166f);
            Assert.Equal(State.Miss, markers[3].State);
            Assert.Equal(1, Hearts(state));
            Assert.Equal(0, Gauge(state));
            // The feed images are kept in a dictionary keyed by marker state; the Miss image is
            // the one now shown.
            Assert.True(((Control)Seen.Get<IDictionary>(Hud(state), "_feedImages")[State.Miss]).IsVisible);
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(4, false)]
        public void TrailLivePointsGrowWhileHeldTheEndMarkerAddsThemAndReleaseDropsThem(int level, bool holdToEnd)
        {
            // Level 2 is run with shrink trails and the shrink key, level 4 with expand trails and
            // D.
            bool shrink = level == 2;
            Marker start = shrink ? At<StartShrinkMarker>(40.25f) : At<StartExpandMarker>(40.25f);
            Marker end = shrink ? At<EndShrinkMarker>(80.25f) : At<EndExpandMarker>(80.25f);
            // A later trail's start marker earns nothing while the player is on this trail.
            Marker later = shrink ? At<StartShrinkMarker>(300.25f) : At<StartExpandMarker>(300.25f);
            var state = Start(_f, level, Difficulty.Normal, 1f, 1000f, NoMusic, start, end, later);
            RollTo(_f, state, 39.25f);
            // Setting the simulated keyboard directly keeps the key down across frames, while a
            // press would let it go again.
            InputManager.SimulatedKeyboard = new KeyboardState(shrink ? ShrinkKey : Keys.D);
            // A single frame with the key down at 39.25 judges the start marker perfect, puts the
            // player on the trail and seeds 100 live points.
            _f.Game.Frame();
            Assert.Equal(State.Perfect, start.State);
            Assert.True(state.Player.OnTrail);
            Assert.Equal(100, state.Player.LivePoints);
            for (int i = 0; i < 5; i++)
                _f.Game.Frame(0.1f);
            // Five frames of 0.1 s add 25 points, which is 50 points a second.
            Assert.Equal(125, state.Player.LivePoints);
            // At 60 frames a second a frame earns under one point; the fractions still add up.
            _f.Play(0.5f);
            // Half a second more should add 25; the range allows for rounding of the accumulated
            // fractions.
            Assert.InRange(state.Player.LivePoints, 149, 150);

            if (holdToEnd)
            {
                // The key stays held past the end marker at 80.25, so the end marker is judged
                // before the release.
                RollTo(_f, state, 82f);
                _f.Release();
                int live = state.Player.LivePoints;
                Assert.Equal(State.Perfect, end.State);
                Assert.True(live > 150);
                // At multiplier 2 the end marker adds the live points twice over, and the HUD
                // shows them as "2x" plus the count.
                Assert.Equal(2 * live, state.Player.Points);
                Assert.Equal("2x " + live, Text(Hud(state), "_livePointsLabel"));
                // The gauge is 2, one for the start marker and one for the end marker.
                Assert.Equal(2, Gauge(state));
            }
            else
            {
                // Letting go mid-trail leaves the trail, drops the live points and costs a heart
                // (2 to 1).
                _f.Release();
                Assert.False(state.Player.OnTrail);
                Assert.Equal(0, state.Player.LivePoints);
                Assert.Equal(1, state.Player.Lives);
                // With no trail in progress, rolling over the end marker judges nothing and adds
                // no points.
                RollTo(_f, state, 90f);
                Assert.Equal(State.None, end.State);
                Assert.Equal(0, state.Player.Points);
            }
        }

        [Fact]
        public void TimeEventsRunOnceTheBallReachesTheMusicObjectAndOnlyWhileUnpaused()
        {
            var state = Start(_f, 1, Difficulty.Normal, 1f, 1000f, 30f);
            // The level-1 events are expected to be six, holding exactly one control event and one
            // sound event.
            var events = TimeEvents();
            var control = events.OfType<ControlTimeEvent>().Single();
            Assert.Equal(6, events.Count);
            var sound = events.OfType<SoundTimeEvent>().Single();
            // Processing the sound event directly checks that it starts its instance; Reset then
            // puts it back before the run, and the check below expects every count at 0.
            sound.OnProcess(new GameTime());
            Assert.Equal(SoundState.Playing, Seen.Get<SoundEffectInstance>(sound, "soundEffectInstance").State);
            sound.Reset();
            // At 25 the ball has not reached the music object at 30, so the timeline has not
            // started.
            RollTo(_f, state, 25f);
            Assert.False(Events.IsStarted);
            Assert.All(events, e => Assert.Equal(0, e.ExcecutionCount));

            RollTo(_f, state, 30f);
            // Events whose start time is at most 1 s have all run by 1.5 s after the start.
            _f.Play(1.5f);
            Assert.True(Events.IsStarted);
            Assert.All(events.Where(e => e.StartTime <= 1f), e => Assert.True(e.ExcecutionCount > 0));
            var environment = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment;
            Assert.True(environment.FogEnabled && environment.DynamicRangeEnabled);
            // The events have turned on fog and dynamic range, and the fog start distance is
            // somewhere between 51 and 99.
            Assert.InRange(environment.FogStartDistance, 51f, 99f);

            // Escape pauses; over 1.5 s of pause the control event still has not run, so paused
            // time does not move the timeline.
            _f.Press(Keys.Escape);
            Wait(_f, 1.5f);
            Assert.Equal(0, control.ExcecutionCount);
            // A second Escape resumes; within 3.6 s the control event locks the player and shows
            // the controller-locked image, and a second later both are undone.
            _f.Press(Keys.Escape);
            _f.Play(3.6f);
            Assert.False(state.Player.Enabled);
            Assert.True(Seen.Get<Control>(Hud(state), "_controllerLocked").IsVisible);
            _f.Play(1f);
            Assert.True(state.Player.Enabled);
            Assert.False(Seen.Get<Control>(Hud(state), "_controllerLocked").IsVisible);
        }

        [Fact]
        public void PauseMenuResumesRetriesFromTheSpawnPointAndReturnsToTheMainMenu()
        {
            var start = At<StartShrinkMarker>(40.25f);
            // The music object sits at 10, so the timeline starts well before the first marker.
            var state = Start(_f, 1, Difficulty.Normal, 1f, 1000f, 10f, start, At<EndShrinkMarker>(80.25f));
            // The start marker at 40.25 is passed with no press and is judged a miss.
            RollTo(_f, state, 50f);
            Assert.Equal(State.Miss, start.State);
            Assert.True(Events.IsStarted);

            _f.Press(Keys.Escape);
            var pause = Screen(state, "_pauseLayer", "_pauseMenu");
            Assert.True(pause.IsVisible && pause.HasFocus && GameApplication.IsPaused);
            float x = BallX(state);
            Wait(_f, 1f);
            // While paused the ball does not move at all.
            Assert.Equal(x, BallX(state));
            // Entry 0 of the pause menu resumes the run.
            Choose(0);
            Assert.False(pause.IsVisible || GameApplication.IsPaused);
            _f.Play(0.5f);
            // More than 10 units in half a second after resuming shows the ball rolling again at
            // full speed.
            Assert.True(BallX(state) > x + 10);

            var player = state.Player;
            _f.Press(Keys.Escape);
            // Entry 1 retries: the ball goes back to x = 0, the markers and the timeline reset,
            // and a new Player object is built.
            Choose(1);
            Assert.Equal(0f, BallX(state));
            Assert.Equal(State.None, start.State);
            Assert.False(Events.IsStarted);
            Assert.All(TimeEvents(), e => Assert.Equal(0, e.ExcecutionCount));
            WaitUntil(_f, () => state.Player != player && state.Player.Enabled && Hud(state).LevelTitleActivated);
            _f.Press(Keys.Space);
            _f.PlayUntil(() => state.PlayerBall.IsMoving);
            // The retry gives back the two starting hearts, even though the miss earlier took one.
            Assert.Equal(2, state.Player.Lives);
            RollTo(_f, state, 39.25f);
            // The same start marker can be judged again after the retry, this time as perfect.
            _f.Hold(0.05f, ShrinkKey);
            Assert.Equal(State.Perfect, start.State);

            _f.Press(Keys.Escape);
            // Entry 2 goes back to the main menu, which comes up without its press-start layer.
            Choose(2);
            MainMenuLoads();
            Assert.False(Seen.Get<Layer>(Application.GameState, "_pressStartLayer").IsVisible);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StoryPlusRollsFasterDividesEventTimesAndLosingTheLastHeartEndsTheRun(bool mainMenu)
        {
            // Plus runs at a speed-up of 1.25; the markers at 200 and 240 are left unpressed so
            // both cost a heart.
            var state = Start(_f, 1, Difficulty.Plus, 1.25f, 1000f, 10f, At<JumpMarker>(200.25f), At<JumpMarker>(240.25f));
            _f.PlayUntil(() => Events.IsStarted);
            float x = BallX(state);
            for (int i = 0; i < 60; i++)
                _f.Game.Frame();
            // 60 frames at 1/60 s each make one second; 37.5 units at 1.25 is a base speed of 30
            // units a second.
            Assert.Equal(37.5f, BallX(state) - x, 1);
            _f.Play(3.1f);
            // With event times divided by the speed-up, the control event locks the player within
            // the 4.1 s played since the timeline began.
            Assert.False(state.Player.Enabled);

            var over = Screen(state, "_gameOverLayer", "_gameOverScreen");
            _f.PlayUntil(() => over.IsVisible);
            // On Plus, losing the last heart ends the run: the game-over screen takes focus,
            // pauses the game and stops the level.
            Assert.Equal(0, state.Player.Lives);
            Assert.True(over.HasFocus && GameApplication.IsPaused && !state.GameStarted);
            var player = state.Player;
            // Entry 1 goes to the main menu and entry 0 retries.
            Choose(mainMenu ? 1 : 0);
            Assert.False(over.IsVisible);
            if (mainMenu)
            {
                MainMenuLoads();
                return;
            }
            WaitUntil(_f, () => state.Player != player && Hud(state).LevelTitleActivated);
            Assert.Equal(2, state.Player.Lives);
            _f.Press(Keys.Space);
            _f.PlayUntil(() => state.PlayerBall.IsMoving);
            // A retry from game over puts the ball back near the start with two hearts.
            Assert.InRange(BallX(state), 0f, 5f);
        }

        [Theory]
        [InlineData(Difficulty.Normal, 1f)]
        [InlineData(Difficulty.Plus, 1.25f)]
        public void LevelEndTakesAHighScoreNameThenShowsTheScorePageAndTheNextNarration(Difficulty difficulty, float speedUp)
        {
            // The level ends at 120; only the first marker is pressed, so the run scores 200 with
            // one perfect and one miss.
            var state = Start(_f, 1, difficulty, speedUp, 120f, NoMusic, At<JumpMarker>(40.25f), At<JumpMarker>(80.25f));
            RollTo(_f, state, 39.25f);
            _f.Press(Keys.S);

            var name = Screen(state, "_playerNameLayer", "_playerNameMenu");
            WaitUntil(_f, () => name.HasFocus);
            // The level stops while the name menu has focus.
            Assert.False(state.GameStarted);
            // Every character of the name shown is removed first, so the result does not depend on
            // a name left by an earlier test.
            for (int i = Text(name, "_playerNameLabel").Length; i > 0; i--)
                _f.Press(Keys.Back);
            // The letters come out lower case, and Back removes the X, leaving "zed".
            foreach (Keys key in new[] { Keys.Z, Keys.E, Keys.D, Keys.X, Keys.Back })
                _f.Press(key);
            Assert.Equal("zed", Text(name, "_playerNameLabel"));
            _f.Press(Keys.Enter);

            var hud = Hud(state);
            WaitUntil(_f, () => hud.ScoringActivated);
            Assert.True(Seen.Get<Control>(hud, "_newRecordLabel").IsVisible);
            Assert.Equal("200", Text(hud, "_pointsLabel"));
            // The results are shown as shares of the two markers: one perfect and one miss make
            // 50% each.
            Assert.Equal(new[] { "50%", "0%", "0%", "50%" }, new[] { "_perfectResultLabel", "_earlyResultLabel", "_lateResultLabel", "_missResultLabel" }.Select(l => Text(hud, l)));
            Assert.EndsWith(" 50%", Text(hud, "_percentageResultLabel"));
            // A new SaveGame loaded from disk shows that the score was written to the file as well
            // as kept in memory.
            var saved = new SaveGame();
            saved.Load();
            foreach (SaveGame save in new[] { _f.Game.SaveGame, saved })
                Assert.Contains(save.GetHighScoreItems(difficulty, 1), i => i.Name == "zed" && i.Score == 200);

            // The first Space goes from the score page to the narration page.
            _f.Press(Keys.Space);
            Assert.True(hud.NarrationActivated);
            Assert.Equal("1", Text(hud, "_scoreCountLabel"));
            _f.Press(Keys.Space);
            // The second Space loads the narration state, which carries on with the same speed-up
            // and difficulty.
            WaitUntil(_f, () => Application.GameState is NarrationGameState);
            var narration = (NarrationGameState)Application.GameState;
            Assert.Equal(1, narration.Level);
            Assert.Equal(speedUp, narration.SpeedUp);
            Assert.Equal(difficulty, Seen.Get<Difficulty>(narration, "_difficulty"));
        }

        [Fact]
        public void ARetryAfterAHighScoreSavesTheNextHighScoreOnce()
        {
            // Only the first of the three markers is pressed, so two misses use up both hearts and
            // the run scores 200.
            var state = Start(_f, 2, Difficulty.Normal, 1f, 120f, NoMusic, At<JumpMarker>(40.25f), At<JumpMarker>(60.25f), At<JumpMarker>(80.25f));
            var name = Screen(state, "_playerNameLayer", "_playerNameMenu");
            var hud = Hud(state);
            // This counts level-2 entries of 200, so each run's save shows up as one more entry.
            Func<int> saved = () => _f.Game.SaveGame.HighScores.Count(i => i.Level == 2 && i.Score == 200);
            int before = saved();
            for (int run = 1; run <= 2; run++)
            {
                RollTo(_f, state, 39.25f);
                _f.Press(Keys.S);
                WaitUntil(_f, () => name.HasFocus);
                Assert.Equal(0, state.Player.Lives);
                _f.Press(Keys.Enter);
                WaitUntil(_f, () => hud.ScoringActivated);
                // Exactly one entry is added per run, including the run that follows a retry.
                Assert.Equal(before + run, saved());

                // Scoring, then the retry offered with no heart left.
                var player = state.Player;
                _f.Press(Keys.Space);
                _f.Press(Keys.Space);
                WaitUntil(_f, () => state.Player != player && state.Player.Enabled && hud.LevelTitleActivated);
                _f.Press(Keys.Space);
                _f.PlayUntil(() => state.PlayerBall.IsMoving);
            }
        }

        [Fact]
        public void AnEntitySubmittedAgainAfterItsRemovalStaysInTheObjectManager()
        {
            // A standalone manager is built on the running SunBurn services, apart from any level.
            var manager = new CustomObjectManager2(Application.SunBurn);
            var entity = new SceneObject("Entity");
            var found = new System.Collections.Generic.List<SceneEntity>();
            manager.Submit(entity);
            manager.Update(new GameTime());
            manager.Remove(entity);
            // The entity is submitted again before the next update; after that update it must be
            // present, and only once.
            manager.Submit(entity);
            manager.Update(new GameTime());
            manager.FindFast(found);
            Assert.Equal(new SceneEntity[] { entity }, found);
        }

        [Fact]
        public void LevelEndWithNoPointsSkipsTheNameAndWithNoHeartLeftOffersTheMainMenu()
        {
            var state = Start(_f, 1, Difficulty.Normal, 1f, 120f, NoMusic, At<JumpMarker>(40.25f), At<JumpMarker>(80.25f));
            var hud = Hud(state);
            WaitUntil(_f, () => hud.ScoringActivated);
            Assert.Equal(0, state.Player.Lives);
            // With no points there is no name prompt and no new-record label.
            Assert.False(Screen(state, "_playerNameLayer", "_playerNameMenu").IsVisible);
            Assert.False(Seen.Get<Control>(hud, "_newRecordLabel").IsVisible);
            Assert.Equal("100%", Text(hud, "_missResultLabel"));

            _f.Press(Keys.Space);
            // The narration page shows the zero-lives label, and Escape goes back to the main menu
            // from there.
            Assert.True(hud.NarrationActivated && Seen.Get<Control>(hud, "_zeroLivesLabel").IsVisible);
            _f.Press(Keys.Escape);
            MainMenuLoads();
        }

        [Fact]
        public void SignOutCountsDownThenShowsPressSpaceFromPlayAndFromTheMainMenu()
        {
            var state = Start(_f, 1, Difficulty.Normal, 1f, 1000f, NoMusic);
            var sessions = (LocalSessionManager)Application.SunBurn.GetManager<ISessionManager>(true);
            // Signing out during play opens a countdown starting at 5 and stops the ball.
            sessions.SignOut(PlayerIndex.One);
            var countdown = Screen(state, "_playerLogOffLayer", "_playerLogOffMenu");
            _f.Play(0.1f);
            Assert.True(countdown.IsVisible);
            Assert.Equal("5", Text(countdown, "_playerLogOffTimerLabel"));
            Assert.False(state.PlayerBall.IsMoving);
            Wait(_f, 1f);
            Assert.Equal("4", Text(countdown, "_playerLogOffTimerLabel"));
            // When the countdown runs out on Normal, the game returns to the main menu.
            MainMenuLoads();

            for (int i = 0; i < 2; i++)
            {
                var menu = Application.GameState;
                Assert.True(Seen.Get<Layer>(menu, "_pressStartLayer").IsVisible);
                // The wait before Space lets the press-start layer accept input; signing in then
                // hides the layer.
                Wait(_f, 1.1f);
                _f.Press(Keys.Space);
                WaitUntil(_f, () => SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null);
                Wait(_f, 1.2f);
                Assert.False(Seen.Get<Layer>(menu, "_pressStartLayer").IsVisible);
                if (i == 1)
                    return;
                // The second round signs out from the main menu, then waits out the 5-second
                // countdown so the press-start layer is back for the loop's check.
                sessions.SignOut(PlayerIndex.One);
                countdown = Screen(menu, "_playerLogOffLayer", "_playerLogOffMenu");
                _f.Play(0.1f);
                Assert.True(countdown.IsVisible);
                Wait(_f, 5f);
            }
        }

        [Fact]
        public void HeartsGaugeMultiplierAndPointsFollowTheRulesAndNormalHasNoGameOver()
        {
            var state = Start(_f, 1, Difficulty.Normal, 1f, 1000f, NoMusic);
            var p = state.Player;
            // A Normal run starts with two hearts and a multiplier of 2.
            Assert.Equal(2, p.Multiplier);
            for (int i = 0; i < 4; i++)
                p.AddSucess();
            Assert.Equal(4, p.ConsecutiveSuccess);
            // The fifth success in a row clears the streak and adds a heart (2 to 3).
            p.AddSucess();
            Assert.Equal(0, p.ConsecutiveSuccess);
            Assert.Equal(3, p.Lives);
            for (int i = 0; i < 20; i++)
                p.AddSucess();
            // Twenty more successes are four more streaks of five, which would give 7 hearts;
            // hearts stop at 5.
            Assert.Equal(5, p.Lives);
            _f.Play(0.05f);
            Assert.Equal(5, Hearts(state));

            p.AddSucess();
            // A failure clears the streak and takes a heart, 5 to 4.
            p.ResetSucess();
            Assert.Equal(0, p.ConsecutiveSuccess);
            Assert.Equal(4, p.Lives);
            for (int i = 0; i < 6; i++)
                p.ResetSucess();
            // Six more failures would take hearts to -2; they stop at 0, and the multiplier falls
            // to 1.
            Assert.Equal(0, p.Lives);
            Assert.Equal(1, p.Multiplier);
            _f.Play(0.05f);
            Assert.Equal(0, Hearts(state));
            // On Normal, no hearts left does not end the run or show the game-over screen.
            Assert.True(state.GameStarted);
            Assert.False(Screen(state, "_gameOverLayer", "_gameOverScreen").IsVisible);

            p.LivePoints = 30;
            p.AddLivePointsToPoints();
            // At multiplier 1, 30 live points add 30; in the trail test at multiplier 2 they were
            // doubled.
            Assert.Equal(30, p.Points);
            p.OnTrail = true;
            p.Restart();
            Assert.Equal(new[] { 2, 0, 0, 0 }, new[] { p.Lives, p.Points, p.LivePoints, p.ConsecutiveSuccess });
            Assert.False(p.OnTrail);
        }

        [Theory]
        [InlineData(5f, 5f, 4f)]
        [InlineData(10f, 10f, 6f)]
        [InlineData(-5f, 0f, 2f)]
        public void GroundIsInterpolatedBetweenPointsKeepsTheTopOfEachXAndStartsAtTheFirstPoint(float x, float groundX, float groundY)
        {
            // Points are added out of order with three of them at x = 10; (0, 2) still acts as the
            // first point, and x = 10 keeps the top y of 6.
            var ground = new FPCollisionManager(null);
            foreach (var point in new[] { new Vector3(10, 5, 0), new Vector3(0, 2, 0), new Vector3(10, 6, 0), new Vector3(10, 4, 0) })
                ground.AddCollisionCoord(point);
            // x = 5 lies halfway from (0, 2) to (10, 6), giving y = 4; x = -5 is before the first
            // point and gives (0, 2).
            Vector3 found = ground.GetCollisionPoint(x);
            Assert.Equal(new Vector2(groundX, groundY), new Vector2(found.X, found.Y));
        }
    }
}
