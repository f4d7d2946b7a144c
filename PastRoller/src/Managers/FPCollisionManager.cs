/*
 * Keeps a set of 3D collision points keyed by their X coordinate, with at most one point per X.
 * For each X it stores the point with the highest Y. A sorted list of those X keys lets
 * GetCollisionPoint find the points on either side of a query X. It then linearly interpolates a
 * height between them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LannoRix.Utils;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.Managers
{
    public class FPCollisionManager : IManagerService
    {
        SceneInterface sceneInterface = null;
        /// <summary>
        /// Point for each distinct X; orderedCollisionPoints holds the same keys in ascending order
        /// and must stay in step with it.
        /// </summary>
        public Dictionary<float, Vector3> collisionPoints;
        List<float> orderedCollisionPoints;
        
        public FPCollisionManager(SceneInterface sceneInterface)
        {
            this.sceneInterface = sceneInterface;
            collisionPoints = new Dictionary<float, Vector3>();
            orderedCollisionPoints = new List<float>();
            ManagerProcessOrder = 10;
        }

        #region IManager Members
        public void Unload()
        {
            Clear();
        }
        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }
        public void Clear()
        {
            collisionPoints.Clear();
            orderedCollisionPoints.Clear();
        }
        #endregion

        #region IManagerService Members

        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return sceneInterface; }
        }
        public Type ManagerType
        {
            get { return typeof(FPCollisionManager); }
        }

        public int ManagerProcessOrder { get; set; }

        #endregion
        
        /// <summary>
        /// On a duplicate X the stored point is replaced only if the new one has a higher Y, so the
        /// list does not change. A new X is appended and the key list is re-sorted, so each insert
        /// costs a full sort.
        /// </summary>
        public void AddCollisionCoord (Vector3 position)
        {
            if (collisionPoints.ContainsKey(position.X))
            {
                if (collisionPoints[position.X].Y < position.Y)
                {
                    collisionPoints[position.X] = position;
                }
            }
            else
            {
                collisionPoints.Add(position.X, position);
                orderedCollisionPoints.Add(position.X);
                orderedCollisionPoints.Sort();
            }
        }
        
        /// <summary>
        /// Scans the sorted X keys for the first one at or above x. If a lower key exists, it
        /// interpolates Y between the two neighbours and takes Z from the upper one.
        /// </summary>
        public Vector3 GetCollisionPoint (float x)
        {
            int c = orderedCollisionPoints.Count;
            for (int i=0;i<c;i++)
            {
                if (orderedCollisionPoints[i] >= x)
                {
                    // Worked case: points (0,2,0) and (10,6,0) with x = 5 give range 10, offset
                    // 0.5 and Y = Lerp(2,6,0.5) = 4, returning (5,4,0).
                    if (i > 0)
                    {
                        float range = orderedCollisionPoints[i] - collisionPoints[orderedCollisionPoints[i-1]].X;
                        float rangeOffset = (x - collisionPoints[orderedCollisionPoints[i-1]].X) / range;
                        float interpolatedY = MathHelper.Lerp(collisionPoints[orderedCollisionPoints[i-1]].Y, collisionPoints[orderedCollisionPoints[i]].Y, rangeOffset);
                        return new Vector3(x, interpolatedY, collisionPoints[orderedCollisionPoints[i]].Z);
                    }
                    else
                    {
                        // x at or below the smallest key returns that first stored point
                        // unchanged, including its own X.
                        return collisionPoints[orderedCollisionPoints[i]];
                    }
                }
            }
            // Reached when there are no points or x is beyond the largest key.
            return Vector3.Zero;
        }
    
    }
}
