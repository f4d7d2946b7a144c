/*
 * Builds a full-screen sign-out notice: a dark, mostly opaque background, two localized messages
 * and a countdown number. The constructor creates the controls and adds them to the screen.
 * LoadContent registers them with the catalogue and then positions them from their Width and
 * Height. UpdateLogOffTimer changes the countdown text and centres it again.
 */
using Microsoft.Xna.Framework;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using LannoRix.Utils;
using Microsoft.Xna.Framework.Content;

namespace PastRoller.UI
{
    ///<Summary>
    /// This is used when the player gets log off in game. To simplify the
    /// code and to reduce the amount of bug, all the other UI menu a destroyed
    /// when the Controller disconnect event is thrown by the framework.
    /// <Summary>
    public class PlayerLogOffMenu : Screen, IContentHost
    {
        readonly Image _backgroundImage; 
        readonly Label _playerLogOffLabel;
        readonly Label _playerLogOffLabel2;
        readonly Label _playerLogOffTimerLabel;

        public PlayerLogOffMenu()
            : base(true)
		{
            // Background
            _backgroundImage = new Image("Textures/UI/1pixel") { Color = Color.Black * 0.9f };
            _playerLogOffLabel = new Label("Fonts/04b03b", GameTools.localize("YOU WERE SIGNED OUT OF YOUR PROFILE.")) { Scale = new Vector2(1f, 1f) };
            _playerLogOffLabel2 = new Label("Fonts/04b03b", GameTools.localize("NOW REDIRECTING YOU TO THE \"PRESS START\" SCREEN.")) { Scale = new Vector2(1f, 1f) };
            // Starts as "0" until UpdateLogOffTimer supplies the remaining time.
            _playerLogOffTimerLabel = new Label("Fonts/04b03b", "0") { Scale = new Vector2(1f, 1f) };

            Add(_backgroundImage);
            Add(_playerLogOffLabel);
            Add(_playerLogOffLabel2);
            Add(_playerLogOffTimerLabel);
        }

        public void UpdateLogOffTimer(int time)
        {
            _playerLogOffTimerLabel.Text = time.ToString();
            // The width changes with the number of digits, so the label is centred again after
            // each update. For example, going from 10 to 9 makes it narrower.
            _playerLogOffTimerLabel.X = (GameConfig.ScreenWidth - _playerLogOffTimerLabel.Width) / 2;
        }

        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			catalogue.Add(_backgroundImage);
            // Scaling by the screen size in pixels stretches the image over the whole screen. The
            // 0.9 alpha black from the constructor then dims everything behind it.
            _backgroundImage.Scale = new Vector2(GameConfig.ScreenWidth, GameConfig.ScreenHeight);

            catalogue.Add(_playerLogOffLabel);
            catalogue.Add(_playerLogOffLabel2);
            catalogue.Add(_playerLogOffTimerLabel);

            // X is (ScreenWidth - Width) / 2. For example, a 400-pixel label on a 1280-pixel
            // screen gets X = 440. Only this first label is also centred vertically.
            _playerLogOffLabel.X = (GameConfig.ScreenWidth - _playerLogOffLabel.Width) / 2;
            _playerLogOffLabel.Y = (GameConfig.ScreenHeight - _playerLogOffLabel.Height) / 2;
            _playerLogOffLabel2.X = (GameConfig.ScreenWidth - _playerLogOffLabel2.Width) / 2;
            // The second message and the countdown each sit 35 pixels below the line above, so the
            // block stacks downward from the screen centre.
            _playerLogOffLabel2.Y = _playerLogOffLabel.Y + 35;
            _playerLogOffTimerLabel.X = (GameConfig.ScreenWidth - _playerLogOffTimerLabel.Width) / 2;
            _playerLogOffTimerLabel.Y = _playerLogOffLabel2.Y + 35;
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}	

		#endregion
	}
}
