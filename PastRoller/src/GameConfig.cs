namespace PastRoller
{
    public class GameConfig
    {
        public const int MAX_LEVEL = 4;
        public const int NONE_LEVEL = int.MinValue;

        public const int MAIN_MENU = -1;
        public const int INTRO_LEVEL = 0;
        public const int OUTRO_LEVEL = 5;
        public const int CREDITS_LEVEL = 6;
        public const int MAX_LIFE = 5;
        public const int DEFAULT_LIFE = 2;
        public const int MAX_CONSECUTIVE_SUCCESS = 5;
        public const int MAX_HIGHSCORES = 10;

        // Launch options
#if FINAL
        public const bool FullScreen = true;
#else
        public const bool FullScreen = false;
#endif

        public const bool MultiSampling = true;

        /* 720p */
        public const int OptimalScreenWidth = 1280; 
        public const int OptimalScreenHeight = 720;
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;
        public const float ScreenWidthRatio = 1f;
        public const float ScreenHeightRatio = 1f;
        public const bool AllowUserResizing = false;

        public const SynapseGaming.LightingSystem.Core.DetailPreference FrameBufferPrecisionMode = SynapseGaming.LightingSystem.Core.DetailPreference.Medium;
        public const SynapseGaming.LightingSystem.Core.DetailPreference FrameBufferLightingRange = SynapseGaming.LightingSystem.Core.DetailPreference.Medium;

        public const string DefaultFont = "Fonts/04b03b";
        public const string NarrationFont = "Fonts/Font";
        public const string NarrationFontBold = "Fonts/FontBold";

    }
}
