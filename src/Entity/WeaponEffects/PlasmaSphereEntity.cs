/*
 * Animates a plasma sphere from Reveal, which runs from 0 to 1 but is never changed in this class.
 * The sphere fades in over the first quarter of Reveal and lerps from StartAltitude to
 * TargetAltitude. It grows to scale 9, then bursts to 400 over the last tenth. At 1 it detonates
 * with explosions, sound and a screen flash.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity.WeaponEffects
{
    public class PlasmaSphereEntity : GameEntity
    {
        public Model Sphere
        {
            get;
            set;
        }

        public float TargetAltitude;
        public float StartAltitude;
        public float Alpha;
        public float Reveal;
        /// <summary>
        /// Sixteen shard scales and phases. Each update sets a shard's scale to 5·sin(phase),
        /// giving -5..5, from the phase before it advances by elapsed seconds.
        /// </summary>
        public float[] Shard_scale = new float[16];
        public double[] Shard_angle = new double[16];

        public PlasmaSphereEntity(RailGunCharlie game)
            : base(game)
        {
        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            // There is no early return here, so the rest of this update still runs in the
            // detonation frame.
            if (Reveal >= 1.0f)
            {
                Enabled = false;
                Visible = false;
                RGC.ExplosionRenderer.SpawnTorusExplosionByScale(AbsolutePosition - AssociatedPlanetoid.Position, 5, 1000);
                RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4.One, 0.5, 5, 9, 1500, PositionXY, Altitude);
                RGC.SoundManager.PlayCue("explode");
                RGC.SoundManager.PlayCue("explode");
                RGC.SoundManager.PlayCue("explode");
                RGC.SoundManager.PlayCue("thunder 2");
                RGC.ScreenFader.Colour = new Color(0.8f, 0.7f, 1.0f, 0.8f);
                RGC.ScreenFader.Alpha = 0.8f;
                RGC.ScreenFader.FadeDuration = 0.5;
            }

            Alpha = 1.0f;
            // Alpha ramps linearly, reaching full opacity at Reveal 0.25. For example, 0.1 gives
            // 0.4.
            if (Reveal < 0.25f)
            {
                Alpha = Reveal * 4;
            }

            Altitude = MathHelper.Lerp(StartAltitude, TargetAltitude, Reveal);

            // At 0.9 the scale drops from 9 to 0, then grows by 4000 per unit of Reveal, reaching
            // 400 at 1.0.
            if (Reveal < 0.9f)
            {
                Scale = Vector3.One * (10f * Reveal);
            }
            else
            {
                Scale = Vector3.One * 400f * (Reveal - 0.9f) * 10;
            }

            float Angle = (float)gameTime.TotalGameTime.TotalSeconds;
            Orientation = new Vector3(Angle, Angle * 2, -Angle);

            for (int i = 0; i < 16; i++)
            {
                Shard_scale[i] = (float)Math.Sin(Shard_angle[i]) * 5f;
                Shard_angle[i] += gameTime.ElapsedGameTime.TotalSeconds;
            }

            MovePositionXY((float)gameTime.ElapsedGameTime.TotalSeconds);

            TranslatePositionXY();

            CalculateOrientationToPlanet();

            CalculateAbsolutePosition();

            // The radius is 20 × the length of the scale vector, about 34.6 × the uniform scale: a
            // scale of 9 gives about 312.
            float BoundingSphereRadius = Scale.Length() * 20;

            BoundingSphere = new BoundingSphere(AbsolutePosition, BoundingSphereRadius);

            // Before Reveal reaches 0.9, about one update in 16 spawns a side blast sized between
            // half and all of the radius, with a fainter, shorter flash.
            if ((RGC.Rnd.Next(16) == 1) && (Reveal < 0.9f))
            {
                float blastDistance = (BoundingSphereRadius * 0.5f) + (float)(RGC.Rnd.NextDouble() * BoundingSphereRadius * 0.5f);
                double life = RGC.Rnd.NextDouble() * 0.5d;

                RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4.One, life, blastDistance, 9, 5, PositionXY, Altitude, this);

                RGC.ScreenFader.Colour = new Color(0.7f, 0.7f, 1.0f, 0.5f);
                RGC.ScreenFader.Alpha = 0.5f;
                RGC.ScreenFader.FadeDuration = 0.25;

                RGC.SoundManager.PlayCue("explode");
            }

            base.UpdateGameEntity(gameTime);
        }
    }
}
