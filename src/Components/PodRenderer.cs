/*
 * Runs a fixed pool of terraform pods carried by a transport called Merciless, along with the
 * transport itself. SetUpGameComponents must run first: it loads and lights the pod model and
 * creates the pool. ResetPods must run before Update, because Update reads Merciless and
 * AssociatedPlanetoid without checks. ResetPods places the transport and loads up to SIZE pods
 * into it with staggered release times. Each Update moves the transport and runs physics and
 * collisions for every enabled pod, then rebuilds EnabledPods and VisiblePods, which Draw and the
 * flag handlers use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    public class PodRenderer : DrawableGameComponent
    {
        /// <summary>
        /// When true, Draw also renders each drawn pod's bounding sphere through
        /// RGC.DrawDebugSphere.
        /// </summary>
        private static bool DEBUG_COLLISION = false;
        /// <summary>
        /// Capacity of the pool. SetUpGameComponents creates this many pods, and ResetPods clamps
        /// its requested count to this value.
        /// </summary>
        private static int SIZE = 16;

        private SpriteBatch spriteBatch;
        private Random rnd;

        /// <summary>
        /// Planet whose drag coefficients, radius, rotation and warp gates drive the physics in
        /// Update. It is set from outside, separately from each pod's own AssociatedPlanetoid,
        /// which ResetPods sets to RGC.Planet.
        /// </summary>
        public Planetoid AssociatedPlanetoid
        {
            get;
            set;
        }

        public Model PodModel
        {
            get;
            set;
        }

        public Model PodInsideModel
        {
            get;
            set;
        }

        public Model MercilessModel
        {
            get;
            set;
        }

        public Model MercilessThrustModel
        {
            get;
            set;
        }

        public GameEntity Merciless
        {
            get;
            set;
        }

        public float Alpha
        {
            get;
            set;
        }

        public RailGunCharlie RGC
        {
            get;
            set;
        }

        /// <summary>
        /// The whole pool, filled by SetUpGameComponents. Pods are reused across resets, never
        /// recreated.
        /// </summary>
        public List<Pod> Pods
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilt on each Update from the pods that are still enabled after the warp gate checks.
        /// The Enabled and Visible change handlers only reach pods in this list.
        /// </summary>
        public List<Pod> EnabledPods
        {
            get;
            set;
        }

        /// <summary>
        /// Enabled pods within RGC.VisualDistance of the player, collected in Update. Draw iterates
        /// only this list.
        /// </summary>
        public List<Pod> VisiblePods
        {
            get;
            set;
        }

        public Color RadarColour
        {
            get;
            set;
        }

        public Texture2D DefaultRadarSprite
        {
            get;
            set;
        }

        /// <summary>
        /// All three lists are preallocated at pool capacity. The private random source is seeded
        /// from the tick count and is used only for pod launch drift in ResetPods.
        /// </summary>
        public PodRenderer(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            Alpha = 1.0f;
            rnd = new Random(Environment.TickCount);
            Pods = new List<Pod>(SIZE);
            EnabledPods = new List<Pod>(SIZE);
            VisiblePods = new List<Pod>(SIZE);
            EnabledChanged += new EventHandler(PodRenderer_EnabledChanged);
            VisibleChanged += new EventHandler(PodRenderer_VisibleChanged);
        }

        /// <summary>
        /// Copies the component's Visible flag to the pods enabled as of the last Update or
        /// ResetPods. Disabled pods in the pool keep their own flag.
        /// </summary>
        private void PodRenderer_VisibleChanged(object sender, EventArgs e)
        {
            foreach (Pod pod in EnabledPods)
            {
                pod.Visible = Visible;
            }
        }

        private void PodRenderer_EnabledChanged(object sender, EventArgs e)
        {
            foreach (Pod pod in EnabledPods)
            {
                pod.Enabled = Enabled;
            }
        }

        /// <summary>
        /// Creates the transport on the first call only and adds it to the radar; later calls leave
        /// its position and motion as they are. The requested number is clamped to 1..SIZE, so 0
        /// becomes 1 and 40 becomes 16. Every pooled pod is taken off the radar first, so each
        /// armed pod is added back exactly once and disabled pods stay off it.
        /// </summary>
        public void ResetPods(int number)
        {
            if (Merciless == null)
            {
                Merciless = new GameEntity(RGC);
                Merciless.Enabled = true;
                Merciless.Visible = true;
                Merciless.Altitude = 5000f;
                Merciless.PositionXY = new Vector2(0.75f, 0.25f);
                Merciless.PositionXYAcceleration = new Vector2(-0.01f, 0f);
                Merciless.AssociatedPlanetoid = RGC.Planet;
                Merciless.Scale = Vector3.One;
                Merciless.Name = "H.M.S.S.Merciless";
                Merciless.CanUseName = true;
                RGC.Radar.GameEntities.Add(Merciless);
            }

            if (number < 1)
            {
                number = 1;
            }
            else if (number > SIZE)
            {
                number = SIZE;
            }

            int count = 0;

            EnabledPods.Clear();

            foreach (Pod pod in Pods)
            {
                RGC.Radar.GameEntities.Remove(pod);

                // count is incremented after the comparison, so pool indices 0..number-1 are
                // armed. ReleaseTime then reads the incremented value: the first pod gets 8.25 s,
                // the second 8.5 s, so pods leave a quarter second apart.
                if (count++ < number)
                {
                    // X falls in [0,1). Y is the difference of two randoms, in (-1,1), and scaling
                    // by 0.25 narrows it to (-0.25,0.25).
                    Vector2 acceleration = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble()) - new Vector2(0f, (float)rnd.NextDouble());
                    acceleration.Y *= 0.25f;

                    pod.Enabled = true;
                    EnabledPods.Add(pod);
                    pod.Altitude = 2000f + rnd.Next(500);
                    pod.Orientation = Vector3.Zero;
                    pod.PositionXY = Merciless.PositionXY;
                    pod.PositionXYAcceleration = acceleration;
                    pod.TranslatePositionXY();
                    pod.RadarSprite = DefaultRadarSprite;
                    pod.RadarColour = Color.White;
                    pod.RadarSpriteScale = 0.75f;
                    pod.AssociatedLander = null;
                    pod.AssociatedPlanetoid = RGC.Planet;
                    // While this is set, Pod.UpdateGameEntity pins the pod to the transport and
                    // counts ReleaseTime down, and Draw skips the pod.
                    pod.InsideTransport = true;
                    pod.Merciless = Merciless;
                    pod.ReleaseTime = 8d + count * 0.25;
                    RGC.Radar.GameEntities.Add(pod);
                }
                else
                {
                    pod.Enabled = false;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }

        /// <summary>
        /// Pods start disabled and hidden, and only ResetPods arms them.
        /// </summary>
        public void SetUpGameComponents()
        {
            PodModel = Game.Content.Load<Model>("FBX/Pod/pod");

            foreach (ModelMesh mesh in PodModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Every effect on the pod model is expected to expose these four named
                    // parameters.
                    effect.Parameters["LightColor"].SetValue(Vector4.One);
                    effect.Parameters["AmbientLightColor"].SetValue(new Vector4(0.05f, 0.05f, 0.1f, 1f));
                    effect.Parameters["Shininess"].SetValue(1f);
                    effect.Parameters["SpecularPower"].SetValue(4f);
                }
            }

            for (int i = 0; i < SIZE; i++)
            {
                Pod pod = new Pod(RGC);
                pod.Name = "Terraform Pod";
                pod.CanUseName = true;
                pod.AssociatedPlanetoid = RGC.Planet;
                pod.Enabled = false;
                pod.Visible = false;
                Pods.Add(pod);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Frame time in seconds. It scales motion, drag and gravity below.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Yaw is fixed at pi, and the last component swings by ±0.25 following the cosine of
            // total seconds.
            Merciless.Orientation = new Vector3(0f, MathHelper.Pi, (float)Math.Cos(gameTime.TotalGameTime.TotalSeconds) * 0.25f);
            Merciless.MovePositionXY((float)gameTime.ElapsedGameTime.TotalSeconds);
            Merciless.TranslatePositionXY();
            Merciless.CalculateOrientationToPlanet();
            Merciless.CalculateAbsolutePosition();
            // The target altitude swings between 1500 and 8500 around 5000, with a period of 2π
            // minutes. It is assigned after the orientation and absolute position calls in this
            // frame.
            Merciless.Altitude = 5000f + (float)(Math.Sin(gameTime.TotalGameTime.TotalMinutes) * 3500d);

            // Both lists are cleared and refilled from scratch during the loop, so a pod disabled
            // at a warp gate drops out in the same frame.
            EnabledPods.Clear();
            VisiblePods.Clear();

            foreach (Pod pod in Pods)
            {
                if (!pod.Enabled)
                {
                    continue;
                }

                pod.Update(gameTime);
                pod.MovePositionXY(elapsed);
                pod.TranslatePositionXY();

                // Each frame removes a share of the speed equal to coefficient × elapsed. With a
                // coefficient of 0.5 at 60 fps, about 0.8% is lost per frame. Ground drag is
                // applied on top of this.
                pod.PositionXYAcceleration -= pod.PositionXYAcceleration * AssociatedPlanetoid.AtmosphericDragCoefficient * elapsed;

                if (pod.IsOnGround)
                {
                    pod.PositionXYAcceleration -= pod.PositionXYAcceleration * AssociatedPlanetoid.PlanetaryDragCoefficient * elapsed;
                }

                // Gravity lowers AltitudeAccel by 10 per second. AltitudeAccel is then added to
                // Altitude once per frame, without elapsed scaling.
                if (pod.Altitude > 0f)
                {
                    pod.AltitudeAccel -= 10f * elapsed;
                }

                // Below ground, the vertical speed is halved and forced upward, so bounces decay:
                // a fall at -8 becomes +4. The thump only plays when the halved speed exceeds 3,
                // meaning an impact faster than 6, and the pod is within a quarter of the visual
                // distance.
                if (pod.Altitude < 0f)
                {
                    pod.AltitudeAccel = -pod.AltitudeAccel * 0.5f;
                    if (pod.AltitudeAccel < 0f)
                    {
                        pod.AltitudeAccel = -pod.AltitudeAccel;
                    }

                    if (pod.AltitudeAccel > 3f && pod.DistanceToPlayer < RGC.VisualDistance * 0.25f)
                    {
                        RGC.SoundManager.PlayCue("flak_hit");
                    }
                }

                pod.Altitude += pod.AltitudeAccel;

                // Pods tumble in step with their ground velocity.
                pod.Orientation.Y += pod.PositionXYAcceleration.Y * 2f;
                pod.Orientation.X += pod.PositionXYAcceleration.X * 2f;

                // The transforms apply left to right. The pod first spins in place. It is then
                // lifted along Y to planet radius + bounding radius - 10 + altitude. Finally it is
                // turned to its latitude and to its longitude plus the planet's rotation. The
                // bounding radius here is the previous frame's, which is 160 once it has been set
                // below.
                pod.OrientationToPlanet = Matrix.CreateRotationX(pod.Orientation.X)
                    * Matrix.CreateRotationX(pod.Orientation.Z)
                    * Matrix.CreateRotationZ(pod.Orientation.Y)
                    * Matrix.CreateTranslation(0f, AssociatedPlanetoid.Radius + pod.BoundingSphere.Radius - 10f + pod.Altitude, 0f)
                    * Matrix.CreateRotationZ(pod.PlanetPosOrientation.Y)
                    * Matrix.CreateRotationY(AssociatedPlanetoid.Rotation + pod.PlanetPosOrientation.X);

                // Position holds the planet centre and is what Draw passes along with the
                // orientation matrix. AbsolutePosition is the pod's actual world point, derived
                // from that matrix.
                pod.Position = AssociatedPlanetoid.Position;
                pod.AbsolutePosition = Vector3.Transform(Vector3.Zero, pod.OrientationToPlanet) + AssociatedPlanetoid.Position;
                // The collision radius is fixed at 160, whatever the pod's Scale is.
                pod.BoundingSphere = new BoundingSphere(pod.AbsolutePosition, 160f);

                // Collision with the player.
                if (pod.BoundingSphere.Intersects(RGC.PlayerRailGun.BoundingSphere))
                {
                    RGC.SoundManager.PlayCue("flak_hit");
                    RGC.PlayerRailGun.HitSomething();

                    // Penetration depth along the line between the centres. It is added to
                    // altitude below, so the pod pops up out of the player.
                    float overlap = pod.BoundingSphere.Radius + RGC.PlayerRailGun.BoundingSphere.Radius - (pod.BoundingSphere.Center - RGC.PlayerRailGun.BoundingSphere.Center).Length();

                    // Vertical speed is reflected at 80% and forced upward. The player's ground
                    // speed × 100 is then added, so faster hits launch the pod higher.
                    pod.AltitudeAccel = -pod.AltitudeAccel * 0.8f;
                    if (pod.AltitudeAccel < 0f)
                    {
                        pod.AltitudeAccel = -pod.AltitudeAccel;
                    }

                    float playerSpeed = RGC.PlayerRailGun.PositionXYAcceleration.Length();
                    pod.AltitudeAccel += playerSpeed * 100f;
                    pod.Altitude += overlap;

                    // This direction points from the pod toward the player. Subtracting it pushes
                    // the pod away with the player's speed, and the player keeps 75% of its speed.
                    // The zero check avoids normalising a zero vector when both positions
                    // coincide.
                    Vector2 direction = RGC.PlayerRailGun.PositionXY - pod.PositionXY;
                    if (direction != Vector2.Zero)
                    {
                        direction.Normalize();
                    }

                    pod.PositionXYAcceleration -= direction * RGC.PlayerRailGun.PositionXYAcceleration.Length() * 1f;
                    RGC.PlayerRailGun.PositionXYAcceleration *= 0.75f;
                }

                // Collision with other pods.
                foreach (Pod other in Pods)
                {
                    // Each overlapping pair is met once from each side, so both pods get pushed.
                    // Pods later in the pool still hold last frame's bounding spheres at this
                    // point.
                    if (other.Enabled && other != pod)
                    {
                        if (pod.BoundingSphere.Intersects(other.BoundingSphere))
                        {
                            if (pod.DistanceToPlayer < RGC.VisualDistance * 0.25f)
                            {
                                RGC.SoundManager.PlayCue("flak_hit");
                            }

                            Vector2 direction = other.PositionXY - pod.PositionXY;
                            if (direction != Vector2.Zero)
                            {
                                direction.Normalize();
                            }

                            // The other pod gains this pod's full speed along the line away from
                            // it, while this pod keeps 80% of its own.
                            other.PositionXYAcceleration += direction * pod.PositionXYAcceleration.Length() / 1f;
                            pod.PositionXYAcceleration *= 0.8f;
                        }
                    }
                }

                // Collision with rock pillars.
                foreach (GameEntity rock in RGC.RockPillarRenderer.EnabledRocks)
                {
                    if (rock.Enabled)
                    {
                        // Removes a push equal to the pod's full speed in the rock's direction,
                        // then damps the rest to 80%. ImperviousAdjustment is applied after that.
                        if (pod.BoundingSphere.Intersects(rock.BoundingSphere))
                        {
                            if (pod.DistanceToPlayer < RGC.VisualDistance * 0.25f)
                            {
                                RGC.SoundManager.PlayCue("flak_hit");
                            }

                            Vector2 direction = rock.PositionXY - pod.PositionXY;
                            if (direction != Vector2.Zero)
                            {
                                direction.Normalize();
                            }

                            pod.PositionXYAcceleration -= direction * pod.PositionXYAcceleration.Length();
                            pod.PositionXYAcceleration *= 0.8f;

                            GameEntityStandard.ImperviousAdjustment(pod, rock, false, 2.1f);
                        }
                    }
                }

                // Warp gates.
                if (AssociatedPlanetoid.HasWarpGates)
                {
                    // A pod touching a gate is disabled, hidden and added to the planet's
                    // WarpGatePods. The gate spawns a cloud explosion of size 400–599 and a green
                    // screen flash. The two gates are tested independently, so a pod overlapping
                    // both is added twice.
                    if (pod.BoundingSphere.Intersects(AssociatedPlanetoid.WarpGate1BoundingSphere))
                    {
                        pod.Enabled = false;
                        pod.Visible = false;
                        AssociatedPlanetoid.WarpGatePods.Add(pod);

                        float size = 400 + RGC.Rnd.Next(200);
                        double time = RGC.Rnd.NextDouble();

                        RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4.One, time, size, 9, 5f, pod.PositionXY, pod.Altitude, pod);
                        RGC.SoundManager.PlayCue("thunder 2");
                        RGC.ScreenFader.Colour = Color.LimeGreen;
                        RGC.ScreenFader.Alpha = 0.8f;
                    }

                    if (pod.BoundingSphere.Intersects(AssociatedPlanetoid.WarpGate2BoundingSphere))
                    {
                        pod.Enabled = false;
                        pod.Visible = false;
                        AssociatedPlanetoid.WarpGatePods.Add(pod);

                        float size = 400 + RGC.Rnd.Next(200);
                        double time = RGC.Rnd.NextDouble();

                        RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4.One, time, size, 9, 5f, pod.PositionXY, pod.Altitude, pod);
                        RGC.SoundManager.PlayCue("thunder 2");
                        RGC.ScreenFader.Colour = Color.LimeGreen;
                        RGC.ScreenFader.Alpha = 0.8f;
                    }
                }

                // Checked again because a warp gate above may have just disabled the pod.
                if (pod.Enabled)
                {
                    EnabledPods.Add(pod);

                    if (pod.DistanceToPlayer < RGC.VisualDistance)
                    {
                        // Scale is raised to 2.5 only while the surface orientation is computed
                        // and then restored. The matrix handed to AddShadow is therefore built at
                        // that larger scale.
                        Vector3 scale = pod.Scale;
                        pod.Scale = Vector3.One * 2.5f;
                        pod.CalculateSurfaceOrientationToPlanet();
                        pod.Scale = scale;
                        pod.AddShadow(pod.SurfaceOrientationToPlanet);
                        VisiblePods.Add(pod);
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The transport body is drawn with depth writes on. The thrust model follows with
            // culling off and depth writes off, so it is depth-tested but leaves the depth buffer
            // as it was. Its Z scale jitters by up to 2.5% each frame. Culling is then set back to
            // counter-clockwise.
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.DepthBufferEnable = true;

            if (Merciless.DistanceToPlayer < RGC.VisualDistance)
            {
                Render.DrawModel(RGC, MercilessModel, Merciless.OrientationToPlanet, Vector3.Zero);

                GraphicsDevice.RenderState.CullMode = CullMode.None;
                GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                GraphicsDevice.RenderState.DepthBufferEnable = true;

                Render.DrawModel(RGC, MercilessThrustModel, Matrix.CreateScale(new Vector3(1f, 1f, 1f + (float)RGC.Rnd.NextDouble() * 0.025f)) * Merciless.OrientationToPlanet, Vector3.Zero);

                GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }

            foreach (Pod pod in VisiblePods)
            {
                // Pods still inside the transport are not drawn, but ShadowAdded is still cleared
                // for them below.
                if (!pod.InsideTransport)
                {
                    GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    GraphicsDevice.RenderState.DepthBufferEnable = true;

                    Render.DrawBumpModel(RGC, PodModel, pod.OrientationToPlanet, pod.Position);

                    if (DEBUG_COLLISION)
                    {
                        RGC.DrawDebugSphere(pod.BoundingSphere);
                    }
                }

                pod.ShadowAdded = false;
            }

            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// Pool entry used by PodRenderer. It carries the link to its transport and the countdown to
    /// release.
    /// </summary>
    public class Pod : GameEntity
    {
        public bool InsideTransport
        {
            get;
            set;
        }

        public GameEntity Merciless
        {
            get;
            set;
        }

        public double ReleaseTime
        {
            get;
            set;
        }

        public Lander AssociatedLander
        {
            get;
            set;
        }

        public Pod(RailGunCharlie rgc)
            : base(rgc)
        {
        }

        /// <summary>
        /// A lander reference is dropped as soon as that lander is disabled.
        /// </summary>
        public override void UpdateGameEntity(GameTime gameTime)
        {
            if (AssociatedLander != null && !AssociatedLander.Enabled)
            {
                AssociatedLander = null;
            }

            // Until release, the pod rides with the transport; the renderer's falling physics in
            // the same frame, its altitude and its speed, are overwritten here on the next update.
            if (InsideTransport)
            {
                ReleaseTime -= gameTime.ElapsedGameTime.TotalSeconds;
                PositionXY = Merciless.PositionXY;
                Altitude = Merciless.Altitude;
                AltitudeAccel = 0f;

                if (ReleaseTime < 0d)
                {
                    InsideTransport = false;

                    // Release drift: X falls in [0.25,0.35), so each pod leaves moving in +X. Y
                    // ends up in (-0.25,0.25) after scaling.
                    Vector2 acceleration = new Vector2(0.25f + (float)RGC.Rnd.NextDouble() * 0.1f, (float)RGC.Rnd.NextDouble()) - new Vector2(0f, (float)RGC.Rnd.NextDouble());
                    acceleration.Y *= 0.25f;

                    PositionXYAcceleration = acceleration;
                    TranslatePositionXY();

                    RGC.SoundManager.PlayCue("pod_free");
                    RGC.SoundManager.PlayCue("button111");
                    RGC.SoundManager.PlayCue("flak_hit");
                }
            }

            base.UpdateGameEntity(gameTime);
        }
    }
}
