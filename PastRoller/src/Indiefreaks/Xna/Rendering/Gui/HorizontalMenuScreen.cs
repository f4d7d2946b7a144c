/*
 * Keeps a list of the focusable controls added to the screen and moves focus among them from
 * gamepad, keyboard/mouse or stick input. Only controls whose CanFocus is true join that list, and
 * their insertion order is the left-to-right navigation order. HandleInput works in one of three
 * modes. When IsMenu is false, input goes to every visible focusable control. When the mouse is
 * shown, the control under the cursor gets focus. Otherwise the left stick moves focus and A
 * clicks. The screen's own focus events are passed on to the control at the saved index, and
 * _movementSleep throttles repeated stick actions across frames.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PastRoller;


namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// This is a screen that groups controls and allows selecting them via GamePad navigation.
    /// </summary>
    public class HorizontalMenuScreen : Screen
    {
        #region Fields

        /// <summary>
        /// Holds only controls that could take focus when added, in the order they were added, so
        /// index 0 is the leftmost stop and Count - 1 the rightmost.
        /// </summary>
        private readonly List<Control> _focusableControls;
        /// <summary>
        /// Index into _focusableControls; Remove and RemoveAll keep it within the list.
        /// </summary>
        private int _focusedControlIndex;
        /// <summary>
        /// Seconds counted since the last stick-driven action. It throttles repeats while the stick
        /// is held and is read and written by both the mouse path and the stick path of
        /// HandleInput.
        /// </summary>
        private float _movementSleep;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalMenuScreen"/> class.
        /// </summary>
        public HorizontalMenuScreen()
            : base(true, true,GameApplication.PlayerInput)
        {
            _focusableControls = new List<Control>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when B or Back is released, in every input mode, before any other input handling
        /// in the same frame.
        /// </summary>
        public event EventHandler BackClicked;

        #endregion

        #region Methods

        /// <summary>
        /// Hands focus back to the control at the saved index, so returning to the screen restores
        /// the earlier selection; an empty list skips the call.
        /// </summary>
        public override void OnFocusAcquired()
        {
            if (_focusableControls.Count != 0)
            {
                _focusableControls[_focusedControlIndex].SetFocus();
            }

            base.OnFocusAcquired();
        }

        /// <summary>
        /// Takes focus away from the same saved control, so only one control on the screen appears
        /// focused at a time.
        /// </summary>
        public override void OnFocusLost()
        {
            if (_focusableControls.Count != 0)
            {
                _focusableControls[_focusedControlIndex].LoseFocus();
            }

            base.OnFocusLost();
        }

        /// <summary>
        /// The order of Add calls sets navigation order. Non-focusable controls still reach the
        /// base screen and are drawn, but stick navigation skips them.
        /// </summary>
        public override void Add(Control control)
        {
            if (control.CanFocus)
            {
                _focusableControls.Add(control);
            }

            base.Add(control);
        }

        public override void Remove(Control control)
        {
            if (control.CanFocus)
            {
                _focusableControls.Remove(control);
                // Clamps the index back into the shortened list: with 3 controls and index 2,
                // removing one gives Min(2, 1) = 1; removing the last control gives Min(idx, -1) =
                // -1, which Max raises to 0.
                _focusedControlIndex = Math.Max(0, Math.Min(_focusedControlIndex, _focusableControls.Count - 1));
            }

            base.Remove(control);
        }

        public override void RemoveAll()
        {
            // Clearing the list and resetting the index together keeps the index valid for the
            // next Add.
            _focusableControls.Clear();
            _focusedControlIndex = 0;
            base.RemoveAll();
        }

        public override void HandleInput(PlayerInput input, GameTime gameTime)
        {
            // Checked on release rather than press, so a held button fires the event once.
            if(input.Buttons.B.IsReleased || input.Buttons.Back.IsReleased)
            {
                if (BackClicked != null)
                    BackClicked(this, EventArgs.Empty);
            }

            // Outside menu mode no control is singled out: every visible focusable control
            // receives the raw input and handles it itself.
            if (!IsMenu)
            {
                foreach (Control control in _focusableControls)
                {
                    if(!control.IsVisible)
                        continue;
                    control.HandleInput(input, gameTime);
                }
                return;
            }

            // Mouse mode: focus follows the cursor, and this branch returns before the A-button
            // and stick navigation below.
            if (input.UseKeyboardMouseInput && Application.Input.IsMouseVisible)
            {
                Point mousePos = new Point(input.KeyboardMouseState.MouseState.X, input.KeyboardMouseState.MouseState.Y);

                for (int i = 0; i < _focusableControls.Count; i++)
                {
                    Control control = _focusableControls[i];
                    var rectangle = new Rectangle(control.X, control.Y, control.Width, control.Height);
                    // Hit-tests the cursor against the control's unscaled X, Y, Width and Height.
                    // A hovered control gains focus and becomes the saved index; any other control
                    // that had focus loses it.
                    if (rectangle.Contains(mousePos))
                    {
                        control.SetFocus();
                        _focusedControlIndex = i;
                    }
                    else if (control.HasFocus)
                        control.LoseFocus();

                    if (control.HasFocus)
                    {
                        // The focused control swallows stick input until _movementSleep passes 0.2
                        // s. Nothing in this branch resets the value, so once the delay has passed
                        // it stays open.
                        if (_movementSleep <= 0.2f)
                        {
                            _movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            continue;
                        }

                        // A left-stick click counts as a click here, and directional calls also
                        // need _movementSleep to exceed InputSensibility. Only the first matching
                        // direction fires each frame.
                        if (input.Buttons.LeftStickClick.IsReleased)
                        {
                            control.OnClicked();
                        }
                        else if (input.ThumbSticks.LeftStick.X < 0 && _movementSleep > InputSensibility)
                        {
                            control.OnInputLeft();
                        }
                        else if (input.ThumbSticks.LeftStick.X > 0 && _movementSleep > InputSensibility)
                        {
                            control.OnInputRight();
                        }
                        else if (input.ThumbSticks.LeftStick.Y < 0 && _movementSleep > InputSensibility)
                        {
                            control.OnInputDown();
                        }
                        else if (input.ThumbSticks.LeftStick.Y > 0 && _movementSleep > InputSensibility)
                        {
                            control.OnInputUp();
                        }
                    }
                }
                return;
            }

            // Nothing can be clicked or navigated with an empty list; this also keeps the indexing
            // below in range.
            if (_focusableControls.Count == 0)
                return;

            if (input.Buttons.A.IsReleased)
            {
                this._focusableControls[this._focusedControlIndex].OnClicked();
            }

            // Working copy of the index; focus is moved only at the end, and only if this value
            // changed.
            int focusIndex = this._focusedControlIndex;
            if (input.ThumbSticks.LeftStick.Y > 0f)
            {
                // Fires at once on the first frame of a push (sleep is 0), then resets and adds
                // the frame time. While the stick stays held, it fires again each time the sum
                // reaches InputSensibility. For example, with 1/60 s frames and a 0.25 s
                // threshold, a held stick repeats about every 15 frames.
                if (this._movementSleep.Equals(0f) || this._movementSleep >= this.InputSensibility)
                {
                    this._focusableControls[focusIndex].OnInputUp();
                    this._movementSleep = 0f;
                }
                this._movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (input.ThumbSticks.LeftStick.Y < 0f)
            {
                if (this._movementSleep.Equals(0f) || this._movementSleep >= this.InputSensibility)
                {
                    this._focusableControls[focusIndex].OnInputDown();
                    this._movementSleep = 0f;
                }
                this._movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (input.ThumbSticks.LeftStick.X > 0f)
            {
                if (this._movementSleep.Equals(0f) || this._movementSleep >= this.InputSensibility)
                {
                    // Steps one control right, clamped to the last index. The control focused
                    // before the move receives OnInputRight, and focus moves afterward.
                    focusIndex++;
                    
                    if (focusIndex > this._focusableControls.Count - 1)
                    {
                        focusIndex = this._focusableControls.Count - 1;
                    }
                    this._focusableControls[this._focusedControlIndex].OnInputRight();
                    this._movementSleep = 0f;
                }
                this._movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (input.ThumbSticks.LeftStick.X < 0f)
            {
                if (this._movementSleep.Equals(0f) || this._movementSleep >= this.InputSensibility)
                {
                    // Steps one control left, clamped to 0. As with right, the control being left
                    // is the one that receives OnInputLeft.
                    focusIndex--;
                
                    if (focusIndex < 0)
                    {
                        focusIndex = 0;
                    }
                    this._focusableControls[this._focusedControlIndex].OnInputLeft();
                    this._movementSleep = 0f;
                }
                this._movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                // A centred stick resets the throttle, so the next push acts immediately instead
                // of waiting out the delay.
                this._movementSleep = 0f;
            }
            // Moves focus only when the clamped index actually changed; at either end of the row
            // the current control keeps focus.
            if (focusIndex != this._focusedControlIndex)
            {
                this._focusableControls[this._focusedControlIndex].LoseFocus();
                this._focusedControlIndex = focusIndex;
                this._focusableControls[this._focusedControlIndex].SetFocus();
            }
        }
        
        #endregion
    }
}
