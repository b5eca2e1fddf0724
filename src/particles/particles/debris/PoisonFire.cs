/*
 * Handles a poison flame with no gravity that follows DragonFire's pattern in a magenta palette.
 * Update moves it with terrain collision, hit-tests on every tick, counts life down from 1 and
 * slows it in three one-shot steps. Its partner, whose index is held in aux, lives in particle
 * list 3 and must have type 115. While it does, Update emits subtractive cloud 45 at their
 * midpoint, and Draw stretches a streak between them at one width unit per 60 units of distance. A
 * fading disc is drawn at the midpoint, or at the flame when unlinked.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.debris
{
    class PoisonFire : BaseParticle
    {
        /// <summary>
        /// p.flags is a random sprite index drawn from 41..50. p.size ends as a random angle and
        /// rDir as a spin rate in -8..8, and aux -1 means no partner.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.aux = -1;
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(41, 50);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-9, 9);
            p.size = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            p.rDir = Rand.GetRandomFloat(-1, 1) * 8;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float origFrame = p.frame; //Frame length is 1, decreasing

            Vector2 origLoc = p.loc; //Save for if it hits terrain
            p.loc.X += p.traj.X * frameTime; //Move X
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                p.loc.X = origLoc.X; //Move X back if hits terrain
            p.loc.Y += p.traj.Y * frameTime; //Move Y

            // On a vertical hit the vertical speed becomes horizontal speed in the direction of
            // travel, and a random upward kick of up to 300 replaces traj.Y.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.loc.Y = origLoc.Y;
                if (p.traj.X > 0)
                    p.traj.X = p.traj.Y;
                else
                    p.traj.X = -p.traj.Y;
                p.traj.Y = Rand.GetRandomFloat(-300, 0);
            }

            // Hits are checked on every update with no owner test.
            ProjectTower.hit.HitManager.CheckHit(p);

            p.frame -= frameTime;
            if (p.frame <= 0) //Check if particle can still exist
                p.exists = false;

            // Each slowdown fires once as life crosses its threshold, for a total of 0.15: a speed
            // of 300 becomes 150, then 90, then 45.
            if (p.exists)
            {
                //Reduce velocity at certain frames
                if (origFrame > 0.7f && p.frame <= 0.7f)
                    p.traj *= 0.5f;
                if (origFrame > 0.6f && p.frame <= 0.6f)
                    p.traj *= 0.6f;
                if (origFrame > 0.5f && p.frame <= 0.5f)
                    p.traj *= 0.5f;

                // On about one in ten of the 1/60-of-life ticks, one cloud is emitted. Its size is
                // 0.25 at birth and about 0.52 by frame 0.4, after which no smoke is made.
                if (p.frame > 0.4f && p.aux > -1 && ParticleManager.particleList[3].particle[p.aux].type == 115)
                {
                    var averageLoc = new Vector2((p.loc.X +
                        ParticleManager.particleList[3].particle[p.aux].loc.X) * 0.5f,
                        (p.loc.Y + ParticleManager.particleList[3].particle[p.aux].loc.Y) * 0.5f);

                    if ((int)(origFrame * 60) !=
                        (int)(p.frame * 60) && Rand.CoinToss(0.1f)) //Spawn the decreasing clouds
                        ParticleManager.AddSubtractiveParticle(45, averageLoc,
                            p.traj * .1f + Rand.GetRandomVec2(-10, 100, -300, 0),
                            (1 - p.frame) * 0.45f + 0.25f, Rand.GetRandomFloat(-1, 1), 0, 0);
                }
                p.size += p.rDir * frameTime;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float width = 1;

            Vector2 loc = p.loc;

            // The link sets the midpoint and the angle, and a width of distance/60, so a partner
            // 120 away gives width 2.
            if (p.aux > -1 &&
                ParticleManager.particleList[3].particle[p.aux].type == 115)
            {
                loc.X = (p.loc.X +
                         ParticleManager.particleList[3].particle[p.aux].loc.X) * 0.5f;
                loc.Y = (p.loc.Y +
                         ParticleManager.particleList[3].particle[p.aux].loc.Y) *
                        0.5f;

                p.rotation = Trig.GetAngle(p.loc,
                    ParticleManager.particleList[3].particle[p.aux].loc);
                width = Trig.GetDist(p.loc,
                                ParticleManager.particleList[3].particle[p.aux].loc) /
                        60;
            }

            // Height rises from 0.3 by 2 over life, and opacity is capped at 0.5 and ramps in
            // between frame 1.0 and 0.95.
            float height = 0.3f + (1 - p.frame) * 2;
            float opacity = p.frame * 2;
            if (opacity > 0.5f)
                opacity = 0.5f;
            if (p.frame > 0.95f) //Fade in fast at start of frame
                opacity *= (1 - p.frame) * 20;

            if (width > 0)
            {
                float ratio = height / width;
                // Example: width 3 and height 0.5 give a ratio of 0.17, so width becomes 2.5.
                if (ratio < 0.2f) //Height must be at least 0.2x width
                {
                    width = height / 0.2f;
                }
                else if (ratio > 3) //Height must be at most 3x width
                {
                    height = 3 * width;
                }

                // The streak is tinted magenta (red and blue with no green) and fades out between
                // frame 0.5 and 0.4.
                if (p.frame > 0.4f)
                {
                    float useOpacity = opacity;
                    if (p.frame < 0.5f)
                        useOpacity *= (p.frame - 0.4f) * 10;
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                        .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0),
                            p.flags,
                            new Vector2(width, height) * MapEdit.ScrollManager.cannedDepth[0], p.rotation,
                            1f, 0, 1,
                            useOpacity);
                }
            }

            // An unlinked flame's aux of -1 also passes this test, since -1 % 8 is -1 in C#.
            if (p.aux % 8 != 0 && height > 0.5f)
                opacity -= (height - 0.5f) * 2;

            // The disc is drawn at twice the compressed height with a tint of 1, 0.8, 1, spun by
            // p.size.
            if (opacity > 0) //Draw a circle that fades near the end
            {
                if (height > 0.65f)
                    height = 0.65f + (height - 0.65f) * 0.1f;
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                    .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0), p.flags,
                        new Vector2(height, height) * MapEdit.ScrollManager.cannedDepth[0] * 2, p.size, 1f, 0.8f,
                        1,
                        opacity * 0.5f);
            }

            base.Draw(p, brite);
        }
    }
}
