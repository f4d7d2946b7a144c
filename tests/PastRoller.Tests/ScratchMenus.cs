using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Indiefreaks.Xna.Core;
using Xunit;
using Xunit.Abstractions;
namespace PastRoller.Tests
{
    [Collection("Game")]
    public class ScratchMenus
    {
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        private readonly GameFixture _f; private readonly ITestOutputHelper _o;
        public ScratchMenus(GameFixture f, ITestOutputHelper o) { _f = f; _o = o; }
        [Fact]
        public void Dump()
        {
            var inst = Application.Instance; var input = Application.Input; var st = Application.Storage;
            var gi = typeof(Microsoft.Xna.Framework.Game).GetField("_instance", BindingFlags.NonPublic|BindingFlags.Static);
            var g0 = gi.GetValue(null);
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            setenv("LC_ALL", "fr_FR.UTF-8", 1);
            var fr = new GameApplication();
            _o.WriteLine(GameApplication.ISOLanguage + " " + GameApplication.CurrentKeyboardType);
            _o.WriteLine("inst same " + (Application.Instance == inst) + " game inst " + (gi.GetValue(null) == g0));
            CultureInfo.CurrentCulture = old;
            setenv("LC_ALL", "en_US.UTF-8", 1);
            var en = new GameApplication();
            _o.WriteLine(GameApplication.ISOLanguage + " " + GameApplication.CurrentKeyboardType);
            fr.Dispose(); en.Dispose();
            _o.WriteLine("after dispose game inst " + gi.GetValue(null));
            typeof(Application).GetProperty("Instance").SetValue(null, inst);
            typeof(Application).GetProperty("Input").SetValue(null, input);
            typeof(Application).GetProperty("Storage").SetValue(null, st);
            gi.SetValue(null, g0);
            _f.Game.LoadGameState(new MainMenuGameState(_f.Game, true, false), new LevelLoadingGameState(_f.Game, -1));
            _f.PlayUntil(() => Application.GameState.IsLoadingComplete);
            _f.Play(2f);
            _o.WriteLine("ok " + Application.GameState + " " + GamePadOk());
        }
        string GamePadOk() { return Microsoft.Xna.Framework.Input.GamePad.GetState(0).IsConnected + " " + Microsoft.Xna.Framework.Input.Keyboard.GetState().GetPressedKeyCount(); }
    }
}
