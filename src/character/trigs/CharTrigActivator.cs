using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using xCharEdit.Character;

namespace ProjectTower.character.trigs
{
    //Character action frames reference triggers by index; each activator handles the
    //triggers it knows and reports whether it handled one.

    public class CharTrigActivator
    {
        /// <summary>
        /// The base handles nothing. Overrides return true only for triggers they handle.
        /// </summary>
        public virtual bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part,
            bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            return false;
        }
    }
}
