/*
 * Runs the game on the Indiefreaks/SunBurn application base. The constructor picks the text
 * language from the current culture and picks an Azerty or Qwerty key layout from the foreground
 * window's keyboard layout. Initialize then sets up a full-screen back buffer and loads
 * IntroductionGameState, and LoadContent loads the shared repository, the menu song and the button
 * sounds. Game states share its static pause flags, the latest GameTime and the player input, and
 * call its key mapping, button feedback and SunBurn preference methods. LoadBackup reads saved
 * progress and settings and pushes the settings into SunBurn's preferences.
 */
using System;
using Indiefreaks.Xna.Core;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using Indiefreaks.Xna.Sessions.Local;
using SynapseGaming.LightingSystem.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Indiefreaks.Xna.Rendering.Particles;
using sgMotionPlugin;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LannoRix;
using PastRoller.Managers;
using System.Runtime.InteropServices;
using Indiefreaks.Xna.Storage;
using System.Globalization;

namespace PastRoller
{
    public class GameApplication : Indiefreaks.Xna.Core.Application
    {

        #region Key Mapping

        // Define the type of input mapping
        public enum InputMappingType
        {
            Menu,
            Game
        };

        // Side effects required to call this method when setting a custom InputMapping
        public void updateInputMapping(InputMappingType mappingType)
        {
            // reset everything to avoid some conflicting mapping definition
            Input.PlayerOne.VirtualGamePadMapping.DpadDown = Keys.None;
            Input.PlayerOne.VirtualGamePadMapping.DpadLeft = Keys.None;
            Input.PlayerOne.VirtualGamePadMapping.DpadRight = Keys.None;
            Input.PlayerOne.VirtualGamePadMapping.DpadUp = Keys.None;
            // The left stick follows the arrow keys in both modes, so only the face buttons differ
            // between Menu and Game.
            Input.PlayerOne.VirtualGamePadMapping.LeftStickBackward = Keys.Down;
            Input.PlayerOne.VirtualGamePadMapping.LeftStickForward = Keys.Up;
            Input.PlayerOne.VirtualGamePadMapping.LeftStickLeft = Keys.Left;
            Input.PlayerOne.VirtualGamePadMapping.LeftStickRight = Keys.Right;

            // Each type of mapping
            switch (mappingType)
            {
                // On Azerty, X is bound to Q and on Qwerty to A, so the same physical key triggers
                // it on both layouts; B and Y are unbound in menus.
                case InputMappingType.Menu:
                    Input.PlayerOne.VirtualGamePadMapping.A = Keys.Space;
                    Input.PlayerOne.VirtualGamePadMapping.B = Keys.None;
                    Input.PlayerOne.VirtualGamePadMapping.X = GameApplication.CurrentKeyboardType == KeyboardType.Azerty ? Keys.Q : Keys.A;
                    Input.PlayerOne.VirtualGamePadMapping.Y = Keys.None;
                    break;
                // In game, S and D drive A and B, and X and Y use the physical Qwerty A and W
                // positions (Q and Z on Azerty). Any other mappingType value keeps the previous
                // face buttons and only resets the dpad and stick.
                case InputMappingType.Game:
                    Input.PlayerOne.VirtualGamePadMapping.A = Keys.S;
                    Input.PlayerOne.VirtualGamePadMapping.B = Keys.D;
                    Input.PlayerOne.VirtualGamePadMapping.X = GameApplication.CurrentKeyboardType == KeyboardType.Azerty ? Keys.Q : Keys.A;
                    Input.PlayerOne.VirtualGamePadMapping.Y = GameApplication.CurrentKeyboardType == KeyboardType.Azerty ? Keys.Z : Keys.W;
                    break;
            }
        }

        #endregion

        #region Keyboard type

        /// <summary>
        /// Only two layouts are told apart; every language identifier outside the constructor's
        /// French list counts as Qwerty.
        /// </summary>
        public enum KeyboardType
        {
            Azerty,
            Qwerty
        };

        /// <summary>
        /// Set in the constructor from the foreground window's layout and read by
        /// updateInputMapping, so later layout switches are not picked up.
        /// </summary>
        public static KeyboardType CurrentKeyboardType { get; private set; }

        /// <summary>
        /// Returns the input locale handle of a thread; its low word is the language identifier
        /// that the constructor switches on.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetKeyboardLayout(int WindowsThreadProcessID);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(
            IntPtr handleWindow,
            out int lpdwProcessID);

        /// <summary>
        /// Resolves the layout of whichever window is in the foreground at call time, going from
        /// window handle to its thread id to that thread's layout. The process id output is not
        /// used. A Win32 error code is only printed to the console, and the handle is returned
        /// either way.
        /// </summary>
        public static IntPtr getActiveKeyBoardLayout()
        {
            IntPtr hWnd = GetForegroundWindow();
            int processID;
            int threadID = GetWindowThreadProcessId(hWnd, out processID);
            IntPtr ret = GetKeyboardLayout(threadID);
            int getlasterror = Marshal.GetLastWin32Error();
            if (getlasterror > 0)
                Console.Out.WriteLine("error " + getlasterror.ToString());
            return ret;
        }

        #endregion
        
        /// <summary>
        /// Loaded in LoadContent and played through PlayMainThemeSong; it is null before content is
        /// loaded.
        /// </summary>
        public Song MainMenuSong { get; set; }

        /// <summary>
        /// The button feedback methods play these sounds directly, so they need LoadContent to have
        /// run first.
        /// </summary>
        public SoundEffect BackButtonEffectSound { get; private set; }
        public SoundEffect FocusButtonEffectSound { get; private set; }
        public SoundEffect ClickButtonEffectSound { get; private set; }
        public SoundEffect DownEffectSound { get; private set; }
        public SoundEffect UpEffectSound { get; private set; }

        /// <summary>
        /// Assigned outside this class and read by game states for button presses; Vibrate does
        /// nothing while it is null.
        /// </summary>
        public static PlayerInput PlayerInput { get; set; }

        public static bool IsPaused
        {
            get { return isPaused; }
        }
        public static bool IsPausedForGuide
        {
            get { return isPausedForGuide; }
        }

        public static bool GamePadIsConnected { get; private set; }

        /// <summary>
        /// Static so any game state can read the pause state without an instance; BeginPause and
        /// EndPause are the only writers here.
        /// </summary>
        static bool isPaused = false;
        static bool isPausedForGuide = false;
        /// <summary>
        /// Replaced on each Update with that frame's GameTime; until the first Update it holds the
        /// empty GameTime built in the constructor.
        /// </summary>
        static GameTime gameTime;

        public static GameTime GameTime
        {
            get { return gameTime; }
        }

        /// <summary>
        /// Created with defaults in the constructor and filled from storage by LoadBackup.
        /// </summary>
        public SaveGame SaveGame { get; set; }
        public SaveConfig SaveConfig { get; set; }

        /// <summary>
        /// Always fr or en, and used as a folder name in narration content paths. A fr-CA culture
        /// gives fr; de-DE gives en.
        /// </summary>
        public static string ISOLanguage { get; private set; }

        /// <summary>
        /// Returns at once if the menu song is already active, so repeated calls from menus don't
        /// restart it. Otherwise the volume fades from 1 to 0 over one second, the song starts on
        /// repeat, and the volume fades back from 0 to 1.
        /// </summary>
        public void PlayMainThemeSong()
        {
            if (MediaPlayer.Queue.ActiveSong == this.MainMenuSong) return;

            MediaPlayer.IsRepeating = true;

            Interpolator.Create(1f, 0f, 1f,
                fadeout => MediaPlayer.Volume = fadeout.Value,
                fadeoutCompleted =>
                {
                    MediaPlayer.Play(this.MainMenuSong);
                    Interpolator.Create(0f, 1f, 1f, fadein => MediaPlayer.Volume = fadein.Value, null);
                });
        }

        /// <summary>
        /// Plugin loading, save objects and language and layout detection all run before
        /// Initialize, so ISOLanguage and CurrentKeyboardType are set before any state reads them.
        /// </summary>
        public GameApplication()
            : base("LannoRix", "Content")
        {
            SunBurnCoreSystem.ManuallyLoadPlugin<sgMotionPlugin.sgMotionPlugin>();

            SaveGame = new SaveGame();
            SaveConfig = new SaveConfig();

            ClearDeviceColor = Color.Black;
            
            gameTime = new GameTime();

            // ISO Language to load the accurate language files
            var currentCulture = CultureInfo.CurrentCulture;
            ISOLanguage = currentCulture.TwoLetterISOLanguageName == "fr" ? currentCulture.TwoLetterISOLanguageName : "en";

            // Get language for keyboard
            var windowsPointer = getActiveKeyBoardLayout();
            // Masking keeps the low 16 bits of the layout handle, the language identifier. A
            // handle whose low word is 0x080c therefore selects Azerty.
            var lang = (windowsPointer.ToInt32() & 0xffff);

            switch (lang)
            {
                case 0x040c: // FR France
                case 0x047e: // BR-FR Breton
                case 0x0482: // OC-FR Occitan
                case 0x0483: // CO-FR Corse
                case 0x0484: // GSW-FR Alsacien
                case 0x080c: // FR-BE Belgique
                
                    CurrentKeyboardType = KeyboardType.Azerty;
                    break;
             // Every other identifier maps to Qwerty.
             default:
                   CurrentKeyboardType = KeyboardType.Qwerty;
                   break;
            }
        }

        /// <summary>
        /// base.Initialize runs first so that GraphicsDeviceManager and Input exist before they are
        /// configured; the first game state is loaded only after the GameConfig back buffer size is
        /// applied.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Update runs once per frame with a variable elapsed time instead of a fixed step.
            IsFixedTimeStep = false;

            GraphicsDeviceManager.IsFullScreen = true;
            GraphicsDeviceManager.PreferredBackBufferWidth = GameConfig.ScreenWidth;
            GraphicsDeviceManager.PreferredBackBufferHeight = GameConfig.ScreenHeight;
            GraphicsDeviceManager.PreferMultiSampling = true;
            GraphicsDeviceManager.ApplyChanges();
            Window.AllowUserResizing = false;
            
            // Check if the Game Pad is connected
            GamePadIsConnected = GamePad.GetState(PlayerIndex.One).IsConnected;
            // Keyboard and mouse drive player one only when no pad is connected at start; Update
            // checks the pad again every frame.
            Application.Input.GetPlayerInput(PlayerIndex.One).UseKeyboardMouseInput = !GamePadIsConnected;

            LoadGameState(new IntroductionGameState(this));
        }

        /// <summary>
        /// The asset names are content paths under the Content root passed to the base constructor.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            // Load shared content
            Content.Load<ContentRepository>("Content-Shared");

            // Music
            MainMenuSong = Content.Load<Song>("Sounds/menu");

            // Sounds
            BackButtonEffectSound = Content.Load<SoundEffect>("Sounds/back");
            ClickButtonEffectSound = Content.Load<SoundEffect>("Sounds/next");
            FocusButtonEffectSound = Content.Load<SoundEffect>("Sounds/select");
            DownEffectSound = Content.Load<SoundEffect>("Sounds/down");
            UpEffectSound = Content.Load<SoundEffect>("Sounds/up");
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
            // Unloads everything this manager holds, including the shared repository, the song and
            // the sounds, after the base class has unloaded its own content.
            Content.Unload();
        }

        /// <summary>
        /// Starts from SunBurn's forward-rendering defaults, drops the audio and avatar managers,
        /// and replaces the object manager with CustomObjectManager2. It then adds the session,
        /// GUI, marker, collision, time event and particle managers. The GUI manager is registered
        /// under IGuiManager so that GetManager&lt;IGuiManager&gt; finds it.
        /// </summary>
        protected override void InitializeSunBurn()
        {
            SunBurn.CreateDefaultManagers(RenderingSystemType.Forward, true);
            SunBurn.RemoveManager(SunBurn.AudioManager);
            SunBurn.RemoveManager(SunBurn.AvatarManager);
            SunBurn.RemoveManager(SunBurn.ObjectManager);

            SunBurn.AddManager(new CustomObjectManager2(SunBurn));
            SunBurn.AddManager(new LocalSessionManager(SunBurn));
            SunBurn.AddManager<IGuiManager>(new GuiManager(SunBurn));
            SunBurn.AddManager(new MarkerManager(SunBurn));
            SunBurn.AddManager(new FPCollisionManager(SunBurn));
            SunBurn.AddManager(new TimeEventManager(SunBurn));

            SunBurn.AddManager(new ParticleSystemManager(SunBurn));
        }

        /// <summary>
        /// Copies seven stored options into SunBurn's global preferences, casting each stored value
        /// to the enum or float type that the preference expects. LoadBackup calls this after
        /// loading the settings.
        /// </summary>
        public void UpdateSunBurn()
        {
            SunBurnSystemPreferences.EffectDetail = (DetailPreference)SaveConfig.GetConfigValue(ConfigItem.OptionType.effectDetail);
            SunBurnSystemPreferences.LightingDetail = (DetailPreference)SaveConfig.GetConfigValue(ConfigItem.OptionType.lightingDetail);
            SunBurnSystemPreferences.MaxAnisotropy = SaveConfig.GetConfigValue(ConfigItem.OptionType.anisotropy);
            SunBurnSystemPreferences.PostProcessingDetail = (DetailPreference)SaveConfig.GetConfigValue(ConfigItem.OptionType.postProcessingDetail);
            SunBurnSystemPreferences.ShadowDetail = (DetailPreference)SaveConfig.GetConfigValue(ConfigItem.OptionType.shadowDetail);
            SunBurnSystemPreferences.ShadowQuality = (float)SaveConfig.GetConfigValue(ConfigItem.OptionType.shadowQuality);
            SunBurnSystemPreferences.TextureSampling = (SamplingPreference)SaveConfig.GetConfigValue(ConfigItem.OptionType.textureSampling);
        }

        protected override void Update(GameTime gameTime)
        {
            // Catches the pad being plugged in or removed during play and switches player one
            // between pad and keyboard/mouse input.
            if (GamePadIsConnected != GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                GamePadIsConnected = GamePad.GetState(PlayerIndex.One).IsConnected;
                Application.Input.GetPlayerInput(PlayerIndex.One).UseKeyboardMouseInput = !GamePadIsConnected;
            }
            // Stored before base.Update so that states updated inside it read this frame's time
            // through GameApplication.GameTime.
            GameApplication.gameTime = gameTime;
            // Exceptions from the base update are swallowed so the game loop keeps running; all
            // but the input driver's are reported on the console.
            try
            {
                base.Update(gameTime);
            }
            catch (InvalidOperationException ioe)
            {
               // to prevent :
               // instance.inputDevice.Acquire(); ==>   Exception :  The dynamicDRM mini driver returned failure for a call to DynaEnable, rc = 80700035.
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("error " + e.Message);
            }
        }

        /// <summary>
        /// A second BeginPause while already paused changes nothing.
        /// </summary>
        public static void BeginPause()
        {
            if (!isPaused)
            {
                isPaused = true;
            }
        }

        /// <summary>
        /// Ending a pause forces a full garbage collection and clears both flags; a call while not
        /// paused does nothing, not even the collection.
        /// </summary>
        public static void EndPause()
        {
            if (isPaused)
            {
                GC.Collect();
                isPausedForGuide = false;
                isPaused = false;
            }
        }

        /// <summary>
        /// Unloads and clears SunBurn's scene state, then forces a collection. NarrationGameState
        /// calls this before loading the next state.
        /// </summary>
        public void ClearManagers()
        {
            SunBurn.Unload();
            SunBurn.Clear();
            GC.Collect();
        }

        public void SoundAndVibrationOnButtonClick()
        {
            ClickButtonEffectSound.Play();
            Vibrate();
        }

        public void SoundAndVibrationOnButtonFocus()
        {
            FocusButtonEffectSound.Play();
            Vibrate();
        }

        public void SoundAndVibrationOnBackButtonClick()
        {
            BackButtonEffectSound.Play();
            Vibrate();
        }

        /// <summary>
        /// Queues an equal pulse on both motors using the HUDConfig frequency and duration; without
        /// a PlayerInput the sound still plays but nothing vibrates.
        /// </summary>
        void Vibrate()
        {
            if (PlayerInput != null)
            {
                PlayerInput.AddVibration(new Vibration(Vibration.Motor.LeftMotor, HUDConfig.buttonVibrationFrequency, HUDConfig.buttonVibrationDuration));
                PlayerInput.AddVibration(new Vibration(Vibration.Motor.RightMotor, HUDConfig.buttonVibrationFrequency, HUDConfig.buttonVibrationDuration));
            }
        }

        public void LoadBackup()
        {
            // Loaded when either save file exists; with neither, both keep their defaults.
            if (Storage.SharedDevice.FileExists(SaveGame.SaveGameContainerName, SaveGame.SaveGameFileName) || Storage.SharedDevice.FileExists(SaveConfig.SaveConfigContainerName, SaveConfig.SaveConfigFileName))
            {
                // Both Load calls run even when only one of the two files exists. The graphics
                // preferences are reapplied afterwards so the loaded settings take effect.
                SaveGame.Load();
                SaveConfig.Load();
                UpdateSunBurn();
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static class Program
        {
            /// <summary>
            /// The main thread runs in a single-threaded apartment, as Windows UI and COM
            /// components require.
            /// </summary>
            [STAThread]
            public static void Main()
            {
                GameApplication.Run<GameApplication>();
            }
        }

        /// <summary>
        /// Music is stopped only if it is playing, after the base exit handling.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            base.OnExiting(sender, args);

            if (MediaPlayer.State == MediaState.Playing)
                MediaPlayer.Stop();
        }
    }

}
