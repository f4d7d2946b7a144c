/*
 * Runs the opening sequence as a hand-off between two layers, checked every frame. The studio
 * splash shows first. When it reports its display complete, it is hidden and the controller splash
 * is shown. When that one completes, the backup is loaded and the main menu state is loaded behind
 * a loading state for the main menu level. Menu input mapping is chosen before the layers are
 * built.
 */
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using PastRoller.Layers;

namespace PastRoller
{
    /// <summary>
    /// First state: the studio splash, then the controller splash, then the saves are loaded and
    /// the main menu follows.
    /// </summary>
    public class IntroductionGameState : GameState
    {
        private IxreRelLayer _ixreRelLayer;
        private ControllerSplashLayer _controllerSplashLayer;

        public IntroductionGameState(Application application)
            : base("Introduction", application)
        {
        }

        public override void Initialize()
        {
            ((GameApplication)Application).updateInputMapping(GameApplication.InputMappingType.Menu);

            _ixreRelLayer = new IxreRelLayer(this);
            AddLayer(_ixreRelLayer);

            // Starts hidden so that only the studio splash is visible at first; Update switches it
            // on when the studio splash finishes.
            _controllerSplashLayer = new ControllerSplashLayer(this) { IsVisible = false };
            AddLayer(_controllerSplashLayer);

            base.Initialize();
        }

        /// <summary>
        /// base.Update runs first so the layers can update their DisplayComplete flags before they
        /// are checked. The else-if allows at most one transition per frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_ixreRelLayer.IsVisible && _ixreRelLayer.DisplayComplete)
            {
                _ixreRelLayer.IsVisible = false;
                _controllerSplashLayer.IsVisible = true;
            }
            else if (_controllerSplashLayer.IsVisible && _controllerSplashLayer.DisplayComplete)
            {
                // Hiding the layer makes this branch false from now on, so the backup load and the
                // state change are requested only once.
                _controllerSplashLayer.IsVisible = false;

                ((GameApplication)Application).LoadBackup();
                // The backup is loaded before LoadGameState, because LoadGameState initialises the
                // new state straight away.
                Application.LoadGameState(new MainMenuGameState(Application, false, false), new LevelLoadingGameState(Application, GameConfig.MAIN_MENU));
            }
        }
    }
}
