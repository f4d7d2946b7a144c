// Stand-in for the Indiefreaks framework's cameras: the camera manager keeps the active camera and
// updates it; a chase camera follows its target entity. Values are kept, nothing is drawn.
using System;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering.Camera
{
    public interface ICameraManager : IUpdatableManager
    {
        Camera3D ActiveCamera { get; }
        void Submit(Camera3D camera);
    }

    public class CameraManager : BaseManager, ICameraManager
    {
        public CameraManager(IManagerServiceProvider sceneInterface) : base(sceneInterface) { }

        public override Type ManagerType { get { return typeof(ICameraManager); } }
        public Camera3D ActiveCamera { get; private set; }

        // The submitted camera becomes the active one.
        public void Submit(Camera3D camera)
        {
            ActiveCamera = camera;
        }

        public void Update(GameTime gametime)
        {
            if (ActiveCamera != null)
            {
                ActiveCamera.Update(gametime);
            }
        }

        public override void Clear()
        {
            ActiveCamera = null;
        }
    }

    public class Camera3D
    {
        public Camera3D(float aspectRatio, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
        {
            AspectRatio = aspectRatio;
            FieldOfView = fieldOfView;
            NearPlaneDistance = nearPlaneDistance;
            FarPlaneDistance = farPlaneDistance;
            SceneEnvironment = new SceneEnvironment();
        }

        public float AspectRatio { get; set; }
        public float FieldOfView { get; set; }
        public float NearPlaneDistance { get; set; }
        public float FarPlaneDistance { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 TargetPosition { get; set; }
        public SceneEnvironment SceneEnvironment { get; set; }

        public Matrix View
        {
            get { return Matrix.CreateLookAt(Position, TargetPosition, Vector3.Up); }
        }

        public Matrix Projection
        {
            get { return Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, Math.Max(FarPlaneDistance, NearPlaneDistance * 2f)); }
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    public class ChaseCamera3D : Camera3D
    {
        public ChaseCamera3D(float aspectRatio, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
            : base(aspectRatio, fieldOfView, nearPlaneDistance, farPlaneDistance)
        {
            DesiredPositionOffset = new Vector3(0f, 5f, 30f);
            Stiffness = 5f;
            ChaseCoords = Vector3.One;
        }

        public SceneEntity TargetEntity { get; set; }
        public Vector3 DesiredPositionOffset { get; set; }
        public Vector3 TargetPositionOffset { get; set; }
        // Share of the way to the wanted place covered per second.
        public float Stiffness { get; set; }
        // Per axis, 1 follows the target and 0 holds (a jump holds Y).
        public Vector3 ChaseCoords { get; set; }

        public override void Update(GameTime gameTime)
        {
            if (TargetEntity == null)
            {
                return;
            }
            Vector3 step = ChaseCoords * MathHelper.Clamp(Stiffness * (float)gameTime.ElapsedGameTime.TotalSeconds, 0f, 1f);
            Vector3 target = TargetEntity.World.Translation;
            Position += (target + DesiredPositionOffset - Position) * step;
            TargetPosition += (target + TargetPositionOffset - TargetPosition) * step;
        }
    }
}
