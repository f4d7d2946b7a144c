/*
 * Base for actions scheduled on total game time, driven by calling Process each frame. Inside the
 * window, Process calls OnBeginTimeEvent once. It then runs OnProcess, wrapped by the BeginProcess
 * and EndProcess events, each time accumulated frame time reaches RangeTime. After EndTime it
 * calls OnEndTimeEvent once and returns false. Overrides of the begin and end hooks must call the
 * base versions, which set the flags that make those hooks fire once. Reset clears counters and
 * flags so the event can replay.
 */
using System;
using Microsoft.Xna.Framework;

namespace PastRoller.Managers
{
    public abstract class TimeEvent
    {
        private float currentRangeTime = 0;
        private bool _started;

        private bool _ended;

        public EventHandler BeginProcess;
        public EventHandler EndProcess;

        public TimeEvent(float startTime, float endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.RangeTime = 0;
            this.ExcecutionCount = 0;
            this._started = false;
            this._ended = false;
        }

        public TimeEvent(float startTime, float endTime, float rangeTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.RangeTime = rangeTime;
            this.ExcecutionCount = 0;
            this._started = false;
            this._ended = false;
        }

        public float StartTime { get; private set; }
        public float EndTime { get; private set; }
        public float RangeTime { get; private set; }
        public int ExcecutionCount { get; set; }

        public virtual void Update(GameTime gameTime)
        {

        }

        public bool Process(GameTime gameTime)
        {
            // ExcecutionCount == 0 lets an event whose window has already passed still run once:
            // if the first call comes after EndTime, it executes, and the next call ends it.
            if ((this.StartTime <= gameTime.TotalGameTime.TotalSeconds) && ((this.ExcecutionCount == 0) || (this.StartTime <= gameTime.TotalGameTime.TotalSeconds && gameTime.TotalGameTime.TotalSeconds <= this.EndTime)))
            {
                if (!this._started) this.OnBeginTimeEvent();
                this.currentRangeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // With RangeTime 0 this fires on every call. With 0.5 and 0.2 s frames, it fires
                // on the third frame and carries 0.1 s over. At most one execution happens per
                // call.
                if (this.currentRangeTime >= this.RangeTime)
                {
                    this.ExcecutionCount++;
                    if (this.BeginProcess != null) this.BeginProcess(this, EventArgs.Empty);

                    this.OnProcess(gameTime);

                    if (this.EndProcess != null) this.EndProcess(this, EventArgs.Empty);
                    this.currentRangeTime -= this.RangeTime;
                }
                return true;
            }
            if (this.EndTime < gameTime.TotalGameTime.TotalSeconds && !this._ended) this.OnEndTimeEvent();
            return false;

        }
        public abstract void OnProcess(GameTime gameTime);

        public virtual void OnBeginTimeEvent()
        {
            this._started = true;
        }

        public virtual void OnEndTimeEvent()
        {
            this._ended = true;
        }

        public virtual void Reset()
        {
            this.currentRangeTime = 0;
            this._started = false;
            this._ended = false;
            this.ExcecutionCount = 0;
        }
    }
}
