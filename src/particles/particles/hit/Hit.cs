/*
 * A one-update hit probe that, if it has an owning character, also releases that character's
 * stored charge as a sound and a screen quake. It has no Draw override; Update runs the hit check
 * once and then ends the particle.
 */
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.texturesheet;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower;

namespace ProjectTower.particles.particles.hit
{
    public class Hit : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.rotation = rotation;
            p.flags = flags;
            // face records the horizontal direction of the hit: 1 when traj.X is positive, 0
            // otherwise, including when it is 0.
            p.face = traj.X > 0 ? 1 : 0;
            if(traj.X < 0)
                traj.X = -traj.X;
            
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // The hit test runs with this particle's location, trajectory, flags and owner as set
            // in Init.
            HitManager.CheckHit(p);
            // An owner of -1 or below means no character, so the charge handling is skipped.
            if (p.owner > -1)
            {
                character.Character o = CharMgr.character[p.owner];
                if (o.script.chargeVal > 0)
                {
                    // Only a charge above 0.8 plays the bass sound; any positive charge shakes the
                    // screen at half its value. For example, a charge of 1.0 gives the sound and a
                    // quake of 0.5.
                    if (o.script.chargeVal > 0.8f)
                    {
                        ProjectTower.audio.Sound.Play3DSound("bass", p.loc, 0);
                    }
                    QuakeManager.SetQuake(o.script.chargeVal / 2, p.loc);
                    // The charge is cleared after use, so it is spent by a single hit.
                    o.script.chargeVal = 0;
                }
            }
            // exists is cleared before base.Update, so the probe lasts exactly one update.
            p.exists = false;
            base.Update(p, frameTime);
        }

        
    }
}
