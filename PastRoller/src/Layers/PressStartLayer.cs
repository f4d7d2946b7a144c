/*
 * Shows a centered, localized start prompt and reacts to the session manager's player login. On a
 * login it plays the click feedback, ends identification and blinks the label for a second before
 * hiding it. The label is placed and the screen is added to the GUI only once loading has
 * completed, which is also when the first login subscription is made. Activate and Deactivate show
 * or hide the prompt and add or remove that subscription.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using LannoRix.Utils;

using System;

namespace PastRoller.Layers
{
	public class PressStartLayer : Layer
	{
		private const string StartLabel = "PRESS SPACE";

		private static readonly Color LabelNormalColor = Color.White;
		private static readonly Color LabelBlinkColor = Color.Aquamarine;

		private readonly Label _pressStartLabel;
		private readonly Screen _pressStartScreen;

		public PressStartLayer(GameState gameState) : base(gameState)
		{
			_pressStartScreen = new Screen();
            _pressStartLabel = new Label("Fonts/04b03b", GameTools.localize(StartLabel))
			{
				Scale = new Vector2(1f, 1f)
			};

			GameState.PreLoad(_pressStartLabel);
			_pressStartScreen.Add(_pressStartLabel);

			GameState.LoadingCompleted += OnGameStateLoadingCompleted;
		}

		~PressStartLayer()
		{
			// The login handler is unhooked whenever the prompt is hidden, as the menu replaces it
			// after a login; the finalizer unhooks it in any case.
			Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogin -= OnPlayerIdentified;
		}

		public float Alpha
		{
			get { return _pressStartScreen.Alpha; }
			set { _pressStartScreen.Alpha = value; }
		}

		public void Activate()
		{
			IsVisible = true;
			_pressStartScreen.IsVisible = true;
			// Listens for the next login again; removing first keeps a single subscription.
			Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogin -= OnPlayerIdentified;
			Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogin += OnPlayerIdentified;
		}

		public void Deactivate()
		{
			IsVisible = false;
			_pressStartScreen.IsVisible = false;
			// The session manager outlives this layer, so the handler goes with the prompt.
			Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogin -= OnPlayerIdentified;
		}

		private void OnGameStateLoadingCompleted(object sender, EventArgs e)
		{
			// Unhooks itself, so the placement and the GUI screen are added only once.
			GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

			// Centers the label on a 1280 by 720 frame: a label 200 wide sits at X 540.
			_pressStartLabel.X = 640 - _pressStartLabel.Width / 2;
			_pressStartLabel.Y = 360 - _pressStartLabel.Height / 2;

			var gui = Application.SunBurn.GetManager<IGuiManager>(true);

			gui.AddScreen(_pressStartScreen);

			Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogin += OnPlayerIdentified;
		}

		private void OnPlayerIdentified(object sender, EventArgs e)
		{
			((GameApplication)GameState.Application).SoundAndVibrationOnButtonClick();

			Application.SunBurn.GetManager<ISessionManager>(true).EndPlayerIdentification();
			// Repeats every 0.1 s, swapping between white and aquamarine, so about ten swaps occur
			// before the one-shot timer below stops it after 1 s, leaves the label white and hides
			// the screen.
			var blinkLabelTimer = Timer.Create(0.1f, true, tick => _pressStartLabel.TextColor = (_pressStartLabel.TextColor == LabelNormalColor) ? LabelBlinkColor : LabelNormalColor);
			Timer.Create(1f, false, tick =>
			                        {
			                        	blinkLabelTimer.Stop();
			                        	_pressStartLabel.TextColor = LabelNormalColor;
			                        	_pressStartScreen.IsVisible = false;
			                        });
		}
	}
}
