/*
 * Simulates a lobbed poison pot that becomes a blob on impact. Motion matches the other lobbed
 * pots: quarter-turn start, spin sign from launch direction, gravity, spin and an early trail. On
 * map collision it counts existing characters whose catalog name is "blob" and spawns one more at
 * the pre-step location only when fewer than 10 exist. It then sprays ten particle-88 splashes,
 * adds particle 51 owned by the thrower, plays a sound and removes itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectTower.particles.particles.proj
{
    class PotsPoison : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = Rand.GetRandomInt(1, 5);
            p.owner = owner;
            p.frame = 5.0f;

            p.rotation = (float)Math.PI / 2;
            p.aux = 1;

            if (traj.X < 0)
            {
                p.rDir = -2;
            }
            else
            {
                p.rDir = +2;
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;

            p.traj.Y += frameTime * 2500;
            Vector2 oldLoc = p.loc;
            p.rotation += p.rDir * frameTime * 20;

            base.Update(p, frameTime);

            if (!p.exists)
            {
                return;
            }

            if ((p.frame > 4.9f) && ((int)(p.frame * 60) != (int)(prevFrame * 60)))
            {
                ParticleManager.AddNormalParticle(7, p.loc, p.traj * 0.01f, Rand.GetRandomFloat(0.5f, 1) * (5 - p.frame) * 10, 0,
                 0, -1);
            }

            if (ProjectTower.character.CharCols.TestCol(p.loc))
            {
                int bloobCount = 0;
                // Scans the whole character array on each impact and counts only entries whose
                // exists flag is set.
                for (int i = 0; i < ProjectTower.character.CharMgr.character.Length; i++)
                {
                    if (ProjectTower.character.CharMgr.character[i].exists)
                    {
                        if (MonsterEdit.monsters.MonsterCatalog.catalog[ProjectTower.character.CharMgr.character[i].monsterIdx].name == "blob")
                        {
                            bloobCount++;
                        }
                    }
                }

                // Cap check: 9 existing blobs still allows a spawn, while 10 blocks it. The
                // splashes and sound happen either way.
                if (bloobCount < 10)
                {
                    int spawn = ProjectTower.character.CharMgr.AddCharacter("blob", oldLoc, Rand.GetRandomInt(0, 2), -1, 1);
                    // AddCharacter's index is checked because -1 means no character was added.
                    if (spawn > -1)
                    {
                        // Marks the new blob as already aggroed and as a spawned child, and starts
                        // it in its landing animation.
                        ProjectTower.character.CharMgr.character[spawn].aggrod = true;
                        ProjectTower.character.CharMgr.character[spawn].anim.SetAnimation("land", true, false);
                        ProjectTower.character.CharMgr.character[spawn].spawnedChild = true;
                    }
                }

                for (int i = 0; i < 10; i++)
                {
                    // Splash speeds range ±500 horizontally and -500 to 0 vertically, so none
                    // start moving downward.
                    ParticleManager.AddSubtractiveParticle(88, oldLoc, Rand.GetRandomVec2(-500, 500, -500, 00), Rand.GetRandomFloat(0.5f, 3), 0, 0, -1);
                }

                ParticleManager.AddNormalParticle(51, oldLoc, new Vector2(0,-100), 0, 0, 0, p.owner);

                ProjectTower.audio.Sound.Play3DSound("firepot", p.loc, 0);
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 98, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1, 1, 1, p.frame * 2);

            base.Draw(p, brite);
        }
    }
}
