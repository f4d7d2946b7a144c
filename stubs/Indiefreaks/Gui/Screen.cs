// Stand-in for the Indiefreaks framework's GUI screens and GUI manager: screens hold controls and
// draw the visible ones; the manager draws its visible screens in the order they were added and
// gives the player input to the focused screen only. A menu screen moves the focus between its
// visible focusable controls with up/down and clicks the focused one with A; B or Back raise
// BackButtonPressed.
using System;
using System.Collections.Generic;
using System.Linq;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Gui
{
    public class Screen
    {
        internal readonly List<Control> Items = new List<Control>();
        private float _movementSleep;

        public Screen(bool isVisible = true, bool isMenu = false, PlayerInput playerInput = null)
        {
            IsVisible = isVisible;
            IsMenu = isMenu;
            PlayerInput = playerInput;
            Alpha = 1f;
            InputSensibility = 0.25f;
        }

        public event EventHandler BackButtonPressed;
        public event EventHandler FocusAcquired;

        public bool IsVisible { get; set; }
        public bool IsMenu { get; private set; }
        // Setting it only blocks or allows input; SetFocus and LoseFocus also raise the focus calls.
        public bool HasFocus { get; set; }
        public float Alpha { get; set; }
        public PlayerInput PlayerInput { get; set; }
        // Seconds between two focus moves while the stick is held.
        protected float InputSensibility { get; set; }

        public virtual void Add(Control control)
        {
            control.Parent = this;
            Items.Add(control);
        }

        public virtual void Remove(Control control)
        {
            Items.Remove(control);
            control.Parent = null;
        }

        public virtual void RemoveAll()
        {
            Items.Clear();
        }

        // The other screens of the GUI manager lose focus.
        public void SetFocus()
        {
            if (HasFocus)
            {
                return;
            }
            GuiManager gui = Application.SunBurn == null ? null : Application.SunBurn.GetManager<IGuiManager>(false) as GuiManager;
            if (gui != null)
            {
                foreach (Screen screen in gui.Screens.Where(s => s != this && s.HasFocus).ToList())
                {
                    screen.LoseFocus();
                }
            }
            HasFocus = true;
            OnFocusAcquired();
        }

        public void LoseFocus()
        {
            HasFocus = false;
            OnFocusLost();
        }

        // A menu without a focused control focuses its first focusable visible one.
        public virtual void OnFocusAcquired()
        {
            if (IsMenu && !Items.Any(c => c.HasFocus))
            {
                Control first = Focusable().FirstOrDefault();
                if (first != null)
                {
                    first.SetFocus();
                }
            }
            if (FocusAcquired != null)
            {
                FocusAcquired(this, EventArgs.Empty);
            }
        }

        public virtual void OnFocusLost()
        {
        }

        private List<Control> Focusable()
        {
            return Items.Where(c => c.CanFocus && c.IsVisible).ToList();
        }

        public virtual void HandleInput(PlayerInput input, GameTime gameTime)
        {
            if (input.Buttons.B.IsPressed || input.Buttons.Back.IsPressed)
            {
                if (BackButtonPressed != null)
                {
                    BackButtonPressed(this, EventArgs.Empty);
                }
                return;
            }
            List<Control> focusable = Focusable();
            if (!IsMenu || focusable.Count == 0)
            {
                return;
            }
            Control focused = focusable.FirstOrDefault(c => c.HasFocus);
            if (focused == null)
            {
                focused = focusable[0];
                focused.SetFocus();
            }
            if (input.Buttons.A.IsPressed)
            {
                focused.OnClicked();
                return;
            }
            Vector2 stick = input.ThumbSticks.LeftStick;
            if (stick == Vector2.Zero)
            {
                _movementSleep = 0f;
                return;
            }
            // The first move is immediate, then one every InputSensibility seconds.
            if (_movementSleep == 0f || _movementSleep >= InputSensibility)
            {
                _movementSleep = 0f;
                if (stick.Y != 0f)
                {
                    int index = MathHelper.Clamp(focusable.IndexOf(focused) + (stick.Y > 0f ? -1 : 1), 0, focusable.Count - 1);
                    focusable[index].SetFocus();
                }
                else if (stick.X < 0f)
                {
                    focused.OnInputLeft();
                }
                else
                {
                    focused.OnInputRight();
                }
            }
            _movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        internal void Render(SpriteBatch spriteBatch)
        {
            foreach (Control control in Items.ToArray())
            {
                if (!control.IsVisible)
                {
                    continue;
                }
                ((IGuiElement)control).Render(spriteBatch);
                if (control._renderTarget2D != null)
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(control._renderTarget2D, new Vector2(control.X, control.Y), Color.White * Alpha);
                    spriteBatch.End();
                }
            }
        }
    }

    public interface IGuiManager : IUpdatableManager
    {
        void AddScreen(Screen screen);
        void RemoveScreen(Screen screen);
        void Render(SpriteBatch spriteBatch);
    }

    public class GuiManager : BaseManager, IGuiManager
    {
        private readonly List<Screen> _screens = new List<Screen>();

        public GuiManager(SceneInterface sceneInterface) : base(sceneInterface) { }

        public override Type ManagerType { get { return typeof(IGuiManager); } }

        internal IEnumerable<Screen> Screens
        {
            get { return _screens; }
        }

        public void AddScreen(Screen screen)
        {
            if (!_screens.Contains(screen))
            {
                _screens.Add(screen);
            }
        }

        public void RemoveScreen(Screen screen)
        {
            _screens.Remove(screen);
        }

        public override void Clear()
        {
            _screens.Clear();
        }

        // The input goes to the last added focused visible screen that has a player input.
        public void Update(GameTime gametime)
        {
            Screen focused = _screens.LastOrDefault(s => s.HasFocus && s.IsVisible && s.PlayerInput != null);
            if (focused != null)
            {
                focused.HandleInput(focused.PlayerInput, gametime);
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            foreach (Screen screen in _screens.ToArray())
            {
                if (screen.IsVisible)
                {
                    screen.Render(spriteBatch);
                }
            }
        }
    }
}
