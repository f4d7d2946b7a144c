using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using PastRoller.Game;

namespace PastRoller.Managers
{
    /// <summary>
    /// ObjectManager is concerned with storing and organizing all non-static SceneObjects
    /// in the Lighting Engine Scene. It can perform queries and return organized collections
    /// of RenderableMeshes and SceneObjects.
    /// </summary>
    /// <seealso cref="IObjectManager">Parent Interface</seealso>
    /// <seealso cref="SceneObject">SceneObject</seealso>
    public class CustomObjectManager2 : IObjectManager
    {
        #region Private and Protected Members        

        /// <summary>
        /// Internal list of added objects used to manage dynamic additions/subtractions of
        /// SceneObjects via the Submit and Remove interfaces.
        /// </summary>
        private List<SceneEntity> _sceneEntities;
        /// <summary>
        /// Internal list of added objects used to manage dynamic additions of
        /// SceneObjects via the Submit interface. This is used to prevent adding objects while
        /// the entity list is being queried.  Objects are then dynamically added
        /// at the beginning of the object manager update process.
        /// </summary>
        private List<SceneEntity> _sceneEntitiesToAdd;
        /// <summary>
        /// Removals wait here just like additions and are applied at the start of Update. Update
        /// applies additions before removals, so an entity added and removed in the same frame ends
        /// up removed; submitting it again after its removal cancels that removal.
        /// </summary>
        private List<SceneEntity> _sceneEntitiesToRemove;

        private readonly IManagerServiceProvider _sceneInterface;

        private bool _inAction;
        private bool _isUpdated;

        private ISystemPreferences _preferences;

        #endregion

        #region Construction

        /// <summary>
        /// Basic Constructor, Instantiates all internal Collections.
        /// </summary>
        /// <param name="sceneInterface">An interface allowing visibility into the entire LE system.</param>
        public CustomObjectManager2(IManagerServiceProvider sceneInterface)
        {
            _sceneEntities = new List<SceneEntity>();
            _sceneEntitiesToAdd = new List<SceneEntity>();
            _sceneEntitiesToRemove = new List<SceneEntity>();

            _sceneInterface = sceneInterface;

            _inAction = false;
            _isUpdated = false;

            // Sets where this manager comes in the engine's manager processing order.
            ManagerProcessOrder = 50;
        }

        #endregion

        #region Actions / Submit / Stage

        /// <summary>
        /// Clear interface for IObjectManager.
        /// </summary>
        public void Clear()
        {
            // Only the master list is cleared. Queued additions and removals stay and are applied
            // on the next Update.
            _sceneEntities.Clear();
        }

        /// <summary>
        /// Move interface for IObjectManager.
        /// </summary>
        /// <param name="scene">SceneData object being submitted.</param>
        public void Move(IScene scene)
        {
        }

        /// <summary>
        /// Remove interface for SceneEntity.
        /// </summary>
        /// <param name="scene">SceneData object being submitted.</param>
        public void Remove(IScene scene)
        {
            // The scene is cleared and dropped only if it is the one last passed to
            // Submit(IScene). Any other scene is ignored.
            if (_scene == scene)
            {
                _scene.Clear();
                _scene = null;
            }
        }

        /// <summary>
        /// Remove interface for SceneObject. Removes a <see cref="SceneObject">SceneObject</see>
        /// from this IObjectManager.
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(SceneEntity obj)
        {
            _sceneEntitiesToRemove.Add(obj);
            _isUpdated = true;
            obj.OnRemovedFromManager(this);
        }

        private IScene _scene;

        /// <summary>
        /// Submit interface for IObjectManager. Tells the Lighting Engine to add
        /// all SceneObjects in this scene to this IObjectManager for rendering via the
        /// scene's default visibility filter.
        /// </summary>
        /// <param name="scene">SceneData object being submitted.</param>
        public void Submit(IScene scene)
        {
            _scene = scene;

            // Go through all entities and submit valid types
            foreach (ISceneEntityGroup group in _scene.EntityGroups)
            {
                foreach (ISceneEntity iSceneEntity in group.Entities)
                {
                    // This is a direct cast, so any entity in the scene that is not a SceneEntity
                    // throws InvalidCastException.
                    SceneEntity sceneEntity = (SceneEntity)iSceneEntity;

                    Submit(sceneEntity);
                }
            }
        }

        /// <summary>
        /// Submit interface for SceneObject. Tells the Lighting Engine to add
        /// SceneObject to this IObjectManager for rendering and shadow casting.
        /// </summary>
        /// <remarks>
        /// To add to this IObjectManager, call <see cref="IManagerService.Submit(SceneObject)">Submit</see>
        /// on the provided SceneInterface to ensure all systems are updated. Since the Lighting Engine uses
        /// IManagers for both rendering AND other functions, i.e. PhysicsObjectManager, AIManager, etc., Submit
        /// will perform the appropriate subset of tasks.  Submit is asynchronous and will tell the Lighting Engine
        /// to add the SceneObject at its convinence.
        /// </remarks>
        public void Submit(SceneEntity obj)
        {
            // The add is queued and becomes visible to Find only after the next unpaused Update.
            // OnSubmittedToManager fires at once, before the entity appears in any search.
            _sceneEntitiesToAdd.Add(obj);
            _sceneEntitiesToRemove.Remove(obj);
            _isUpdated = true;

            obj.OnSubmittedToManager(this);
        }

        /// <summary>
        /// Unload interface for IObjectManager. Clears all internal collections.
        /// </summary>
        public void Unload()
        {
            _sceneEntitiesToAdd.Clear();
            _sceneEntitiesToRemove.Clear();
            Clear();
        }

        #endregion

        #region Other IObjectManager Interfaces

        public bool AutoOptimize { get; set; }

        /// <summary>
        /// Interface for IObjectManager.
        /// </summary>
        public bool RequiresOptimization
        {
            get { return false; }
        }

        /// <summary>
        /// WorldBoundingBox interface for IObjectManager.
        /// Retrieves the composite bounding box for all SceneObjects in this Manager.
        /// </summary>
        public BoundingBox WorldBoundingBox { get { return new BoundingBox(); } }

        /// <summary>
        /// Resize Interface for IObjectManager
        /// </summary>
        /// <param name="worldboundingbox">the desired new world bounds</param>
        /// <param name="worldtreemaxdepth">the desired new tree depth</param>
        public void Resize(BoundingBox worldboundingbox, int worldtreemaxdepth)
        {
        }
        #endregion

        #region Update & Find

        /// <summary>
        /// Update interface for IObjectManager.
        /// </summary>
        /// <param name="gametime">XNA Framework GameTime structure containing timing data for this
        /// update frame.</param>
        public void Update(GameTime gametime)
        {
            // While paused, queued changes stay pending and no entity is updated.
            if (GameApplication.IsPaused)
            {
                return;
            }

            // Queued changes are applied only when no Find is running, because changing
            // _sceneEntities during a query's foreach would throw.
            if (_isUpdated && !_inAction)
            {
                // add the new objects to the master collection
                foreach (var sceneEntity in _sceneEntitiesToAdd)
                {
                    // Contains avoids duplicates when the same entity is submitted twice or is
                    // already present, at a cost linear in the list size.
                    if (!_sceneEntities.Contains(sceneEntity))
                    {
                        _sceneEntities.Add(sceneEntity);
                    }
                }

                foreach (var sceneEntity in _sceneEntitiesToRemove)
                {
                    _sceneEntities.Remove(sceneEntity);
                }

                // done with the temp collections now so release them
                _sceneEntitiesToAdd.Clear();
                _sceneEntitiesToRemove.Clear();

                _isUpdated = false;
            }

            foreach (var obj in _sceneEntities)
            {
                // Static entities are stored and searchable but are never updated here.
                if (obj.UpdateType == UpdateType.Dynamic)
                {
                    obj.Update(gametime);
                }
            }
        }

        /// <summary>
        /// Determines if an obj of interest ie an obj to find in the tree fits the specified filter
        /// </summary>
        /// <param name="sceneEntity">obj of interest</param>
        /// <param name="objectFilter">filter options that this object manger can use to screen objects</param>
        /// <returns>returns true if the obj of interest is to be included in the find operation</returns>
        private bool ApplyObjectFilter(SceneEntity sceneEntity, ObjectFilter objectFilter)
        {
            switch (objectFilter)
            {
                case ObjectFilter.All:
                    return true;
                case ObjectFilter.DynamicObject:
                    return (sceneEntity.UpdateType == UpdateType.Dynamic);
                case ObjectFilter.StaticObject:
                    return (sceneEntity.UpdateType == UpdateType.Static);
                // Every light filter returns true without checking the entity's type, so these
                // filters give the same result as All.
                case ObjectFilter.SceneLight:
                case ObjectFilter.ShadowLight:
                case ObjectFilter.HeroLight:
                case ObjectFilter.AttractLight:
                case ObjectFilter.AmbientLight:
                    return true;
                default:
                    return false;
            }
        }

        public void Find(List<SceneEntity> foundobjects, BoundingFrustum worldbounds, ObjectFilter objectfilter)
        {
            // _inAction keeps Update from applying queued changes during the search. It is not
            // reset if the search throws.
            _inAction = true;

            // FastFrustum is built once per call and tested against each entity's box. The filter
            // runs only for entities that pass the bounds test.
            FastFrustum frustum = new FastFrustum(worldbounds);
            foreach (SceneEntity sceneEntity in _sceneEntities.AsReadOnly())
            {
                if (frustum.Intersects(sceneEntity.WorldBoundingBox) && ApplyObjectFilter(sceneEntity, objectfilter))
                {
                    foundobjects.Add(sceneEntity);
                }
            }

            _inAction = false;
        }

        public void Find(List<SceneEntity> foundobjects, BoundingBox worldbounds, ObjectFilter objectfilter)
        {
            _inAction = true;

            foreach (var sceneEntity in _sceneEntities.AsReadOnly())
            {
                if (worldbounds.Intersects(sceneEntity.WorldBoundingBox) && ApplyObjectFilter(sceneEntity, objectfilter))
                {
                    foundobjects.Add(sceneEntity);
                }
            }

            _inAction = false;
        }

        public void Find(List<SceneEntity> foundobjects, ObjectFilter objectfilter)
        {
            _inAction = true;

            foreach (var sceneEntity in _sceneEntities.AsReadOnly())
            {
                if (ApplyObjectFilter(sceneEntity, objectfilter))
                {
                    foundobjects.Add(sceneEntity);
                }
            }

            _inAction = false;
        }

        /// <summary>
        /// FindFast interface for IObjectManager, returns all SceneObjects stored in this manager.
        /// </summary>
        /// <param name="foundobjects"></param>
        public void FindFast(List<SceneEntity> foundobjects)
        {
            _inAction = true;

            // The caller gets the same entity instances in stored order, with no filtering.
            foundobjects.AddRange(_sceneEntities);

            _inAction = false;
        }

        /// <summary>
        /// FindFast interface for IObjectManager, returns all SceneObjects stored in this manager
        /// that intersect the given bounds.
        /// </summary>
        /// <param name="foundobjects"></param>
        /// <param name="worldbounds"></param>
        public void FindFast(List<SceneEntity> foundobjects, BoundingBox worldbounds)
        {
            _inAction = true;
            foreach (SceneEntity sceneEntity in _sceneEntities.AsReadOnly())
            {
                if (worldbounds.Intersects(sceneEntity.WorldBoundingBox))
                {
                    foundobjects.Add(sceneEntity);
                }
            }
            _inAction = false;
        }

        /// <summary>
        /// Move interface for SceneObject.
        /// </summary>
        /// <param name="obj"></param>
        public void Move(SceneEntity obj)
        {
        }

        public void Optimize(int worldtreemaxdepth)
        {
        }

        public void Optimize()
        {
        }
        #endregion

        #region IManager

        /// <summary>
        /// Inherited Interface necessary to be an IManager.
        /// </summary>
        public int ManagerProcessOrder { get; set; }

        /// <summary>
        /// Inherited Interface for IManager to declare the intended type of this IManager.
        /// </summary>
        public Type ManagerType
        {
            get { return typeof(IObjectManager); }
        }

        /// <summary>
        /// Inherited Interface for an IManager to work internally with the Lighting Engine.
        /// Provides an interface into the LE System that is scene specific.
        /// </summary>
        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return _sceneInterface; }
        }

        /// <summary>
        /// Inherited Interface for an IManager to apply precision preferences.
        /// </summary>
        /// <param name="preferences">Preferences to apply.</param>
        public void ApplyPreferences(ISystemPreferences preferences)
        {
            _preferences = preferences;
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {

        }

        public void EndFrameRendering()
        {

        }

        /// <summary>
        /// Only SceneObject entities add meshes. Other SceneEntity types found by the search add
        /// nothing.
        /// </summary>
        private void SceneEntitiesToRenderableMeshes(List<SceneEntity> sceneEntities, List<RenderableMesh> renderableMeshes)
        {
            foreach (var sceneEntity in sceneEntities)
            {
                if (sceneEntity is SceneObject)
                {
                    foreach (RenderableMesh renderableMesh in ((SceneObject)sceneEntity).RenderableMeshes)
                    {
                        renderableMeshes.Add(renderableMesh);
                    }
                }
            }
        }
        /// <summary>
        /// The mesh searches run the entity search into a new temporary list each call, then
        /// flatten it into meshes.
        /// </summary>
        public void Find(List<RenderableMesh> foundobjects, ObjectFilter objectfilter)
        {
            List<SceneEntity> sceneEntities = new List<SceneEntity>();
            Find(sceneEntities, objectfilter);

            SceneEntitiesToRenderableMeshes(sceneEntities, foundobjects);
        }

        public void Find(List<RenderableMesh> foundobjects, BoundingBox worldbounds, ObjectFilter objectfilter)
        {
            List<SceneEntity> sceneEntities = new List<SceneEntity>();
            Find(sceneEntities, worldbounds, objectfilter);

            SceneEntitiesToRenderableMeshes(sceneEntities, foundobjects);
        }

        public void Find(List<RenderableMesh> foundobjects, BoundingFrustum worldbounds, ObjectFilter objectfilter)
        {
            List<SceneEntity> sceneEntities = new List<SceneEntity>();
            Find(sceneEntities, worldbounds, objectfilter);

            SceneEntitiesToRenderableMeshes(sceneEntities, foundobjects);
        }

        public void FindFast(List<RenderableMesh> foundobjects)
        {
            List<SceneEntity> sceneEntities = new List<SceneEntity>();
            FindFast(sceneEntities);

            SceneEntitiesToRenderableMeshes(sceneEntities, foundobjects);
        }

        public void FindFast(List<RenderableMesh> foundobjects, BoundingBox worldbounds)
        {
            List<SceneEntity> sceneEntities = new List<SceneEntity>();
            FindFast(sceneEntities, worldbounds);

            SceneEntitiesToRenderableMeshes(sceneEntities, foundobjects);
        }

        #endregion

        #region Additional Functionality

        /// <summary>
        /// The search returns true on the first UniqueId match even when the cast gives null, so
        /// obj can be null with a true result. Pending additions are not searched.
        /// </summary>
        public bool Find<TCastType>(int uniqueid, out TCastType obj) where TCastType : class
        {
            foreach (var sceneEntity in _sceneEntities)
            {
                if (sceneEntity.UniqueId == uniqueid)
                {
                    obj = sceneEntity as TCastType;
                    return true;
                }
            }

            obj = null;
            return false;
        }

        public bool Find<TCastType>(string name, bool onlysearchdynamicobjects, out TCastType obj) where TCastType : class
        {
            foreach (var sceneEntity in _sceneEntities)
            {
                // The first entity whose name matches is returned. Duplicate names are not
                // detected.
                if (onlysearchdynamicobjects == false || (onlysearchdynamicobjects && sceneEntity.UpdateType == UpdateType.Dynamic))
                {
                    if (sceneEntity.Name == name)
                    {
                        obj = sceneEntity as TCastType;
                        return true;
                    }
                }
            }

            obj = null;
            return false;
        }

        /// <summary>
        /// A null result means either no match or a match of a different type. The two cases cannot
        /// be told apart.
        /// </summary>
        public TCastType Find<TCastType>(int uniqueid) where TCastType : class
        {
            foreach (var sceneEntity in _sceneEntities)
            {
                if (sceneEntity.UniqueId == uniqueid)
                {
                    return sceneEntity as TCastType;
                }
            }

            return null;
        }

        public TCastType Find<TCastType>(string name, bool onlysearchdynamicobjects) where TCastType : class
        {
            foreach (var sceneEntity in _sceneEntities)
            {
                if (onlysearchdynamicobjects == false || (onlysearchdynamicobjects && sceneEntity.UpdateType == UpdateType.Dynamic))
                {
                    if (sceneEntity.Name == name)
                    {
                        return sceneEntity as TCastType;
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
