/*
 * Turns a level's authored timeline of sound, vibration, fog, HDR, control and animation entries
 * into runtime time events, and starts them when the player ball reaches the owning scene object.
 * LoadContent fills the timeEvents list from the level's Events asset. OnAddedToParentObject
 * converts each entry into a manager event, with its times divided by the game's SpeedUp. OnUpdate
 * starts the shared TimeEventManager on first contact. The EnableEventSystem flag gates both
 * scheduling and starting, and it is the only value this class adds to the manual serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using PastRoller.Game;
using PastRoller.Managers;
using LannoRix.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using PastRollerSharedContent;
using TimeEvent = PastRollerSharedContent.TimeEvent;

namespace PastRoller.Components.Sunburn
{
    [Serializable]
    public class MusicComponent : BaseComponentManualSerialization<ISceneEntity>, IContentHost
    {
        /// <summary>
        /// Raw entries from the level's Events asset, appended by LoadContent; they are read only
        /// in OnAddedToParentObject, so entries added after that call are not scheduled by it.
        /// </summary>
        private List<TimeEvent> timeEvents;
        private string songName;
        private bool enableEventSystem;
        #region Editor Properties 

        /// <summary>
        /// Property Editor enables the control of enabling or disabling the event system
        /// </summary>
		[EditorProperty(true, Description = "Enable Event System", ToolTipText = "Enable the event system", ControlType = ControlType.CheckBox)]
        public bool EnableEventSystem
        {
            get { return this.enableEventSystem; }
            set { this.enableEventSystem = value; }
        }
        #endregion

        public MusicComponent()
            : base()
        {
            // Casts the current game state to PlayGameState, so creating this component while
            // another state is current throws InvalidCastException.
            this.songName = "level" + ((PlayGameState)Application.GameState).Level;
            this.enableEventSystem = true;
            this.timeEvents = new List<TimeEvent>();
        }
        
        public override void OnInitialize()
        {
            base.OnInitialize();
            ((PlayGameState)Application.GameState).PreLoad(this);
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();


        }
       
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            
            // With the event system off nothing is scheduled, and startMusicAndEvents also does
            // nothing, so the level runs without any of these timed entries.
            if (this.enableEventSystem)
            {
                // The same manager that OnUpdate and startMusicAndEvents use; every converted
                // entry is added to it.
                var currentLevelTimeEvents = Application.SunBurn.GetManager<TimeEventManager>(true);

                foreach (TimeEvent ev in this.timeEvents)
                {
                    // Authored times are unscaled seconds, and dividing by SpeedUp brings them
                    // forward for faster play: an entry at 10 s with SpeedUp 1.25 fires at 8 s.
                    float startTime = ev.startTime / ((PlayGameState)Application.GameState).SpeedUp;
                    
                    if (ev is SoundEvent)
                    {
                        SoundEvent se = (SoundEvent)ev;
                        // Only entries tagged "normal" become sound events; any other difficulty
                        // string is dropped without error.
                        switch (se.difficulty)
                        {
                            case "normal":
                                currentLevelTimeEvents.AddTimeEvent(new SoundTimeEvent(startTime, se.songPath));
                                break;
                        }
                    }
                    else if (ev is VibrationEvent)
                    {
                        VibrationEvent ve = (VibrationEvent)ev;
						// Entries with a bpm of zero or less are skipped, which also keeps the
						// step division below from dividing by zero.
						if(ve.bpm > 0 )
						{
                        VibrationTimeEvent.VibrationMotor vm;
                        switch (ve.motor)
                        {
                            case "Left":
                                vm = VibrationTimeEvent.VibrationMotor.Left;
                                break;
                            case "Right":
                                vm = VibrationTimeEvent.VibrationMotor.Right;
                                break;
                            case "Both":
                                vm = VibrationTimeEvent.VibrationMotor.Both;
                                break;
                            case "Alternate":
                                vm = VibrationTimeEvent.VibrationMotor.Alternate;
                                break;
                            default:
                                // An unrecognized motor name throws here, which ends the loop, so
                                // entries after it in timeEvents are not scheduled.
                                throw new Exception("Unknown motor " + ve.motor);
                        }



						// Seconds per beat: 120 bpm gives 0.5 and 90 bpm about 0.667. Unlike the
						// start and end times, the step is not divided by SpeedUp.
						float step = 60f / ve.bpm;
                        float endtime = ve.endTime / ((PlayGameState)Application.GameState).SpeedUp;
						currentLevelTimeEvents.AddTimeEvent(new VibrationTimeEvent(startTime, endtime, step, SessionManager.CurrentSession.PlayerOne.Input, ve.vibrationDuration, 0, vm, ComputeFrequency));
						}
                    }
                    else if (ev is FogEvent)
                    {
                        FogEvent fge = (FogEvent)ev;
                        // Fog entries store a duration, so the end is start plus duration, then
                        // scaled: start 4, duration 2 and SpeedUp 1.5 give an end of 4 s.
                        float endtime = (fge.startTime + fge.duration) / ((PlayGameState)Application.GameState).SpeedUp;
                        FogTimeEvent fogtime = new FogTimeEvent(startTime, endtime, fge.enabled, fge.color, fge.fromFogStartDistance, fge.fromFogEndDistance, fge.toFogStartDistance, fge.toFogEndDistance);
                        currentLevelTimeEvents.AddTimeEvent(fogtime);
                    }
                    else if (ev is HDREvent)
                    {
                        HDREvent hdre = (HDREvent)ev;
                        float endtime = (hdre.startTime + hdre.duration) / ((PlayGameState)Application.GameState).SpeedUp;
                        HDRTimeEvent hdrTimeEvent = new HDRTimeEvent(startTime, endtime, hdre.enabled, hdre.fromBloomAmount, hdre.fromBloomThreshold, hdre.fromExposureAmount, hdre.fromHDRTransitionMax, hdre.fromHDRTransitionMin, hdre.fromTransitionTime, hdre.fromSaturationAmount, hdre.fromDarkenAmount, hdre.fromCinematicAmount, hdre.toBloomAmount, hdre.toBloomThreshold, hdre.toExposureAmount, hdre.toHDRTransitionMax, hdre.toHDRTransitionMin, hdre.toTransitionTime, hdre.toSaturationAmount, hdre.toDarkenAmount, hdre.toCinematicAmount );
                        currentLevelTimeEvents.AddTimeEvent(hdrTimeEvent);
                    }
                    else if (ev is ControlEvent)
                    {
                        ControlEvent ce = (ControlEvent)ev;
                        ControlTimeEvent.ControlAction ca;
                        switch (ce.action)
                        {
                            case "None":
                                ca = ControlTimeEvent.ControlAction.None;
                                break;
                            case "Jump":
                                ca = ControlTimeEvent.ControlAction.Jump;
                                break;
                            case "HightJump":
                                ca = ControlTimeEvent.ControlAction.HightJump;
                                break;
                            case "Shrink":
                                ca = ControlTimeEvent.ControlAction.Shrink;
                                break;
                            case "Expand":
                                ca = ControlTimeEvent.ControlAction.Expand;
                                break;
                            default:
                                // As with motors, an unknown action string throws and stops the
                                // scheduling of every later entry.
                                throw new Exception("Unknown action " + ce.action);
                        }
                        float endtime = (ce.startTime + ce.duration) / ((PlayGameState)Application.GameState).SpeedUp;
                        ControlTimeEvent cte = new ControlTimeEvent(startTime, endtime, ca);
                        currentLevelTimeEvents.AddTimeEvent(cte);
                    } 
                    else if (ev is AnimationEvent)
                    {
                        AnimationEvent ae = (AnimationEvent)ev;
                        // The end is the unscaled start plus 9999, so an entry at 10 s with
                        // SpeedUp 1.25 gets a start of 8 and an end of 10009.
                        AnimationTimeEvent aevent = new AnimationTimeEvent(startTime, ae.startTime + 9999f, ae.animationObjectName, ae.animationName, ae.loop);
                        currentLevelTimeEvents.AddTimeEvent(aevent);
                    }
                }
            }
        }

        public override void OnUpdate(GameTime gameTime)
        {
            // The intersection test runs only until the manager reports it has started.
            if (!Application.SunBurn.GetManager<TimeEventManager>(true).IsStarted)
            {
                // The trigger is the parent object's world box touching the player ball's bounding
                // sphere; with the event system disabled the manager never starts, so this test
                // repeats every frame.
                if (this.ParentObject.WorldBoundingBox.Intersects(((PlayGameState)Application.GameState).PlayerBall.WorldBoundingSphere))
                {
                    this.startMusicAndEvents();
                    
                }
            }
        }

        //Make the Music and the event system play 
        private void startMusicAndEvents()
        {
            if (this.enableEventSystem)
            {
                var currentLevelTimeEvents = Application.SunBurn.GetManager<TimeEventManager>(true);
                currentLevelTimeEvents.Start();
                
            }
        }

        private static float ComputeFrequency(float frequency)
        {
            // Returns 0.15 per remaining life of the play state's player, so 3 lives give 0.45 and
            // 0 lives give 0.
            return 0.15f * ((PlayGameState)Application.GameState).Player.Lives;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key "EventSystem" must match the one SetObjectData reads.
            info.AddValue("EventSystem", this.enableEventSystem);
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField(ref this.enableEventSystem, info, "EventSystem", true);
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // Builds the path Events/<level name>/Events and appends the loaded array, so each
            // call adds its entries to whatever the list already holds.
            this.timeEvents.AddRange(manager.Load<TimeEvent[]>("Events/" + GameTools.LevelNameFactory(((PlayGameState)Application.GameState).Level) + "/Events"));
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }

}
