/*
 * Runs smart-bomb plasma spheres from launch to removal. SpawnSmartBomb places a new sphere at the
 * player's rail gun, seeds 16 random shard scales and angles for it and starts a cloud explosion
 * on it. Update advances each sphere's Reveal, updates it, prunes disabled ones and aims LookAt at
 * the first live sphere, or at the player when none is live. Draw renders every remaining sphere
 * with the plasma effect, plus shards while Reveal is below 0.9. SetUpGameComponents loads the
 * models, effect and parameter handles, so it has to be called before the first Draw, because
 * LoadContent does not call it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Entity.WeaponEffects;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    public class SmartBombRenderer : DrawableGameComponent
    {
        public List<PlasmaSphereEntity> PlasmaSpheres;
        /// <summary>
        /// Disabled spheres are gathered here during the Update loop and removed only after it,
        /// because removing from PlasmaSpheres inside its own foreach throws
        /// InvalidOperationException.
        /// </summary>
        private List<PlasmaSphereEntity> sbPlasmaSphereRemovals;
        private Model plasmaball;
        private Model shard;
        /// <summary>
        /// The effect and its parameter handles are fetched once in SetUpGameComponents. The
        /// textures are bound there once, while world, wvp, ticks and Alpha are set again for each
        /// sphere in DrawPlasmaSphere.
        /// </summary>
        private Effect pb_effect;
        private EffectParameter pb_effect_world;
        private EffectParameter pb_effect_wvp;
        private EffectParameter pb_effect_noise;
        private EffectParameter pb_effect_filament;
        private EffectParameter pb_effect_ticks;
        private EffectParameter pb_effect_alpha;
        private Texture2D filamentTex;
        private Texture2D plasmaTex;
        private RailGunCharlie rgc;
        public RailGunCharlie RGC
        {
            get { return rgc; }
            set { rgc = value; }
        }
        /// <summary>
        /// Recomputed on every Update: the player's position first, then replaced by the position
        /// of the first enabled sphere in list order, if there is one.
        /// </summary>
        public Vector3 LookAt { get; set; }

        public SmartBombRenderer(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;
            PlasmaSpheres = new List<PlasmaSphereEntity>();
            this.sbPlasmaSphereRemovals = new List<PlasmaSphereEntity>();
        }

        /// <summary>
        /// If true, Draw() will do stuff...
        /// </summary>
        public bool StuffToDraw { get; set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public void SetUpGameComponents()
        {

            plasmaball = this.Game.Content.Load<Model>("FBX/Charlie/SmartBomb/plasmaSphere");
            ModelAdjuster.SetModelMeshAlpha(plasmaball, "Sphere01", 0.9999f);

            shard = this.Game.Content.Load<Model>("FBX/Charlie/SmartBomb/shard");
            ModelAdjuster.SetModelMeshAlpha(shard, "Shard", 0.9999f);
            ModelAdjuster.SetModelMeshEmissive(shard, "Shard", Vector3.One);
            

            pb_effect =this.Game.Content.Load<Effect>("fx/plasma_v2_ps_3_0");
            plasmaTex =this.Game.Content.Load<Texture2D>("FBX/Charlie/plasmanoise");
            filamentTex = this.Game.Content.Load<Texture2D>("FBX/Charlie/filaments2");

            // Access once at creation, and store these EffectParameter objects for super quick use.
            pb_effect_world = pb_effect.Parameters["world"];
            pb_effect_wvp = pb_effect.Parameters["wvp"];
            pb_effect_noise = pb_effect.Parameters["noise_texture"];
            pb_effect_filament = pb_effect.Parameters["filament_texture"];
            pb_effect_ticks = pb_effect.Parameters["ticks"];
            pb_effect_alpha = pb_effect.Parameters["Alpha"];

            // Assigning the effect to the first mesh part lets plasmaball.Meshes[0].Draw() render
            // with the plasma technique, without any per-frame effect swap.
            pb_effect.CurrentTechnique = pb_effect.Techniques["plasma"];

            pb_effect_noise.SetValue(plasmaTex);
            pb_effect_filament.SetValue(filamentTex);


            //bounce down the Plasma effect onto the plasmaball model ...
            plasmaball.Meshes[0].MeshParts[0].Effect = pb_effect;

        }

        public override void Update(GameTime gameTime)
        {
            // Reveal grows by half the elapsed seconds, whatever the frame rate, so a sphere
            // reaches the 0.9 shard cutoff after about 0.9 / 0.5 = 1.8 seconds.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            bool lookAtSet = false;

            
            //go the player railgun...
            this.LookAt = this.RGC.PlayerRailGun.AbsolutePosition;

            //should we draw? ... well, it's a bit intensive isn't it ?
            if (this.PlasmaSpheres.Count > 0)
            {
                // Set to true whenever the list is non-empty at the start of Update, even if every
                // sphere is pruned during this same call.
                this.StuffToDraw = true;
                this.sbPlasmaSphereRemovals.Clear();

                foreach (PlasmaSphereEntity pse in this.PlasmaSpheres)
                {
                    //I think this is a bit arbitary - we'd like to know the 'end'...
                    pse.Reveal += elapsed * 0.5f;
                    pse.Update(gameTime);
                    if (!pse.Enabled)
                    {
                        sbPlasmaSphereRemovals.Add(pse);
                    }
                    else
                    {
                        // The flag keeps LookAt on the first enabled sphere; later spheres in the
                        // list do not override it.
                        if (!lookAtSet)
                        {
                            lookAtSet = true;
                            this.LookAt = pse.AbsolutePosition;
                        }
                    }
                }
                foreach (PlasmaSphereEntity pse in sbPlasmaSphereRemovals)
                {
                    PlasmaSpheres.Remove(pse);
                }
            }
            else
            {
                this.StuffToDraw = false;
            }
            
                            
            base.Update(gameTime);
        }
        
        

        public override void Draw(GameTime gameTime)
        {
            foreach (PlasmaSphereEntity pse in this.PlasmaSpheres)
            {
                DrawPlasmaSphere(pse, gameTime);
            }
            base.Draw(gameTime);
        }
        
        public void DrawPlasmaSphere(PlasmaSphereEntity pse,GameTime gameTime)
        {
            
            //Set the Effect params for the plasma ball...
            this.pb_effect_ticks.SetValue((float)gameTime.TotalGameTime.TotalSeconds * 40);
            this.pb_effect_alpha.SetValue(pse.Alpha);
            //Draw the plasmaball...

            Matrix[] bones = new Matrix[this.plasmaball.Bones.Count];
            this.plasmaball.CopyAbsoluteBoneTransformsTo(bones);

            this.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            // These render states are set here and are not restored afterwards, so they stay in
            // effect for later drawing.
            this.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            this.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            this.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            
            

            
            //Draw the plasma sphere
            Matrix sphereWorld = bones[this.plasmaball.Meshes[0].ParentBone.Index] * pse.OrientationToPlanet;
            this.pb_effect_world.SetValue(sphereWorld);
            this.pb_effect_wvp.SetValue(sphereWorld * this.RGC.MatrixContainer.ViewProjectionMatrix);
            
            this.plasmaball.Meshes[0].Draw();

            //Now, just for fun, spawn some shards into the plasmaball if revealing...
            if (pse.Reveal < 0.9f)
            {
                
                // The loop count matches the 16 entries seeded in SpawnSmartBomb. The scale is
                // scale² × 0.5, so a seed in [0, 5) gives [0, 12.5); a seed of 4 gives 8. The last
                // argument, 1 + sin(angle), lies in [0, 2].
                for (int i = 0; i < 16; i++)
                {
                    //decide orientation and scale.
                    Matrix shardTransform = Matrix.CreateFromYawPitchRoll((float)pse.Shard_angle[i], -(float)pse.Shard_angle[i], -(float)pse.Shard_angle[i]) * Matrix.CreateScale(pse.Shard_scale[i] * pse.Shard_scale[i] * 0.5f);
                    //And render..
                    Render.DrawModel(RGC, shard, shardTransform * pse.OrientationToPlanet, Vector3.Zero, (1f + (float)Math.Sin(pse.Shard_angle[i])));

                }
                
            }
            


        }

       

        public void SpawnSmartBomb()
        {
            // A new entity is created on every call, and the list has no cap, so repeated bombs
            // accumulate until each one disables itself.
            PlasmaSphereEntity pse = new PlasmaSphereEntity(RGC);
            pse.Scale = Vector3.One;
            pse.PositionXY = this.RGC.PlayerRailGun.PositionXY;
            pse.PositionXYAcceleration = this.RGC.PlayerRailGun.PositionXYAcceleration;
            pse.StartAltitude = 100f;
            pse.TargetAltitude = 400f;
            // Reveal starts at 0, so shards are drawn from the first frame until Reveal passes
            // 0.9.
            pse.Reveal = 0f;
            pse.Enabled = true;
            pse.AssociatedPlanetoid = this.RGC.Planet;
            // The sphere is added before the explosion starts, and it is passed in as the
            // explosion's entity, with its current PositionXY and Altitude.
            PlasmaSpheres.Add(pse);

            //Start something blowing up...
            this.RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(
                new Vector4(1,1,1,1),       //colour
                0.5d,                       //life
                120f,                       //inner blast 
                9,                          //overlay frame index
                5f,                         //scale
                pse.PositionXY,             //PosXY
                pse.Altitude,               //Alt
                pse);                       //GameEntity


            //create the shard scales here..
            for (int i = 0; i < 16; i++)
            {
                // Scale is drawn from [0, 5) and angle from [0, 2π) using the game's shared Rnd,
                // once per bomb, so each bomb's shard pattern stays fixed while it is drawn.
                pse.Shard_scale[i] = (float)this.RGC.Rnd.NextDouble() * 5f; //Just faster like this - per frame seems a waste...
                pse.Shard_angle[i] = this.RGC.Rnd.NextDouble() * MathHelper.TwoPi; //randomish eh...
            }


        }
    }
}
