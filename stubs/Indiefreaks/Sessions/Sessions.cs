// Stand-in for the Indiefreaks framework's sessions: local players identify themselves by pressing
// A or Start, a single-player session raises Starting/Started/Ended and creates player agents
// wired to the identified player's input. Sign-out is only raised through SignOut.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Logic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Sessions
{
    public enum LogicalPlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public enum SessionState
    {
        Created,
        InProgress,
        Paused,
        Ended
    }

    public class IdentifiedPlayer
    {
        public IdentifiedPlayer(PlayerInput input)
        {
            Input = input;
            DisplayName = Environment.UserName;
        }

        public PlayerInput Input { get; private set; }
        public string DisplayName { get; set; }
    }

    public class IdentifiedPlayerEventArgs : EventArgs
    {
        public IdentifiedPlayerEventArgs(IdentifiedPlayer identifiedPlayer)
        {
            IdentifiedPlayer = identifiedPlayer;
        }

        public IdentifiedPlayer IdentifiedPlayer { get; private set; }
    }

    public interface ISessionManager : IUpdatableManager
    {
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLogin;
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;
        event EventHandler<IdentifiedPlayerEventArgs> PlayerIdentificationEnded;
        event EventHandler SessionClosed;
        void BeginPlayerIdentification();
        void EndPlayerIdentification();
        void CreateSinglePlayerSession();
        void CloseSession();
    }

    public static class SessionManager
    {
        // In the order they identified themselves: the first is LogicalPlayerIndex.One.
        internal static readonly List<IdentifiedPlayer> IdentifiedPlayers = new List<IdentifiedPlayer>();

        public static Session CurrentSession { get; internal set; }

        public static IdentifiedPlayer GetIdentifiedPlayer(LogicalPlayerIndex index)
        {
            return (int)index < IdentifiedPlayers.Count ? IdentifiedPlayers[(int)index] : null;
        }
    }

    public class Session
    {
        internal Session(IdentifiedPlayer playerOne)
        {
            PlayerOne = playerOne;
        }

        public event EventHandler Starting;
        public event EventHandler Started;
        public event EventHandler Ended;

        public IdentifiedPlayer PlayerOne { get; private set; }
        public SessionState Status { get; private set; }

        public void StartSession()
        {
            Raise(Starting);
            Status = SessionState.InProgress;
            Raise(Started);
        }

        public void EndSession()
        {
            Status = SessionState.Ended;
            Raise(Ended);
        }

        public T CreatePlayerAgent<T>(IdentifiedPlayer identifiedPlayer) where T : PlayerAgent, new()
        {
            return new T { IdentifiedPlayer = identifiedPlayer, Input = identifiedPlayer.Input };
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Indiefreaks.Xna.Sessions.Local
{
    public class LocalSessionManager : BaseManager, ISessionManager
    {
        private bool _identifying;

        public LocalSessionManager(SceneInterface sceneInterface) : base(sceneInterface) { }

        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLogin;
        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;
        public event EventHandler<IdentifiedPlayerEventArgs> PlayerIdentificationEnded;
        public event EventHandler SessionClosed;

        public override Type ManagerType { get { return typeof(ISessionManager); } }

        public void BeginPlayerIdentification()
        {
            _identifying = true;
        }

        // Raises PlayerIdentificationEnded with the first identified player.
        public void EndPlayerIdentification()
        {
            _identifying = false;
            Raise(PlayerIdentificationEnded, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
        }

        public void CreateSinglePlayerSession()
        {
            SessionManager.CurrentSession = new Session(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
        }

        // Raises SessionClosed while the session is still current, then drops it.
        public void CloseSession()
        {
            if (SessionClosed != null)
            {
                SessionClosed(this, EventArgs.Empty);
            }
            SessionManager.CurrentSession = null;
        }

        // The sign-in service's sign-out: raises PlayerLogoff for the identified player of that pad.
        public void SignOut(PlayerIndex playerIndex)
        {
            IdentifiedPlayer player = SessionManager.IdentifiedPlayers.Find(p => p.Input.PlayerIndex == playerIndex);
            if (player != null)
            {
                SessionManager.IdentifiedPlayers.Remove(player);
                Raise(PlayerLogoff, player);
            }
        }

        // While identifying, A or Start on any player identifies that player.
        public void Update(GameTime gametime)
        {
            if (!_identifying)
            {
                return;
            }
            foreach (PlayerInput input in Application.Input.Players)
            {
                if (input.Buttons.A.IsPressed || input.Buttons.Start.IsPressed)
                {
                    IdentifiedPlayer player = SessionManager.IdentifiedPlayers.Find(p => p.Input == input);
                    if (player == null)
                    {
                        player = new IdentifiedPlayer(input);
                        SessionManager.IdentifiedPlayers.Add(player);
                    }
                    Raise(PlayerLogin, player);
                    return;
                }
            }
        }

        private void Raise(EventHandler<IdentifiedPlayerEventArgs> handler, IdentifiedPlayer player)
        {
            if (handler != null)
            {
                handler(this, new IdentifiedPlayerEventArgs(player));
            }
        }
    }
}
