using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;

namespace PastRoller
{
    public partial class MainMenuGameState
    {
        private void OnPlayerIdentificationEnded(object sender, IdentifiedPlayerEventArgs e)
        {
            GameApplication.PlayerInput = e.IdentifiedPlayer.Input;

            // Listened for again by OnPlayerLogOff.
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded -= OnPlayerIdentificationEnded;

            // The menu shows once the press-start label has blinked for a second.
            Timer.Create(1f, false, OnStartBlinkEnded);
        }
    }
}
