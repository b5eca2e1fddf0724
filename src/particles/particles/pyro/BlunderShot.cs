/*
 * A straight shot that ends on a hit or when it strikes a wall, leaving a small burst of trail
 * particles, and sheds more trail early in its flight. Init fixes frame at 1 and stores a random
 * cutoff of 0.8–0.95 in rDir. Update compares frame against that cutoff instead of using rDir for
 * spin.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;

namespace ProjectTower.particles.particles.pyro
{
    class BlunderShot : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = 0;
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(0.8f, 0.95f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // This is the frame before this update, compared below to find the 1/60 steps crossed.
            float nextFrame = p.frame;
            if (ProjectTower.hit.HitManager.CheckHit(p))
                p.frame = -1;
            else if (ProjectTower.character.CharCols.TestCol(p.loc, true, 0f))
            {
                // Wall hits are ignored while the shot is above its owner (smaller Y) and the
                // owner's catalog entry is named pirate.
                if (!(ProjectTower.character.CharMgr.character[p.owner].loc.Y > p.loc.Y && MonsterEdit.monsters.MonsterCatalog.catalog[ProjectTower.character.CharMgr.character[p.owner].monsterIdx].name == "pirate"))
                {
                    p.frame = -1;
                    for (int i = 0; i < 3; i++)
                        ParticleManager.AddAdditiveParticle((int)ParticleSettings.SettingName.blunder_trail, p.loc, p.traj * Rand.GetRandomFloat(-0.1f, 0f), Rand.GetRandomFloat(0, 0.3f), p.rotation + (float)Math.PI, -1, -1);
                }
            }
            base.Update(p, frameTime);
            // Stop here once base.Update leaves the particle gone, so a finished shot emits no
            // trail.
            if (!p.exists)
                return;
            // While frame stays above the rDir cutoff, one trail particle is added per 1/60 step
            // crossed. For example, going from 1 to 0.9 adds about 6.
            if (p.frame > p.rDir && (int)(p.frame * 60) != (int)(nextFrame * 60))
            {
                ParticleManager.AddParticle(Rand.CoinToss(0.5f) ? 2 : 5, (int)ParticleSettings.SettingName.blunder_trail, p.loc, p.traj * Rand.GetRandomFloat(0, 0.1f) + Rand.GetRandomVec2(-1, 1, -1, 1) * 120, Rand.GetRandomFloat(0, 0.85f), p.rotation, -1, -1);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The shot is drawn as a thin 1 x 0.1 streak along its rotation, and size is not
            // applied.
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1f, 0.1f) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, 1);
            base.Draw(p, brite);
        }
    }
}
