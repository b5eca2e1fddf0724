using Microsoft.Xna.Framework;
using ProjectTower.particles;

namespace ProjectTower.character.trigs.activators
{
    /// <summary>
    /// Melee strike triggers: slashes, stabs, strong attacks, kicks, punches, bites and grabs.
    /// Each adds one sword hit (particle 5) at the trigger part, sized by the part's scaling and
    /// carrying the trigger id in its flags, as the monster strikes in CharTrigMonsters do; the
    /// hit code reads damage, poise and reactions from those flags.
    /// </summary>
    public class CharTrigHit : CharTrigActivator
    {
        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, xCharEdit.Character.Part part,
            bool continuous, MonsterEdit.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            if (!IsStrike(trig)) return false;
            ParticleManager.AddNormalParticle(5, location, new Vector2(flip ? scaling.X : -scaling.X, face == 0 ? scaling.Y : -scaling.Y), 0, part.rotation, trig, c.ID);
            return true;
        }

        private static bool IsStrike(int trig)
        {
            if (trig >= 0 && trig <= 5) return true;                // slash light to slash blast
            if (trig >= 17 && trig <= 34) return true;              // stabs, slash and slashback per weapon
            if (trig >= 40 && trig <= 57) return true;              // strong and strongback per weapon
            if (trig >= 67 && trig <= 76) return true;              // slashbit per weapon
            if (trig >= 123 && trig <= 142) return true;            // strongbit and upper per weapon
            if (trig >= 205 && trig <= 214) return true;            // slam per weapon
            if (trig >= 218 && trig <= 228) return true;            // strong punch, blast per weapon
            switch (trig)
            {
                case 36: case 37: case 39:                          // spear stab, kick, whip
                case 63: case 64: case 65: case 79: case 86:        // bites, barge, slime strike
                case 146: case 147: case 153: case 155:             // poison and dark slashes
                case 164: case 173: case 180: case 184:             // hook, trample, axe swipe, clay fist
                case 186: case 187: case 189: case 190:             // devour grab, spear spin, punch, uppercut
                case 199: case 200: case 230: case 235:             // bite and slime grabs, dagger spin, shield smash
                case 245: case 246: case 247:                       // whips, fist kickflip
                    return true;
            }
            return false;
        }
    }
}
