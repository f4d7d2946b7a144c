/*
 * Runs timed events against a clock that only advances while the manager is started and the game
 * is not paused. Events are grouped by start time in a dictionary, with a sorted list of those
 * times. Each update, every event whose start time has been reached is processed with a GameTime
 * whose total equals the manager's clock. After that, all registered events get a plain Update
 * call every started frame, paused or not.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using LannoRix.Utils;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


namespace PastRoller.Managers
{
    public class TimeEventManager : IUpdatableManager
    {
        SceneInterface sceneInterface = null;
        /// <summary>
        /// Events per start time; orderedTimes keeps the same keys in ascending order and is what
        /// Update walks.
        /// </summary>
        Dictionary<float, List<TimeEvent>> _timeEvents;
        List<float> orderedTimes;
        List<float> timeToRemove;
        float elapsedTime;
        public bool IsStarted { get; private set; }

        public TimeEventManager(SceneInterface sceneInterface)
        {
            this.sceneInterface = sceneInterface;
            _timeEvents = new Dictionary<float, List<TimeEvent>>();
            orderedTimes = new List<float>();
            timeToRemove = new List<float>();
            IsStarted = false;
            elapsedTime = 0;
            ManagerProcessOrder = 10;
        }

        #region IManager Members
        public void Unload()
        {
            Clear();
        }
        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }
        /// <summary>
        /// Also drops the scene reference, so OwnerSceneInterface returns null afterwards; all
        /// events are removed.
        /// </summary>
        public void Clear()
        {
            sceneInterface = null;
            _timeEvents.Clear();
            orderedTimes.Clear();
            IsStarted = false;
            elapsedTime = 0f;
        }
        /// <summary>
        /// Keeps the registered events and rewinds the clock, resetting each event, unlike Clear,
        /// which discards them.
        /// </summary>
        public void Reset()
        {
            IsStarted = false;
            elapsedTime = 0;
            foreach (KeyValuePair<float, List<TimeEvent>> entry in _timeEvents)
            {
                foreach (TimeEvent timeEvent in entry.Value)
                {
                    timeEvent.Reset();
                }
            }
        }

        #endregion

        #region IManagerService Members
        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return sceneInterface; }
        }
        public Type ManagerType
        {
            get { return typeof(TimeEventManager); }
        }
        public int ManagerProcessOrder { get; set; }

        #endregion
        
        public void Start()
        {
            IsStarted = true;
        }
        /// <summary>
        /// Stopping also zeroes the clock, so a later Start counts from zero.
        /// </summary>
        public void Stop()
        {
            IsStarted = false;
            elapsedTime = 0f;
        }
        
        /// <summary>
        /// Events with equal StartTime share one list; a new time is added to the key list and the
        /// list is re-sorted.
        /// </summary>
        public void AddTimeEvent(TimeEvent timeEvent)
        {
            if (_timeEvents.ContainsKey(timeEvent.StartTime) == false)
            {
                _timeEvents.Add(timeEvent.StartTime, new List<TimeEvent>());
                orderedTimes.Add(timeEvent.StartTime);
                orderedTimes.Sort();
            }
            _timeEvents[timeEvent.StartTime].Add(timeEvent);
        }
        
        
        #region IUpdatableManager Members
        public void Update(GameTime gametime)
        {
            if (IsStarted)
            {
                if (GameApplication.IsPaused == false)
                {
                    // The clock advances only while unpaused, but the Update loop below still runs
                    // when paused.
                    elapsedTime += (float)gametime.ElapsedGameTime.TotalSeconds;
                    
                    // Keys are ascending, so the loop stops at the first future time. For example,
                    // with times 1.0 and 2.5 and a clock of 1.2, only the 1.0 events are
                    // processed. Reached events keep being processed on every later unpaused
                    // frame.
                    foreach (float timeKey in orderedTimes)
                    {
                        if (timeKey > elapsedTime)
                            break;
                                
                        foreach (TimeEvent timeEvent in _timeEvents[timeKey])
                        {
                            // The total time passed in is the manager's own clock converted to
                            // ticks, not the game's total time; elapsed time is the real frame
                            // delta.
                            timeEvent.Process(new GameTime(new TimeSpan((long)(elapsedTime * TimeSpan.TicksPerSecond)), gametime.ElapsedGameTime));
                        }
                    }
                }
                foreach (KeyValuePair<float, List<TimeEvent>> entry in _timeEvents)
                {
                    foreach (TimeEvent timeEvent in entry.Value)
                    {
                        timeEvent.Update(gametime);
                    }
                }
            }
        }
        #endregion
    
    }
}
