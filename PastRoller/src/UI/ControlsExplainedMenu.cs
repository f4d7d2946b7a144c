/*
 * A screen showing one localised HOW TO image. It starts fully transparent and adds that image to
 * the content catalogue when its content loads.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PastRoller.UI
{
    /// <summary>
    /// HOW TO screen: one localised image showing the controls, left with Back.
    /// </summary>
    public class ControlsExplainedMenu : Screen, IContentHost
    {
        private readonly Image _howToImage;

        public ControlsExplainedMenu()
            : base(true, true, GameApplication.PlayerInput)
        {
            // Starts transparent, so it stays invisible until its Alpha is raised.
            Alpha = 0f;
            _howToImage = new Image("Textures/UI/" + GameApplication.ISOLanguage + "/LannoRix_HowTo") { Scale = new Vector2(1f, 1f) };
            Add(_howToImage);
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_howToImage);
        }

        /// <summary>
        /// Nothing to release here.
        /// </summary>
        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
