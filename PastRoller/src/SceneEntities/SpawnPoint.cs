/*
 * Scene entity created in the editor that reports its position as the player spawn point. When it
 * is submitted to the object manager, it writes its world translation into the current play state.
 */
using System;
using Indiefreaks.Xna.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

namespace PastRoller.SceneEntities
{
    [Serializable]
    [EditorCreatedObject]
    public class SpawnPoint : SceneEntity
    {

        public SpawnPoint()
        {
        }
        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // The cast assumes the active game state is a PlayGameState; other manager types leave
            // the spawn point unchanged.
            if ( manager.ManagerType == typeof(IObjectManager))
            {
                ((PlayGameState)Application.GameState).SpawnPoint = World.Translation;
            }
        }
    }
}
