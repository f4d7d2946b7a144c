// Stand-in for the Indiefreaks framework's game states and content hosts: a state holds layers and
// the content hosts it pre-loads with its own content manager; the application loads them one
// per frame, then raises LoadingCompleted. A catalogue loads a host at once.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    public interface IContentHost
    {
        void LoadContent(IContentCatalogue catalogue, ContentManager manager);
        void UnloadContent(IContentCatalogue catalogue);
    }

    public interface IContentCatalogue
    {
        void Add(IContentHost host);
    }

    public class GameState : IContentCatalogue, IDisposable
    {
        private readonly List<Layer> _layers = new List<Layer>();
        private readonly Queue<IContentHost> _preLoaded = new Queue<IContentHost>();
        private readonly List<IContentHost> _loaded = new List<IContentHost>();
        private readonly ContentManager _content;
        private int _preLoadedDone;

        public GameState(string name, Application application)
        {
            Name = name;
            Application = application;
            _content = new ContentManager(application.Services, application.Content.RootDirectory);
        }

        // The resolution and detail arguments are kept by the real engine only.
        public GameState(string name, Application application, bool fullScreen, int width, int height, DetailPreference effectDetail, DetailPreference shadowDetail)
            : this(name, application)
        {
        }

        public event EventHandler LoadingCompleted;

        public string Name { get; private set; }
        public Application Application { get; private set; }
        public SceneInterface SunBurn { get { return Application.SunBurn; } }
        public bool IsLoadingComplete { get; private set; }

        public float LoadingPercentage
        {
            get { return _preLoaded.Count == 0 ? 100f : _preLoadedDone * 100f / (_preLoadedDone + _preLoaded.Count); }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        // A layer that is a content host is pre-loaded with the state.
        public void AddLayer(Layer layer)
        {
            _layers.Add(layer);
            IContentHost host = layer as IContentHost;
            if (host != null)
            {
                PreLoad(host);
            }
        }

        // Queued while the state loads; loaded at once once it has finished loading.
        public void PreLoad(IContentHost host)
        {
            if (IsLoadingComplete)
            {
                ((IContentCatalogue)this).Add(host);
            }
            else
            {
                _preLoaded.Enqueue(host);
            }
        }

        void IContentCatalogue.Add(IContentHost host)
        {
            _loaded.Add(host);
            host.LoadContent(this, _content);
        }

        // Loads the next pre-loaded host; true once none is left.
        internal bool LoadNext()
        {
            if (_preLoaded.Count > 0)
            {
                _preLoadedDone++;
                ((IContentCatalogue)this).Add(_preLoaded.Dequeue());
            }
            return _preLoaded.Count == 0;
        }

        internal void CompleteLoading()
        {
            IsLoadingComplete = true;
            OnLoadingCompleted();
        }

        protected virtual void OnLoadingCompleted()
        {
            if (LoadingCompleted != null)
            {
                LoadingCompleted(this, EventArgs.Empty);
            }
        }

        internal void UpdateWithLayers(GameTime gameTime)
        {
            Update(gameTime);
            foreach (Layer layer in _layers.ToArray())
            {
                layer.Update(gameTime);
            }
        }

        internal void DrawLayers(GameTime gameTime)
        {
            foreach (Layer layer in _layers.ToArray())
            {
                if (layer.IsVisible)
                {
                    layer.BeginDraw(gameTime);
                    layer.Draw(gameTime);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Unloads the hosts and the content this state loaded.
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IContentHost host in _loaded)
                {
                    host.UnloadContent(this);
                }
                _loaded.Clear();
                _layers.Clear();
                _content.Unload();
            }
        }
    }
}
