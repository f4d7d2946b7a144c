/*
 * Sends controller vibrations to a PlayerInput at a fixed rate inside a time window. Each time the
 * base TimeEvent fires OnProcess, the stored frequency gives the value v used for each Vibration;
 * a delegate can transform it first. The motor setting picks the left motor, the right motor,
 * both, or alternates between sides. The alternation state is static, so all instances share it,
 * and each construction resets it to Right.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
namespace PastRoller.Game
{
    public class VibrationTimeEvent : PastRoller.Managers.TimeEvent
    {
        public enum VibrationMotor
        {
            Left,
            Right, Both, Alternate
        }
        /// <summary>
        /// Maps the stored frequency to the value actually sent; with no delegate, the stored
        /// frequency is used unchanged.
        /// </summary>
        public delegate float FrequencyDelegate(float frequency);
        PlayerInput playerInput;
        float duration;
        float frequency;
        VibrationMotor motor;
        FrequencyDelegate frequencyDelegate;

        /// <summary>
        /// Shared by every instance, so an Alternate event resumes from whatever side any other
        /// Alternate event last used.
        /// </summary>
        static VibrationMotor lastVibrationMotor;
        public VibrationTimeEvent(float startTime, float endTime, float rangeTime, PlayerInput playerInput, float duration, float frequency, VibrationMotor motor)
            : base(startTime, endTime, rangeTime)
        {
            this.playerInput = playerInput;
            this.duration = duration;
            this.frequency = frequency;
            this.motor = motor;
            this.frequencyDelegate = null;
            VibrationTimeEvent.lastVibrationMotor = VibrationMotor.Right;
        }

        public VibrationTimeEvent(float startTime, float endTime, float rangeTime, PlayerInput playerInput, float duration, float frequency, VibrationMotor motor, FrequencyDelegate frequencyDelegate )
            : base(startTime, endTime, rangeTime)
        {
            this.playerInput = playerInput;
            this.duration = duration;
            this.frequency = frequency;
            this.motor = motor;
            this.frequencyDelegate = frequencyDelegate;
            VibrationTimeEvent.lastVibrationMotor = VibrationMotor.Right;
        }

        public override void OnProcess(GameTime gameTime)
        {
            float v = this.frequencyDelegate != null ?  this.frequencyDelegate(this.frequency) : this.frequency;
            // A value of zero or less sends nothing and leaves the alternation side unchanged.
            if (v > 0)
            {
                if (this.motor == VibrationMotor.Both || this.motor == VibrationMotor.Left || (this.motor == VibrationMotor.Alternate && VibrationTimeEvent.lastVibrationMotor == VibrationMotor.Right))
                {
                    this.playerInput.AddVibration(new Vibration(Vibration.Motor.LeftMotor, v, this.duration));
                }

                if (this.motor == VibrationMotor.Both || this.motor == VibrationMotor.Right || (this.motor == VibrationMotor.Alternate && VibrationTimeEvent.lastVibrationMotor == VibrationMotor.Left))
                {
                    this.playerInput.AddVibration(new Vibration(Vibration.Motor.RightMotor, v, this.duration));
                }

                // The toggle comes after both checks, so each call fires exactly one motor:
                // starting from Right, calls go left, right, left.
                if (this.motor == VibrationMotor.Alternate)
                {
                    if (VibrationTimeEvent.lastVibrationMotor == VibrationMotor.Right)
                    {
                        VibrationTimeEvent.lastVibrationMotor = VibrationMotor.Left;
                    }
                    else
                    {
                        VibrationTimeEvent.lastVibrationMotor = VibrationMotor.Right;
                    }
                }
            }
        }
    }
}
