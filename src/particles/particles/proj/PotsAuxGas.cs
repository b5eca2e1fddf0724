/*
 * Drives a gas cloud that throws lobbed particles and puffs smoke. Init starts frame at 3 and aims
 * rotation along traj. Each lob uses a random upward vector by default. When the owner has an AI
 * target, the vector is replaced by Trig.GetLobVec aimed near that target, provided the solver
 * returns both components non-zero. Draw scales a wide, flat sprite that grows in from zero near
 * frame 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.proj
{
    class PotsAuxGas : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 3.0f;

            p.rotation = Trig.GetAngle(traj, new Vector2());

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            // Requires prevFrame strictly between 1 and 3 and an integer crossing: 2.01 to 1.99
            // fires, and so does 1.01 to 0.99, giving two lobs for a frame that falls steadily
            // from 3.
            if ((prevFrame < 3) && (prevFrame > 1) && ((int)p.frame != (int)prevFrame))
            {
                // Fallback throw has X of ±200 and Y from -1000 to 0, so it never points downward.
                Vector2 blowTraj = Rand.GetRandomVec2(-200, 200, -1000, 00);

                // The owner index is checked before the character array is read, and the target
                // index is checked before the second lookup.
                if ((p.owner > -1) && (ProjectTower.character.CharMgr.character[p.owner].charAI.targetIdx > -1))
                {
                    // Aims slightly above the target's location, with a random 30 to 40 upward
                    // offset and ±5 horizontal jitter.
                    Vector2 testTraj = Trig.GetLobVec(p.loc, ProjectTower.character.CharMgr.character[ProjectTower.character.CharMgr.character[p.owner].charAI.targetIdx].loc + Rand.GetRandomVec2(-5, 5, 30 * -1, 40 * -1), 15, 80, 2500, -1300);
                    // A zero component is treated as "no solution", so the random fallback is
                    // kept.
                    if (testTraj.X != 0 && testTraj.Y != 0)
                    {
                        blowTraj = testTraj;
                    }
                }

                // Extra Y jitter of -400 to 200 is added on top of whichever throw vector was
                // chosen.
                ParticleManager.AddBackAdditiveParticle(52, p.loc, blowTraj + Rand.GetRandomVec2(0, 000, -400, 200), 0, 0, 96, p.owner);
                ProjectTower.audio.Sound.Play3DSound("sword", p.loc, 0);
            }

            // A smoke puff is added on every 1/30 step of frame while the cloud lives.
            if ((int)(p.frame * 30) != (int)(prevFrame * 30))
            {
                ParticleManager.AddSubtractiveParticle(0, p.loc + Rand.GetRandomVec2(-20, 20, -10, 0), Rand.GetRandomVec2(-10, 10, -200, 0), Rand.GetRandomFloat(0.1f, 1), 0, -1, -1);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Scale is capped at 1 and falls with frame below 1. Above 2.8 it is multiplied by (3
            // - frame) × 5, so frame 2.9 gives 0.5 and frame 3 gives 0.
            float sc = p.frame;
            if (sc > 1) sc = 1;

            if (p.frame > 2.8f)
            {
                sc *= (3-p.frame) * 5;
            }

            float dist = (5 - p.frame) * 0.8f;
            if (p.frame > 2.5f) dist *= (3 - p.frame) * 2;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                MapEdit.ScrollManager.GetScreenLoc(p.loc),
                0,
                new Vector2(2, 0.5f) * MapEdit.ScrollManager.cannedDepth[0] * sc,
                0, 1, 1, 1, sc
            );

            base.Draw(p, brite);
        }
    }
}
