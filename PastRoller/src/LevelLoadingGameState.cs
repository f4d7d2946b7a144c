using Indiefreaks.Xna.Core;
using PastRoller.Layers;

namespace PastRoller
{
    /// <summary>
    /// Loading screen state shown while another state loads.
    /// </summary>
    public class LevelLoadingGameState : GameState
    {
        private readonly int _level;
        private LevelLoadingLayer _levelLoadingLayer;

        public LevelLoadingGameState(Application application, int level)
            : base("Loading", application)
        {
            _level = level;
        }

        public override void Initialize()
        {
            _levelLoadingLayer = new LevelLoadingLayer(this, _level);
            AddLayer(_levelLoadingLayer);

            base.Initialize();
        }

        /// <summary>
        /// The loading state is disposed when the loaded state takes over.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _levelLoadingLayer != null)
            {
                _levelLoadingLayer.RemoveUI();
                _levelLoadingLayer = null;
            }

            base.Dispose(disposing);
        }
    }
}
