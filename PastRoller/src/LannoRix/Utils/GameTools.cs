/*
 * Maps level numbers to scene names and looks up translated text. LevelNameFactory gives numbered
 * levels and three special levels their scene names, and localize reads the current language's
 * table from the Localization singleton.
 */
using System;
using PastRoller;

namespace LannoRix.Utils
{
    class GameTools
    {
        public const float Scale = 1f;
        public const float CenterX = GameConfig.ScreenWidth / 2f;
        public const float CenterY = GameConfig.ScreenHeight / 2f;

        public static string LevelNameFactory(int level)
        { 
            // The numbered range is tested first, so 3 gives "Level_3" and any number outside it
            // that matches no special level throws.
            if(1<=level && level<=GameConfig.MAX_LEVEL)
                return "Level_" + level;
            else if(level==GameConfig.INTRO_LEVEL)
                return "Level_Intro";
            else if(level==GameConfig.OUTRO_LEVEL)
                return "Level_Outro";
            else if (level == GameConfig.CREDITS_LEVEL)
                return "Level_Credits";
            else
                throw new Exception("Unknown level");
        }

        public static string localize(string text)
        {
            // Both the language table and the key must exist; if either is missing the caller gets
            // "??" instead of an exception.
            if(Localization.getInstance().languageTexts.ContainsKey(GameApplication.ISOLanguage) && Localization.getInstance().languageTexts[GameApplication.ISOLanguage].ContainsKey(text))  
            {
                return Localization.getInstance().languageTexts[GameApplication.ISOLanguage][text];
            }

            return "??";
        }
    }
}
