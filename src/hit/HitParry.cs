/*
 * Parry handling for hits. CheckParrying decides whether a character in an active parry window
 * blocks a particle. DoParry applies the block's camera, particle, sound and stagger feedback and
 * returns the result, sending some particle types back with the parrying character as owner.
 * CheckBoltBulletParry separately staggers a monster hit by a player's type 117 or 126 particle
 * just before it attacks.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.audio;
using MonsterEdit.monsters;
using ProjectTower.character.def;
using xCharEdit.Character;

namespace ProjectTower.hit
{
    /// <summary>
    /// Functions related to Parry events
    /// </summary>
    public class HitParry
    {
        /// <summary>
        /// Check that a character is parrying a given particle
        /// </summary>
        public static bool CheckParrying(Character c, Particle p)
        {
            bool rVal = false;
            // Nothing is parried while parryFrame is zero or less.
            if (c.parryFrame > 0)
            {
                rVal = true;
                switch (p.type)
                {
                    // These types leave the switch with rVal still true.
                    case 11:
                    case 52:
                    case 61:
                    case 92:
                    case 99:
                    case 117:
                        break;
                    case 5: // don't parry certain sword hits
                        // Type 5 is parried except for the listed flags.
                        switch (p.flags)
                        {
                            case 27:
                            case 28:
                            case 29:
                            case 30:
                            case 31:
                            case 32:
                            case 39:
                            case 48:
                            case 49:
                            case 50:
                            case 51:
                            case 52:
                            case 53:
                            case 57:
                            case 71:
                            case 72:
                            case 73:
                            case 76:
                            case 90:
                            case 91:
                            case 113:
                            case 128:
                            case 129:
                            case 153:
                            case 180:
                            case 184:
                            case 237:
                                rVal = false;
                                break;
                        }
                        break;
                    // Types 24, 25 and 70 are parried only with ring flag 37.
                    case 24:
                    case 25:
                    case 70:
                        if (c.stats.GetRingFlag(37))
                            rVal = true;
                        else
                            rVal = false;
                        break;
                    default:
                        rVal = false;
                        break;
                }
            }
            return rVal;
        }

        /// <summary>
        /// Apply the effects of a given particle being parried
        /// </summary>
        public static bool DoParry(bool rVal, Particle p, Character c)
        {
            switch (p.type)
            {
                case 11:
                case 61:
                case 117:
                    p.aux = 0;
                    break;
            }
            // Feedback for player characters only: the camera is shoved toward the particle's
            // horizontal direction, the zoom bumps and ten additive particles spawn 30 units in
            // front of c.
            if (c.playerIdx > -1)
            {
                Player player = c.GetPlayer();
                if (player != null)
                {
                    player.camMgr.scroll += new Vector2(p.traj.X > 0 ? 1 : -1, 0.5f) * Rand.GetRandomVec2(0.8f, 1.3f, .5f, 1) * 20;
                    player.camMgr.ZoomBump(1);
                    for (int i = 0; i < 10; i++)
                        ParticleManager.AddAdditiveParticle(8, new Vector2(c.loc.X + (c.face == 1 ? 1 : -1) * 30, p.loc.Y), Rand.GetRandomVec2(100, 1200, -800, 400) * new Vector2(c.face == 1 ? 1 : -1, 1), 0, 0, -1, c.ID);
                }
            }
            Sound.Play3DSound("shield", p.loc, 0);
            Sound.Play3DSound("throw", p.loc, 0);
            Sound.Play3DSound("bass", p.loc, 0);
            // A parried sword swing staggers its owner.
            if (p.type == 5 && p.owner > -1)
            {
                CharMgr.character[p.owner].anim.SetAnimation("stagger");
            }
            // The incoming rVal is overwritten, so the result is true unless the branch below
            // sends the particle back.
            rVal = true;
            switch (p.type)
            {
                case 24:
                case 25:
                case 70:
                    // With ring 37 the particle turns half a circle, wraps back below 2π and is
                    // reinitialized with reversed traj and c.ID as owner. aux is saved and
                    // restored around Init. The method then returns false and sets etherealFrame
                    // to 1.
                    if (c.stats.GetRingFlag(37))
                    {
                        rVal = false;
                        p.rotation += (float)Math.PI;
                        if (p.rotation > 2.0f * Math.PI) p.rotation -= (float)(2 * Math.PI);
                        int aux = p.aux;
                        p.Init(p.type, p.loc, -p.traj, p.size, p.rotation, p.flags, c.ID);
                        p.aux = aux;
                        c.etherealFrame = 1;
                    }
                    break;
            }
            return rVal;
        }

        /// <summary>
        /// Reads CharMgr.character[p.owner] unchecked, so p.owner must be a valid index.
        /// </summary>
        internal static void CheckBoltBulletParry(Particle p, Character c, MonsterDef mDef, int tAnim, int tKey, float tFrame)
        {
            if(CharMgr.character[p.owner].playerIdx > -1)
            {
                switch(p.type)
                {
                    case 117:
                    case 126:
                        CharDef charDef = CharDefMgr.charDefList[mDef.defIdx];
                        // Applies only while the monster's current animation is its attack, strong
                        // or special animation.
                        if(charDef.animation[tAnim].name == mDef.attackAnim || charDef.animation[tAnim].name == mDef.strongAnim || charDef.animation[tAnim].name == mDef.specialAnim)
                        {
                            float timeTilAttack = c.anim.GetTimeTilAttack(tAnim, tKey, tFrame);
                            // Triggers when GetTimeTilAttack returns more than -1 and less than
                            // 20.
                            if (timeTilAttack > -1 && timeTilAttack < 20)
                            {
                                c.face = 1 - CharMgr.character[p.owner].face;
                                c.anim.SetAnimation("stagger");
                                // Turns c opposite the owner's facing and pushes it horizontally:
                                // face 1 gives traj.X -500, face 0 gives +500.
                                c.traj.X = (c.face - 0.5f) * -1000;
                            }
                        }
                        break;
                }
            }
        }
    }
}
