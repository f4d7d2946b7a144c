/*
 * Menu buttons that respond to a click by blinking before reporting it. On click, the button
 * clears its parent's focus and plays the click feedback. A repeating 0.1 s timer then swaps the
 * selected skin's text colour and background alpha. One second later the blink stops, the skin is
 * restored and the base click is raised. HighScoresMenuButton empties OnClicked, so its buttons
 * never blink or raise a click.
 */
using LannoRix;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PastRoller;
using PastRoller.UI;
using System;


namespace PastRoller.UI
{
    public class MenuButton : Button
    {
        public int Tag { get; set; }
        
        public MenuButton(String text)
            : base("Fonts/04b03b", text)
        {
            // Selected skin draws a background texture at 0.75 alpha, with its text offset 4 px
            // lower than the normal skin's.
            Selected = new ButtonSkin("Textures/UI/SelectedMenuItemBackground", "Fonts/04b03b")
            {
                BackgroundTextureAlpha = 0.75f,
                TextOffset = new Vector2(-68, -20),
                TextColor = NormalColor
            };

            Normal.TextColor = NormalColor;
            Normal.TextOffset = new Vector2(-68, -24);
        }

        private static readonly Color NormalColor = Color.White;
        private static readonly Color BlinkColor = Color.Aquamarine;

        public override void OnClicked()
        {
            // Clears the parent's focus before the 1 s delay.
            Parent.HasFocus = false;

            (Application.Instance as GameApplication).SoundAndVibrationOnButtonClick();

            // Repeats every 0.1 s. Each tick swaps the text between white and aquamarine and the
            // background alpha between 0 and 1. It is stopped only by the one-shot timer below.
            Timer blinkTimer = Timer.Create(0.1f, true, delegate(Timer tick)
            {
                Selected.TextColor = Selected.TextColor == NormalColor ? BlinkColor : NormalColor;
                // The first tick sees 0.75, not 0, so the alpha becomes 0 and then alternates
                // between 0 and 1.
                Selected.BackgroundTextureAlpha = Selected.BackgroundTextureAlpha == 0 ? 1 : 0;
                Invalidate();
            });

            // One-shot timer that ends the blink, restores the normal text colour and background
            // alpha, and then raises the real click.
            Timer.Create(1f, false, delegate(Timer tick)
            {
                blinkTimer.Stop();
                Selected.TextColor = NormalColor;
                Selected.BackgroundTextureAlpha = 0.75f;
                DalayedClick();
            });
        }

        protected override void OnFocusAcquired()
        {
            base.OnFocusAcquired();
            Invalidate();
            // Plays focus feedback only for visible buttons.
            if (IsVisible)
                (Application.Instance as GameApplication).SoundAndVibrationOnButtonFocus();
        }

        private void DalayedClick()
        {
            // Raises the base click that the one-shot timer delayed.
            base.OnClicked();
        }
    }

    public class HighScoresMenuButton : MenuButton
    {
        public HighScoresMenuButton(String text)
            : base(text)
        {

        }


        /// <summary>
        /// Empty override: blocks the blink, the feedback and the base click event for these
        /// buttons.
        /// </summary>
        public override void OnClicked()
        {
        }
    }
}
