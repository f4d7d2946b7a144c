// Stand-in for the Indiefreaks framework's logic: agents are SunBurn components made of behaviours
// whose commands run at each update of the entity; a player agent carries a player's input.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Logic
{
    public abstract class Command
    {
        internal abstract void Execute();

        // A command run on this machine.
        public class ClientCommand : Command
        {
            private readonly Func<Command, object> _execute;

            public ClientCommand(Func<Command, object> execute)
            {
                _execute = execute;
            }

            internal override void Execute()
            {
                _execute(this);
            }
        }
    }

    public abstract class Behavior
    {
        private readonly List<Command> _commands = new List<Command>();

        public Agent Agent { get; internal set; }

        // Called once the agent is on its entity.
        public virtual void Initialize()
        {
        }

        protected void AddLocalCommand(Command command)
        {
            _commands.Add(command);
        }

        internal void Process()
        {
            foreach (Command command in _commands)
            {
                command.Execute();
            }
        }
    }

    public abstract class Agent : BaseComponentManualSerialization<ISceneEntity>
    {
        private readonly List<Behavior> _behaviors = new List<Behavior>();

        public void AddBehavior(Behavior behavior)
        {
            behavior.Agent = this;
            _behaviors.Add(behavior);
            if (ParentObject != null)
            {
                behavior.Initialize();
            }
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            foreach (Behavior behavior in _behaviors)
            {
                behavior.Initialize();
            }
        }

        // Runs every behaviour's commands; override to run them only at times.
        public override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            foreach (Behavior behavior in _behaviors)
            {
                behavior.Process();
            }
        }
    }

    public class PlayerAgent : Agent
    {
        public PlayerInput Input { get; set; }
        public IdentifiedPlayer IdentifiedPlayer { get; set; }
    }
}
