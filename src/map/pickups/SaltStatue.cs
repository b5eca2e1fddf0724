using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.player;

namespace ProjectTower.map.pickups
{
    /// <summary>
    /// A statue of salt standing where a player fell (the player's saltStatueVec), holding the
    /// salt lost there. A hit breaks it: the salt goes back to its player and the statue fades
    /// over destroyFrame, which is below 0 while it stands.
    /// </summary>
    public class SaltStatue
    {
        public const float WIDTH = 60f;
        public const float HEIGHT = 140f;

        public bool exists;
        public int salt;
        public float destroyFrame = -1f;

        private Player owner;
        private Vector2 loc;

        /// <summary>
        /// The dying character's player hands its salt to the statue.
        /// </summary>
        public void SetSaltFromDeath(Character c)
        {
            Player p = c.GetPlayer();
            if (p != null)
            {
                salt = p.salt;
                p.salt = 0;
            }
        }

        public void Prepare(GraphicsDevice dev, Character c, Player p)
        {
            owner = p;
            loc = p.saltStatueVec;
            exists = true;
            destroyFrame = -1f;
        }

        public bool CheckHit(Vector2 v)
        {
            return v.X > loc.X - WIDTH / 2 && v.X < loc.X + WIDTH / 2 && v.Y > loc.Y - HEIGHT && v.Y < loc.Y;
        }

        public void Destroy(Particle p)
        {
            destroyFrame = 0f;
            if (owner != null && salt > 0)
            {
                owner.AddSalt(salt, 1f);
            }
            salt = 0;
        }

        public void Update()
        {
            if (destroyFrame >= 0f)
            {
                destroyFrame += Game1.frameTime;
                if (destroyFrame >= 1f)
                {
                    exists = false;
                }
            }
        }

        /// <summary>
        /// A pale pillar the size of a standing character, in a batch of its own.
        /// </summary>
        public void Draw(GraphicsDevice dev, Effect effect)
        {
            float a = destroyFrame >= 0f ? 1f - destroyFrame : 1f;
            Vector2 tl = ScrollManager.GetScreenLoc(loc + new Vector2(-WIDTH / 2, -HEIGHT), 0);
            Vector2 br = ScrollManager.GetScreenLoc(loc + new Vector2(WIDTH / 2, 0), 0);
            SpriteTools.BeginAlpha(effect);
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)tl.X, (int)tl.Y, (int)(br.X - tl.X), (int)(br.Y - tl.Y)), new Color(0.9f, 0.9f, 0.85f, a));
            SpriteTools.End();
        }
    }
}
