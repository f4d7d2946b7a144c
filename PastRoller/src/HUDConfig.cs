/*
 * Compile-time pixel positions, spacings, scales and timings for the in-game HUD, end-of-level
 * results, menu buttons, highscore screens, buy menu and controller vibration. Each group sits
 * under its own heading, and several X values are negative while others are plain positive
 * positions.
 */
namespace PastRoller
{
    class HUDConfig
    {
        // Lives
        public const int hearthX = -203;
        public const int hearthY = 55;
        public const int hearthSpacing = 80;
        public const float hearthScale = 0.6f;

        // Synchronicity
        public const int harmonyX = -137;
        public const int harmonyY = 22;

        // Score
        public const int scoreBgX = 25;
        public const int scoreBgY = 27;

        public const int scoreTotalX = 50;
        public const int scoreTotalY = 75;
        public const int scoreCurrentX = -230;
        public const int scoreCurrentY = 370;
        public const int scoreMessageX = -550;
        public const int scoreMessageY = 250;
        public const float scoreCurrentTime = 0.5f;

        public const int needOneHeartX = 57;
        public const int needOneHeartY = 480;

        public const int endLevelScoreTotalX = 55;
        public const int endLevelScoreTotalY = 320;

        public const int newRecordX = 333;
        public const int newRecordY = 320;

        public const int missResultX = 1075;
        public const int missResultY = 579;

        public const int earlyResultX = 436;
        public const int earlyResultY = 579;

        public const int lateResultX = 769;
        public const int lateResultY = 579;

        /// <summary>
        /// The four result labels share Y 579 and run left to right as perfect 130, early 436, late
        /// 769 and miss 1075. That gives gaps of 306, 333 and 306 within the 1280-pixel ScreenWidth
        /// set in GameConfig.
        /// </summary>
        public const int perfectResultX = 130;
        public const int perfectResultY = 579;

        public const int synchronicityResultX = 704;
        public const int synchronicityResultY = 320;

        // BUTTONS
        public const int buttonsSpacing = 230;
        public const int buttonsX = 230;
        public const int buttonsMessageX = 190;
        public const int buttonsY = 40;

        // highscore
        public const int hightscoreLevelX = 43;
        public const int hightscoreLevelImageX = 50;
        public const int hightscoreLevelY = 150;
        public const int hightscoreLevelImageY = 260;
        public const int hightscoreLevelSpacing = 250;
        /// <summary>
        /// At 1300 this image spacing is larger than the 1280-pixel ScreenWidth in GameConfig,
        /// while the text spacing above it is 250.
        /// </summary>
        public const int hightscoreLevelImageSpacing = 1300;
        public const int hightscoreLeaderboardY = 260;
        public const int rankColumnLabelX = -350;
        public const int nameColumnLabelX = 75;
        public const int scoreColumnLabelX = 400;

        // buy
        public const int buyMenuBuyButtonX = 49;
        public const int buyMenuBuyButtonY = 300;
        public const int buyMenuCancelButtonX = 49;
        public const int buyMenuCancelButtonY = 500;

        // vibration
        public const float buttonVibrationFrequency = 0.5f;
        public const int buttonVibrationDuration = 200;

    }
}
