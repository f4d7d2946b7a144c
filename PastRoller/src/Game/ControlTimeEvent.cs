/*
 * Takes control of the player's ball for a timed window and performs one scripted move on it. On
 * begin it disables the player and locks the controller. While the window is active, each
 * OnProcess call issues the chosen jump, shrink or expand on the PlayerBall. On end it restores
 * player control and unlocks. This constructor passes no range time, so the base class runs
 * OnProcess on every Process call inside the window.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using PastRoller.SceneEntities;

namespace PastRoller.Game
{
    public class ControlTimeEvent : PastRoller.Managers.TimeEvent
    {
        public enum ControlAction
        {
            None,
            Jump,
            HightJump,
            Shrink,
            Expand
        }

        public ControlAction Action { get; private set; }

        public ControlTimeEvent(float startTime, float endTime, ControlAction action)
            : base(startTime, endTime)
        {
            this.Action = action;
        }

        public override void OnBeginTimeEvent()
        {
            // The base call marks the event as started, so TimeEvent.Process does not call this
            // hook again on later frames.
            base.OnBeginTimeEvent();
            PlayGameState playGameState = (PlayGameState)Indiefreaks.Xna.Core.Application.GameState;
            playGameState.Player.Enabled = false;
            playGameState.ActivateControllerLocked();
        }

        public override void OnProcess(GameTime gameTime)
        {
            PlayGameState playGameState = (PlayGameState)Indiefreaks.Xna.Core.Application.GameState;
            PlayerBall playerBall = playGameState.PlayerBall;
            // None matches no case and issues nothing, so the event only holds the controller
            // lock.
            switch (this.Action)
            {
                case ControlAction.Jump: playerBall.Jump(PlayerBall.JumpType.NormalJump); break;
                case ControlAction.HightJump: playerBall.Jump(PlayerBall.JumpType.HighJump); break;
                case ControlAction.Shrink: playerBall.Shrink(PlayerBall.ShrinkType.Shrink); break;
                case ControlAction.Expand: playerBall.Shrink(PlayerBall.ShrinkType.Expand); break;
            }
        }

        public override void OnEndTimeEvent()
        {
            base.OnEndTimeEvent();
            PlayGameState playGameState = (PlayGameState)Indiefreaks.Xna.Core.Application.GameState;
            playGameState.Player.Enabled = true;
            playGameState.DeactivateControllerLocked();
            // Both size actions end by clearing IsShrink; the jumps need no cleanup here.
            switch (this.Action)
            {
                case ControlAction.Shrink:
                case ControlAction.Expand:
                    playGameState.PlayerBall.IsShrink = false;
                        break;
            }
        }
    }
}
