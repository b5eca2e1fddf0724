/*
 * Moves, damages and draws a fire particle with no gravity, tinted orange or blue. Init stores the
 * colour choice in face and a random sprite index in flags. Update moves it with terrain
 * collision, checks hits, counts life down from 1 and slows it in three steps. Draw stretches a
 * streak between it and a partner particle in list 5, whose index is held in aux, and adds a
 * fading disc. Smoke and the streak link are used only while that partner has type 78, and the
 * partner's location is read on every update and draw.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.debris
{
    class DragonFire : BaseParticle
    {
        /// <summary>
        /// Draw compares these values against p.face; any face other than BLUEFIRE draws with the
        /// orange tints.
        /// </summary>
        public const int FIRE = 0;
        public const int BLUEFIRE = 1;

        /// <summary>
        /// The flags argument becomes the colour mode, which leaves p.flags free to hold a random
        /// sprite index passed to Draw. p.size holds a random start angle in 0..2π rather than the
        /// passed size, rDir (-8..8) is its spin per second, and aux starts at -1, meaning no
        /// partner.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.aux = -1;
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(5, 9);
            p.owner = owner;
            p.frame = 1;
            p.size = Rand.GetRandomFloat(0, MathHelper.TwoPi);
            p.rDir = Rand.GetRandomFloat(-1, 1) * 8;
            p.face = flags;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float origFrame = p.frame; //Frame length is 1, decreasing

            Vector2 origLoc = p.loc; //Save for if it hits terrain
            //Dragon Fire has no gravity, so just move X/Y
            p.loc.X += p.traj.X * frameTime; //Move X
            // X and Y are tested separately, so a wall cancels only the horizontal step and the
            // flame can still move vertically.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
                p.loc.X = origLoc.X; //Move X back if hits terrain

            p.loc.Y += p.traj.Y * frameTime; //Move Y

            // On a vertical hit the vertical speed becomes horizontal speed in the direction of
            // travel. A flame moving right while falling at 200 gets traj.X = 200; moving left it
            // gets -200. A random upward kick of up to 300 then replaces traj.Y.
            if (ProjectTower.character.CharCols.TestCol(p.loc, false, 0))
            {
                p.loc.Y = origLoc.Y;
                if (p.traj.X > 0)
                    p.traj.X = p.traj.Y;
                else
                    p.traj.X = -p.traj.Y;
                p.traj.Y = Rand.GetRandomFloat(-300, 0);
            }

            // Hit testing runs every update whatever the owner.
            ProjectTower.hit.HitManager.CheckHit(p);

            // Life runs from 1 to 0, so the flame lasts one second of frameTime.
            p.frame -= frameTime;
            if (p.frame <= 0) //Check if particle can still exist
                p.exists = false;

            // Each threshold fires once, in the update where life crosses it, and the three
            // factors multiply to 0.15. A speed of 400 becomes 200, then 120, then 60.
            if (p.exists)
            {
                //Reduce velocity at certain frames
                if (origFrame > 0.7f && p.frame <= 0.7f)
                    p.traj *= 0.5f;
                if (origFrame > 0.6f && p.frame <= 0.6f)
                    p.traj *= 0.6f;
                if (origFrame > 0.5f && p.frame <= 0.5f)
                    p.traj *= 0.5f;

                //Smoke
                if (p.frame > 0.4f && p.aux > -1 && ParticleManager.particleList[5].particle[p.aux].type == 78)
                {
                    Vector2 averageLoc = new Vector2((p.loc.X + ParticleManager.particleList[5].particle[p.aux].loc.X) * 0.5f, (p.loc.Y + ParticleManager.particleList[5].particle[p.aux].loc.Y) * 0.5f);
                    // (int)(frame*60) changes about once per 1/60 of life, so with the 10% coin
                    // toss a puff pair appears on roughly one such tick in ten. Both clouds start
                    // at size (1-frame)*0.45+0.25, for example 0.34 at frame 0.8, so later puffs
                    // are larger.
                    if ((int)(origFrame * 60) != (int)(p.frame * 60) && Rand.CoinToss(0.1f)) //Spawn the decreasing clouds
                    {
                        ParticleManager.AddSubtractiveParticle(0, averageLoc, p.traj * 0.1f + Rand.GetRandomVec2(-10, 100, -300, 0), (1 - p.frame) * 0.45f + 0.25f, Rand.GetRandomFloat(-1, 1), 0, 0);
                        ParticleManager.AddAdditiveParticle(1, averageLoc, p.traj * 0.25f + Rand.GetRandomVec2(-10, 100, -300, 0), (1 - p.frame) * 0.45f + 0.25f, Rand.GetRandomFloat(-1, 1), 0, 0);
                    }
                }
                // Advances the disc's spin angle; Draw passes p.size as a rotation, not a scale.
                p.size += p.rDir * frameTime;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float width = 1;
            Vector2 loc = p.loc;

            // The firecold values tint the streak and the flamepanel values tint the disc; blue
            // mode replaces both sets.
            float firecoldR = 1;
            float firecoldG = 1;
            float firecoldB = 1;
            float flamepanel = 1;
            float flamepanelG = 0.7f;
            float flamepanelB = 0.6f;
            if (p.face == BLUEFIRE)
            {
                firecoldR = 0.1f;
                firecoldG = 0.1f;
                flamepanel = 0.5f;
                flamepanelG = 0.5f;
                flamepanelB = 1;
            }

            // With a live partner, the streak is centred on the midpoint, aimed along the line to
            // the partner, and given one width unit per 40 units of distance. Without one it keeps
            // width 1 and the stored rotation.
            if (p.aux > -1 && ParticleManager.particleList[5].particle[p.aux].type == 78)
            {
                loc.X = (p.loc.X + ParticleManager.particleList[5].particle[p.aux].loc.X) * 0.5f;
                loc.Y = (p.loc.Y + ParticleManager.particleList[5].particle[p.aux].loc.Y) * 0.5f;

                p.rotation = Trig.GetAngle(p.loc, ParticleManager.particleList[5].particle[p.aux].loc);
                width = Trig.GetDist(p.loc, ParticleManager.particleList[5].particle[p.aux].loc) / 40;
            }

            // Height grows from 0.3 at birth to 2.3 at death, for example 1.3 at frame 0.5.
            // Opacity stays capped at 0.5 until frame drops below 0.25, then falls with frame.
            float height = 0.3f + (1 - p.frame) * 2;
            float opacity = p.frame * 2;
            if (opacity > 0.5f)
                opacity = 0.5f;
            // Opacity ramps from 0 at frame 1.0 to full at frame 0.95.
            if (p.frame > 0.95f) //Fade in fast at start of frame
                opacity *= (1 - p.frame) * 20;

            if (width > 0)
            {
                float ratio = height / width;
                // Example: width 5 and height 0.3 give a ratio of 0.06, so width shrinks to 1.5.
                if (ratio < 0.2f) //Height must be at least 0.2x width
                {
                    width = height / 0.2f;
                }
                else if (ratio > 3) //Height must be at most 3x width
                {
                    height = 3 * width;
                }

                // The streak shows only while frame is above 0.4 and fades linearly from full at
                // 0.5 to nothing at 0.4.
                if (p.frame > 0.4f)
                {
                    float useOpacity = opacity;
                    if (p.frame < 0.5f)
                        useOpacity *= (p.frame - 0.4f) * 10;
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                        .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0),
                            p.flags,
                            new Vector2(width, height) * MapEdit.ScrollManager.cannedDepth[0], p.rotation,
                            firecoldR, firecoldG,
                            firecoldB,
                            useOpacity);
                }
            }

            // In C#, -1 % 8 is -1, so a flame with no partner also takes this cut. Once height
            // passes 0.5, disc opacity drops by 2 per unit of height, so a height of 0.6 removes
            // 0.2.
            if (p.aux % 8 != 0 && height > 0.5f)
                opacity -= (height - 0.5f) * 2;

            if (opacity > 0) //Draw a circle that fades near the end
            {
                // Disc growth above 0.65 is slowed to a tenth: a height of 1.3 becomes 0.715.
                if (height > 0.65f)
                    height = 0.65f + (height - 0.65f) * 0.1f;
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                    .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0), p.flags,
                        new Vector2(height, height) * MapEdit.ScrollManager.cannedDepth[0] * 2, p.size, flamepanel,
                        flamepanelG,
                        flamepanelB,
                        opacity * 0.5f);
            }

            // Blue fire adds a white overlay whose sprite, scale (1..2) and angle are picked anew
            // on every draw, so it flickers.
            if (p.face == BLUEFIRE)
            {
                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                    .Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0),
                        Rand.GetRandomInt(59, 61),
                        new Vector2(height, height) * MapEdit.ScrollManager.cannedDepth[0] * Rand.GetRandomFloat(1, 2),
                        Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1,
                        1,
                        opacity * 0.5f);
            }

            base.Draw(p, brite);
        }
    }
}
