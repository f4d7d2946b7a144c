/*
 * Plays a sprite-sheet animation as a GUI control: the texture is split into frameCount equal
 * cells along its width or height, depending on the orientation. Each Refresh adds the game's
 * frame time to a counter, steps the frame when the counter passes the per-frame duration, and
 * recomputes the cell size and the control's Width and Height from Scale. Render draws the current
 * cell stretched to that size, and the explicit IGuiElement render path refreshes first and draws
 * into the control's render target with alpha blending. Start, Pause, Stop and the GoTo methods
 * drive the playback state, and a non-looping animation stops and hides itself after its last
 * frame.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    internal class AnimatedImage : Control, IGuiElement
    {
        private readonly string _texturePath;
        private Orientation _orientation;
        private Texture2D _texture;
        private int frameWidth;
        private int frameHeight;
        private int frameCount;
        private float timePerFrame;
        /// <summary>
        /// Zero-based index of the cell being shown.
        /// </summary>
        private int currentFrame;
        private bool loop;
        /// <summary>
        /// Seconds accumulated toward the next frame step, carried from one Refresh to the next.
        /// </summary>
        private float elapsedTime;
        private State state;

        public enum Orientation
        {
            horizontal,
            vertical
        }

        public enum State
        {
            isPlaying,
            isPaused,
            isStopped
        }

        public AnimatedImage(string texturePath, Orientation orientation, int frameCount, float frameRate, bool loop)
        {
            _texturePath = texturePath;
            _orientation = orientation;
            Color = Color.White;
            frameWidth = 0;
            frameHeight = 0;
            currentFrame = 0;
            this.frameCount = frameCount;
            // Seconds per frame, e.g. a frameRate of 12 gives about 0.083; Clone turns this back
            // into a rate with 1 / timePerFrame.
            timePerFrame = 1 / frameRate;
            elapsedTime = 0;
            this.loop = loop;
            state = State.isPlaying;
        }

        ~AnimatedImage()
        {
            // The texture belongs to the content manager and is shared with clones, so it is only
            // let go here, never disposed.
            _texture = null;
        }

        public Color Color { get; set; }

        public void Start()
        {
            IsVisible = true;
            state = State.isPlaying;
            currentFrame = 0;
            elapsedTime = 0;
        }

        public void Pause()
        {
            state = State.isPaused;
        }

        public void Stop()
        {
            state = State.isStopped;
            currentFrame = 0;
            elapsedTime = 0;
        }

        public void GoTo(int imageFrame)
        {
            // Both GoTo and GoToAndStop accept the zero-based frames 0 to frameCount - 1.
            if (0 <= imageFrame && imageFrame < frameCount)
            {
                currentFrame = imageFrame;
            }
        }

        public void GoToAndStop(int imageFrame)
        {
            if (0 <= imageFrame && imageFrame < frameCount)
            {
                // Stop resets the frame to 0, so the requested frame is set after it.
                Stop();
                currentFrame = imageFrame;
            }
        }


        #region Content

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // The texture must be loaded before any Refresh, since Refresh reads its size; the
            // refresh that follows also prepares the render target.
            _texture = manager.Load<Texture2D>(_texturePath);
            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }

        public override void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public override Control Clone()
        {
            // The clone shares the loaded texture, but it starts playing from frame 0 with its own
            // timer, and its frame size is computed on its first Refresh.
            var clone = new AnimatedImage(_texturePath, _orientation, frameCount, 1 / timePerFrame, loop);
            clone._texture                     = _texture;
            clone.Color                        = Color;
            clone.Scale = Scale;

            return clone;
        }

        #endregion

        #region Methods

        void IGuiElement.Refresh(GraphicsDevice device)
        {
            Refresh(device);
            // We need a render target to control alpha blending ourselves.
            if (_renderTarget2D == null) PrepareRenderTarget(device);
        }

        void IGuiElement.Render(SpriteBatch spriteRenderer)
        {
            if (IsVisible)
            {
                var device = spriteRenderer.GraphicsDevice;
                // Always for the control to redraw their background
                ((IGuiElement)this).Refresh(device);
                device.SetRenderTarget(_renderTarget2D);
                device.Clear(Color.Transparent);

                spriteRenderer.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                Render(spriteRenderer);
                spriteRenderer.End();

                device.SetRenderTarget(null);
            }
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            base.Render(spriteRenderer);

            switch (_orientation)
            {
                case Orientation.horizontal:
                    spriteRenderer.Draw(_texture, new Rectangle(0, 0, Width, Height),
                                        new Rectangle(currentFrame * frameWidth, 0, frameWidth, frameHeight), Color);
                    break;

                case Orientation.vertical:
                    spriteRenderer.Draw(_texture, new Rectangle(0, 0, Width, Height),
                                        new Rectangle(0, currentFrame * frameHeight, frameWidth, frameHeight), Color);
                    break;
            }
        }

        public override void Refresh(GraphicsDevice device)
        {
            base.Refresh(device);

            var gameTime = PastRoller.GameApplication.GameTime;
            elapsedTime += (float) gameTime.ElapsedGameTime.TotalSeconds;

            // At most one frame step per Refresh, even if the elapsed time spans several frames;
            // the extra time stays in the counter. The counter keeps growing while paused or
            // stopped, but it is still reduced here, so it does not build up.
            if (elapsedTime > timePerFrame)
            {
                if (state == State.isPlaying)
                {
                    currentFrame++;

                    // With loop off and 4 frames, stepping past frame 3 gives 4, which stops,
                    // rewinds to 0 and hides the control; with loop on, 4 % 4 wraps to 0.
                    if (!loop && currentFrame >= frameCount)
                    {
                        Stop();
                        IsVisible = false;
                    }
                    else
                    {
                        currentFrame %= frameCount;
                    }
                }
                elapsedTime -= timePerFrame;
            }

            // A frameCount of zero is taken as one, so the cell-size division below has a non-zero
            // divisor.
            frameCount = (frameCount == 0 ? 1 : frameCount);

            switch (_orientation)
            {
                case Orientation.horizontal:
                    // e.g. a 512-pixel-wide strip with 8 frames gives 64-pixel cells, and frame 3
                    // starts at x = 3 * 64 = 192.
                    frameWidth = _texture.Width/frameCount;
                    frameHeight = _texture.Height;
                    break;

                case Orientation.vertical:
                    frameWidth = _texture.Width;
                    frameHeight = _texture.Height/frameCount;
                    break;
            }

            // Displayed size is the cell size times Scale, e.g. 64 * 1.5 = 96.
            Width  = (int)(frameWidth * Scale.X);
            Height = (int)(frameHeight * Scale.Y);
        }

        #endregion
    }
}
