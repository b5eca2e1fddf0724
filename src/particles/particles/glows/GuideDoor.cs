/*
 * Plays a scripted door effect that runs from frame 5 down to 2, with sounds, outline particles
 * and a drawn doorway keyed to frame thresholds. Init plays the opening sound. Each Update
 * compares frame before and after base.Update to fire one-time sounds at frame 3 and to spawn
 * outline particles whenever frame passes a multiple of 1/60. Draw paints a black door rectangle
 * and a door sprite that narrows and darkens after frame 3, plus a white overlay that fades in and
 * out over it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.texturesheet;

namespace ProjectTower.particles.particles.glows
{
    public class GuideDoor : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 5f;
            p.size = size;
            p.loc = loc;
            p.traj = traj;
            Sound.Play3DSound("guidedoor", p.loc, 0);
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // Taken before base.Update so that threshold crossings can be detected afterwards.
            var prevFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }
            // Fires only on the update where frame crosses 3.
            if (prevFrame > 3f && p.frame <= 3f)
            {
                Sound.Play3DSound("door", p.loc, 0);
            }
            if (prevFrame > 3f && p.frame <= 3f)
            {
                Sound.Play3DSound("doorclick", p.loc, 0);
            }
            // True at most once per update, when frame passes a multiple of 1/60.
            if ((int) (prevFrame*60f) != (int) (p.frame*60f))
            {
                for (var j = 0; j < 2; j++)
                {
                    // Horizontal spread grows from 0 at frame 5 to the cap of 50 by frame 4.9,
                    // since (5-4.9)*500 = 50. j selects the negative (left) or positive (right)
                    // side.
                    var spreadX = (5f - p.frame)*500f;
                    if (spreadX > 50f)
                    {
                        spreadX = 50f;
                    }
                    spreadX *= (j == 0) ? -1f : 1f;
                    // Spawns 170 units above loc, which is the top edge of the 100-wide, 170-tall
                    // rectangle drawn in Draw.
                    ParticleManager.AddBackAdditiveParticle(171, p.loc + new Vector2(0f, -170f) + Rand.GetRandomVec2(0f, spreadX, 0f, 0f), default(Vector2), Rand.GetRandomFloat(0.1f, 0.5f), 0f, -1, -1);
                    // Below frame 4.9 the sides are traced too. spreadY grows from 0 to the cap of
                    // 170 by frame 4.56, since (4.9-4.56)*500 = 170, placing particles at x =
                    // spreadX from the top edge down toward loc.
                    if (p.frame < 4.9f)
                    {
                        for (var k = 0; k < 2; k++)
                        {
                            var spreadY = (4.9f - p.frame)*500f;
                            if (spreadY > 170f)
                            {
                                spreadY = 170f;
                            }
                            ParticleManager.AddBackAdditiveParticle(171, p.loc + new Vector2(spreadX, -170f) + Rand.GetRandomVec2(0f, 0f, 0f, spreadY), default(Vector2), Rand.GetRandomFloat(0.1f, 0.5f), 0f, -1, -1);
                        }
                    }
                }
            }
            // Ends the effect below frame 2.
            if (p.frame < 2f)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // Nothing is drawn while frame runs from 5 down to 4.4.
            if (p.frame < 4.4f)
            {
                var screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(-50f, -170f), 0);
                var scale = new Vector2(100f, 170f)*MapEdit.ScrollManager.cannedDepth[0];
                var color = new Color(1f, 1f, 1f, 1f);
                if (p.frame < 4f)
                {
                    color = new Color(0f, 0f, 0f, 1f);
                    // From frame 4 on, the door rectangle is filled black by scaling
                    // Game1.nullTex's 1x1 source rectangle to 100 by 170 units.
                    SpriteTools.sprite.Draw(Game1.nullTex, screenLoc, new Rectangle(0, 0, 1, 1), color, 0f, default(Vector2), scale, SpriteEffects.None, 1f);
                    var brightness = 1f;
                    var spriteScale = new Vector2(1f, 1f)*MapEdit.ScrollManager.cannedDepth[0];
                    // After frame 3 the sprite narrows and darkens by sin(3 - frame), with the
                    // phase capped at 1.7. For example, frame 2 gives sin(1) ≈ 0.84, leaving
                    // brightness about 0.16.
                    if (p.frame < 3f)
                    {
                        var closePhase = 3f - p.frame;
                        if (closePhase > 1.7f)
                        {
                            closePhase = 1.7f;
                        }
                        var closeAmount = (float) Math.Sin(closePhase);
                        spriteScale.X -= closeAmount;
                        brightness -= closeAmount;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 161, spriteScale, 0f, brightness, brightness, brightness, 1f);
                }
                // White overlay alpha rises from 0 to 1 over frame 4.4 to 4, holds until 3.5,
                // falls to 0 by 3, then stays 0.
                if (p.frame > 4f)
                {
                    color = new Color(1f, 1f, 1f, (4.4f - p.frame)/0.4f);
                }
                else if (p.frame > 3.5f)
                {
                    color = new Color(1f, 1f, 1f, 1f);
                }
                else if (p.frame > 3f)
                {
                    color = new Color(1f, 1f, 1f, (p.frame - 3f)/0.5f);
                }
                else
                {
                    color = new Color(1f, 1f, 1f, 0f);
                }
                SpriteTools.sprite.Draw(Game1.nullTex, screenLoc, new Rectangle(0, 0, 1, 1), color, 0f, default(Vector2), scale, SpriteEffects.None, 1f);
            }
            base.Draw(p, brite);
        }
    }
}
