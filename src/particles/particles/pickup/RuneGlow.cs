/*
 * Draws a rune pickup effect above p.loc: three logo sprites spinning at different rates over a
 * ring of eight orbiting points, each showing a rune icon cut from the items sheet. The icon
 * column comes from p.flags, and p.frame, which Init sets to 1.0, drives the fade, the spin and
 * the orbit angle. Update adds nothing to BaseParticle.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using MapEdit;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;


using ProjectTower.gamestate;
#endregion

namespace ProjectTower.particles.particles.pickup
{
    class RuneGlow : BaseParticle
    {
        /// <summary>
        /// A flag value handled alongside the Types.RuneTypes cases; it shares the
        /// WIZARD_DOUBLE_JUMP icon column and also zeroes dash and ldash in Draw.
        /// </summary>
        public const int RUNE_DOUBLE_DASH = 11;

        #region Methods

        #region Public
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = flags;
            p.owner = owner;

            p.frame = 1.0f;
            p.rDir = Rand.GetRandomFloat(-2.0f, 2.0f);
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // off is the 128-pixel column in the items sheet; flags outside the listed cases keep
            // column 0.
            int off = 0;

            float dash = 0.5f;
            float ldash = 1;

            switch (p.flags)
            {
                case (int)Types.RuneTypes.WIZARD_DASH:
                    off = 3;
                    break;

                case (int)Types.RuneTypes.WIZARD_DOUBLE_JUMP:
                case RUNE_DOUBLE_DASH:
                    off = 1;
                    break;

                case (int)Types.RuneTypes.FIGHTER_DASH:
                    off = 0;
                    break;

                case (int)Types.RuneTypes.FIGHTER_DOUBLE_JUMP:
                    off = 2;
                    break;

            }

            if (p.flags == RUNE_DOUBLE_DASH)
            {
                dash = 0.0f;
                ldash = 0.0f;
            }

            Vector2 theLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -40));

            // The overall fade ramps from 0 at frame 1.0 up to 1 at frame 0.9, then falls linearly
            // to 0 at frame 0; frame 0.95 and frame 0.45 both give 0.5.
            float mult = p.frame > 0.9f ? (1.0f - p.frame) / 0.1f : p.frame / 0.9f;
            
            ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(theLoc, 18, ScrollManager.cannedDepth[0] * 1.0f * new Vector2(1, 1), p.frame * 0.5f, 1.0f, dash, ldash, mult);

            ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(theLoc, 10, ScrollManager.cannedDepth[0] * 0.3f * new Vector2(1, 1), p.frame, 1.0f, dash, ldash, mult);
            ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(theLoc, RUNE_DOUBLE_DASH, ScrollManager.cannedDepth[0] * 0.3f * new Vector2(1, 1), -p.frame, 1.0f, dash, ldash, mult);

            // The points sit 100 units from the center at angles of frame plus loop times 45
            // degrees, so the ring turns as frame changes.
            for (int loop = 0; loop < 8; loop++)
            {
                Vector2 theFinalLoc = p.loc + new Vector2(0, -40) + new Vector2((float)Math.Cos(p.frame + loop / 8.0f * MathHelper.TwoPi), (float)Math.Sin(p.frame + loop / 8.0f * MathHelper.TwoPi)) * 100;
                // tOff staggers the points by 0.01 of frame each; a point is drawn only while 0 <
                // tOff < 0.8.
                float tOff = 1.0f - (p.frame + loop * 0.01f);

                if (tOff > 0 && tOff < 0.8f)
                {
                    Vector2 theLocation = MapEdit.ScrollManager.GetScreenLoc(theFinalLoc);

                    // m rises from 0 to 1 as tOff goes from 0 to 0.1, then falls to about 0.14 at
                    // tOff 0.8; for example, tOff 0.5 gives 0.4 / 0.8 = 0.5.
                    float m = tOff < 0.1f ? tOff / 0.1f : (0.9f - tOff) / 0.8f;

                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(theLocation, 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 1.25f, p.rotation, 1.0f, 0, ldash, m * 0.5f * p.frame);

                    // The source cell is at x = 384 + off * 128, y = 2432, so WIZARD_DASH (off 3)
                    // reads x = 768. The origin (64, 64) centers the 128-pixel cell.
                    SpriteTools.sprite.Draw(ProjectTower.hud.InterfaceRender.itemsTex, theLocation, new Rectangle(384 + off * 128, 2560 - 128, 128, 128), new Color(m, m, m, m * p.frame), 0, new Vector2(64.0f, 64.0f), MapEdit.ScrollManager.cannedDepth[0] * 0.5f, SpriteEffects.None, 1.0f);

                    if (m > 0.8f)
                    {
                        // The extra flare appears only near the peak of m: m from 0.8 to 1.0 maps
                        // nm from 0 to 1.
                        float nm = (m - 0.8f) * 5.0f;

                        ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(theLocation, 0, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 1.0f, p.rotation, nm, nm, nm, nm * p.frame);
                    }
                }
                        
            }
           
            base.Draw(p, brite);
        }
        #endregion

        #endregion
    }
}
