// Stand-in for the SunBurn engine's scene interface and its managers: manager lookup and update,
// and a plain renderer that draws no 3D but calls RenderCustomPass on every held object.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public interface ISystemPreferences
    {
    }

    public interface IManager
    {
        void ApplyPreferences(ISystemPreferences preferences);
        void Clear();
        void Unload();
    }

    public interface IManagerService : IManager
    {
        Type ManagerType { get; }
        int ManagerProcessOrder { get; set; }
        IManagerServiceProvider OwnerSceneInterface { get; }
    }

    public interface IUpdatableManager : IManagerService
    {
        void Update(GameTime gametime);
    }

    public interface IManagerServiceProvider
    {
        T GetManager<T>();
        T GetManager<T>(bool required);
    }

    public enum RenderingSystemType
    {
        Forward,
        Deferred
    }

    public class SceneInterface : IManagerServiceProvider
    {
        private readonly List<IManagerService> _managers = new List<IManagerService>();
        private readonly List<SceneEntity> _found = new List<SceneEntity>();

        public SceneInterface()
        {
            ActiveSceneInterface = this;
        }

        public static SceneInterface ActiveSceneInterface { get; set; }

        public SceneEditor Editor { get; } = new SceneEditor();

        public IObjectManager ObjectManager { get { return GetManager<IObjectManager>(); } }
        public AudioManager AudioManager { get { return GetManager<AudioManager>(); } }
        public AvatarManager AvatarManager { get { return GetManager<AvatarManager>(); } }
        public PostProcessManager PostProcessManager { get { return GetManager<PostProcessManager>(); } }

        // No default object manager: the game always brings its own (CustomObjectManager2).
        public void CreateDefaultManagers(RenderingSystemType renderingSystemType, bool createEditor)
        {
            // renderingSystemType and createEditor are ignored, so no renderer or editor is made,
            // unlike SunBurn, where they pick forward or deferred rendering and whether the editor
            // is created.
            AddManager(new AudioManager(this));
            AddManager(new AvatarManager(this));
            AddManager(new PostProcessManager(this));
        }

        // A manager replaces any held manager of the same ManagerType.
        public void AddManager(IManagerService manager)
        {
            _managers.RemoveAll(m => m.ManagerType == manager.ManagerType);
            _managers.Add(manager);
        }

        public void AddManager<T>(T manager) where T : IManagerService
        {
            AddManager((IManagerService)manager);
        }

        public void RemoveManager(IManagerService manager)
        {
            _managers.Remove(manager);
        }

        public T GetManager<T>()
        {
            return GetManager<T>(false);
        }

        public T GetManager<T>(bool required)
        {
            IManagerService found = _managers.FirstOrDefault(m => m.ManagerType == typeof(T)) ?? _managers.FirstOrDefault(m => m is T);
            if (found == null && required)
            {
                throw new InvalidOperationException("No manager of type " + typeof(T).Name);
            }
            return found == null ? default(T) : (T)found;
        }

        public void Update(GameTime gameTime)
        {
            foreach (IUpdatableManager manager in _managers.OfType<IUpdatableManager>().OrderBy(m => m.ManagerProcessOrder).ToList())
            {
                manager.Update(gameTime);
            }
        }

        public void Render(ISceneState state)
        {
            IObjectManager objectManager = ObjectManager;
            if (objectManager == null)
            {
                return;
            }
            objectManager.BeginFrameRendering(state);
            _found.Clear();
            objectManager.FindFast(_found);
            foreach (SceneEntity entity in _found)
            {
                (entity as SceneObject)?.RenderCustomPass(state);
            }
            objectManager.EndFrameRendering();
        }

        public void Unload()
        {
            foreach (IManagerService manager in _managers.ToList())
            {
                manager.Unload();
            }
        }

        public void Clear()
        {
            foreach (IManagerService manager in _managers.ToList())
            {
                manager.Clear();
            }
        }
    }

    public interface ISceneState
    {
        GameTime GameTime { get; }
        Matrix View { get; }
        Matrix Projection { get; }
        Matrix ViewProjection { get; }
    }

    public class SceneState : ISceneState
    {
        public GameTime GameTime { get; set; } = new GameTime();
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public Matrix ViewProjection { get { return View * Projection; } }
    }

    // Base of the plain default managers: registered under their own type.
    public abstract class BaseManager : IManagerService
    {
        protected BaseManager(IManagerServiceProvider sceneInterface)
        {
            OwnerSceneInterface = sceneInterface;
        }

        public virtual Type ManagerType { get { return GetType(); } }
        public int ManagerProcessOrder { get; set; }
        public IManagerServiceProvider OwnerSceneInterface { get; private set; }
        public virtual void ApplyPreferences(ISystemPreferences preferences) { }
        public virtual void Clear() { }
        public virtual void Unload() { Clear(); }
    }

    public class AudioManager : BaseManager
    {
        public AudioManager(IManagerServiceProvider sceneInterface) : base(sceneInterface) { }
    }

    public class AvatarManager : BaseManager
    {
        public AvatarManager(IManagerServiceProvider sceneInterface) : base(sceneInterface) { }
    }

    public class HighDynamicRangePostProcessor
    {
    }

    public class PostProcessManager : BaseManager
    {
        public PostProcessManager(IManagerServiceProvider sceneInterface) : base(sceneInterface) { }

        public List<HighDynamicRangePostProcessor> PostProcessors { get; } = new List<HighDynamicRangePostProcessor>();

        public void AddPostProcessor(HighDynamicRangePostProcessor postProcessor)
        {
            PostProcessors.Add(postProcessor);
        }

        public override void Clear()
        {
            PostProcessors.Clear();
        }
    }

    public static class SunBurnCoreSystem
    {
        private static readonly List<object> _plugins = new List<object>();

        public static void ManuallyLoadPlugin<T>() where T : new()
        {
            if (!_plugins.OfType<T>().Any())
            {
                _plugins.Add(new T());
            }
        }
    }
}
