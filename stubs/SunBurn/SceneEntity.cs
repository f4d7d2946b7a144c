// Stand-in for the SunBurn engine's scene entities and objects: World and bounds (from meshes,
// following World), components updated with their entity, model meshes and the object manager contract.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Serialization;

namespace SynapseGaming.LightingSystem.Collision
{
    public enum CollisionType
    {
        None,
        Collide
    }
}

namespace SynapseGaming.LightingSystem.Rendering
{
    // Every kind other than Static is updated each frame: the others are names for Dynamic.
    public enum UpdateType
    {
        Static = 0,
        Dynamic = 1,
        Automatic = Dynamic,
        PerFrame = Dynamic,
        Process = Dynamic,
        RenderObject = Dynamic
    }

    public enum ObjectVisibility
    {
        None = 0,
        Rendered = 1,
        RenderShadowCaster = 2,
        RenderedAndCastShadows = 3,
        All = RenderedAndCastShadows
    }

    public enum StaticLightingType
    {
        None,
        Direct
    }

    public enum ObjectFilter
    {
        All,
        DynamicObject,
        StaticObject,
        SceneLight,
        ShadowLight,
        HeroLight,
        AttractLight,
        AmbientLight
    }

    public class FastFrustum
    {
        private readonly BoundingFrustum _frustum;

        public FastFrustum(BoundingFrustum frustum)
        {
            _frustum = frustum;
        }

        public bool Intersects(BoundingBox box)
        {
            return _frustum.Intersects(box);
        }
    }

    public interface IObjectManager : IUpdatableManager
    {
        void Submit(SceneEntity obj);
        void Submit(IScene scene);
        void Remove(SceneEntity obj);
        void Remove(IScene scene);
        void Move(SceneEntity obj);
        void FindFast(List<SceneEntity> foundobjects);
        TCastType Find<TCastType>(string name, bool onlysearchdynamicobjects) where TCastType : class;
        void BeginFrameRendering(ISceneState scenestate);
        void EndFrameRendering();
    }

    public interface ISceneEntity
    {
        string Name { get; set; }
        int UniqueId { get; }
        Matrix World { get; set; }
        BoundingBox WorldBoundingBox { get; }
        BoundingSphere WorldBoundingSphere { get; }
        ComponentCollection Components { get; }
    }

    public class SceneEntity : ISceneEntity
    {
        // Bounds of an entity without meshes: a unit box and sphere around its World position.
        public static readonly BoundingBox DefaultBoundingBox = new BoundingBox(-Vector3.One, Vector3.One);
        public static readonly BoundingSphere DefaultBoundingSphere = new BoundingSphere(Vector3.Zero, 1f);

        private static int _nextUniqueId;
        private Matrix _world = Matrix.Identity;

        public SceneEntity()
        {
            UniqueId = ++_nextUniqueId;
            Components = new ComponentCollection(this);
            UpdateType = UpdateType.Dynamic;
            Init(null, false);
        }

        public string Name { get; set; }
        public int UniqueId { get; private set; }
        public UpdateType UpdateType { get; set; }
        public ComponentCollection Components { get; private set; }

        public Matrix World
        {
            get { return _world; }
            set { _world = value; CalculateBounds(); }
        }

        public BoundingSphere ObjectBoundingSphere { get; private set; }
        public BoundingBox WorldBoundingBox { get; private set; }
        public BoundingSphere WorldBoundingSphere { get; private set; }

        protected virtual void Init(string name, bool infinitebounds)
        {
            Name = name;
            CalculateBounds();
        }

        public void CalculateBounds()
        {
            BoundingBox box = DefaultBoundingBox;
            BoundingSphere sphere = DefaultBoundingSphere;
            CalculateObjectBounds(ref box, ref sphere);
            ObjectBoundingSphere = sphere;
            WorldBoundingSphere = sphere.Transform(_world);
            Vector3[] corners = box.GetCorners();
            Vector3.Transform(corners, ref _world, corners);
            WorldBoundingBox = BoundingBox.CreateFromPoints(corners);
        }

        protected virtual void CalculateObjectBounds(ref BoundingBox objectboundingbox, ref BoundingSphere objectboundingsphere)
        {
        }

        public virtual void OnSubmittedToManager(IManagerService manager)
        {
        }

        public virtual void OnRemovedFromManager(IManagerService manager)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            Components.Update(gameTime);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("World", _world);
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            string name = Name;
            Matrix world = _world;
            SerializationHelper.DeserializeField(ref name, info, "Name", true);
            SerializationHelper.DeserializeField(ref world, info, "World", true);
            Name = name;
            World = world;
        }
    }

    public class SceneObject : SceneEntity
    {
        private RenderableMeshCollection _renderableMeshes;

        public SceneObject()
        {
        }

        public SceneObject(string name)
        {
            Name = name;
        }

        // Created on first use: bounds are first computed from the base constructor.
        public RenderableMeshCollection RenderableMeshes
        {
            get { return _renderableMeshes ?? (_renderableMeshes = new RenderableMeshCollection(this)); }
        }
        public ObjectVisibility Visibility { get; set; } = ObjectVisibility.RenderedAndCastShadows;
        public StaticLightingType StaticLightingType { get; set; }
        public CollisionType CollisionType { get; set; }

        // One RenderableMesh per part of the model mesh, placed by the mesh's bone.
        public void AddModelMesh(ModelMesh mesh, MeshEffect effect)
        {
            Matrix meshToObject = Matrix.Identity;
            for (ModelBone bone = mesh.ParentBone; bone != null; bone = bone.Parent)
            {
                meshToObject *= bone.Transform;
            }
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                RenderableMeshes.Add(new RenderableMesh
                {
                    VertexBuffer = part.VertexBuffer,
                    IndexBuffer = part.IndexBuffer,
                    VertexBase = part.VertexOffset,
                    VertexCount = part.NumVertices,
                    StartIndex = part.StartIndex,
                    PrimitiveCount = part.PrimitiveCount,
                    MeshToObject = meshToObject,
                    MeshBoundingSphere = mesh.BoundingSphere,
                    Effect = effect ?? new MeshEffect()
                });
            }
        }

        protected override void CalculateObjectBounds(ref BoundingBox objectboundingbox, ref BoundingSphere objectboundingsphere)
        {
            if (RenderableMeshes.Count == 0)
            {
                return;
            }
            objectboundingsphere = RenderableMeshes.Select(m => m.MeshBoundingSphere.Transform(m.MeshToObject)).Aggregate(BoundingSphere.CreateMerged);
            objectboundingbox = BoundingBox.CreateFromSphere(objectboundingsphere);
        }

        public virtual void RenderCustomPass(ISceneState scenestate)
        {
        }
    }

    public class RenderableMeshCollection : Collection<RenderableMesh>
    {
        private readonly SceneEntity _owner;

        public RenderableMeshCollection(SceneEntity owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, RenderableMesh item)
        {
            base.InsertItem(index, item);
            _owner.CalculateBounds();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _owner.CalculateBounds();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _owner.CalculateBounds();
        }
    }

    public class RenderableMesh
    {
        public VertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public int VertexStreamOffset { get; set; }
        public int VertexBase { get; set; }
        public int VertexCount { get; set; }
        public int StartIndex { get; set; }
        public int PrimitiveCount { get; set; }
        public Matrix MeshToObject { get; set; } = Matrix.Identity;
        public BoundingSphere MeshBoundingSphere { get; set; }
        public MeshEffect Effect { get; set; } = new MeshEffect();
    }

    // A mesh's effect: parameters only keep the values they are given.
    public class MeshEffect
    {
        public MeshEffectParameterCollection Parameters { get; } = new MeshEffectParameterCollection();
    }

    public class MeshEffectParameterCollection
    {
        private readonly Dictionary<string, MeshEffectParameter> _parameters = new Dictionary<string, MeshEffectParameter>();

        public MeshEffectParameter this[string name]
        {
            get
            {
                MeshEffectParameter parameter;
                if (!_parameters.TryGetValue(name, out parameter))
                {
                    _parameters[name] = parameter = new MeshEffectParameter();
                }
                return parameter;
            }
        }
    }

    public class MeshEffectParameter
    {
        public object Value { get; private set; }

        public void SetValue(object value)
        {
            Value = value;
        }
    }

    public struct VertexPositionNormalTextureBump : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Vector3 Tangent;
        public Vector3 Binormal;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0));

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
