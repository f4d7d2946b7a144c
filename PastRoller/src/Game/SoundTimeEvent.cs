using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using PastRoller.Managers;

namespace PastRoller.Game
{
    /// <summary>
    /// Timed event that plays one sound clip once its start time is reached; start and end time are
    /// the same, so it fires at a single moment.
    /// </summary>
    public class SoundTimeEvent : TimeEvent, IContentHost
    {
        private string _soundName;
        private SoundEffect soundEffect;
        private SoundEffectInstance soundEffectInstance;
        private bool audioIsPaused;

        public SoundTimeEvent(float startTime, string soundPath) : base(startTime, startTime)
        {
            _soundName = soundPath;
            this.audioIsPaused = false;

            // Registers this object for content loading, so LoadContent must have run before
            // OnProcess or Reset touch the instance.
            Application.GameState.PreLoad(this);
        }

        public override void Update(GameTime gameTime)
        {
            if( this.soundEffectInstance != null )
            {
                // While the editor is attached or the game is paused the clip is held paused, and
                // the flag records that this code paused it.
                if( Application.SunBurn.Editor.EditorAttached || GameApplication.IsPaused )
                {
                    this.audioIsPaused = true;
                    this.soundEffectInstance.Pause();
                }
                else if( this.audioIsPaused && this.soundEffectInstance.State == SoundState.Paused )
                {
                    this.soundEffectInstance.Resume( );
                    this.audioIsPaused = false;
                }
            }
        }

        public override void OnProcess(GameTime gameTime)
        {
            // Play is skipped on an instance that is already playing, so calling this on every
            // process tick does not restart the clip.
            if (this.soundEffectInstance.State != SoundState.Playing )
            {
                this.soundEffectInstance.Play();
            }
        }

        #region IContentHost Members

        /// <summary>
        /// Asynchroniously loads content, invoked by the <see cref="T:Indiefreaks.Xna.Core.ContentCatalogue"/> object
        /// </summary>
        /// <param name="catalogue">The catalogue that is loading the content, this can be used to add more content hosts if required.</param>
        /// <param name="manager">The content manager that provides content management and loading functionality.</param>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            this.soundEffect = manager.Load<SoundEffect>("Sounds/" + _soundName);

            // The instance is created only once, so a repeat load keeps the existing instance and
            // its pitch.
            if (this.soundEffectInstance == null)
            {
                this.soundEffectInstance = this.soundEffect.CreateInstance();

                float speed = ((PlayGameState)Application.GameState).SpeedUp;
                // Pitch is raised only for the three exact SpeedUp values 1.25, 1.5 and 1.75; any
                // other value leaves the default pitch of 0.
                if (speed == 1.25f)
                    this.soundEffectInstance.Pitch = 0.32f;
                else if (speed == 1.5f)
                    this.soundEffectInstance.Pitch = 0.582f;
                // This is a separate if rather than an else-if, but the exact comparisons cannot
                // both match, so the result is the same.
                if (speed == 1.75f)
                    this.soundEffectInstance.Pitch = 0.807f;
            }
        }

        /// <summary>
        /// Unloads content from memory, invoked by the <see cref="T:Indiefreaks.Xna.Core.ContentCatalogue"/> object
        /// </summary>
        /// <param name="catalogue">The catalogue that is unloading the content.</param>
        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion

        public override void Reset()
        {
            base.Reset();

            this.audioIsPaused = false;

            // Stopping the clip lets the event be replayed from the start after a reset; this
            // assumes content has already been loaded.
            this.soundEffectInstance.Stop();
        }
    }
}
