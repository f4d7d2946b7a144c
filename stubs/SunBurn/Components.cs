// Stand-in for the SunBurn engine's entity components: a component base and the collection that
// initialises, attaches and updates components with their entity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Components
{
    public abstract class BaseComponent
    {
        internal ISceneEntity Parent;

        public virtual void OnInitialize() { }
        public virtual void OnAddedToParentObject() { }
        public virtual void OnRemovedFromParentObject() { }
        public virtual void OnUpdate(GameTime gameTime) { }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }
        public virtual void SetObjectData(SerializationInfo info, StreamingContext context) { }
    }

    public abstract class BaseComponentManualSerialization<T> : BaseComponent where T : class
    {
        public T ParentObject { get { return Parent as T; } }
    }

    public class ComponentCollection : IEnumerable<BaseComponent>
    {
        private readonly ISceneEntity _owner;
        private readonly List<BaseComponent> _components = new List<BaseComponent>();

        public ComponentCollection(ISceneEntity owner)
        {
            _owner = owner;
        }

        public int Count { get { return _components.Count; } }

        public void Add(BaseComponent component)
        {
            _components.Add(component);
            component.Parent = _owner;
            component.OnInitialize();
            component.OnAddedToParentObject();
        }

        public bool Remove(BaseComponent component)
        {
            if (!_components.Remove(component))
            {
                return false;
            }
            component.OnRemovedFromParentObject();
            component.Parent = null;
            return true;
        }

        public void Clear()
        {
            foreach (BaseComponent component in _components.ToList())
            {
                Remove(component);
            }
        }

        // required: throw when the entity has no component of that type.
        public T GetComponent<T>(bool required) where T : class
        {
            T component = _components.OfType<T>().FirstOrDefault();
            if (component == null && required)
            {
                throw new InvalidOperationException("No component of type " + typeof(T).Name);
            }
            return component;
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnUpdate(gameTime);
            }
        }

        public IEnumerator<BaseComponent> GetEnumerator() { return _components.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
