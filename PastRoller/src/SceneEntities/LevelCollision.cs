/*
 * Feeds the level's mesh geometry into the collision manager. When the object is submitted to the
 * object manager, every vertex of each renderable mesh is read back from its vertex buffer and
 * transformed into world space. Each point is then added to FPCollisionManager as a collision
 * coordinate. The object itself stays out of SunBurn collision and is rendered only as a shadow
 * caster.
 */
using System;
using PastRoller.Managers;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Core;

namespace PastRoller.SceneEntities
{
    [Serializable]
    [EditorCreatedObject]
    public class LevelCollision : SceneObject
    {
        protected override void Init(string name, bool infinitebounds)
        {
            base.Init(name, infinitebounds);

            UpdateType = UpdateType.Automatic;
            Visibility = ObjectVisibility.RenderShadowCaster;
            CollisionType = CollisionType.None;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // This hook also runs for other managers, but only the object manager submission reads
            // the vertices, so the coordinates are added once per such submission.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                foreach (RenderableMesh rm in RenderableMeshes)
                {
                    VertexPositionNormalTextureBump[] vtc = new VertexPositionNormalTextureBump[rm.VertexCount];
                    // The read starts at the mesh's own base vertex within the shared buffer and
                    // takes only the mesh's own VertexCount.
                    rm.VertexBuffer.GetData<VertexPositionNormalTextureBump>(rm.VertexStreamOffset + rm.VertexBase * rm.VertexBuffer.VertexDeclaration.VertexStride, vtc, 0, rm.VertexCount, rm.VertexBuffer.VertexDeclaration.VertexStride);
                    foreach (VertexPositionNormalTextureBump v in vtc)
                    {
                        // Applying MeshToObject and then World takes each vertex from mesh space
                        // to world space, the space the ball's X lookups use.
                        Vector3 coord = Vector3.Transform(v.Position, rm.MeshToObject*World);
                        Application.SunBurn.GetManager<FPCollisionManager>().AddCollisionCoord(coord);
                    }
                }
            }
        }
    }
}
