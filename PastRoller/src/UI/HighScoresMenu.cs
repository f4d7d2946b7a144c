/*
 * Builds a high-score screen with one button per level in a horizontal row, a locked and an
 * unlocked image for each level at the same spot, and two five-row tables with column headers:
 * Normal scores above and Plus scores below. Left or right input on a level button slides the
 * level images and every table label sideways by one image spacing. When the slide ends,
 * RefreshScores reads the save game for the new selectedLevel, refills the labels and snaps them
 * back to their fixed columns. LoadContent registers every control with the content catalogue and
 * then calls RefreshScores, so the first layout comes from that call rather than from the
 * constructor.
 */
using LannoRix;
using LannoRix.Utils;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
using System.Collections.Generic;

namespace PastRoller.UI
{
    public class HighScoresMenu : HorizontalMenuScreen, IContentHost
    {
        #region Fields

        /// <summary>
        /// One button per level; these buttons' InputRight and InputLeft events drive level
        /// changes.
        /// </summary>
        private readonly HighScoresMenuButton[] _levelButtons;
        /// <summary>
        /// Locked-level images, shown at first; UpdateUnlockedLevels hides the ones for unlocked
        /// levels.
        /// </summary>
        private readonly Image[] _levelImages;
        /// <summary>
        /// Per-level artwork placed at the same X and Y as the locked image, hidden until the level
        /// is unlocked.
        /// </summary>
        private readonly Image[] _levelImagesUnlocked;

        private readonly Label _rankColumnLabel;
        private readonly Label _nameColumnLabel;
        private readonly Label _scoreColumnLabel;

        /// <summary>
        /// Headers for the lower table, which holds Plus difficulty scores; their positions are set
        /// in RefreshScores.
        /// </summary>
        private readonly Label _rankPlusColumnLabel;
        private readonly Label _namePlusColumnLabel;
        private readonly Label _scorePlusColumnLabel;

        /// <summary>
        /// Ten labels in each list: rows 0–4 belong to the Normal table and rows 5–9 to the Plus
        /// table.
        /// </summary>
        private readonly List<Label> _rankLabels;
        private readonly List<Label> _nameLabels;
        private readonly List<Label> _scoreLabels;

        /// <summary>
        /// Level whose scores are shown, 1-based and kept between 1 and GameConfig.MAX_LEVEL by
        /// OnLevelImageInput.
        /// </summary>
        private int selectedLevel = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HighScoresMenu"/> class.
        /// </summary>
        public HighScoresMenu()
        {
            // Starts fully transparent.
            Alpha = 0;

            _levelButtons = new HighScoresMenuButton[GameConfig.MAX_LEVEL];

            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                // Button i is labelled with level number i + 1 and placed one level spacing
                // further right than the one before it.
                _levelButtons[i] = new HighScoresMenuButton(GameTools.localize("LEVEL ") + (i+1))
                {
                    Scale = new Vector2(1, 1),
                    X = HUDConfig.hightscoreLevelX + (HUDConfig.hightscoreLevelSpacing * i),
                    Y = HUDConfig.hightscoreLevelY
                };
                _levelButtons[i].InputRight += OnLevelImageInputRight;
                _levelButtons[i].InputLeft += OnLevelImageInputLeft;
                // The buttons are added first, so they come first in the base class's focusable
                // list and their order sets the left/right focus order.
                Add(_levelButtons[i]);
            }

            _levelImages = new Image[GameConfig.MAX_LEVEL];
            _levelImagesUnlocked = new Image[GameConfig.MAX_LEVEL];

            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                _levelImages[i] = new Image("Textures/UI/LannoRix_Level_Locked")
                { 
                    Scale = new Vector2(1, 1), 
                    X = HUDConfig.hightscoreLevelImageX + (HUDConfig.hightscoreLevelImageSpacing * i),
                    Y = HUDConfig.hightscoreLevelImageY
                };

                // The texture name ends in the 1-based level number, so index i loads the artwork
                // for level i + 1.
                _levelImagesUnlocked[i] = new Image("Textures/UI/LannoRix_SelectLevel"+(i+1))
                {
                    IsVisible = false,
                    Scale = new Vector2(1, 1),
                    X = HUDConfig.hightscoreLevelImageX + (HUDConfig.hightscoreLevelImageSpacing * i),
                    Y = HUDConfig.hightscoreLevelImageY
                };
                Add(_levelImages[i]); 
                Add(_levelImagesUnlocked[i]);
            }

            _rankColumnLabel = new Label("Fonts/04b03b", GameTools.localize("RANK"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_rankColumnLabel);

            _nameColumnLabel = new Label("Fonts/04b03b", GameTools.localize("PLAYER NAME"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_nameColumnLabel);

            _scoreColumnLabel = new Label("Fonts/04b03b", GameTools.localize("SCORE"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_scoreColumnLabel);


            _rankPlusColumnLabel = new Label("Fonts/04b03b", GameTools.localize("RANK+"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_rankPlusColumnLabel);

            // Has the same localized text as the upper name header, so RefreshScores can centre
            // both headers with one width.
            _namePlusColumnLabel = new Label("Fonts/04b03b", GameTools.localize("PLAYER NAME"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_namePlusColumnLabel);

            _scorePlusColumnLabel = new Label("Fonts/04b03b", GameTools.localize("SCORE+"))
            {
                Scale = new Vector2(1, 1)
            };
            Add(_scorePlusColumnLabel);

            _rankLabels = new List<Label>();
            _nameLabels = new List<Label>();
            _scoreLabels = new List<Label>();

            // Rank numbers run 1 to 5 and then start again at 1 for the second table, so the ten
            // labels read 1–5, 1–5.
            int rankCounter = 1;

            for (int i = 0; i < 10; i++)
            {
                Label rankLabel = new Label("Fonts/04b03b", rankCounter++.ToString())
                {
                    Scale = new Vector2(1, 1),
                };

                Label nameLabel = new Label("Fonts/04b03b", GameTools.localize("NONE"))
                {
                    Scale = new Vector2(1, 1),
                };

                Label scoreLabel = new Label("Fonts/04b03b", "0")
                {
                    Scale = new Vector2(1, 1),
                };

                _rankLabels.Add(rankLabel);
                _nameLabels.Add(nameLabel);
                _scoreLabels.Add(scoreLabel);

                Add(rankLabel);
                Add(nameLabel);
                Add(scoreLabel);

                // The counter has already been incremented here, so it is reset after the label
                // reading 5 has been created.
                if (rankCounter > 5)
                    rankCounter = 1;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="HighScoresMenu"/> class. 
        /// </summary>
        ~HighScoresMenu()
        {
            // Detaches the level-change handlers from every button.
            ResetEvents();
        }

        private void ResetEvents()
        {
            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                _levelButtons[i].InputRight -= OnLevelImageInputRight;
                _levelButtons[i].InputLeft -= OnLevelImageInputLeft;
            }
        }

        #endregion

        #region Methods


        private void OnLevelImageInputRight(object sender, EventArgs e)
        {
            OnLevelImageInput(true);
        }

        private void OnLevelImageInputLeft(object sender, EventArgs e)
        {
            OnLevelImageInput(false);
        }

        /// <summary>
        /// Non-null while a slide is running; it doubles as a lock, so further left or right input
        /// is ignored until the slide finishes.
        /// </summary>
        private Interpolator _levelInterpolator;

        private void OnLevelImageInput(bool next)
        {
            // Acts only if a level exists in that direction. For example, right on level MAX_LEVEL
            // or left on level 1 does nothing.
            if ((next && selectedLevel<GameConfig.MAX_LEVEL) || (!next && selectedLevel>1))
            {
                if (_levelInterpolator == null)
                {
                    // selectedLevel changes at once, but the scores for it are loaded only when
                    // the slide completes.
                    selectedLevel += next ? 1 : -1;
                    // Snapshots the current X of every moving control; each animation step adds
                    // the offset to these fixed starting points, so the offset never builds up
                    // from frame to frame.
                    int[] currentLevelPositions = new int[GameConfig.MAX_LEVEL];

                    for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
                    {
                        currentLevelPositions[i] = _levelImages[i].X;
                    }
                    
                    int currentRankColumnLabelX  = _rankColumnLabel.X;
                    int currentNameColumnLabelX  = _nameColumnLabel.X;
                    int currentScoreColumnLabelX = _scoreColumnLabel.X;
                    
                   int[] currentRankLabelsPositions = new int[_rankLabels.Count];
                    int[] currentNameLabelsPositions = new int[_nameLabels.Count];
                    int[] currentScoreLabelsPositions = new int[_scoreLabels.Count];

                    for (int i = 0; i < _rankLabels.Count; i++)
                    {
                        currentRankLabelsPositions[i] = _rankLabels[i].X;
                    }

                    for (int i = 0; i < _nameLabels.Count; i++)
                    {
                        currentNameLabelsPositions[i] = _nameLabels[i].X;
                    }

                    for (int i = 0; i < _scoreLabels.Count; i++)
                    {
                        currentScoreLabelsPositions[i] = _scoreLabels[i].X;
                    }

                    // Animates a value from 0 to one image spacing over 0.15 s. The step delegate
                    // applies it as an offset and the completion delegate releases the lock.
                    _levelInterpolator = Interpolator.Create(0, HUDConfig.hightscoreLevelImageSpacing, 0.15f,
                            delegate(Interpolator step)
                            {
                                // Moving to the next level shifts everything left: with a spacing
                                // of 200, the images and labels end up 200 px left of their
                                // snapshotted X; moving back shifts them right.
                                int value = (int)(next? -step.Value : step.Value);

                                for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
                                {
                                    _levelImages[i].X = currentLevelPositions[i] 
                                                             + value;
                                    // Both images for a level share the same snapshot, so they
                                    // stay stacked on each other.
                                    _levelImagesUnlocked[i].X = currentLevelPositions[i] + value;                                       
                                }

                                _rankColumnLabel.X = currentRankColumnLabelX + value;
                                _nameColumnLabel.X = currentNameColumnLabelX + value;
                                _scoreColumnLabel.X = currentScoreColumnLabelX + value;

                                // The Plus headers reuse the Normal headers' snapshots, since
                                // RefreshScores gives both header rows the same X.
                                _rankPlusColumnLabel.X = currentRankColumnLabelX + value;
                                _namePlusColumnLabel.X = currentNameColumnLabelX + value;
                                _scorePlusColumnLabel.X = currentScoreColumnLabelX + value;


                                for (int i = 0; i < _rankLabels.Count; i++)
                                {
                                    _rankLabels[i].X = currentRankLabelsPositions[i] + value;
                                }

                                for (int i = 0; i < _nameLabels.Count; i++)
                                {
                                    _nameLabels[i].X = currentNameLabelsPositions[i] + value;
                                }

                                for (int i = 0; i < _scoreLabels.Count; i++)
                                {
                                    _scoreLabels[i].X = currentScoreLabelsPositions[i] + value;
                                }
                            }
                            , delegate(Interpolator completed)
                            {
                                // Clearing the interpolator lets the next level change begin.
                                _levelInterpolator = null;
                                // RefreshScores resets the labels' X to their fixed columns, so
                                // the labels snap back under the centred level. The level images
                                // keep their shifted positions.
                                RefreshScores();
                            });
                }
            }
        }

        public void RefreshScores()
        {
            // Reads the Normal and Plus score lists for the selected level from the save game.
            IList<HighScoreItem> normalItems = ((GameApplication)Application.Instance).SaveGame.GetHighScoreItems(Difficulty.Normal, selectedLevel);
            IList<HighScoreItem> plusItems = ((GameApplication)Application.Instance).SaveGame.GetHighScoreItems(Difficulty.Plus,  selectedLevel);
                
            // Columns are placed relative to the screen's horizontal centre: with a width of 1280
            // they start at 640 plus each HUDConfig offset.
            int columnsStartPos = GameConfig.ScreenWidth / 2;

            _rankColumnLabel.X = columnsStartPos + HUDConfig.rankColumnLabelX;
            _rankColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;
            // Centres the name header on its column by subtracting half of its width.
            _nameColumnLabel.X = columnsStartPos + HUDConfig.nameColumnLabelX - _nameColumnLabel.Width / 2;
            _nameColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;
            _scoreColumnLabel.X = columnsStartPos + HUDConfig.scoreColumnLabelX;
            _scoreColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;

            _rankPlusColumnLabel.X = columnsStartPos + HUDConfig.rankColumnLabelX;
            // The Plus header row sits at a fixed Y of 460 instead of one taken from HUDConfig.
            _rankPlusColumnLabel.Y = 460;
            _namePlusColumnLabel.X = columnsStartPos + HUDConfig.nameColumnLabelX - _nameColumnLabel.Width / 2;
            _namePlusColumnLabel.Y = 460;
            _scorePlusColumnLabel.X = columnsStartPos + HUDConfig.scoreColumnLabelX;
            _scorePlusColumnLabel.Y = 460;

            // Row i below 5 takes Normal entry i; later rows take Plus entry i - 5. Rows past the
            // end of the loop keep their earlier text, starting from "NONE" and "0".
            for (int i = 0; i < normalItems.Count; i++)
            {
                if (i < 5)
                {
                    _nameLabels[i].Text = normalItems[i].Name;
                    _scoreLabels[i].Text = normalItems[i].Score.ToString();
                }
                else
                {
                    _nameLabels[i].Text = plusItems[i - 5].Name;
                    _scoreLabels[i].Text = plusItems[i - 5].Score.ToString();
                }
            }

            for (int i = 0; i < _rankLabels.Count; i++)
            {
                var rankLabel = _rankLabels[i];

                rankLabel.X = columnsStartPos + HUDConfig.rankColumnLabelX;
                // Rows are spaced 25 px times GameTools.Scale apart below the header, and the Plus
                // rows get 75 px more. Example with Scale 1: row 6 sits at hightscoreLeaderboardY
                // + 150 + Height + 75.
                rankLabel.Y = HUDConfig.hightscoreLeaderboardY + (int)(i * 25 * GameTools.Scale) + rankLabel.Height + (i >= 5 ? 75 : 0);
            }

            for (int i = 0; i < _nameLabels.Count; i++)
            {
                Label nameLabel = _nameLabels[i];
                // Centres each name on the column from its measured text width: an 80 px wide name
                // at Scale 1 starts 40 px left of the column point.
                nameLabel.X = columnsStartPos + HUDConfig.nameColumnLabelX - (int)(nameLabel.Font.MeasureString(nameLabel.Text).X * GameTools.Scale / 2);
                nameLabel.Y = HUDConfig.hightscoreLeaderboardY + (int)(i * 25 * GameTools.Scale) + nameLabel.Height + (i >= 5 ? 75 : 0);
            }

            for (int i = 0; i < _scoreLabels.Count; i++)
            {
                Label scoreLabel = _scoreLabels[i];
                scoreLabel.X = columnsStartPos + HUDConfig.scoreColumnLabelX;
                scoreLabel.Y = HUDConfig.hightscoreLeaderboardY + (int)(i * 25 * GameTools.Scale) + scoreLabel.Height + (i >= 5 ? 75 : 0);
            }
            // Updates level-image visibility on every refresh, so newly unlocked levels show after
            // each level change and after LoadContent.
            UpdateUnlockedLevels();
        }

        public void UpdateUnlockedLevels()
        {
            // Unlocked status always comes from Normal difficulty progress.
            int maxLevel = ((GameApplication)Application.GameState.Application).SaveGame.GetMaxLevel(Difficulty.Normal);

            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                // Only switches images to the unlocked state; images for higher levels are left as
                // they are.
                if (i < maxLevel)
                {
                    _levelImages[i].IsVisible = false;
                    _levelImagesUnlocked[i].IsVisible = true;
                }
            }
        }

        #endregion

        #region IContentHost Members

        /// <summary>
        /// Registers every control with the catalogue, then lays out and fills the tables through
        /// RefreshScores.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                catalogue.Add(_levelButtons[i]);
            }

            for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
            {
                catalogue.Add(_levelImages[i]);
                catalogue.Add(_levelImagesUnlocked[i]);
            }

            catalogue.Add(_rankColumnLabel);
            catalogue.Add(_nameColumnLabel);
            catalogue.Add(_scoreColumnLabel);

            catalogue.Add(_rankPlusColumnLabel);
            catalogue.Add(_namePlusColumnLabel);
            catalogue.Add(_scorePlusColumnLabel);

            for (int i = 0; i < _rankLabels.Count; i++)
            {
                catalogue.Add(_rankLabels[i]);
            }

            for (int i = 0; i < _nameLabels.Count; i++)
            {
                catalogue.Add(_nameLabels[i]);
            }

            for (int i = 0; i < _scoreLabels.Count; i++)
            {
                catalogue.Add(_scoreLabels[i]);
            }
            RefreshScores();
        }

        /// <summary>
        /// Takes no action when content is unloaded.
        /// </summary>
        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion
    }
}
