// Stand-in for the Indiefreaks framework's GUI controls: labels, images and buttons placed on a
// screen, drawn with SpriteBatch at their position with the screen's alpha; focus, click and
// left/right input events. A control that renders into its own render target (_renderTarget2D)
// is drawn by its screen from that target.
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    public interface IGuiElement
    {
        void Refresh(GraphicsDevice device);
        void Render(SpriteBatch spriteRenderer);
    }

    public abstract class Control : IGuiElement, IContentHost
    {
        protected internal RenderTarget2D _renderTarget2D;

        protected Control()
        {
            IsVisible = true;
            Scale = Vector2.One;
        }

        public event EventHandler Clicked;
        public event EventHandler FocusAcquired;
        public event EventHandler InputLeft;
        public event EventHandler InputRight;

        public Screen Parent { get; internal set; }
        public int X { get; set; }
        public int Y { get; set; }
        public virtual int Width { get; set; }
        public virtual int Height { get; set; }
        public Vector2 Scale { get; set; }
        public float Rotation { get; set; }
        public Vector2 Origin { get; set; }
        public bool IsVisible { get; set; }
        public bool CanFocus { get; protected set; }
        public bool HasFocus { get; private set; }

        internal float Opacity
        {
            get { return Parent == null ? 1f : Parent.Alpha; }
        }

        // The other controls of the screen lose focus.
        public void SetFocus()
        {
            if (Parent != null)
            {
                foreach (Control control in Parent.Items)
                {
                    if (control != this)
                    {
                        control.LoseFocus();
                    }
                }
            }
            if (!HasFocus)
            {
                HasFocus = true;
                OnFocusAcquired();
            }
        }

        public void LoseFocus()
        {
            HasFocus = false;
        }

        protected virtual void OnFocusAcquired()
        {
            if (FocusAcquired != null)
            {
                FocusAcquired(this, EventArgs.Empty);
            }
        }

        public virtual void OnClicked()
        {
            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
            }
        }

        public virtual void OnInputLeft()
        {
            if (InputLeft != null)
            {
                InputLeft(this, EventArgs.Empty);
            }
        }

        public virtual void OnInputRight()
        {
            if (InputRight != null)
            {
                InputRight(this, EventArgs.Empty);
            }
        }

        public virtual void OnInputUp()
        {
        }

        public virtual void OnInputDown()
        {
        }

        public virtual void HandleInput(PlayerInput input, GameTime gameTime)
        {
        }

        // Controls are drawn afresh every frame: nothing to mark.
        public void Invalidate()
        {
        }

        public virtual Control Clone()
        {
            return (Control)MemberwiseClone();
        }

        public virtual void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
        }

        public virtual void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public virtual void Refresh(GraphicsDevice device)
        {
        }

        // Draws the control at (0, 0); the screen places it at (X, Y).
        public virtual void Render(SpriteBatch spriteRenderer)
        {
        }

        protected void PrepareRenderTarget(GraphicsDevice device)
        {
            _renderTarget2D = new RenderTarget2D(device, Math.Max(1, Width), Math.Max(1, Height));
        }

        void IGuiElement.Refresh(GraphicsDevice device)
        {
            Refresh(device);
        }

        void IGuiElement.Render(SpriteBatch spriteRenderer)
        {
            spriteRenderer.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.CreateTranslation(X, Y, 0f));
            Render(spriteRenderer);
            spriteRenderer.End();
        }
    }

    public class Label : Control
    {
        private readonly string _fontPath;

        public Label(string fontPath, string text)
        {
            _fontPath = fontPath;
            Text = text;
            TextColor = Color.White;
        }

        public SpriteFont Font { get; private set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }

        // Measured from the text once the font is loaded.
        public override int Width
        {
            get { return Font == null ? base.Width : (int)(Font.MeasureString(Text ?? "").X * Scale.X); }
            set { base.Width = value; }
        }

        public override int Height
        {
            get { return Font == null ? base.Height : (int)(Font.MeasureString(Text ?? "").Y * Scale.Y); }
            set { base.Height = value; }
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Font = manager.Load<SpriteFont>(_fontPath);
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            if (Font != null && !string.IsNullOrEmpty(Text))
            {
                spriteRenderer.DrawString(Font, Text, Vector2.Zero, TextColor * Opacity, Rotation, Origin, Scale, SpriteEffects.None, 0f);
            }
        }
    }

    public class Image : Control
    {
        private readonly string _texturePath;
        private Texture2D _texture;

        public Image(string texturePath)
        {
            _texturePath = texturePath;
            Color = Color.White;
        }

        public Color Color { get; set; }

        // The texture's size times Scale once it is loaded.
        public override int Width
        {
            get { return _texture == null ? base.Width : (int)(_texture.Width * Scale.X); }
            set { base.Width = value; }
        }

        public override int Height
        {
            get { return _texture == null ? base.Height : (int)(_texture.Height * Scale.Y); }
            set { base.Height = value; }
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            _texture = manager.Load<Texture2D>(_texturePath);
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            if (_texture != null)
            {
                spriteRenderer.Draw(_texture, Vector2.Zero, null, Color * Opacity, Rotation, Origin, Scale, SpriteEffects.None, 0f);
            }
        }
    }

    public class ButtonSkin
    {
        public ButtonSkin(string backgroundTexturePath, string fontPath)
        {
            BackgroundTexturePath = backgroundTexturePath;
            FontPath = fontPath;
            BackgroundTextureAlpha = 1f;
            TextColor = Color.White;
        }

        public string BackgroundTexturePath { get; private set; }
        public string FontPath { get; private set; }
        public Texture2D BackgroundTexture { get; set; }
        public SpriteFont Font { get; set; }
        public float BackgroundTextureAlpha { get; set; }
        // The text's origin: (-68, -20) draws the text 68 pixels right of and 20 below the button.
        public Vector2 TextOffset { get; set; }
        public Color TextColor { get; set; }

        internal void Load(ContentManager manager)
        {
            if (!string.IsNullOrEmpty(BackgroundTexturePath))
            {
                BackgroundTexture = manager.Load<Texture2D>(BackgroundTexturePath);
            }
            if (!string.IsNullOrEmpty(FontPath))
            {
                Font = manager.Load<SpriteFont>(FontPath);
            }
        }
    }

    // Draws its Selected skin while focused, its Normal skin otherwise.
    public class Button : Control
    {
        public Button(string fontPath, string text)
        {
            Text = text;
            CanFocus = true;
            Normal = new ButtonSkin(null, fontPath);
            Selected = new ButtonSkin(null, fontPath);
        }

        public string Text { get; set; }
        public ButtonSkin Normal { get; set; }
        public ButtonSkin Selected { get; set; }

        private ButtonSkin Skin
        {
            get { return HasFocus ? Selected : Normal; }
        }

        // The background's size times Scale, else the text's.
        public override int Width
        {
            get { return (int)(Size.X * Scale.X); }
            set { base.Width = value; }
        }

        public override int Height
        {
            get { return (int)(Size.Y * Scale.Y); }
            set { base.Height = value; }
        }

        private Vector2 Size
        {
            get
            {
                ButtonSkin skin = Skin;
                if (skin.BackgroundTexture != null)
                {
                    return new Vector2(skin.BackgroundTexture.Width, skin.BackgroundTexture.Height);
                }
                return skin.Font == null ? Vector2.Zero : skin.Font.MeasureString(Text ?? "");
            }
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Normal.Load(manager);
            Selected.Load(manager);
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            ButtonSkin skin = Skin;
            if (skin.BackgroundTexture != null)
            {
                spriteRenderer.Draw(skin.BackgroundTexture, Vector2.Zero, null, Color.White * (skin.BackgroundTextureAlpha * Opacity), Rotation, Origin, Scale, SpriteEffects.None, 0f);
            }
            if (skin.Font != null && !string.IsNullOrEmpty(Text))
            {
                spriteRenderer.DrawString(skin.Font, Text, Vector2.Zero, skin.TextColor * Opacity, Rotation, skin.TextOffset, Scale, SpriteEffects.None, 0f);
            }
        }
    }
}
