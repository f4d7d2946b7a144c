/*
 * A scene object for animated meshes: each frame it updates, when submitted to the object manager
 * it gets an sgMotion animation component, and its bounds come from the first mesh's bounding
 * sphere scaled by a multiplier. That multiplier can be edited in the editor, recomputes the
 * bounds when set, and is saved and loaded with the object's serialized data.
 */
namespace PastRoller.SceneEntities
{
    using Microsoft.Xna.Framework;
    using sgMotionPlugin;
    using SynapseGaming.LightingSystem.Components;
    using SynapseGaming.LightingSystem.Core;
    using SynapseGaming.LightingSystem.Editor;
    using SynapseGaming.LightingSystem.Rendering;
    using SynapseGaming.LightingSystem.Serialization;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// An object container for S3D animations using sgMotion.
    /// </summary>
    [Serializable]
    [EditorCreatedObject]
    public class AnimationContainer : SceneObject
    {
        /// <summary>
        /// Scale applied to the first mesh's bounding sphere radius; defaults to 50 in the
        /// constructor.
        /// </summary>
        private float _boudingBoxMultiplier;

        public AnimationContainer()
        {
            _boudingBoxMultiplier = 50;
            UpdateType = UpdateType.PerFrame;
            Visibility = ObjectVisibility.All;
            StaticLightingType = StaticLightingType.Direct;
        }

        [EditorProperty(true, Description = "Bouding box multiplier", ToolTipText = "Set a bouding box multiplier")]
        public float BoundingBoxMultiplier
        {
            get { return _boudingBoxMultiplier; }
            set
            {
                _boudingBoxMultiplier = value; 
                // Make sure that the bounding box is recalculated when this value is changed!
                CalculateBounds();
            }
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            
            // The animation component is added only for the object manager; other managers leave
            // the components unchanged.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                Components.Add(new sgMotionAnimationComponent());
            }
        }

        protected override void CalculateObjectBounds(
            ref BoundingBox objectboundingbox, ref BoundingSphere objectboundingsphere)
        {
            // With no meshes, the bounds passed in by reference are left as they were.
            if (RenderableMeshes.Count > 0)
            {
                BoundingSphere bs = RenderableMeshes[0].MeshBoundingSphere;
                // e.g. radius 2 with multiplier 50 gives 100, and the box is the cube of side 200
                // around the sphere's center.
                bs.Radius = bs.Radius*_boudingBoxMultiplier;
                objectboundingbox = BoundingBox.CreateFromSphere(bs);
                objectboundingsphere = new BoundingSphere(bs.Center, bs.Radius);
            }
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            // Uses the same key that GetObjectData writes, so a saved multiplier is read back into
            // the field.
            SerializationHelper.DeserializeField(ref _boudingBoxMultiplier, info, "BoundingBoxMultiplier", true);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BoundingBoxMultiplier", _boudingBoxMultiplier);
        }
    }
}
