/*
 * Holds the game's interface strings as a two-level table, keyed by language code and then by
 * lookup key. The table is built once behind a lazily created shared instance that callers reach
 * through getInstance. Callers then index languageTexts by "en" or "fr" and by a key. Most keys
 * are the English text itself, but settings labels and resolutions use identifier-style keys such
 * as "shadowDetail" or "res1280x720". Lookups must use the keys exactly as written, "fullScreeen"
 * included. Some values hold ';' between segments or escaped double quotes, and these reach the
 * caller unchanged.
 */
using System.Collections.Generic;

namespace PastRoller
{
    /// <summary>
    /// The class declares no constructor, so it has the default public one. Code that calls new
    /// Localization directly gets its own separately built tables instead of the cached instance,
    /// and only getInstance shares a single copy.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Starts null and is assigned only inside getInstance when still null, so through that
        /// method the tables are built at most once.
        /// </summary>
        private static Localization localInstance;

        /// <summary>
        /// Lazily creates the instance on the first call and returns that same object on every
        /// later call. The first call pays the cost of building both language tables, because field
        /// initializers run as part of construction.
        /// </summary>
        public static Localization getInstance()
        {
            // Example: the first call finds null, then constructs and stores the instance. A
            // second call skips this block and returns the stored object.
            if(localInstance == null)
            {
                // Constructing runs the languageTexts initializer, which adds each entry with
                // Dictionary.Add. A repeated key within either inner table would throw
                // ArgumentException here on first use, not at compile time.
                localInstance = new Localization();
            }
            return localInstance;
        }

        /// <summary>
        /// Outer keys are language codes. Inner keys use the default ordinal, case-sensitive string
        /// comparer, so "Off" and "OFF" differ, and the trailing space in "LEVEL " or "BEST SCORE :
        /// " is part of the key. An indexer lookup of a missing language or key throws
        /// KeyNotFoundException, while TryGetValue returns false. Values need not echo their key:
        /// "TO DASHBOARD" yields "EXIT" in English, and "NONE" yields "---" in French. The field is
        /// public and not readonly, so edits made through the shared instance are seen by every
        /// caller of getInstance.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> languageTexts = new Dictionary<string, Dictionary<string,string>>{
                { "en", new Dictionary<string, string> { {"NEXT", "NEXT"}, {"RETRY", "RETRY"}, {"MAIN MENU", "MAIN MENU"}, {"BACK", "BACK"},
                    {"PRESS SPACE", "PRESS SPACE"}, {"PRESS START", "PRESS START"}, {"NONE", "NONE"},
                    {"MENU", "MENU"}, {"LEVEL ", "LEVEL "},{"RESUME", "RESUME"}, {"TYPE YOUR NAME:", "TYPE YOUR NAME:"},
                    {"BEST SCORE : ", "BEST SCORE : "}, {"STORY", "STORY"}, {"STORY+", "STORY+"}, {"NARRATIONS", "NARRATIONS"},
                    {"RANKINGS", "RANKINGS"}, {"HOW TO", "HOW TO"}, {"CREDITS", "CREDITS"}, {"UNLOCK FULL GAME", "UNLOCK FULL GAME"},
                    {"TO DASHBOARD", "EXIT"}, {"OPTIONS", "OPTIONS"}, {"RETURN TO MAIN MENU", "RETURN TO MAIN MENU"}, {"RANK", "RANK"}, {"PLAYER NAME", "PLAYER NAME"},
                    {"SCORE", "SCORE"}, {"RANK+", "RANK+"}, {"SCORE+", "SCORE+"}, {"NEW RECORD", "NEW RECORD"},
                    {"YOU WERE SIGNED OUT OF YOUR PROFILE.", "YOU WERE SIGNED OUT OF YOUR PROFILE."},
                    {"NOW REDIRECTING YOU TO THE \"PRESS START\" SCREEN.", "NOW REDIRECTING YOU TO THE \"PRESS START\" SCREEN."},
                    {"YOU NEED AT LEAST 1 HEART TO TRAVEL TO THE NEXT ERA", "YOU NEED AT LEAST 1 HEART TO TRAVEL TO THE NEXT ERA" },
                    {"RESULT : ", "RESULT : "}, 
                    {"STORY+ MODE : 125%", "STORY+ MODE : 125%"}, 
                    {"BOOST MODE : 150%", "BOOST MODE : 150%"}, 
                    {"IMPOSSIBLE MODE : 175%", "IMPOSSIBLE MODE : 175%"},
                    {"VEGAH ALWAYS STARTS A LEVEL WITH 2 HEARTS", "VEGAH ALWAYS STARTS A LEVEL WITH 2 HEARTS"},
                    {"1 SUCCESSFUL ACTION ADDS 1 QUADRANT TO THE GAUGE", "1 SUCCESSFUL ACTION ADDS 1 QUADRANT TO THE GAUGE"},
                    {"5 SUCCESSFUL ACTIONS FILL THE GAUGE AND ADD 1 HEART", "5 SUCCESSFUL ACTIONS FILL THE GAUGE AND ADD 1 HEART"},
                    {"1 FAILED ACTION RESETS THE GAUGE AND REMOVES 1 HEART", "1 FAILED ACTION RESETS THE GAUGE AND REMOVES 1 HEART"},
                    {"THE MORE HEARTS, THE MORE DIALOGS YOU UNLOCK AT THE END OF A LEVEL","THE MORE HEARTS, THE MORE DIALOGS YOU UNLOCK AT THE END OF A LEVEL"},
                    {"REPLAY LEVELS TO IMPROVE YOUR HARMONY AND SCORE", "REPLAY LEVELS TO IMPROVE YOUR HARMONY AND SCORE"},
                    {"THERE ARE 4 TYPES OF MARKERS IN THE GAME", "THERE ARE 4 TYPES OF MARKERS IN THE GAME"},
                    {"GREEN (JUMP) AND YELLOW (LEAP) MARKERS REQUIRE PRESSING \"A\" AND \"Y\"", "GREEN (JUMP) AND YELLOW (LEAP) MARKERS REQUIRE PRESSING \"A\" AND \"Y\""},
                    {"BLUE (SHRINK) AND RED (SWELL) MARKERS REQUIRE HOLDING \"X\" AND \"B\"", "BLUE (SHRINK) AND RED (SWELL) MARKERS REQUIRE HOLDING \"X\" AND \"B\""},
                    {"TRAVEL THROUGH TIME TO LOCATE THE MAGICAL ARTIFACT", "TRAVEL THROUGH TIME TO LOCATE THE MAGICAL ARTIFACT"},
                    {"BE CAREFUL NOT TO DISRUPT THE FLOW OF TIME DURING YOUR JOURNEY", "BE CAREFUL NOT TO DISRUPT THE FLOW OF TIME DURING YOUR JOURNEY"},
                    {"BRING BACK THE ARTIFACT AND SAVE THE OLLOPAS FROM A TERRIBLE FATE", "BRING BACK THE ARTIFACT AND SAVE THE OLLOPAS FROM A TERRIBLE FATE"},
                    {"OLLOPAS ARE HARMONIOUS BEINGS MADE FROM MUSIC", "OLLOPAS ARE HARMONIOUS BEINGS MADE FROM MUSIC"},
                    {"THE \"MUSIC OF THE SPHERES\" THEORY STATES THAT THE UNIVERSE IS RULED BY MUSIC", "THE \"MUSIC OF THE SPHERES\" THEORY STATES THAT THE UNIVERSE IS RULED BY MUSIC"},
                    {"COMPLETE A LEVEL WITH 5 HEARTS TO DOWNLOAD ITS MUSIC FOR FREE! <3", "COMPLETE A LEVEL WITH 5 HEARTS TO DOWNLOAD ITS MUSIC FOR FREE! <3"},
                    {"CHARACTERS MET AT THE END OF LEVELS REFLECT THE SPIRIT OF THEIR TIME", "CHARACTERS MET AT THE END OF LEVELS REFLECT THE SPIRIT OF THEIR TIME"},
                    {"OLLOPAS LOVE TO ROLL INTO A BALL TO ACHIEVE SEAMLESS MOVEMENTS", "OLLOPAS LOVE TO ROLL INTO A BALL TO ACHIEVE SEAMLESS MOVEMENTS"},
                    {"EARTH IS AN ANCIENT BIZARRE PLANET, SAY THE OLLOPAS", "EARTH IS AN ANCIENT BIZARRE PLANET, SAY THE OLLOPAS"},
                    {"VIBRATION'S INTENSITY MIRRORS YOUR LEVEL OF HARMONY", "VIBRATION'S INTENSITY MIRRORS YOUR LEVEL OF HARMONY"},
                    {"BEAT THE STORY TO UNLOCK THE \"STORY+\" MODE!", "BEAT THE STORY TO UNLOCK THE \"STORY+\" MODE!"},
                    {"\"STORY+\" MODE FEATURES FTL SPEED, NEW QR CODES AND A SURPRISE!", "\"STORY+\" MODE FEATURES FTL SPEED, NEW QR CODES AND A SURPRISE!"},
                    {"COMPARE YOUR RANKINGS LOCALLY IN THE LEADERBOARDS", "COMPARE YOUR RANKINGS LOCALLY IN THE LEADERBOARDS"},
                    {"LOSING ALL YOUR HEARTS IN \"STORY+\" MODE TRIGGERS A TEMPORAL PARADOX", "LOSING ALL YOUR HEARTS IN \"STORY+\" MODE TRIGGERS A TEMPORAL PARADOX"},
                    {"IT TAKES A LONG TIME FOR AN OLLOPA TO TRAVEL TO EARTH LEVEL 1 ;)", "IT TAKES A LONG TIME FOR AN OLLOPA TO TRAVEL TO EARTH LEVEL 1 ;)"},
                    {"CREATED BY PIXEL LANLEZA:", "CREATED BY PIXEL LANLEZA:"},
                    {"PAUL VERNIER (DESIGN/PROD);LUC MOREAU (2D ART);MARC DUVAL (DEV);HUGO LEFEVRE (3D ART)", "PAUL VERNIER (DESIGN/PROD);LUC MOREAU (2D ART);MARC DUVAL (DEV);HUGO LEFEVRE (3D ART)"},
                    {"MUSIC KINDLY PROVIDED BY NOVAWAVE:", "MUSIC KINDLY PROVIDED BY NOVAWAVE:"},
                    {"POWERED BY:", "POWERED BY:"},
                    {"SPECIAL THANKS TO:", "SPECIAL THANKS TO:"},
                    {"SIMON ROUX (IGF);CLAIRE BLANC (LOCALIZATION);DRTONE (SFXR);KENTA MORI (04B 03B FONT)", "SIMON ROUX (IGF);CLAIRE BLANC (LOCALIZATION);DRTONE (SFXR);KENTA MORI (04B 03B FONT)"},
                    {"SOPHIE GIRARD (MARC'S WIFE);OUR FRIENDS AND FAMILIES", "SOPHIE GIRARD (MARC'S WIFE);OUR FRIENDS AND FAMILIES"},
                    {"THANK YOU FOR YOUR PATIENCE AND SUPPORT", "THANK YOU FOR YOUR PATIENCE AND SUPPORT"},
                    {"UNDER CREATIVE COMMONS LICENSE;LIST OF USED SOUND EFFECTS @LANNORIX.COM/FX", "UNDER CREATIVE COMMONS LICENSE;LIST OF USED SOUND EFFECTS @LANNORIX.COM/FX"},
                    {"AND ESPECIALLY YOU FOR PLAYING THE GAME! <3", "AND ESPECIALLY YOU FOR PLAYING THE GAME! <3"},

                    {"YES", "YES"},
                    {"NO", "NO"},
                    {"Off", "OFF"}, 
                    {"Low", "LOW"},
                    {"Medium", "MEDIUM"},
                    {"High", "HIGH"},
                    {"Point", "POINT"},
                    {"Bilinear", "BILINEAR"},
                    {"Trilinear", "TRILINEAR"},
                    {"Anisotropic", "ANISOTROPIC"},

                    {"fullScreeen", "FULLSCREEN:"}, 
                    {"resolution", "RESOLUTION:"}, 
                    {"effectDetail", "EFFECT DETAIL:"},
                    {"lightingDetail", "LIGHTING DETAIL:"},
                    {"anisotropy", "MAX ANISOTROPY:"},
                    {"postProcessingDetail", "POST PROCESSING DETAIL:"},
                    {"shadowDetail", "SHADOW DETAIL:"},
                    {"shadowQuality", "SHADOW QUALITY:"},
                    {"textureSampling", "TEXTURE SAMPLING:"},

                    {"res640x480", "640x480"},
                    {"res800x600", "800x600"}, 
                    {"res1024x600", "1024x600"}, 
                    {"res1024x768", "1024x768"}, 
                    {"res1152x648", "1152x648"}, 
                    {"res1152x864", "1152x864"}, 
                    {"res1280x720", "1280x720"}, 
                    {"res1280x768", "1280x768"}, 
                    {"res1280x800", "1280x800"}, 
                    {"res1280x960", "1280x960"}, 
                    {"res1280x1024", "1280x1024"},
                    {"CHANGE SPEED", "CHANGE SPEED"},
                }},
                { "fr", new Dictionary<string, string> { {"NEXT", "SUIVANT"}, { "RETRY", "RECOMMENCER" }, {"MAIN MENU", "MENU PRINCIPAL"}, {"BACK", "RETOUR"}, 
                    {"PRESS SPACE", "APPUYEZ SUR ESPACE"}, {"PRESS START", "APPUYEZ SUR START"}, {"NONE", "---"}, 
                    {"MENU", "MENU"}, {"LEVEL ", "NIVEAU "}, {"RESUME", "REPRENDRE"}, {"TYPE YOUR NAME:", "TAPE TON NOM :"},
                    {"BEST SCORE : ", "MEILLEUR SCORE : "}, {"STORY", "HISTOIRE"}, {"STORY+", "HISTOIRE+"}, {"NARRATIONS", "NARRATIONS"},
                    {"RANKINGS", "CLASSEMENTS"}, {"HOW TO", "COMMENT JOUER"}, {"CREDITS", "CREDITS"}, {"UNLOCK FULL GAME", "ACHETER LE JEU COMPLET"},
                    {"TO DASHBOARD", "QUITTER"}, {"OPTIONS", "OPTIONS"}, {"RETURN TO MAIN MENU", "RETOUR AU MENU PRINCIPAL"}, {"RANK", "POSITION"}, 
                    {"PLAYER NAME", "NOM DU JOUEUR"}, {"SCORE", "SCORE"}, {"RANK+", "POSITION+"}, {"SCORE+", "SCORE+"}, {"NEW RECORD", "RECORD"}, 
                    {"YOU WERE SIGNED OUT OF YOUR PROFILE.", "VOUS AVEZ ETE DECONNECTE DE VOTRE PROFIL."},
                    {"NOW REDIRECTING YOU TO THE \"PRESS START\" SCREEN.", "REDIRECTION AUTOMATIQUE VERS L'ECRAN \"APPUYEZ SUR START\"."},
                    {"YOU NEED AT LEAST 1 HEART TO TRAVEL TO THE NEXT ERA", "IL FAUT AU MOINS 1 COEUR POUR CONTINUER TON VOYAGE" },
                    {"RESULT : ", "RESULTAT : "}, 
                    {"STORY+ MODE : 125%", "MODE HISTOIRE+ : 125%"}, 
                    {"BOOST MODE : 150%", "MODE BOOST : 150%"}, 
                    {"IMPOSSIBLE MODE : 175%", "MODE IMPOSSIBLE : 175%"},
                    {"VEGAH ALWAYS STARTS A LEVEL WITH 2 HEARTS", "VEGAH COMMENCE TOUJOURS UN NIVEAU AVEC 2 COEURS"},
                    {"1 SUCCESSFUL ACTION ADDS 1 QUADRANT TO THE GAUGE", "1 ACTION REUSSIE AJOUTE UN CADRAN A LA JAUGE"},
                    {"5 SUCCESSFUL ACTIONS FILL THE GAUGE AND ADD 1 HEART", "5 ACTIONS REUSSIES REMPLISSENT LA JAUGE ET AJOUTENT 1 COEUR"},
                    {"1 FAILED ACTION RESETS THE GAUGE AND REMOVES 1 HEART", "1 ACTION MANQUEE REINITIALISE LA JAUGE ET ENLEVE 1 COEUR"},
                    {"THE MORE HEARTS, THE MORE DIALOGS YOU UNLOCK AT THE END OF A LEVEL","PLUS DE COEURS SIGNIFIE PLUS DE PROSES A LA FIN D'UN NIVEAU"},
                    {"REPLAY LEVELS TO IMPROVE YOUR HARMONY AND SCORE", "REJOUE LES NIVEAUX POUR AMELIORER TON HARMONIE ET TON SCORE"},
                    {"THERE ARE 4 TYPES OF MARKERS IN THE GAME", "IL Y A 4 TYPES DE MARQUEURS DANS LE JEU"},
                    {"GREEN (JUMP) AND YELLOW (LEAP) MARKERS REQUIRE PRESSING \"A\" AND \"Y\"", "LES MARQUEURS VERTS (SAUTE) ET JAUNES (BONDIT) NECESSITENT DE PRESSER \"A\" ET \"Y\""},
                    {"BLUE (SHRINK) AND RED (SWELL) MARKERS REQUIRE HOLDING \"X\" AND \"B\"", "LES MARQUEURS BLEUS (RETRECIT) ET ROUGES (GROSSIT) NECESSITENT DE MAINTENIR \"X\" ET \"B\""},
                    {"TRAVEL THROUGH TIME TO LOCATE THE MAGICAL ARTIFACT", "VOYAGE A TRAVERS LE TEMPS POUR LOCALISER L'ARTEFACT MAGIQUE"},
                    {"BE CAREFUL NOT TO DISRUPT THE FLOW OF TIME DURING YOUR JOURNEY", "FAIS ATTENTION A NE PAS PERTURBER LE FLOT DU TEMPS PENDANT TON VOYAGE"},
                    {"BRING BACK THE ARTIFACT AND SAVE THE OLLOPAS FROM A TERRIBLE FATE", "RAPPORTE L'ARTEFACT ET SAUVE LES OLLOPAS D'UN TERRIBLE DESTIN"},
                    {"OLLOPAS ARE HARMONIOUS BEINGS MADE FROM MUSIC", "LES OLLOPAS SONT DES ETRES HARMONIEUX FAITS DE MUSIQUE"},
                    {"THE \"MUSIC OF THE SPHERES\" THEORY STATES THAT THE UNIVERSE IS RULED BY MUSIC", "LA THEORIE DE LA \"MUSIQUE DES SPHERES\" AFFIRME QUE L'UNIVERS EST REGULE PAR LA MUSIQUE"},
                    {"COMPLETE A LEVEL WITH 5 HEARTS TO DOWNLOAD ITS MUSIC FOR FREE! <3", "TERMINE UN NIVEAU AVEC 5 COEURS POUR TELECHARGER SA MUSIQUE GRATUITEMENT ! <3"},
                    {"CHARACTERS MET AT THE END OF LEVELS REFLECT THE SPIRIT OF THEIR TIME", "LES PERSONNAGES RENCONTRES A LA FIN DES NIVEAUX REFLETENT L'ESPRIT DE LEUR EPOQUE"},
                    {"OLLOPAS LOVE TO ROLL INTO A BALL TO ACHIEVE SEAMLESS MOVEMENTS", "LES OLLOPAS ADORENT SE ROULER EN BOULE POUR SE DEPLACER SANS EFFORT"},
                    {"EARTH IS AN ANCIENT BIZARRE PLANET, SAY THE OLLOPAS", "LES OLLOPAS DISENT QUE LA TERRE EST UNE ANCIENNE ET BIZARRE PLANETE"},
                    {"VIBRATION'S INTENSITY MIRRORS YOUR LEVEL OF HARMONY", "L'INTENSITE DES VIBRATIONS REFLETE TON NIVEAU D'HARMONIE"},
                    {"BEAT THE STORY TO UNLOCK THE \"STORY+\" MODE!", "TERMINE L'HISTOIRE POUR DEBLOQUER LE MODE \"HISTOIRE+\" !"},
                    {"\"STORY+\" MODE FEATURES FTL SPEED, NEW QR CODES AND A SURPRISE!", "LE MODE \"HISTOIRE+\" COMPREND UNE VITESSE SL, DE NOUVEAUX CODES QR ET UNE SURPRISE !"},
                    {"COMPARE YOUR RANKINGS LOCALLY IN THE LEADERBOARDS", "COMPARE TES SCORES LOCALEMENT DANS LES CLASSEMENTS"},
                    {"LOSING ALL YOUR HEARTS IN \"STORY+\" MODE TRIGGERS A TEMPORAL PARADOX", "LA PERTE DE TOUS TES COEURS DANS LE MODE \"HISTOIRE+\" DECLENCHE UN PARADOXE TEMPOREL"},
                    {"IT TAKES A LONG TIME FOR AN OLLOPA TO TRAVEL TO EARTH LEVEL 1 ;)", "CELA PREND DU TEMPS A UN OLLOPA DE VOYAGER JUSQU'AU NIVEAU 1 DE LA TERRE ;)"},
                    {"CREATED BY PIXEL LANLEZA:", "CREE PAR PIXEL LANLEZA :"},
                    {"PAUL VERNIER (DESIGN/PROD);LUC MOREAU (2D ART);MARC DUVAL (DEV);HUGO LEFEVRE (3D ART)", "PAUL VERNIER (DESIGN/PROD);LUC MOREAU (ART 2D);MARC DUVAL (DEV);HUGO LEFEVRE (ART 3D)"},
                    {"MUSIC KINDLY PROVIDED BY NOVAWAVE:", "MUSIQUE GENEREUSEMENT FOURNIE PAR NOVAWAVE :"},
                    {"POWERED BY:", "PROPULSE PAR:"},
                    {"SPECIAL THANKS TO:", "REMERCIEMENTS SPECIAUX A :"},
                    {"SIMON ROUX (IGF);CLAIRE BLANC (LOCALIZATION);DRTONE (SFXR);KENTA MORI (04B 03B FONT)", "SIMON ROUX (IGF);CLAIRE BLANC (LOCALISATION);DRTONE (SFXR);KENTA MORI (POLICE 04B 03B)"},
                    {"SOPHIE GIRARD (MARC'S WIFE);OUR FRIENDS AND FAMILIES", "SOPHIE GIRARD (LA FEMME DE MARC);NOS AMIS ET FAMILLES"},
                    {"THANK YOU FOR YOUR PATIENCE AND SUPPORT", "MERCI POUR VOTRE PATIENCE ET VOTRE SOUTIEN"},
                    {"UNDER CREATIVE COMMONS LICENSE;LIST OF USED SOUND EFFECTS @LANNORIX.COM/FX", "SOUS LA LICENSE CREATIVE COMMONS;LISTE DES EFFETS SONORES UTILISES @LANNORIX.COM/FX"},
                    {"AND ESPECIALLY YOU FOR PLAYING THE GAME! <3", "ET SURTOUT VOUS POUR AVOIR JOUE AU JEU ! <3"},

                    {"YES", "OUI"},
                    {"NO", "NON"},
                    {"Off", "OFF"}, 
                    {"Low", "BAS"},
                    {"Medium", "MOYEN"},
                    {"High", "HAUT"},
                    {"Point", "POINT"},
                    {"Bilinear", "BILINEAIRE"},
                    {"Trilinear", "TRILINEAIRE"},
                    {"Anisotropic", "ANISOTROPIQUE"},

                    {"fullScreeen", "PLEIN ECRAN:"}, 
                    {"resolution", "RESOLUTION:"}, 
                    {"effectDetail", "DETAILS EFFETS:"},
                    {"lightingDetail", "DETAILS LUMIERES:"},
                    {"anisotropy", "MAX ANISOTROPIE:"},
                    {"postProcessingDetail", "DETAILS POST PROCESSING:"},
                    {"shadowDetail", "DETAILS OMBRES:"},
                    {"shadowQuality", "QUALITE OMBRES:"},
                    {"textureSampling", "ECHANTILLONNAGE TEXTURES:"},

                    {"res640x480", "640x480"},
                    {"res800x600", "800x600"}, 
                    {"res1024x600", "1024x600"}, 
                    {"res1024x768", "1024x768"}, 
                    {"res1152x648", "1152x648"}, 
                    {"res1152x864", "1152x864"}, 
                    {"res1280x720", "1280x720"}, 
                    {"res1280x768", "1280x768"}, 
                    {"res1280x800", "1280x800"}, 
                    {"res1280x960", "1280x960"}, 
                    {"res1280x1024", "1280x1024"},
                    {"CHANGE SPEED", "MODIFIER LA VITESSE"},
                }}
            };
    }
}
