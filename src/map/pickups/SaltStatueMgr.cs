/*
 * Manages the salt statues that belong to players. Init loads the statue effect and stores the
 * graphics device, which Draw needs later. ProcessSaltStatues builds a statue through Create for
 * each active player whose needsSaltStatue flag is set, then clears the flags. Update and Draw
 * only touch statues of active players whose statue exists. DoHit sends a particle hit to the
 * statue of the player who owns the particle's character.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectTower.particles;
using ProjectTower.character;


namespace ProjectTower.map.pickups
{
    public class SaltStatueMgr
    {
        /// <summary>
        /// Init must run before Draw, because Draw passes the device and effect stored here.
        /// </summary>
        public static void Init(ContentManager Content, GraphicsDevice graphicsDevice)
        {
            saltStatueEffect = Content.Load<Effect>("fx/statue");
            dev = graphicsDevice;
        }
        /// <summary>
        /// This is a shared flag, separate from each player's own needsSaltStatue, and
        /// ProcessSaltStatues resets both.
        /// </summary>
        public static bool needsSaltStatue = false;
        private static Effect saltStatueEffect;
        private static GraphicsDevice dev;

        public static void Create(GraphicsDevice dev, Character c, player.Player p)
        {
            p.statue.Prepare(dev, c, p);
        }

        public static void Update()
        {
            for (int i = 0; i < player.PlayerMgr.player.Length; i++)
            {
                if (player.PlayerMgr.player[i].active && player.PlayerMgr.player[i].statue.exists)
                {
                    player.PlayerMgr.player[i].statue.Update();
                }
            }
        }
        
        public static void Draw()
        {
            for (int i = 0; i < player.PlayerMgr.player.Length; i++)
            {
                if (player.PlayerMgr.player[i].active && player.PlayerMgr.player[i].statue.exists)
                {
                    player.PlayerMgr.player[i].statue.Draw(dev, saltStatueEffect);
                } 
            }
        }

        internal static void ProcessSaltStatues(GraphicsDevice GraphicsDevice)
        {
            for (int i = 0; i < player.PlayerMgr.player.Length; i++)
            {
                player.Player p = player.PlayerMgr.player[i];
                if (p.active && p.needsSaltStatue)
                {
                    Character c = CharMgr.GetPlayerCharacter(p);
                    if (c != null)
                    {
                        Create(GraphicsDevice, c, p);
                    }
                    // The flag is cleared even when no character was found, so that player is not
                    // retried on every later call.
                    player.PlayerMgr.player[i].needsSaltStatue = false;
                }
            }
            needsSaltStatue = false;
        }

        internal static void DoHit(Particle p, Vector2 loc)
        {
            // A negative owner means there is no owning character, and this also keeps the
            // CharMgr.character index in range.
            if (p.owner < 0)
            {
                return;
            }
            Character cowner = CharMgr.character[p.owner];

            if (cowner.playerIdx < 0)
            {
                return;
            }

            player.Player po = cowner.GetPlayer();

            if (po == null)
            {
                return;
            }
            // Destroy runs only while destroyFrame is negative, and the hit location is checked
            // last.
            if (po.statue.exists && po.statue.destroyFrame < 0 && po.statue.CheckHit(loc))
            {
                po.statue.Destroy(p);
            }
        }
    }
}
