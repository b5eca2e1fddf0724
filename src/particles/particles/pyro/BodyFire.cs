/*
 * Animates a flickering flame that is drawn only while frame sits in a window just below 0.5. Init
 * picks a random sprite into flags, a life of 0.5 to 0.8, and a spin rate with an opposing start
 * tilt. It also sets aux randomly to 0 or 1, which selects a half-turn flip in Draw. Update swings
 * the tilt toward upright, then halts drift and lifts slightly once the tilt crosses zero. Near
 * frame 0.3 it occasionally sheds particle 121. Values of aux from 100 up change layering and
 * alpha, and from 200 up Draw clamps frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.pyro
{
    class BodyFire : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;


            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.5f, 0.80f);

            p.rDir = Rand.GetRandomFloat(-1, 1) * 2.0f;

            // Start tilt opposes the spin, so the spin carries it back to zero: rDir 1.6 gives
            // rotation -0.56, which reaches 0 after 0.35 seconds of summed frameTime.
            p.rotation = p.rDir * -0.35f;

            if (Rand.CoinToss(0.5f))
            {
                p.aux = 1;
            }
            else
            {
                p.aux = 0;
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            TrimFrame(p);

            float prevRot = p.rotation;
            p.rotation += p.rDir * frameTime;

            // A sign change means the flame has swung upright. It then loses horizontal speed,
            // gains 50 upward once, and stops spinning.
            if (((prevRot < 0) && (p.rotation >= 0)) ||
                ((prevRot > 0) && (p.rotation <= 0)))
            {
                p.traj.X = 0;
                p.traj.Y -= 50;
                p.rDir = 0;
            }

            base.Update(p, frameTime);

            // Only on the single step where frame passes 0.3, and then with a 6% chance.
            if ((prevFrame > 0.3f) && (p.frame <= 0.3f) && (p.exists) && Rand.CoinToss(0.06f))
            {
                // Tier 100 and up emits on the front additive layer; lower tiers use the back
                // layer.
                if (p.aux >= 100)
                {
                    ParticleManager.AddAdditiveParticle(121, p.loc, Rand.GetRandomVec2(-10, 100, -300, -200) * 0.5f, Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1), 0, 0);
                }
                else
                {
                    ParticleManager.AddBackAdditiveParticle(121, p.loc, Rand.GetRandomVec2(-10, 100, -300, -200) * 0.5f, Rand.GetRandomFloat(0.1f, 0.3f), Rand.GetRandomFloat(-1, 1), 0, 0);
                }
            }
        }


        public override void Draw(Particle p, float brite)
        {
            // Draw itself rewrites frame for tier 200 and up, keeping these flames between 0.40
            // and 0.45.
            if ((p.aux >= 200) && (p.frame > 0.45f))
            {
                p.frame = Rand.GetRandomFloat(0.40f, 0.45f);
            }

            float maxFrame = 0.5f;
            // Re-rolled on every draw, so the lower edge of the visible window flickers between
            // frame 0.15 and 0.2.
            float fadeIn = Rand.GetRandomFloat(0.30f, 0.35f);

            // Time since frame passed 0.5; frames above 0.5 give fr ≤ 0 and draw nothing.
            float fr = maxFrame - p.frame;

            if ((fr > 0.0f) && (fr < fadeIn))
            {
                Vector2 prog = p.loc;
                float innFr = fr;
                // innFr ramps from 0 to 1 over the first 0.12 of fr, then is scaled by (0.5 - fr)
                // × 2. For example, fr 0.06 gives 0.5 × 0.88 = 0.44, and fr 0.25 gives 1 × 0.5 =
                // 0.5.
                if (fr < 0.12f)
                {
                    innFr /= 0.12f;
                }
                else
                {
                    innFr = 1.0f;
                }

                innFr *= (0.50f - fr) * 2;

                float boost = 1.0f, boost2 = 1.0f;

                // Below 0.4 the flame grows taller and narrower, and below 0.3 it also drifts
                // up-right with size. At frame 0.2, boost is 2.2 and boost2 is 0.7, and the draw
                // point rises by 60 × size.
                if (p.frame < 0.4f)
                {
                    boost += (0.40f - p.frame) * 2;
                    boost2 -= (0.40f - p.frame) * 1;
                 }

                if (p.frame < 0.3f)
                {
                    boost += (0.30f - p.frame) * 8;
                    boost2 -= (0.30f - p.frame) * 1;
                    prog.Y -= (0.30f - p.frame) * 600 * p.size;
                    prog.X += (0.30f - p.frame) * 120 * p.size;
                }

                prog += Rand.GetRandomVec2(-1, 1, -1, 1) * 2.0f;

                // ff goes to 0 at frame 0.3 and 1.2 at 0.45, and becomes negative below 0.3. The
                // green (ff × 2) and blue (ff) channels fade as the flame ages.
                float ff = (p.frame - 0.30f) * 8;
                // A sprite flip of π is added when aux % 100 is 1. The last argument is innFr × 5
                // for tier 200, × 0.2 for tier 100, and × 0.5 otherwise.
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(prog), p.flags, new Vector2(boost2, boost) * MapEdit.ScrollManager.cannedDepth[0] * (p.size + 0.1f), p.rotation + (((p.aux % 100) == 1) ? (float)Math.PI : 0.0f) + 0.20f + Rand.GetRandomFloat(-1, 1) * 0.1f, 1, ff * 2, ff, (p.aux >= 200) ? (innFr * 5) : ((p.aux >= 100) ? innFr * 0.2f : innFr * 0.5f));
            }

            base.Draw(p, brite);
        }

    }
}
