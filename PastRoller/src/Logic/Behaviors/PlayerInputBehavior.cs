/*
 * Turns the player's buttons into jump and shrink actions on the PlayerBall each time the
 * registered client command runs. Presses of A or Y are buffered for a short input gap, so an
 * action that cannot start while the ball is jumping or shrinking still fires if the ball becomes
 * free before the gap ends. Held X or B act only on the call in which they are down. Y works from
 * level 3, B from level 4, and releasing any of the four ends a shrink.
 */
namespace PastRoller.Logic.Behaviors
{
    using Indiefreaks.Xna.Input;
    using Indiefreaks.Xna.Logic;
    using PastRoller.SceneEntities;

    class PlayerInputBehavior : Behavior
    {
        public enum ButttonStack
        {
            A = 1,
            B,
            X,
            Y
        }

        private int _level;

        private PlayerBall _playerBall;
        private ButttonStack buttonStack;
        private float buttonStackExpirationTime;

        /// <summary>
        /// Buffer window in seconds, which the constructor divides by the game state's SpeedUp, so
        /// a gap of 0.2 with SpeedUp 2 becomes 0.1.
        /// </summary>
        private float inputGap = PlayerConfig.InputGap;
        public PlayerInputBehavior(int level)
        {
            inputGap /= ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).SpeedUp;
            _level = level;
            AddLocalCommand(new Command.ClientCommand(ReadPlayerInput));
        }

        public override void Initialize()
        {
            base.Initialize();

            _playerBall = Agent.ParentObject as PlayerBall;
        }
        public void Reset()
        {
            // Setting the expiry to 0 drops any pending buffered action.
            buttonStackExpirationTime = 0f;
        }

        public object ReadPlayerInput(Command command)
        {
            PlayerInput input = ((PlayerAgent)Agent).Input;

            var currentGameTime = (float)GameApplication.GameTime.TotalGameTime.TotalSeconds;

            // Checks run in the order A, Y, X, B, so on each call only the first match replaces
            // the buffered button.
            if (input.Buttons.A.IsPressed)
            {
                buttonStack = ButttonStack.A;
                // E.g. A pressed at 5.00 s with a gap of 0.1 stays pending until 5.10 s and is
                // checked again on each call until then.
                buttonStackExpirationTime = currentGameTime + inputGap;
            }
            else if (_level >= 3 && input.Buttons.Y.IsPressed)
            {
                buttonStack = ButttonStack.Y;
                buttonStackExpirationTime = currentGameTime + inputGap;
            }
            else if (input.Buttons.X.IsDown)
            {
                buttonStack = ButttonStack.X;
                // An expiry equal to now means X and B act only on the call in which the button is
                // down.
                buttonStackExpirationTime = currentGameTime;
            }
            else if (_level >= 4 && input.Buttons.B.IsDown)
            {
                buttonStack = ButttonStack.B;
                buttonStackExpirationTime = currentGameTime;
            }

            if (currentGameTime <= buttonStackExpirationTime)
            {
                if (!_playerBall.IsShrink && !_playerBall.IsJump)
                {
                    switch (buttonStack)
                    {
                        case ButttonStack.A:
                            _playerBall.Jump(PlayerBall.JumpType.NormalJump);
                            break;
                        case ButttonStack.Y:
                            _playerBall.Jump(PlayerBall.JumpType.HighJump);
                            break;
                        case ButttonStack.X:
                            _playerBall.Shrink(PlayerBall.ShrinkType.Shrink);
                            break;
                        case ButttonStack.B:
                            _playerBall.Shrink(PlayerBall.ShrinkType.Expand);
                            break;
                    }
                }
            }

            if (input.Buttons.A.IsReleased || input.Buttons.X.IsReleased || input.Buttons.B.IsReleased || input.Buttons.Y.IsReleased)
            {
                if (_playerBall.IsShrink)
                {
                    _playerBall.IsShrink = false;
                }
            }

            return null;
        }
    }
}
