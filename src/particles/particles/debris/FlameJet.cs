
/*
 * Drives a rising flame particle whose behaviour depends on its owner. With an owner, it drifts
 * upward, hit-tests and sheds small refract flames. When linked through aux to a type-100 particle
 * in list 5, it also draws a streak to that partner plus a disc and emits smoke at their midpoint,
 * as DragonFire does. With owner -1, it rises and burns out faster, never hit-tests, and Draw
 * shows only one growing sprite.
 */
namespace ProjectTower.particles.particles.debris
{
    class FlameJet : BaseParticle
    {
        /// <summary>
        /// After these assignments p.size holds a random angle in 0..2π and rDir a spin rate in
        /// -8..8, and Update and Draw use both that way. p.flags is a random sprite index, and aux
        /// -1 means no partner.
        /// </summary>
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector2 loc, Microsoft.Xna.Framework.Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.aux = -1;
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = 1;
            p.rDir = Rand.GetRandomFloat(-9, 9);
            p.size = Rand.GetRandomFloat(0, Microsoft.Xna.Framework.MathHelper.TwoPi);
            p.rDir = Rand.GetRandomFloat(-1, 1) * 8;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float origFrame = p.frame; //Frame length is 1, decreasing

            Microsoft.Xna.Framework.Vector2 origLoc = p.loc; //Save for if it hits terrain
            p.loc.X += p.traj.X * frameTime; //Move X
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                p.loc.X = origLoc.X; //Move X back if hits terrain

            // Negative Y is upward here. An owned flame gains 100 of upward speed per second and
            // an ownerless one gains 500.
            p.traj.Y -= 100 * frameTime; //Float
            if (p.owner == -1) { p.traj.Y -= 400 * frameTime; } //Float fast (if from dead monster)
            p.loc.Y += p.traj.Y * frameTime; //Move Y

            // Floor response is the same as DragonFire's: vertical speed becomes signed horizontal
            // speed, and a random upward kick of up to 300 replaces it.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.loc.Y = origLoc.Y;
                if (p.traj.X > 0)
                    p.traj.X = p.traj.Y;
                else
                    p.traj.X = -p.traj.Y;
                p.traj.Y = Rand.GetRandomFloat(-300, 0);
            }

            // Ownerless flames never call CheckHit, so they deal no hits.
            if (p.owner > -1)
                ProjectTower.hit.HitManager.CheckHit(p);

            p.frame -= frameTime;
            // With the decrement just above, life drops by three frameTimes per update when owner
            // is -1 and by two otherwise. A life of 1 therefore lasts about a third or a half of a
            // second.
            if (p.owner == -1) { p.frame -= frameTime * 2; } //Burns out quickly (if from dead monster)
            else { p.frame -= frameTime; } //Otherwise normal burn
            if (p.frame <= 0) //Check if particle can still exist
                p.exists = false;

            // The three slowdowns fire once each as life crosses 0.7, 0.6 and 0.5, and together
            // scale speed by 0.15.
            if (p.exists)
            {
                // On about one in ten of the 1/30-of-life ticks, this spawns refract particle 63
                // drifting upward at up to 200.
                if ((int)(p.frame * 30) != (int)(origFrame * 30) && Rand.CoinToss(0.1f)) //Spawn single floating flame
                    ParticleManager.AddRefractParticle(63, p.loc, Rand.GetRandomVec2(-80, 80, -200, 0), Rand.GetRandomFloat(0.125f, 0.95f), 0, -1, -1);

                //Reduce velocity at certain frames
                if (origFrame > 0.7f && p.frame <= 0.7f)
                    p.traj *= 0.5f;
                if (origFrame > 0.6f && p.frame <= 0.6f)
                    p.traj *= 0.6f;
                if (origFrame > 0.5f && p.frame <= 0.5f)
                    p.traj *= 0.5f;

                // Smoke needs a type-100 partner in list 5. The clouds grow with age as
                // (1-frame)*0.45+0.25, as in DragonFire.
                if (p.frame > 0.4f && p.aux > -1 && ParticleManager.particleList[5].particle[p.aux].type == 100)
                {
                    Microsoft.Xna.Framework.Vector2 averageLoc = new Microsoft.Xna.Framework.Vector2((p.loc.X + ParticleManager.particleList[5].particle[p.aux].loc.X) * 0.5f, (p.loc.Y + ParticleManager.particleList[5].particle[p.aux].loc.Y) * 0.5f);
                    if ((int)(origFrame * 60) != (int)(p.frame * 60) && Rand.CoinToss(0.1f)) //Spawn the decreasing clouds
                    {
                        ParticleManager.AddSubtractiveParticle(0, averageLoc, p.traj * 0.1f + Rand.GetRandomVec2(-10, 100, -300, 0), (1 - p.frame) * 0.45f + 0.25f, Rand.GetRandomFloat(-1, 1), 0, 0);
                        ParticleManager.AddAdditiveParticle(1, averageLoc, p.traj * 0.25f + Rand.GetRandomVec2(-10, 100, -300, 0), (1 - p.frame) * 0.45f + 0.25f, Rand.GetRandomFloat(-1, 1), 0, 0);
                    }
                }
                p.size += p.rDir * frameTime;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float width = 1;

            Microsoft.Xna.Framework.Vector2 loc = p.loc;

            // The gout scales by (1-frame)*0.4 from 0 at birth, and its alpha equals remaining
            // life, so it grows while fading. The return skips the streak and the disc.
            if (p.owner == -1) //If from dead monster, instead do a single, quick big gout
            {
                float useFrame = (1 - p.frame);
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0), p.flags, new Microsoft.Xna.Framework.Vector2(useFrame, useFrame) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.size, 1f, 0.7f, 0.6f, p.frame);
                return;
            }

            // The partner link sets the midpoint, the angle, and a width of distance/40, as in
            // DragonFire.
            if (p.aux > -1 && ParticleManager.particleList[5].particle[p.aux].type == 100)
            {
                loc.X = (p.loc.X + ParticleManager.particleList[5].particle[p.aux].loc.X) * 0.5f;
                loc.Y = (p.loc.Y + ParticleManager.particleList[5].particle[p.aux].loc.Y) * 0.5f;

                p.rotation = Trig.GetAngle(p.loc, ParticleManager.particleList[5].particle[p.aux].loc);
                width = Trig.GetDist(p.loc, ParticleManager.particleList[5].particle[p.aux].loc) / 40;
            }

            // Height, opacity cap and fade-in follow DragonFire: height rises from 0.3 by 2 over
            // life, and opacity is capped at 0.5.
            float height = 0.3f + (1 - p.frame) * 2;
            float opacity = p.frame * 2;
            if (opacity > 0.5f)
                opacity = 0.5f;
            if (p.frame > 0.95f) //Fade in fast at start of frame
                opacity *= (1 - p.frame) * 20;

            if (width > 0)
            {
                float ratio = height / width;
                if (ratio < 0.2f) //Height must be at least 0.2x width
                {
                    width = height / 0.2f;
                }
                else if (ratio > 3) //Height must be at most 3x width
                {
                    height = 3 * width;
                }

                if (p.frame > 0.4f)
                {
                    float useOpacity = opacity;
                    if (p.frame < 0.5f)
                        useOpacity *= (p.frame - 0.4f) * 10;
                    // The streak is drawn at half of the clamped height with a white tint.
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                        .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0),
                            p.flags,
                            new Microsoft.Xna.Framework.Vector2(width, height / 2) *
                            MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1,
                            1, 1,
                            useOpacity);
                }
            }

            // An aux of -1 gives -1 % 8, which is not 0, so unlinked flames also lose disc opacity
            // once height passes 0.5.
            if (p.aux % 8 != 0 && height > 0.5f)
                opacity -= (height - 0.5f) * 2;

            if (opacity > 0) //Draw a circle that fades near the end
            {
                if (height > 0.65f)
                    height = 0.65f + (height - 0.65f) * 0.1f;
                // The disc is drawn at 0.8 times the compressed height with an orange tint, spun
                // by p.size.
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                    .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0), p.flags,
                        new Microsoft.Xna.Framework.Vector2(height, height) * MapEdit.ScrollManager.cannedDepth[0] * 0.8f,
                        p.size, 1f, 0.7f, 0.6f,
                        opacity * 0.5f);
            }

            base.Draw(p, brite);
        }
    }
}
