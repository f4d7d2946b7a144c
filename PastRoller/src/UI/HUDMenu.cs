/*
 * Builds and drives the in-game heads-up display. The constructor creates every label and image
 * hidden and adds it to the screen. The Activate methods then switch between modes: the playing
 * HUD, the level title, the narration splash and the end-of-level scoring page. Each of these mode
 * switches first calls HideAll. UpdateMenu polls the player every frame and redraws the points,
 * hearts and gauge only when a value has changed. LoadContent registers the same elements with the
 * content catalogue. The constructor, LoadContent and the polling methods all read the current
 * game state as a PlayGameState, so they need that state to be active.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Indiefreaks.Xna.Core;
using Image = Indiefreaks.Xna.Rendering.Gui.Image;
using Label = Indiefreaks.Xna.Rendering.Gui.Label;
using PastRoller.Logic;
using PastRoller.SceneEntities;
using LannoRix.Utils;
using Indiefreaks.Xna.Rendering.Gui;

namespace PastRoller.UI
{
	public class HUDMenu : Screen, IContentHost
	{
		private readonly Image _scoreBackground;
		private readonly Label _pointsLabel;
		private readonly Label _livePointsLabel;
		private readonly Label _newRecordLabel;
		
		private static readonly Color LabelNormalColor = Color.White;
		private static readonly Color LabelBlinkColor = Color.Aquamarine;
		/// <summary>
		/// Seconds the live points label has been visible. ActivateLivePoints resets it and
		/// UpdateLivePoints advances it.
		/// </summary>
		private float _livePointsElapsedTime;
		
		/// <summary>
		/// Slot i has a full heart and an empty heart at the same spot, and ShowLifes keeps at most
		/// one of the pair visible.
		/// </summary>
		private readonly AnimatedImage[] _livesImages;
		private readonly Image[] _livesEmptyImages;
		/// <summary>
		/// Last life count drawn, compared in UpdateMenu so the hearts are refreshed only on a
		/// change.
		/// </summary>
		private int currentLives;
		
		private readonly AnimatedImage _gauge;
		/// <summary>
		/// Last consecutive-success count drawn, used like currentLives to refresh the gauge frame
		/// only on a change.
		/// </summary>
		private int currentGauge;
		
		private readonly Indiefreaks.Xna.Rendering.Gui.Image _scoringBackgroundImage;
		/// <summary>
		/// Only the Miss, Early, Late and Perfect states get entries, so indexing with any other
		/// state throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<Marker.MarkerState, AnimatedImage> _feedImages;
		private readonly Label _missResultLabel;
		private readonly Label _earlyResultLabel;
		private readonly Label _lateResultLabel;
		private readonly Label _perfectResultLabel;
		private readonly Label _percentageResultLabel;
		private readonly Image _levelTitle;
		private readonly Image _narrationStartImage;
		private readonly Label _scoreCountLabel;
		private readonly Label _narrationCountLabel;
		private readonly Label _zeroLivesLabel;
		private readonly Indiefreaks.Xna.Rendering.Gui.Image _controllerLocked;
		
		/// <summary>
		/// Write-only shortcut for the score text. UpdateMenu also overwrites the text from the
		/// player's points whenever they differ.
		/// </summary>
		public int Points
		{
			set
			{
				_pointsLabel.Text = value.ToString();
			}
		}
		
		/// <summary>
		/// Each of these Activated properties reports its mode by the visibility of that mode's
		/// main image.
		/// </summary>
		public bool LevelTitleActivated
		{
			get
			{
				return _levelTitle.IsVisible;
			}
		}
		
		public bool ScoringActivated
		{
			get
			{
				return _scoringBackgroundImage.IsVisible;
			}
		}
		
		public bool NarrationActivated
		{
			get
			{
				return _narrationStartImage.IsVisible;
			}
		}
		
		private Vector2 originalScale = new Vector2(1.25f, 1.25f);
		
		/// <summary>
		/// Level textures are picked from the level number and language at construction, so each
		/// level needs its own HUD instance.
		/// </summary>
		public HUDMenu() : base(true)
		{
			_livePointsElapsedTime = 0;
			
			// Scoring page
			_scoringBackgroundImage = new Image("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Score")
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
            };
            Add(_scoringBackgroundImage);            
            
			_newRecordLabel = new Label("Fonts/04b03b", GameTools.localize("NEW RECORD")) { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.newRecordX, Y = HUDConfig.newRecordY };
            Add(_newRecordLabel);
            
            _missResultLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.missResultX, Y = HUDConfig.missResultY };
            Add(_missResultLabel);
			
            _earlyResultLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.earlyResultX, Y = HUDConfig.earlyResultY };
            Add(_earlyResultLabel);
			
            _lateResultLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.lateResultX, Y = HUDConfig.lateResultY };
            Add(_lateResultLabel);
			
            _perfectResultLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.perfectResultX, Y = HUDConfig.perfectResultY };
            Add(_perfectResultLabel);
			
            _percentageResultLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.synchronicityResultX, Y = HUDConfig.synchronicityResultY };
            Add(_percentageResultLabel);
			
            _scoreBackground = new Image("Textures/UI/ScoreBG")
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = HUDConfig.scoreBgX,									// 8 + 17
                Y = HUDConfig.scoreBgY,
            };	
			
			Add(_scoreBackground);
			
			_pointsLabel = new Label("Fonts/04b03b", "0")
            {
                IsVisible = false,
                Scale = originalScale,
                X = HUDConfig.scoreTotalX,
                Y = HUDConfig.scoreTotalY,
            };

            Add(_pointsLabel);
            
            // Adding the offset to ScreenWidth measures X from the right edge of the screen. The
            // hearts, gauge and feed images are placed the same way.
            _livePointsLabel = new Label("Fonts/04b03b", "") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = GameConfig.ScreenWidth + HUDConfig.scoreCurrentX, Y = HUDConfig.scoreCurrentY };
            Add(_livePointsLabel);
            
            _livesImages = new AnimatedImage[GameConfig.MAX_LIFE];
			_livesEmptyImages = new Image[GameConfig.MAX_LIFE];
			
			// Heart i sits i spacings left of the first one. With a spacing of 40, slot 2 is 80
			// units left of slot 0.
			for(int i = 0; i < GameConfig.MAX_LIFE; ++i)
			{
	            _livesImages[i] = new AnimatedImage("Textures/UI/heartfull_anime", AnimatedImage.Orientation.horizontal, 5, 10, true)
	            {
	                IsVisible = false,
					X = i * -HUDConfig.hearthSpacing + GameConfig.ScreenWidth + HUDConfig.hearthX,
					Y = HUDConfig.hearthY,
	                
	                Scale = new Vector2(HUDConfig.hearthScale, HUDConfig.hearthScale),
	            };
	            
	            Add(_livesImages[i]);
	            
	            _livesEmptyImages[i] = new Image("Textures/UI/heartempty")
				{
					IsVisible = false,
	                X = i * -HUDConfig.hearthSpacing + GameConfig.ScreenWidth + HUDConfig.hearthX,
					Y = HUDConfig.hearthY,
					
					Scale = new Vector2(HUDConfig.hearthScale, HUDConfig.hearthScale),
				};
				
				Add(_livesEmptyImages[i]);
			}
            
            currentLives = GameConfig.DEFAULT_LIFE;
            
            _gauge = new AnimatedImage("Textures/UI/gauge", AnimatedImage.Orientation.horizontal, 6, 6, false)
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = GameConfig.ScreenWidth + HUDConfig.harmonyX,
                Y = HUDConfig.harmonyY,
            };
            
            Add(_gauge);
            
            currentGauge = 0; 
			
			// All four feed animations share one position, so ActivateFeed hides the others before
			// starting one.
			_feedImages = new Dictionary<Marker.MarkerState, AnimatedImage>();
			
			_feedImages[Marker.MarkerState.Miss] = new AnimatedImage("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Feed_Miss", AnimatedImage.Orientation.vertical, 5, 10, false)
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = GameConfig.ScreenWidth + HUDConfig.scoreMessageX,
                Y = HUDConfig.scoreMessageY,
            };		
			
			Add(_feedImages[Marker.MarkerState.Miss]);
			
			_feedImages[Marker.MarkerState.Early] = new AnimatedImage("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Feed_Early", AnimatedImage.Orientation.vertical, 5, 10, false)
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = GameConfig.ScreenWidth + HUDConfig.scoreMessageX,
                Y = HUDConfig.scoreMessageY,
            };	
			
			Add(_feedImages[Marker.MarkerState.Early]);			
			
			_feedImages[Marker.MarkerState.Late] = new AnimatedImage("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Feed_Late", AnimatedImage.Orientation.vertical, 5, 10, false)
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = GameConfig.ScreenWidth + HUDConfig.scoreMessageX,
                Y = HUDConfig.scoreMessageY,
            };	
			
			Add(_feedImages[Marker.MarkerState.Late]);		
			
			_feedImages[Marker.MarkerState.Perfect] = new AnimatedImage("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Feed_Perfect", AnimatedImage.Orientation.vertical, 5, 10, false)
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = GameConfig.ScreenWidth + HUDConfig.scoreMessageX,
                Y = HUDConfig.scoreMessageY,
            };	
			
			Add(_feedImages[Marker.MarkerState.Perfect]);	
			
			// Cast to PlayGameState, which throws InvalidCastException if another game state is
			// active.
			var level = ((PlayGameState)Application.GameState).Level;
			
			_levelTitle = new Image("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Level"+level+"Name")					
	        {
	            IsVisible = false,
	            Scale = new Vector2(1, 1),
	        };
			
			Add(_levelTitle);	
			
			_narrationStartImage = new Image("Textures/UI/"+GameApplication.ISOLanguage+"/LannoRix_Level"+level+"Splash")					
	        {
	            IsVisible = false,
	            Scale = new Vector2(1, 1),
	        };
			
			Add(_narrationStartImage);	
	
			_scoreCountLabel = new Label("Fonts/04b03b", "0") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = 529, Y = 390 };
            Add(_scoreCountLabel);
	
			_narrationCountLabel = new Label("Fonts/04b03b", "0") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = 628, Y = 390 };
            Add(_narrationCountLabel);  
						
			// The label is built with text "0" and then immediately given the localized warning,
			// which is shown only when zero lives are passed to ActivateNarrationStartImage.
			_zeroLivesLabel = new Label("Fonts/04b03b", "0") { IsVisible = false, Scale = new Vector2(1.0f, 1.0f), X = HUDConfig.needOneHeartX, Y = HUDConfig.needOneHeartY };
            _zeroLivesLabel.Text = GameTools.localize("YOU NEED AT LEAST 1 HEART TO TRAVEL TO THE NEXT ERA");
            Add(_zeroLivesLabel);

			_controllerLocked = new Indiefreaks.Xna.Rendering.Gui.Image("Textures/UI/ControllerLocked")
            {
                IsVisible = false,
                Scale = new Vector2(1, 1),
                X = 1130,
                Y = 570,
            };	
			
			Add(_controllerLocked);
		}
		
		/// <summary>
		/// Hides every element and stops the feed animations. It leaves label texts, positions and
		/// the live points timer untouched.
		/// </summary>
		public void HideAll()
		{
			_scoringBackgroundImage.IsVisible = false;
			
			_scoreBackground.IsVisible = false;
			_pointsLabel.IsVisible = false;
			
            _livePointsLabel.IsVisible = false;
            
            _newRecordLabel.IsVisible = false;
            
            _missResultLabel.IsVisible = false;
            _earlyResultLabel.IsVisible = false;
            _lateResultLabel.IsVisible = false;
            _perfectResultLabel.IsVisible = false;
            _percentageResultLabel.IsVisible = false;

            for(int i = 0; i < GameConfig.MAX_LIFE; ++i)
			{
	            _livesImages[i].IsVisible = false;
				_livesEmptyImages[i].IsVisible = false;
			}
			
			_gauge.IsVisible = false;
			
			HideFeeds();
						
			_levelTitle.IsVisible = false;
			_narrationStartImage.IsVisible = false;
			_scoreCountLabel.IsVisible = false;
			_narrationCountLabel.IsVisible = false;
			_zeroLivesLabel.IsVisible = false;
			
			_controllerLocked.IsVisible = false;
		}
		
		private void HideFeeds()
		{
			_feedImages[Marker.MarkerState.Miss].Stop();
			_feedImages[Marker.MarkerState.Miss].IsVisible = false;

			_feedImages[Marker.MarkerState.Early].Stop();
			_feedImages[Marker.MarkerState.Early].IsVisible = false;
			
			_feedImages[Marker.MarkerState.Late].Stop();
			_feedImages[Marker.MarkerState.Late].IsVisible = false;
			
			_feedImages[Marker.MarkerState.Perfect].Stop();
			_feedImages[Marker.MarkerState.Perfect].IsVisible = false;
		}
		
		
		/// <summary>
		/// Overload that reads the player's current lives from the game state.
		/// </summary>
		private void ShowLifes(bool value)
		{
			var life = ((PlayGameState)Application.GameState).Player.Lives;
			ShowLifes(value, life);
		}
		
		/// <summary>
		/// With MAX_LIFE 5 and life 3, slots 0 to 2 show full hearts and slots 3 and 4 show empty
		/// ones. A value of false hides both sets. A life count at or above MAX_LIFE shows only
		/// full hearts.
		/// </summary>
		private void ShowLifes(bool value, int life)
		{
            for(int i = 0; i < GameConfig.MAX_LIFE; ++i)
			{
	            _livesImages[i].IsVisible = value && i < life;
				_livesEmptyImages[i].IsVisible = value && i >= life;
			}
		}
		
		private void ShowGauge(bool value)
		{
			var consecutiveSuccess = ((PlayGameState)Application.GameState).Player.ConsecutiveSuccess;
			ShowGauge(value, consecutiveSuccess);
		}
		
		/// <summary>
		/// The gauge frame index is the consecutive-success count itself, and the gauge stops on
		/// that frame.
		/// </summary>
		private void ShowGauge(bool value, int consecutiveSuccess)
		{
			_gauge.IsVisible = value;
			_gauge.GoToAndStop(consecutiveSuccess);
		}
		
		/// <summary>
		/// Restores the points label to its in-game position, because ActivateScoring moves it to
		/// the end-of-level spot.
		/// </summary>
		public void ActivateHUD()
		{
			HideAll();
			
			_scoreBackground.IsVisible = true;
			_pointsLabel.IsVisible = true;
			ShowLifes(true);
			ShowGauge(true);
			
			_pointsLabel.X = HUDConfig.scoreTotalX;
			_pointsLabel.Y = HUDConfig.scoreTotalY;
		}
		
		public void ActivateLevelTitle()
		{
			HideAll();
			if(!_levelTitle.IsVisible)
			{
				_levelTitle.IsVisible = true;
			}
		}
		
		/// <summary>
		/// Both count labels receive the same value. The zero-lives warning appears only when life
		/// is exactly 0.
		/// </summary>
		public void ActivateNarrationStartImage(int life)
		{
			HideAll();
			if(!_narrationStartImage.IsVisible)
			{
				_narrationStartImage.IsVisible = true;
				_scoreCountLabel.Text = life.ToString();
				_narrationCountLabel.Text = life.ToString();
				_scoreCountLabel.IsVisible = true;
				_narrationCountLabel.IsVisible = true;
				_zeroLivesLabel.IsVisible = (life == 0);
			}
		}
		
		/// <summary>
		/// Counts only non-end markers; EndShrinkMarker is excluded too, since it derives from
		/// EndMarker. Miss, early and late percentages are truncated by the int cast. Perfect takes
		/// the remainder, so the four shown values add up to 100. A marker in any other state still
		/// counts in totalNumber, so its share lands in the perfect remainder. The result line
		/// weights perfect as 1, early and late as 0.5 and miss as 0. Example: one miss, one early
		/// and one perfect give 33%, 33%, 0%, 34% and a result of (1.5/3)*100 = 50%.
		/// </summary>
		public void ActivateScoring()
		{
			HideAll();
			
			_scoringBackgroundImage.IsVisible = true;
			_pointsLabel.IsVisible = true;
			
			_pointsLabel.X = HUDConfig.endLevelScoreTotalX;
			_pointsLabel.Y = HUDConfig.endLevelScoreTotalY;
			
			var markerMgr = Application.SunBurn.GetManager<Managers.MarkerManager>(true);
			var markers = markerMgr.GetMarkers();
			
			var missRate = 0.0f;
			var earlyRate = 0.0f;
			var lateRate = 0.0f;
			var perfectRate = 0.0f;
			var totalRate = 0.0f;
			var totalNumber = 0.0f;
			
			foreach(var marker in markers)
			{
				if(!(marker is EndMarker))
				{
					switch(marker.State)
					{
						case Marker.MarkerState.Miss:
							missRate++;
							break;
						case Marker.MarkerState.Early:
							earlyRate++;
							totalRate += 0.5f;
							break;
						case Marker.MarkerState.Late:
							lateRate++;
							totalRate += 0.5f;
							break;
						case Marker.MarkerState.Perfect:
							perfectRate++;
							totalRate += 1.0f;
							break;
					}
					totalNumber++; // on compte 1 pour marker (miss ou early ou late ou perfect)
				}
			}
			
			var missRatePercent = (int)((missRate/totalNumber)*100);
			var earlyRatePercent = (int)((earlyRate/totalNumber)*100);
			var lateRatePercent = (int)((lateRate/totalNumber)*100);
			var perfectRatePercent = (100 - (missRatePercent+earlyRatePercent+lateRatePercent));
			
			_missResultLabel.IsVisible = true;
			_earlyResultLabel.IsVisible = true;
			_lateResultLabel.IsVisible = true;
			_perfectResultLabel.IsVisible = true;
			_percentageResultLabel.IsVisible = true;
			
			_missResultLabel.Text = missRatePercent +"%";
			_earlyResultLabel.Text = earlyRatePercent +"%";
			_lateResultLabel.Text = lateRatePercent +"%";
			_perfectResultLabel.Text = perfectRatePercent +"%";
			
			_percentageResultLabel.Text = GameTools.localize("RESULT : ")+(int)((totalRate/totalNumber)*100)+"%";
		}
		
		/// <summary>
		/// The text is the multiplier, "x ", then the points, e.g. 1.5 and 200 give "1.5x 200" (the
		/// float is formatted with the current culture). Resetting the timer means a repeat call
		/// restarts the display time.
		/// </summary>
		public void ActivateLivePoints(float multiplier, int livePoints)
		{
			_livePointsLabel.Text = multiplier+"x "+livePoints;
			_livePointsLabel.IsVisible = true;
			_livePointsElapsedTime = 0.0f;
		}
		
		/// <summary>
		/// Overlays the current mode without calling HideAll; the next HideAll removes it.
		/// </summary>
		public void ActivateNewRecord()
		{
			_newRecordLabel.IsVisible = true;
		}
		
		/// <summary>
		/// Stopping every feed first restarts the chosen animation even when the same state
		/// repeats.
		/// </summary>
		public void ActivateFeed(Marker.MarkerState markerState)
		{
			HideFeeds();
			_feedImages[markerState].IsVisible = true;
			_feedImages[markerState].Start();
		}
		
		/// <summary>
		/// Controller-locked icon is an overlay toggled independently of the modes, though HideAll
		/// also clears it.
		/// </summary>
		public void ActivateControllerLocked()
		{
			_controllerLocked.IsVisible = true;
		}
		
		public void DeactivateControllerLocked()
		{
			_controllerLocked.IsVisible = false;
		}
		
		/// <summary>
		/// Level-specific title, splash and count labels are registered only when the level lies in
		/// 1 to MAX_LEVEL, so their textures are not loaded for other level numbers.
		/// </summary>
		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			catalogue.Add(_scoringBackgroundImage);
			
			catalogue.Add(_scoreBackground);
			catalogue.Add(_pointsLabel);
			catalogue.Add(_livePointsLabel);
			catalogue.Add(_newRecordLabel);
			
			catalogue.Add(_missResultLabel);
			catalogue.Add(_earlyResultLabel);
			catalogue.Add(_lateResultLabel);
			catalogue.Add(_perfectResultLabel);
			catalogue.Add(_percentageResultLabel);
			
			for (int i = 0; i < GameConfig.MAX_LIFE; ++i)
			{
				catalogue.Add(_livesImages[i]);
				catalogue.Add(_livesEmptyImages[i]);
			}
			catalogue.Add(_gauge);

			catalogue.Add(_feedImages[Marker.MarkerState.Miss]);
			catalogue.Add(_feedImages[Marker.MarkerState.Early]);
			catalogue.Add(_feedImages[Marker.MarkerState.Late]);
			catalogue.Add(_feedImages[Marker.MarkerState.Perfect]);
			
			var level = ((PlayGameState)Application.GameState).Level;
			
			if(1 <= level &&
				level <= GameConfig.MAX_LEVEL)
			{
				catalogue.Add(_levelTitle);				
				catalogue.Add(_narrationStartImage);
				
				catalogue.Add(_scoreCountLabel);
				catalogue.Add(_narrationCountLabel);
				catalogue.Add(_zeroLivesLabel);
			}

			catalogue.Add(_controllerLocked);
		}
		
		/// <summary>
		/// Hides the live points label once it has been visible for scoreCurrentTime seconds. With
		/// 2 seconds at 60 frames per second, that takes about 120 updates.
		/// </summary>
		private void UpdateLivePoints(GameTime gameTime)
		{
			if(_livePointsLabel.IsVisible)
			{
				_livePointsElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if(_livePointsElapsedTime >= HUDConfig.scoreCurrentTime)
				{
					_livePointsLabel.IsVisible = false;
				}
			}
		}
		
		/// <summary>
		/// A null player skips the whole update, including the live points timeout.
		/// </summary>
		public void UpdateMenu(GameTime gameTime)
		{
			var player = ((PlayGameState)Application.GameState).Player;
			if(player != null)
			{
				// int.Parse requires the label to always hold an integer, which holds because it
				// is only ever set from ints.
				if(int.Parse(_pointsLabel.Text) != player.Points)
				{
					_pointsLabel.Text = player.Points.ToString();
				}
				// ShowLifes(true) and ShowGauge(true) make the hearts and gauge visible whatever
				// mode is currently shown.
				if(currentLives != player.Lives)
				{
					currentLives = player.Lives;
					ShowLifes(true);
				}
				
				if(currentGauge != player.ConsecutiveSuccess)
				{
					currentGauge = player.ConsecutiveSuccess;
					ShowGauge(true);
				}
				
				UpdateLivePoints(gameTime);
			}
		}

		#region IContentHost Members

		/// <summary>
		/// Nothing is released here.
		/// </summary>
		public void UnloadContent(IContentCatalogue catalogue) { }
		#endregion
	}
}
