// Stand-in for the Indiefreaks framework's input: one virtual game pad per player, read from the
// keyboard through its VirtualGamePadMapping (player one, while UseKeyboardMouseInput) or from the
// MonoGame game pad; buttons know whether they went down or up this frame; vibrations go to the
// game pad. SimulatedKeyboard, when set, is read in place of the keyboard (the test seam).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaButtons = Microsoft.Xna.Framework.Input.Buttons;

namespace Indiefreaks.Xna.Input
{
    public class InputManager
    {
        internal readonly PlayerInput[] Players = new PlayerInput[4];

        public InputManager()
        {
            for (int i = 0; i < Players.Length; i++)
            {
                Players[i] = new PlayerInput((PlayerIndex)i);
            }
            PlayerOne.UseKeyboardMouseInput = true;
            KeyboardState = new KeyboardInput();
        }

        public static KeyboardState? SimulatedKeyboard { get; set; }

        public PlayerInput PlayerOne { get { return Players[0]; } }
        public bool IsMouseVisible { get; set; }
        public KeyboardInput KeyboardState { get; private set; }

        public PlayerInput GetPlayerInput(PlayerIndex playerIndex)
        {
            return Players[(int)playerIndex];
        }

        internal void Update(GameTime gameTime)
        {
            KeyboardState keys = SimulatedKeyboard ?? Keyboard.GetState();
            KeyboardState.Update(keys);
            MouseState mouse = Mouse.GetState();
            foreach (PlayerInput player in Players)
            {
                player.Update(keys, mouse, gameTime);
            }
        }
    }

    public class KeyboardInput
    {
        private KeyboardState _current;
        private KeyboardState _previous;

        internal void Update(KeyboardState state)
        {
            _previous = _current;
            _current = state;
        }

        // Calls back for each key that went down this frame.
        public void GetPressedKeys(Action<Keys> onKeyPressed)
        {
            foreach (Keys key in _current.GetPressedKeys())
            {
                if (key != Keys.None && _previous.IsKeyUp(key))
                {
                    onKeyPressed(key);
                }
            }
        }

        // Letters (upper case with shift), digits and space.
        public bool TryGetKeyChar(Keys key, out char character)
        {
            bool shift = _current.IsKeyDown(Keys.LeftShift) || _current.IsKeyDown(Keys.RightShift);
            if (key >= Keys.A && key <= Keys.Z)
            {
                character = (char)((shift ? 'A' : 'a') + (key - Keys.A));
            }
            else if (key >= Keys.D0 && key <= Keys.D9)
            {
                character = (char)('0' + (key - Keys.D0));
            }
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
            {
                character = (char)('0' + (key - Keys.NumPad0));
            }
            else if (key == Keys.Space)
            {
                character = ' ';
            }
            else
            {
                character = '\0';
                return false;
            }
            return true;
        }
    }

    // Keys standing for the game pad; Keys.None leaves a button unbound.
    public class VirtualGamePadMapping
    {
        public Keys A = Keys.Space;
        public Keys B;
        public Keys X;
        public Keys Y;
        public Keys Start = Keys.Enter;
        public Keys Back = Keys.Escape;
        public Keys DpadUp;
        public Keys DpadDown;
        public Keys DpadLeft;
        public Keys DpadRight;
        public Keys LeftStickForward = Keys.Up;
        public Keys LeftStickBackward = Keys.Down;
        public Keys LeftStickLeft = Keys.Left;
        public Keys LeftStickRight = Keys.Right;
    }

    public class Button
    {
        public bool IsDown { get; private set; }
        // Went down this frame.
        public bool IsPressed { get; private set; }
        // Went up this frame.
        public bool IsReleased { get; private set; }

        internal void Update(bool down)
        {
            IsPressed = down && !IsDown;
            IsReleased = !down && IsDown;
            IsDown = down;
        }
    }

    public class Buttons
    {
        public Button A { get; } = new Button();
        public Button B { get; } = new Button();
        public Button X { get; } = new Button();
        public Button Y { get; } = new Button();
        public Button Start { get; } = new Button();
        public Button Back { get; } = new Button();
        public Button LeftStickClick { get; } = new Button();
    }

    public class ThumbSticks
    {
        public Vector2 LeftStick { get; internal set; }
    }

    public class KeyboardMouseState
    {
        public MouseState MouseState { get; internal set; }
    }

    public class Vibration
    {
        internal readonly Motor Side;
        internal readonly float Level;
        internal float RemainingMs;

        public enum Motor
        {
            LeftMotor,
            RightMotor
        }

        // Strength 0 to 1 for the given milliseconds.
        public Vibration(Motor motor, float strength, float durationMs)
        {
            Side = motor;
            Level = strength;
            RemainingMs = durationMs;
        }
    }

    public class PlayerInput
    {
        private readonly List<Vibration> _vibrations = new List<Vibration>();
        private float _left;
        private float _right;
        private bool _connected;

        internal PlayerInput(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        // Raised when this player's game pad goes away.
        public event EventHandler Disconnected;

        public PlayerIndex PlayerIndex { get; private set; }
        public bool UseKeyboardMouseInput { get; set; }
        public VirtualGamePadMapping VirtualGamePadMapping { get; } = new VirtualGamePadMapping();
        public Buttons Buttons { get; } = new Buttons();
        public ThumbSticks ThumbSticks { get; } = new ThumbSticks();
        public KeyboardMouseState KeyboardMouseState { get; } = new KeyboardMouseState();

        public void AddVibration(Vibration vibration)
        {
            _vibrations.Add(vibration);
        }

        internal void Update(KeyboardState keys, MouseState mouse, GameTime gameTime)
        {
            GamePadState pad = GamePad.GetState(PlayerIndex);
            if (_connected && !pad.IsConnected && Disconnected != null)
            {
                Disconnected(this, EventArgs.Empty);
            }
            _connected = pad.IsConnected;
            KeyboardMouseState.MouseState = mouse;

            VirtualGamePadMapping map = VirtualGamePadMapping;
            bool keyboard = UseKeyboardMouseInput;
            Buttons.A.Update(keyboard ? Down(keys, map.A) : pad.IsButtonDown(XnaButtons.A));
            Buttons.B.Update(keyboard ? Down(keys, map.B) : pad.IsButtonDown(XnaButtons.B));
            Buttons.X.Update(keyboard ? Down(keys, map.X) : pad.IsButtonDown(XnaButtons.X));
            Buttons.Y.Update(keyboard ? Down(keys, map.Y) : pad.IsButtonDown(XnaButtons.Y));
            Buttons.Start.Update(keyboard ? Down(keys, map.Start) : pad.IsButtonDown(XnaButtons.Start));
            Buttons.Back.Update(keyboard ? Down(keys, map.Back) : pad.IsButtonDown(XnaButtons.Back));
            Buttons.LeftStickClick.Update(!keyboard && pad.IsButtonDown(XnaButtons.LeftStick));
            ThumbSticks.LeftStick = keyboard
                ? new Vector2(Axis(keys, map.LeftStickLeft, map.LeftStickRight), Axis(keys, map.LeftStickBackward, map.LeftStickForward))
                : pad.ThumbSticks.Left;

            float elapsedMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _vibrations.RemoveAll(v => (v.RemainingMs -= elapsedMs) <= 0f);
            float left = 0f;
            float right = 0f;
            foreach (Vibration vibration in _vibrations)
            {
                if (vibration.Side == Vibration.Motor.LeftMotor)
                {
                    left = Math.Max(left, vibration.Level);
                }
                else
                {
                    right = Math.Max(right, vibration.Level);
                }
            }
            if (left != _left || right != _right)
            {
                _left = left;
                _right = right;
                GamePad.SetVibration(PlayerIndex, left, right);
            }
        }

        private static bool Down(KeyboardState keys, Keys key)
        {
            return key != Keys.None && keys.IsKeyDown(key);
        }

        private static float Axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return (Down(keys, positive) ? 1f : 0f) - (Down(keys, negative) ? 1f : 0f);
        }
    }
}
