/*
 * Vertical positions of the main-menu entries, which share one X of 70. Story-plus sits 40 below
 * story at 280, and each gap between entries is 40 or 60.
 */
namespace PastRoller
{
    class MainMenuConfig
    {
        public const int mainMenuButtonX = 70;

        public const int mainMenuStoryY = 240;
        public const int mainMenuStoryPlusY = mainMenuStoryY + 40;
        public const int mainMenuHighscoreY = 340;
        public const int mainMenuControlsY = 380;
        public const int mainMenuOptionsY = 420;
        public const int mainMenuCreditsY = 480;
        public const int mainMenuTrialY = 540;
        public const int mainMenuExitY = 600;
    }
}
