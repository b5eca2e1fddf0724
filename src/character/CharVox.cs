/*
 * Throttles a monster's voice sounds. Each public voice method plays the matching sound from the
 * monster definition at the character's position, but only when the shared cooldown in frame has
 * run out. Playing any sound restarts the cooldown at 0.5 seconds, so the voice kinds block one
 * another. Update must be called each frame to count the cooldown down by the frame time. A kind
 * whose sound name is empty plays nothing and leaves the cooldown as it was, so another voice may
 * sound at once.
 */
using MonsterEdit.monsters;
using ProjectTower.audio;

namespace ProjectTower.character
{
    public class CharVox
    {
        private Character c;

        /// <summary>
        /// Seconds left before another voice may play; 0 or less means ready. It can go slightly
        /// negative after counting down.
        /// </summary>
        public float frame;

        public CharVox(Character character)
        {
            c = character;
        }

        public void Update()
        {
            if (this.frame > 0f)
            {
                this.frame -= Game1.frameTime;
            }
        }

        public void Jab()
        {
            // Every voice method follows this same pattern and differs only in which sound field
            // of the definition it reads.
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.jabSnd != "")
                {
                    Sound.Play3DVox(md.jabSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Fierce()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.fierceSnd != "")
                {
                    Sound.Play3DVox(md.fierceSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Hit()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.hitSnd != "")
                {
                    Sound.Play3DVox(md.hitSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Growl()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.growlSnd != "")
                {
                    Sound.Play3DVox(md.growlSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Die()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.dieSnd != "")
                {
                    Sound.Play3DVox(md.dieSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Scream()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.screamSnd != "")
                {
                    Sound.Play3DVox(md.screamSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }

        public void Laugh()
        {
            if (this.frame <= 0f)
            {
                MonsterDef md = MonsterCatalog.catalog[c.monsterIdx];
                if (md.laughSnd != "")
                {
                    Sound.Play3DVox(md.laughSnd, c.loc, 0);
                    this.frame = 0.5f;
                }
            }
        }
    }
}
