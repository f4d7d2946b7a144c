/*
 * Drives the player's ball each frame while it is moving. Update advances the ball along X and
 * applies either the jump arc or gravity against the ground height from FPCollisionManager. It
 * then steps the ball's scale for shrink or expand, rolls it about Z and hands the new World to
 * the object manager. Jump and Shrink only arm state (flags, start height, step counters) that
 * later Updates consume, and both are ignored until Start sets the moving flag. A particle trail
 * follows the ball and is recoloured by remaining lives, and RenderCustomPass picks a diffuse and
 * normal texture pair by the lives count.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Managers;
using ProjectMercury;
using ProjectMercury.Emitters;
using Range = ProjectMercury.Range;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


namespace PastRoller.SceneEntities
{
	public class PlayerBall : SceneObject, IContentHost
	{
		public enum JumpType
		{
			NormalJump = 1,
			HighJump = 2
		}

		public enum ShrinkType
		{
			Shrink = 1,
			Expand = 2
		}
		private float speed = PlayerConfig.Speed;
		private float speedUp = 1.0f;
		private float rollingSpeed = PlayerConfig.RollingSpeed;
		private float jumpSpeed = PlayerConfig.JumpSpeed;
		private float jumpHeight = PlayerConfig.JumpHeight;
		private float jumpSmooth = PlayerConfig.JumpSmooth;
		private float highJumpSpeed = PlayerConfig.HighJumpSpeed;
		private float highJumpHeight = PlayerConfig.HighJumpHeight;
		private float highJumpSmooth = PlayerConfig.HighJumpSmooth;
		private float shrinkSpeed = PlayerConfig.ShrinkSpeed;
		private float shrinkSteps = PlayerConfig.ShrinkSteps;
		private float shrinkScale = PlayerConfig.ShrinkScale;
		private float expandSpeed = PlayerConfig.ExpandSpeed;
		private float expandSteps = PlayerConfig.ExpandSteps;
		private float expandScale = PlayerConfig.ExpandScale;
		private float deathZoneOffset = PlayerConfig.DeathZoneOffset;
		private bool isJump = false;
		private JumpType jumpType;
		private bool isShrink = false;
		private ShrinkType shrinkType;
		/// <summary>
		/// Y at the moment the last jump began. Jump progress is measured against it, and it holds
		/// float.MinValue until the first jump.
		/// </summary>
		private float startY = float.MinValue;
		/// <summary>
		/// True on the rising half of a jump and false on the way down.
		/// </summary>
		private bool increaseJump = false;
		private bool isMoving = false;
		/// <summary>
		/// Set by gravity when the ball rests on the ground. Jump requires it, so the ball cannot
		/// jump again in mid-air.
		/// </summary>
		private bool isCollide = false;
		private float effectiveJumpHeight = 0.0f;
		/// <summary>
		/// Number of scale steps currently applied. With n steps the mesh has been multiplied by
		/// the current scale n times.
		/// </summary>
		private int currentShrinkStep = 0;
		/// <summary>
		/// Elapsed time multiplied by the shrink or expand speed. Each whole unit accumulated
		/// allows one scale step.
		/// </summary>
		private float elapsedShrinkTime = 0.0f;
		private Texture2D[] _diffuseTextures = null;
		private Texture2D[] _normalTextures = null;
		ParticleTrigger ballTrailTrigger = null;
		/// <summary>
		/// Radius used for ground contact. It is multiplied along with every scale step so contact
		/// stays at the ball's surface.
		/// </summary>
		private float ballRadius;

		public bool IsShrink
		{
			get { return isShrink; }
			set { isShrink = value; }
		}

		public bool IsJump
		{
			get { return isJump; }
		}

		public bool IsMoving
		{
			get { return isMoving; }
			set { isMoving = value; }
		}

		public float DeathZoneOffset
		{
			get { return deathZoneOffset; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PlayerBall"/> class.
		/// </summary>
		/// <param name="speedUp">The speed up.</param>
		public PlayerBall(float speedUp)
		{
			StaticLightingType = StaticLightingType.None;
			UpdateType = UpdateType.Automatic;
			CollisionType = SynapseGaming.LightingSystem.Collision.CollisionType.None;

			currentShrinkStep = 0;
			startY = float.MinValue;
			// speedUp multiplies the forward, rolling, jump and shrink/expand speeds, but not the
			// gravity smooth term or the jump heights.
			this.speedUp = speedUp;

			// Six slots, indexed by the player's remaining lives (0 to 5) in RenderCustomPass.
			_diffuseTextures = new Texture2D[6];
			_normalTextures = new Texture2D[6];
		}

		~PlayerBall()
		{
			for (int i = 0; i < 6; i++)
			{
				_diffuseTextures[i] = null;
				_normalTextures[i] = null;
			}
		}

		/// <summary>
		/// Sets the trail's first emitter colour range and rate by lives. One life gives a red
		/// range at 5 particles per second, two a red and green range at 10, three green at 15,
		/// four green and blue at 20, and five blue at 30. Other values leave the trail unchanged.
		/// The trail trigger must already exist from submission.
		/// </summary>
		public void UpdateTrail(int lives)
		{
			ColourRange col = new ColourRange();
			switch (lives)
			{
				case 1: col.Red = new Range(0.5f, 1.0f);
					ballTrailTrigger.ParticleSystem.Effect.Emitters[0].ReleaseColour = col;
					ballTrailTrigger.ParticlesPerSecond = 5;
					break;
				case 2: col.Red = new Range(0.5f, 0.7f);
					col.Green = new Range(0.5f, 0.7f);
					ballTrailTrigger.ParticleSystem.Effect.Emitters[0].ReleaseColour = col;
					ballTrailTrigger.ParticlesPerSecond = 10;
					break;
				case 3: col.Green = new Range(0.5f, 1.0f);
					ballTrailTrigger.ParticleSystem.Effect.Emitters[0].ReleaseColour = col;
					ballTrailTrigger.ParticlesPerSecond = 15;
					break;
				case 4: col.Green = new Range(0.5f, 0.7f);
					col.Blue = new Range(0.5f, 0.7f);
					ballTrailTrigger.ParticleSystem.Effect.Emitters[0].ReleaseColour = col;
					ballTrailTrigger.ParticlesPerSecond = 20;
					break;
				case 5: col.Blue = new Range(0.5f, 1.0f);
					ballTrailTrigger.ParticleSystem.Effect.Emitters[0].ReleaseColour = col;
					ballTrailTrigger.ParticlesPerSecond = 30;
					break;
			}
		}
		
		public override void OnSubmittedToManager(IManagerService manager)
		{
			base.OnSubmittedToManager(manager);

			if (manager.ManagerType == typeof(IObjectManager))
			{
				// The radius is read from the bounding sphere only here. Later scale changes reach
				// it through UpdateShrink's multiplications, not by re-reading the sphere.
				ballRadius = this.ObjectBoundingSphere.Radius;
				// The trail is created and submitted once. Later submissions reuse it unless a
				// removal has cleared the reference.
				if(ballTrailTrigger == null)
				{
					ballTrailTrigger = new ParticleTrigger();
					ballTrailTrigger.ParticlesPerSecond = 30;
					ballTrailTrigger.ParticleSystemIndex = 0;
					// The trigger's ParticleSystem can be null at this point, so the bounding
					// radius is set only when it exists.
					if (ballTrailTrigger.ParticleSystem != null)
					{
						ballTrailTrigger.ParticleSystem.Effect.BoundingRadius = 3.0f;
					}
				   
					Application.SunBurn.ObjectManager.Submit(ballTrailTrigger);
				}
			}
		}
		public override void OnRemovedFromManager(IManagerService manager)
		{
			base.OnRemovedFromManager(manager);

			if (manager.ManagerType == typeof(IObjectManager))
			{
				// Clearing the trail reference means the next submission builds and submits a new
				// trail.
				Components.Clear();
				ballTrailTrigger = null;

				for (int i = 0; i < 6; i++)
				{
					// Calls Dispose on every slot, so LoadContent must have filled all six before
					// removal.
					_diffuseTextures[i].Dispose();
					_diffuseTextures[i] = null;
					_normalTextures[i].Dispose();
					_normalTextures[i] = null;
				}
			}
		}
		
		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			// The model path follows the current level, for example level 2 loads
			// Models/Level_2/ball. The cast requires the active game state to be a PlayGameState.
			Model model = manager.Load<Model>("Models/Level_" + ((PlayGameState)Application.GameState).Level + "/ball");
			foreach (var mesh in model.Meshes)
			{
				AddModelMesh(mesh, null);
			}

			// Index n holds the ball textures shown when n lives remain.
			_diffuseTextures[0] = manager.Load<Texture2D>("Textures/ball_diffuse_0");
			_normalTextures[0] = manager.Load<Texture2D>("Textures/ball_normal_0");
			_diffuseTextures[1] = manager.Load<Texture2D>("Textures/ball_diffuse_1");
			_normalTextures[1] = manager.Load<Texture2D>("Textures/ball_normal_1");
			_diffuseTextures[2] = manager.Load<Texture2D>("Textures/ball_diffuse_2");
			_normalTextures[2] = manager.Load<Texture2D>("Textures/ball_normal_2");
			_diffuseTextures[3] = manager.Load<Texture2D>("Textures/ball_diffuse_3");
			_normalTextures[3] = manager.Load<Texture2D>("Textures/ball_normal_3");
			_diffuseTextures[4] = manager.Load<Texture2D>("Textures/ball_diffuse_4");
			_normalTextures[4] = manager.Load<Texture2D>("Textures/ball_normal_4");
			_diffuseTextures[5] = manager.Load<Texture2D>("Textures/ball_diffuse_5");
			_normalTextures[5] = manager.Load<Texture2D>("Textures/ball_normal_5");
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}
		
		public override void Update(GameTime gameTime)
		{
			// Nothing moves while the editor is attached or before Start, but the trail still
			// follows the ball every frame.
			if (Application.SunBurn.Editor.EditorAttached == false && isMoving)
			{
				float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
				Matrix localWorld = World;

				// Move forward
				Vector3 translation = localWorld.Translation;
				// Order matters: forward motion, then the jump arc, then gravity. Gravity is
				// skipped during a jump, but on the landing frame it also runs because UpdateJump
				// clears isJump first.
				translation = Move(translation, elapsedTime);
				// Calculate jump
				translation = UpdateJump(translation, elapsedTime);
				// Calculate gravity
				translation = UpdateGravity(translation, elapsedTime);

				// Shrink the ball
				localWorld = UpdateShrink(localWorld, elapsedTime);

				// The translation is written after scaling because multiplying World by a scale
				// matrix also scales its translation.
				localWorld.Translation = translation;
				// Rotation is premultiplied, so the ball spins about its own Z axis without
				// moving. For example, rollingSpeed 3, speedUp 1 and 0.016 s turn it -0.048 rad
				// this frame.
				World = Rotate(localWorld, elapsedTime);
				
				Application.SunBurn.ObjectManager.Move(this);
			}
			// The trail sits 2 units behind the ball on X, the direction of travel.
			ballTrailTrigger.World = Matrix.CreateTranslation(World.Translation - new Vector3(2, 0, 0));

			base.Update(gameTime);
		}
		/// <summary>
		/// Moves the ball forward (X).
		/// </summary>
		/// <param name="translation"></param>
		/// <param name="elapsedTime"></param>
		/// <returns></returns>
		public Vector3 Move(Vector3 translation, float elapsedTime)
		{
			if (isMoving)
			{
				// Move forward
				translation.X += speed * this.speedUp * elapsedTime;
				// Z is forced to 0 every frame, keeping the ball on the track's X-Y plane.
				translation.Z = 0;
			}

			return translation;
		}
		public Matrix Rotate(Matrix world, float elapsedTime)
		{
			return Matrix.CreateRotationZ(-elapsedTime * rollingSpeed * this.speedUp) * world;
		}
		/// <summary>
		/// Updates the jump
		/// </summary>
		/// <param name="translation"></param>
		/// <param name="elapsedTime"></param>
		/// <returns></returns>
		public Vector3 UpdateJump(Vector3 translation, float elapsedTime)
		{
			if (isMoving && isJump)
			{
				ChaseCamera3D cam = SceneInterface.ActiveSceneInterface.GetManager<ICameraManager>().ActiveCamera as ChaseCamera3D;
				// Normal and high jumps differ only in the height, speed and smooth values picked
				// here.
				float currentJumpHeight = (jumpType == JumpType.NormalJump) ? jumpHeight : highJumpHeight;
				float currentJumpSpeed = (jumpType == JumpType.NormalJump) ? jumpSpeed * speedUp : highJumpSpeed * speedUp;
				float currentJumpSmooth = (jumpType == JumpType.NormalJump) ? jumpSmooth : highJumpSmooth;

				// Relative to startY
				float elaspedY = translation.Y - startY;
				// T
				float t = Math.Max(0, Math.Min(1, elaspedY / currentJumpHeight));
				// Calculate the speed
				float speedY = (-2 * currentJumpSmooth * t) + (currentJumpSpeed + currentJumpSmooth);
				// Move by speed
				float moveY = ((increaseJump) ? 1 : -1) * speedY * elapsedTime;
				// Vertical speed falls linearly with progress t, the height gained over the jump
				// height clamped to 0..1. It runs from speed + smooth at the start height to speed
				// - smooth at the apex, so the rise slows and the fall speeds up. For example,
				// speed 10, smooth 4 and height 8 with 4 units gained give t 0.5 and 10 per
				// second.
				translation.Y += moveY;

				// The apex test uses the height from before this frame's move, so the ball can
				// overshoot for one frame and is then clamped to exactly startY plus the jump
				// height.
				if (increaseJump && elaspedY>= currentJumpHeight)
				{
					translation.Y = startY + currentJumpHeight;
					increaseJump = false;
				}
				else
				{
					//verify the collision
					float hitLocationY;
					// Landing is tested only while descending. The ball snaps to the resting
					// height and the jump ends, and gravity sets isCollide in the same frame.
					if (!increaseJump && IsCollide(translation.Y, out hitLocationY))
					{
						translation.Y = hitLocationY;
						isJump = false;
						//camera jump effect
						if (cam != null)
						{
							// Jump set the camera's ChaseCoords to (1,0,1); landing sets all three
							// back to 1.
							cam.ChaseCoords = Vector3.One;
						}
					}
				}
			}
			return translation;
		}
		/// <summary>
		/// Updates the shrink.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="elapsedTime"></param>
		/// <returns></returns>
		public Matrix UpdateShrink(Matrix world, float elapsedTime)
		{
			if (isMoving)
			{
				// Speed, scale and step count follow the direction of the last accepted Shrink
				// request, including while steps are being undone.
				float currentSpeed = (this.shrinkType == ShrinkType.Shrink) ? shrinkSpeed * this.speedUp : expandSpeed * this.speedUp;
				float currentScale = (this.shrinkType == ShrinkType.Shrink) ? shrinkScale : expandScale;
				float currentSteps = (this.shrinkType == ShrinkType.Shrink) ? shrinkSteps : expandSteps;

				// The accumulator grows on every moving frame, even when no change is requested.
				elapsedShrinkTime += elapsedTime * currentSpeed;
				// Each whole unit of accumulated time applies one scale step, up to the configured
				// step count, after which isShrink clears. For example, speed 2 at 60 fps adds
				// about 0.033 per frame, so a step lands about every 30 frames.
				if (isShrink && currentShrinkStep < currentSteps)
				{
					if (elapsedShrinkTime >= 1)
					{
						world *= Matrix.CreateScale(currentScale);
						ballRadius *= currentScale;
						currentShrinkStep++;
						elapsedShrinkTime--;

						if (currentShrinkStep >= currentSteps)
						{
							isShrink = false;
						}
					}
				}
				else if (!isShrink && currentShrinkStep > 0 && elapsedShrinkTime >= 1)
				{
					// Once shrinking stops, either by finishing or through the IsShrink setter,
					// and another unit has built up, all applied steps are undone at once by
					// dividing by the same scale. The accumulator drops by one per step, so 3
					// steps with 1.0 accumulated leave -2 and delay the next change.
					for (int i = 0, steps = currentShrinkStep; i < steps; i++)
					{
						world *= Matrix.CreateScale(1 / currentScale);
						ballRadius *= 1 / currentScale;
						currentShrinkStep--;
						elapsedShrinkTime--;
					}
				}
			}
			return world;
		}
		/// <summary>
		/// Updates the gravity
		/// </summary>
		/// <param name="translation"></param>
		/// <param name="elapsedTime"></param>
		/// <returns></returns>
		public Vector3 UpdateGravity(Vector3 translation, float elapsedTime)
		{
			if (isMoving && !isJump)
			{
				//verify the collision
				float hitLocationY;
				if (!IsCollide(translation.Y, out hitLocationY))
				{
					// Falls at a normal jump's fastest rate (jump speed times speedUp, plus
					// smooth), matching its descent near the start height.
					float moveY = ((jumpSpeed * speedUp) + jumpSmooth) * elapsedTime;
					translation.Y -= moveY;

					// If this frame's fall would pass the surface, the ball is snapped onto it and
					// marked grounded.
					if (translation.Y <= hitLocationY)
					{
						translation.Y = hitLocationY;
						isCollide = true;
					}
					else
					{
						isCollide = false;
					}
				}
				else
				{
					// Already within one radius of the surface, the ball is held on it, which also
					// lifts it if it had sunk below.
					translation.Y = hitLocationY;
					isCollide = true;
				}
			}
			return translation;
		}

		/// <summary>
		/// Determines whether this instance is collide.
		/// </summary>
		/// <returns></returns>
		private bool IsCollide(float y, out float hitLocationY)
		{
			bool isCollide = false;

			//the location where we will hit
			Vector3 collisionPoint = Application.SunBurn.GetManager<FPCollisionManager>().GetCollisionPoint(World.Translation.X);
			// The ground point comes from the current World's X, the position from before this
			// frame's forward move.
			float d = y - collisionPoint.Y;
			hitLocationY = y;
			// Contact means the centre is at most one radius above the ground point. For example,
			// ground 0, radius 1 and y 0.8 collide.
			if (d <= ballRadius)
			{
				isCollide = true;
			}
			// Always returns the resting height (ground plus radius), whether or not there is
			// contact; UpdateGravity uses it as the floor when falling.
			hitLocationY = collisionPoint.Y + ballRadius;

			return isCollide;
		}
		public void Jump(JumpType jumpType)
		{
			// A jump needs the grounded flag, which only gravity sets, so presses in mid-air are
			// ignored.
			if (isMoving && isCollide)
			{
				//jump effect
				ChaseCamera3D cam = SceneInterface.ActiveSceneInterface.GetManager<ICameraManager>().ActiveCamera as ChaseCamera3D;
				if (cam != null)
				{
					cam.ChaseCoords = new Vector3(1.0f, 0.0f, 1.0f);
				}

				startY = World.Translation.Y;
				isJump = true;
				this.jumpType = jumpType;
				isCollide = false;
				increaseJump = true;
				effectiveJumpHeight = jumpHeight;
			}
		}
		public void Shrink(ShrinkType shrinkType)
		{
			// Ignored while a shrink or expand is still stepping.
			if (isMoving && !isShrink)
			{
				//if we are currently shrinking or expanding
				//we will process this request just if there isn't in progress something in the other way
				if (this.shrinkType == shrinkType ||
					(this.shrinkType != shrinkType && currentShrinkStep == 0))
				{
					// Reached when the request matches the current direction or no steps are
					// applied; an opposite request mid-change is dropped. Resetting the
					// accumulator makes the first step wait a full unit.
					elapsedShrinkTime = 0.0f;

					isShrink = true;
					this.shrinkType = shrinkType;
				}
			}
		}

		public void Death()
		{
			if (isMoving)
			{
				// Death only stops motion; Start resumes from the same jump and scale state.
				isMoving = false;
			}
		}
		
		public void Start()
		{
			isMoving = true;
		}

		public void Stop()
		{
			isMoving = false;
		}

		public override void RenderCustomPass(ISceneState scenestate)
		{
			// Set the correct texture for the current remaining lives
            RenderableMeshes[0].Effect.Parameters["ModelTexture"].SetValue(_diffuseTextures[((PlayGameState)Application.GameState).Player.Lives]);
            // Lives indexes the six texture slots directly, so it must stay between 0 and 5.
            RenderableMeshes[0].Effect.Parameters["NormalMap"].SetValue(_normalTextures[((PlayGameState)Application.GameState).Player.Lives]);
			base.RenderCustomPass(scenestate);
		}
	}
}
