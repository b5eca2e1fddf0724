/*
 * Drives star-shaped magic particles whose behaviour is chosen by the flags value. Init seeds the
 * frame, trajectory and, for flag 43, a random size and spin; Update moves and launches the
 * particles; Draw renders each flag in its own way. Flags 32 and 43 wait near the owning
 * character, call MagicSpell.FindTarg on staggered ticks, and then switch to a projectile state
 * that tests CharCols and HitManager. Flag 22 only orbits, while flag 10 and the default branch
 * emit additive particles and screen quakes. The aux field changes meaning with state (orbit slot,
 * launch marker -1, or target index), so each update depends on what Init and earlier updates left
 * in it.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.particles.particles.magic
{
    class AuraFarmBit : BaseParticle
    {
        /// <summary>
        /// Used as a frame value set by Init, as an aux value marking a parked star that fires
        /// without a target search, as the exclusive upper bound on orbit slots, and as a flag
        /// handled in Update and Draw.
        /// </summary>
        public const int AUX_STAR_FARM_TRAP = 10;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            // Flags not listed in the switch below keep frame 1, and the default Update branch
            // checks for exactly this value to pass the owner to its first emitted particle.
            p.frame = 1;

            switch (p.flags)
            {
                case 32:
                    p.traj = new Vector2(0, 0);
                    p.frame = AUX_STAR_FARM_TRAP;
                    break;
                case 22:
                    p.frame = AUX_STAR_FARM_TRAP;
                    break;
                case 43:
                    p.frame = AUX_STAR_FARM_TRAP;
                    p.rDir = Rand.GetRandomFloat(0, 1);
                    p.size = Rand.GetRandomFloat(4, 5);
                    // Size and rDir always end up with the same sign, so Update's size += rDir *
                    // frameTime grows the magnitude. Draw uses size as the glow rotation, so the
                    // star spins one way or the other at random.
                    if (Rand.CoinToss(0.5f))
                    {
                        p.size = -p.size;
                        p.rDir = -p.rDir;
                    }
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Kept so the (int)(x * n) comparisons below can detect when base.Update moved frame
            // across a 1/n step, which makes them fire once per step rather than every tick.
            float oldFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists) return;
            switch (p.flags)
            {
                case 43:
                    // A parked star in orbit slot aux, 0 to 9, hovers around the owner and waits
                    // for a target.
                    if (p.owner > -1 && p.aux > -1 && p.aux < AUX_STAR_FARM_TRAP)
                    {
                        Vector2 pDest = ProjectTower.character.CharMgr.character[p.owner].loc + new Vector2(0, -50);
                        // Each slot gets its own angle: slot 0 gives 0.95 rad, slot 1 gives 1.45
                        // and slot 3 gives 2.45.
                        float auraOff = p.aux * 0.5f + 0.95f;
                        float upDist = 100;
                        // Owners whose catalog box is taller than 300 get twice the hover radius.
                        if (MonsterEdit.monsters.MonsterCatalog.catalog[ProjectTower.character.CharMgr.character[p.owner].monsterIdx].boxHeight > 300) upDist = 200;
                        // X is mirrored by facing and Y is negated, so slot 0 at radius 100 sits
                        // at about (58 or -58, -81) from the point 50 above the owner.
                        pDest += new Vector2((float)System.Math.Cos(auraOff), (float)System.Math.Sin(auraOff)) * upDist * new Vector2(ProjectTower.character.CharMgr.character[p.owner].face == 1 ? 1 : -1, -1);
                        // Eases toward the slot point, closing a frameTime * 10 share of the
                        // remaining gap each tick.
                        p.loc = p.loc + (pDest - p.loc) * Game1.frameTime * 10;
                        p.size += p.rDir * Game1.frameTime;
                        // Adding auraOff shifts where each slot crosses a third-of-a-frame step,
                        // so parked stars search on different ticks; frame must also be below 8.
                        if (p.frame < AUX_STAR_FARM_TRAP - 2 && (int)((p.frame + auraOff) * 3) != (int)((oldFrame + auraOff) * 3))
                        {
                            int targIdx = MagicSpell.FindTarg(p);
                            if (targIdx > -1)
                            {
                                // Frame 4 and aux -1 switch the star to the projectile state, and
                                // the aux == -1 block below runs in this same update.
                                p.frame = 4;
                                p.aux = -1;
                                p.rotation = Trig.GetAngle(ProjectTower.character.CharMgr.character[targIdx].rects.GetCenter(), p.loc);
                                p.traj = new Vector2((float)System.Math.Cos(p.rotation), (float)System.Math.Sin(p.rotation)) * 1000;
                                ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc);
                            }
                        }
                    }
                    if (p.aux == AUX_STAR_FARM_TRAP)
                    {
                        // The fractional part of loc.Y gives each such star its own phase, so
                        // separate stars fire on different ticks along their existing rotation.
                        float auraOff = p.loc.Y - (int)(p.loc.Y);
                        if (p.frame < AUX_STAR_FARM_TRAP - 1 && (int)((p.frame + auraOff) * 3) != (int)((oldFrame + auraOff) * 3))
                        {
                            p.frame = 4;
                            p.aux = -1;
                            p.traj = new Vector2((float)System.Math.Cos(p.rotation), (float)System.Math.Sin(p.rotation)) * 1000;
                            ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc);
                        }
                    }
                    if (p.aux == -1)
                    {
                        // A projectile that touches level collision gets frame -1 with no effects,
                        // and break skips the hit test.
                        if (ProjectTower.character.CharCols.TestCol(p.loc))
                        {
                            p.frame = -1;
                            break;
                        }
                        if (ProjectTower.hit.HitManager.CheckHit(p))
                        {
                            // On a hit, four type 14 additive particles burst out with random
                            // velocities within 40 on each axis.
                            for (int i = 0; i < 4; i++)
                                ParticleManager.AddAdditiveParticle(14, p.loc, Rand.GetRandomVec2(-1, 1, -1, 1) * 40, Rand.GetRandomFloat(0, 1), 0, -1, -1);
                            ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc);
                            p.frame = -1;
                        }
                    }
                    break;
                case 32:
                    if (p.owner > -1)
                    {
                        // Zero trajectory means still orbiting. Init sets this for flag 32, and
                        // launch sets traj to a unit heading, so the next update steers instead.
                        if (p.traj.X == 0 && p.traj.Y == 0)
                        {
                            // Here aux is the orbit slot. 1.57 is about a quarter turn, so slots 0
                            // to 3 spread around the circle, and frame * 5 turns them.
                            float angle = p.frame * 5 + p.aux * 1.57f;
                            ProjectTower.character.Character fromChar = ProjectTower.character.CharMgr.character[p.owner];
                            p.loc = fromChar.loc + new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle)) * 100 + new Vector2(0, -50);
                            // Launches only while sin(angle) is below -0.6, a band of about 106
                            // degrees of the orbit, and only on a tick where frame * 3 crosses an
                            // integer.
                            if (p.frame < AUX_STAR_FARM_TRAP - 2 && (int)(p.frame * 3) != (int)(oldFrame * 3) && System.Math.Sin(angle) < -0.6)
                            {
                                int targIdx = MagicSpell.FindTarg(p);
                                if (targIdx > -1)
                                {
                                    p.frame = 4;
                                    // From here on aux holds the target's character index, which
                                    // the steering branch reads.
                                    p.aux = targIdx;
                                    // A quarter turn back from the orbit angle is perpendicular to
                                    // the radius, so the bit leaves along its orbit tangent.
                                    p.traj = new Vector2((float)System.Math.Cos(angle - 1.57f), (float)System.Math.Sin(angle - 1.57f));
                                    p.rotation = angle - 1.57f;
                                    ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc);
                                }
                            }
                        }
                        else
                        {
                            // Wrapping into [-pi, pi] makes the bit turn the short way toward a
                            // point 50 above the target.
                            float angleDiff = Trig.GetAngle(ProjectTower.character.CharMgr.character[p.aux].loc + new Vector2(0, -50), p.loc) - p.rotation;
                            while (angleDiff > System.Math.PI) angleDiff -= (float)(System.Math.PI * 2);
                            while (angleDiff < -System.Math.PI) angleDiff += (float)(System.Math.PI * 2);
                            // Turn rate depends on distance from frame 4: frame 4 gives 0, 3.5
                            // gives 4, and 3.375 or below is capped at 5.
                            float speed = (4 - p.frame) * 8;
                            if (speed > 5) speed = 5;
                            p.rotation += frameTime * speed * (angleDiff > 0 ? 1 : -1);
                            while (p.rotation > System.Math.PI * 2) p.rotation -= (float)(System.Math.PI * 2);
                            while (p.rotation < 0) p.rotation += (float)(System.Math.PI * 2);
                            // For any frame at or below 4 the factor is 2, so the velocity length
                            // is 600; frame 4.5 would give 300.
                            speed = (5 - p.frame) * 2;
                            if (speed > 2) speed = 2;
                            p.traj = new Vector2((float)System.Math.Cos(p.rotation), (float)System.Math.Sin(p.rotation)) * 300 * speed;
                        }
                        // Emits a type 71 trail particle each time frame crosses a 1/30 step.
                        if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                        {
                            int starIdx = ParticleManager.AddAdditiveParticle(71, p.loc, Rand.GetRandomVec2(-10, 10, -100, -40), Rand.GetRandomFloat(0.25f, 0.5f), 0, -1, -1);
                            // Assumes the additive particles live in particleList[5]. The index is
                            // checked for -1, as in the AUX_STAR_FARM_TRAP branch below.
                            if (starIdx > -1)
                            {
                                ParticleManager.particleList[5].particle[starIdx].aux = 5;
                                ParticleManager.particleList[5].particle[starIdx].rotation = Rand.GetRandomFloat(0, (float)(System.Math.PI * 2));
                            }
                        }
                        // The hit test runs both while orbiting and while flying, so an orbiting
                        // bit can also strike.
                        if (ProjectTower.hit.HitManager.CheckHit(p))
                        {
                            ProjectTower.audio.Sound.Play3DSound("holybolt", p.loc);
                            p.frame = -1;
                        }
                    }
                    break;
                case 22:
                    if (p.owner > -1)
                    {
                        ProjectTower.character.Character fromChar = ProjectTower.character.CharMgr.character[p.owner];
                        // Uses the same orbit as flag 32 but never launches; it only sheds type 1
                        // trail particles and ends on a hit.
                        p.loc = fromChar.loc + new Vector2((float)System.Math.Cos(p.frame * 5 + p.aux * 1.57f), (float)System.Math.Sin(p.frame * 5 + p.aux * 1.57f)) * 100 + new Vector2(0, -50);
                        if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                            ParticleManager.AddAdditiveParticle(1, p.loc, Rand.GetRandomVec2(-10, 10, -100, -40), Rand.GetRandomFloat(0.25f, 0.5f), 0, 0, -1);
                        if (ProjectTower.hit.HitManager.CheckHit(p))
                        {
                            p.frame = -1;
                        }
                    }
                    break;
                case AUX_STAR_FARM_TRAP:
                    // Fires on each tenth-of-a-frame crossing while the previous frame is below 1
                    // and the new frame is above 0.5.
                    if (oldFrame < 1 && p.frame > 0.5f && (int)(p.frame * 10) != (int)(oldFrame * 10))
                    {
                        // Spawns a type 24 particle carrying the owner, with a vertical speed of
                        // 1000, and shakes the screen at this spot.
                        int auxIdx = ParticleManager.AddAdditiveParticle(24, p.loc + new Vector2(0, -10), Rand.GetRandomVec2(-100, 100, 1000, 1000), 0, 0, 0, p.owner);
                        QuakeManager.SetQuake(0.5f, p.loc);
                        if (auxIdx > -1)
                            ParticleManager.particleList[5].particle[auxIdx].aux = 5;
                    }
                    break;
                default:
                    if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                    {
                        // The owner is passed only when the previous frame was exactly 1, the
                        // value Init sets, so later emissions carry -1.
                        ParticleManager.AddAdditiveParticle(106, p.loc + new Vector2(0, -10), Rand.GetRandomVec2(-10, 10, -1000, -400), Rand.GetRandomFloat(0.5f, 1), 0, -1, oldFrame == 1 ? p.owner : -1);
                        QuakeManager.SetQuake(0.5f, p.loc);
                    }
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Fade is used only by flags 9 and 10: frame 0.3 gives 0.6, frames 0.5 to 0.9 give 1,
            // and above 0.9 it falls linearly to 0 at frame 1, so 0.95 gives 0.5.
            float fade = p.frame * 2;
            if (fade > 1) fade = 1;
            if (p.frame > 0.9f)
                fade = (1 - p.frame) * 10;
            switch (p.flags)
            {
                case 9: //Holy Missile
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 0.2f) * MapEdit.ScrollManager.cannedDepth[0] * 1.5f, p.rotation, 1, 0.9f, 0.8f, fade);
                    break;
                case AUX_STAR_FARM_TRAP: //Holy Expolsion
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 0.25f) * MapEdit.ScrollManager.cannedDepth[0] * 1.5f, p.rotation, 0.1f, 0.5f, 1, fade);
                    break;
                case 32: //Star Farm Bit
                    // Flags 32 and 22 draw identically, with alpha taken straight from frame.
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1, 0.9f, 0.8f, p.frame);
                    break;
                case 22: //Star Cast Bit
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.4f, p.rotation, 1, 0.9f, 0.8f, p.frame);
                    break;
                case 43: //Star Decomp
                    // Flag 43 stars with aux above -1 are still parked, since launching sets aux
                    // to -1.
                    if (p.aux > -1)
                    {
                        // Parked stars never draw brighter than 0.4 alpha.
                        float decompFade = p.frame;
                        if (decompFade > 0.4f) decompFade = 0.4f;
                        //Glow
                        for (int i = 0; i < 5; i++)
                        {
                            float Scale = 1.5f;
                            switch (i)
                            {
                                case 0: Scale = 1.27f; break;
                                case 1: Scale = 1.9f; break;
                                case 2: Scale = 1.1f; break;
                                case 3: Scale = 2.75f; break;
                                case 4: Scale = 2.8f; break;
                            }
                            // Size acts as the rotation, multiplied per layer, so each of the five
                            // glows spins at its own rate as Update grows size. The random 0 to 2
                            // scale factor on each draw makes the glow flicker.
                            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 164, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.35f * Rand.GetRandomFloat(0, 2), p.size * Scale, 0.8f, 0.9f, 1, decompFade);
                        }
                        //Star
                        ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.35f * Rand.GetRandomFloat(0, 2), 0, 0.8f, 0.9f, 1, decompFade);
                    }
                    else
                    {
                        // A launch flash right after frame is set to 4: the scale factor (frame -
                        // 3.9) * 20 is 2 at frame 4 and 0 at 3.9.
                        if (p.frame > 3.9f)
                            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (p.frame - 3.9f) * 20, 0, 0.8f, 0.9f, 1, 1);
                        // Launched stars draw sprite 164 at full alpha, turned half a turn from
                        // the flight rotation.
                        ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc( p.loc, 0), 164, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.35f * Rand.GetRandomFloat(1, 2), p.rotation + (float)System.Math.PI, 0.8f, 0.9f, 1, 1);
                    }
                    break;
            }
        }
    }
}
