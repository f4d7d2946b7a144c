/*
 * Collects a player name from the keyboard over a dimmed full-screen backdrop and stores it as
 * player one's display name. Keys reported by the keyboard state's GetPressedKeys go through
 * OnKeyPressed. Backspace trims a letter, Enter commits the name and raises PlayerNameEntered, and
 * other keys add a character that the label's font can draw. Layout is done in LoadContent from
 * the back buffer size, and each text change recenters the name label.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LannoRix.Utils;

namespace PastRoller.UI
{
	public class PlayerNameMenu : Screen, IContentHost
	{
		private readonly Image _backgroundImage;
		private readonly Label _typeYourNameLabel;
		private readonly Label _playerNameLabel;

		public event EventHandler PlayerNameEntered;

		public PlayerNameMenu() : base(true, false, GameApplication.PlayerInput)
		{
			Alpha = 0f;
            // A single-pixel texture tinted black at 75% opacity; LoadContent scales it to the
            // back buffer size so it covers the whole screen.
            _backgroundImage = new Image("Textures/UI/1pixel")
			{
				Color = Color.Black * 0.75f
			};
			Add(_backgroundImage);

            _typeYourNameLabel = new Label("Fonts/04b03b", GameTools.localize("TYPE YOUR NAME:"))
			{
				Scale = new Vector2(1f, 1f)
			};
			Add(_typeYourNameLabel);

            // Starts from the session's current display name, so the player edits an existing name
            // rather than typing from empty.
            _playerNameLabel = new Label("Fonts/04b03b", SessionManager.CurrentSession.PlayerOne.DisplayName)
			{
				Scale = new Vector2(1f, 1f)
			};
			Add(_playerNameLabel);
		}

		public override void OnFocusAcquired()
		{
			base.OnFocusAcquired();
		}

		public override void HandleInput(PlayerInput input, GameTime gameTime)
		{
			Application.Input.KeyboardState.GetPressedKeys(OnKeyPressed);
		}

		private void OnKeyPressed(Keys key)
		{
			if (key == Keys.Back)
			{
				//change backspace workflow to remove letters and not trigger player name entered
				if (_playerNameLabel.Text.Length > 0)
				{
					_playerNameLabel.Text = _playerNameLabel.Text.Remove(_playerNameLabel.Text.Length - 1);

					_playerNameLabel.X = Application.Graphics.PreferredBackBufferWidth/2 - _playerNameLabel.Width/2;

					_playerNameLabel.Invalidate();
				}

				return;
			}

			if (key == Keys.Enter)
			{
				// The label text is committed as it is, and it may be empty if every letter was
				// erased.
				SessionManager.CurrentSession.PlayerOne.DisplayName = _playerNameLabel.Text;
				if (PlayerNameEntered != null)
					PlayerNameEntered(this, EventArgs.Empty);
				return;
			}

			char c;

			// limit name entry length
			if (_playerNameLabel.Text.Length > 10)
				return;

			// The length check above lets a character through while the text has ten or fewer, so
			// names reach at most eleven characters; a key is added only if it maps to a character
			// present in the font.
			if (Application.Input.KeyboardState.TryGetKeyChar(key, out c) && _playerNameLabel.Font.Characters.Contains(c) )
			{
				_playerNameLabel.Text += c;

				_playerNameLabel.X = Application.Graphics.PreferredBackBufferWidth/2 - _playerNameLabel.Width/2;

				_playerNameLabel.Invalidate();
			}
		}

		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			catalogue.Add(_backgroundImage);
            catalogue.Add(_typeYourNameLabel);
			catalogue.Add(_playerNameLabel);

            _backgroundImage.Scale = new Vector2(Application.Graphics.PreferredBackBufferWidth,
                                                 Application.Graphics.PreferredBackBufferHeight);

            int cameraCenterX = Application.Graphics.PreferredBackBufferWidth / 2;
            int cameraCenterY = Application.Graphics.PreferredBackBufferHeight / 2;

            _typeYourNameLabel.X = cameraCenterX - _typeYourNameLabel.Width / 2;

			_typeYourNameLabel.Y = cameraCenterY;

            _typeYourNameLabel.Invalidate();

            _playerNameLabel.X = cameraCenterX - _playerNameLabel.Width / 2;
            // Sits 20 pixels below the prompt, and both labels are centered on half the back
            // buffer width.
            _playerNameLabel.Y = cameraCenterY + 20;

            _playerNameLabel.Invalidate();
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}
	}
}
