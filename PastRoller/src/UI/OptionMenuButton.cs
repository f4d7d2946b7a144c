/*
 * Menu button whose click override has an empty body, so it adds no click action of its own.
 */
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using LannoRix.Utils;

namespace PastRoller.UI
{
    public class OptionMenuButton : MenuButton
    {
        public OptionMenuButton(string text)
            : base(text) { }
        public override void OnClicked()
        {
        }
    }
}
