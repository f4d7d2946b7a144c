/*
 * A SunBurn manager service that holds the level's markers in one list. AddMarker skips entries
 * already present, and GetMarkers hands out the list itself. Reset returns each marker to pending
 * for a new try. Clear and Unload empty the list, and the service reports the scene it was built
 * with as its owner.
 */
using System;
using System.Collections.Generic;
using PastRoller.SceneEntities;
using SynapseGaming.LightingSystem.Core;

namespace PastRoller.Managers
{
    /// <summary>
    /// Keeps the level's markers, which register themselves when submitted to the object manager.
    /// </summary>
    public class MarkerManager : IManagerService
    {
        SceneInterface sceneInterface = null;
        readonly List<Marker> _markers;

        public MarkerManager(SceneInterface sceneInterface)
        {
            this.sceneInterface = sceneInterface;
            _markers = new List<Marker>();
            ManagerProcessOrder = 10;
        }

        #region IManager Members
        public void Unload()
        {
            // Unloading only forgets the markers; the markers themselves are not touched.
            Clear();
        }
        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }
        public void Clear()
        {
            _markers.Clear();
        }
        #endregion

        #region IManagerService Members
        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return sceneInterface; }
        }
        public Type ManagerType
        {
            get { return typeof(MarkerManager); }
        }
        public int ManagerProcessOrder { get; set; }
        #endregion

        public void AddMarker(Marker marker)
        {
            // Adding the same marker again keeps a single entry. The Contains check scans the
            // whole list on every add.
            if (!_markers.Contains(marker))
                _markers.Add(marker);
        }

        public List<Marker> GetMarkers()
        {
            // Returns the live list, not a copy. Callers see later additions, and a Clear empties
            // what they hold.
            return _markers;
        }

        /// <summary>
        /// Puts every marker back to pending for a new try.
        /// </summary>
        public void Reset()
        {
            foreach (Marker marker in _markers)
            {
                marker.Reset();
            }
        }
    }
}
