/*
 * Forwards a particle hit to breakable scenery. Type 5 particles with listed flags are swept along
 * a line from the owner's X to the blade tip, hitting SmashMgr and SaltStatueMgr at evenly spaced
 * points. Many other types make one SmashMgr hit at the particle's location, and particles without
 * an owner do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.smash;
using ProjectTower.audio;
using ProjectTower.map.pickups;

namespace ProjectTower.hit
{
    /// <summary>
    /// Functions related to SmashMgr hits 
    /// </summary>
    public class HitSmash
    {
        /// <summary>
        /// Check smashable blocks
        /// </summary>
        /// <param name="p">The hit-causing particle</param>
        public static void CheckSmashableHit(Particle p)
        {
            Character pOwner = (p.owner > -1 ? CharMgr.character[p.owner] : null);
            Vector2 pLoc = p.loc;
            // The push direction comes from the owner's face, so an ownerless particle returns
            // before any hit.
            if (pOwner == null) return;

            switch (p.type)
            {
                case 5:
                    // Type 5 flags not listed return without hitting anything.
                    switch (p.flags) // slash particles that hit along their whole swing
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 4:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                        case 29:
                        case 30:
                        case 31:
                        case 32:
                        case 33:
                        case 34:
                        case 36:
                        case 37:
                        case 39:
                        case 40:
                        case 41:
                        case 42:
                        case 43:
                        case 44:
                        case 45:
                        case 46:
                        case 47:
                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                        case 63:
                        case 64:
                        case 65:
                        case 86:
                        case 146:
                        case 147:
                        case 155:
                        case 187:
                        case 189:
                        case 190:
                        case 218:
                        case 230:
                        case 235:
                        case 237:
                            break;
                        default:
                            return;
                    }
                    // p2 sits at the owner's X on the particle's Y. p1 is the tip: pLoc offset by
                    // 60 times the rotation's direction scaled by traj, with the angle negated
                    // when p.face is 0.
                    Vector2 p1 = pLoc, p2 = new Vector2(pOwner.loc.X, pLoc.Y);
                    if (p.type != 17)
                    {
                        p1 = pLoc + new Vector2((float)Math.Cos(p.rotation * (p.face == 0 ? -1 : 1)) * p.traj.X, (float)Math.Sin(p.rotation * (p.face == 0 ? -1 : 1)) * p.traj.Y) * 60;
                    }
                    // One step per 40 units of horizontal span, at least 1. The loop bound is
                    // inclusive, so both ends are hit. A span of 130 gives iteration 3 and points
                    // at 0, 1/3, 2/3 and the full way from p2 to p1.
                    int iteration = (int)((p1.X > p2.X ? p1.X - p2.X : p2.X - p1.X) / 40);
                    if (iteration < 1) iteration = 1;
                    for (int i = 0; i <= iteration; i++)
                    {
                        Vector2 pp = p2 + (p1 - p2) * (i / (float)iteration);
                        // Each sampled point gets a horizontal push of ±500, set by the owner's
                        // face.
                        SmashMgr.DoHit(pp, new Vector2((pOwner.face - 0.5f) * 1000, 0));
                        SaltStatueMgr.DoHit(p, pp);
                    }
                    break;
                case 11:
                case 24:
                case 25:
                case 49:
                case 52:
                case 53:
                case 60:
                case 61:
                case 62:
                case 68:
                case 69:
                case 70:
                case 74:
                case 76:
                case 78:
                case 83:
                case 92:
                case 96:
                case 99:
                case 100:
                case 103:
                case 106:
                case 108:
                case 115:
                case 116:
                case 117:
                case 126:
                case 150:
                case 159:
                case 161:
                case 165:
                case 173:
                case 174:
                case 175:
                    // These types hit once at p.loc with a weaker push of ±50; types in neither
                    // list do nothing.
                    SmashMgr.DoHit(p.loc, new Vector2((pOwner.face - 0.5f) * 100, 0));
                    break;
            }
        }
    }
}
