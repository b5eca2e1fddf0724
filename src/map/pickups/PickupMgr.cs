/*
 * Keeps a fixed pool of 256 Pickup objects that are reused by slot rather than allocated per drop.
 * Drop claims the first slot whose exists flag is false and fills it through Pickup.Set. Update
 * emits particles for every live pickup and lets it fall, stepping at most once per call at a
 * fixed rate of about 60 steps a second. GetPickup returns the slot of a live pickup within reach
 * of a player's character. DropAndPickup borrows a free slot to push loot straight into the
 * players' inventories and frees it again without the loot ever appearing in the world.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.gamestate;

namespace ProjectTower.map.pickups
{
    public class PickupMgr
    {
        public Pickup[] pickup;
        /// <summary>
        /// Accumulated frame time carried between Update calls.
        /// </summary>
        private float frame;
        public const int MAX_PICKUPS = 256;

        public PickupMgr()
        {
            pickup = new Pickup[MAX_PICKUPS];
            for (int i = 0; i < pickup.Length; i++)
            {
                pickup[i] = new Pickup(i);
            }
        }

        /// <summary>
        /// Returns the slot index used, or -1 when all 256 pickups are live, in which case the drop
        /// is discarded.
        /// </summary>
        public int Drop(string[] drops, Vector2 loc, string flag)
        {
            for (int i = 0; i < pickup.Length; i++)
            {
                if (!pickup[i].exists)
                {
                    pickup[i].Set(drops, loc, flag);
                    return i;
                }
            }
            return -1;
        }

        public void Update()
        {
            frame += Game1.frameTime;
            // At most one step per call; the remainder carries over. For example, with a frameTime
            // of 0.02 one step runs and about 0.0033 is kept for the next call.
            if (frame > .0166666666f)
            {
                frame -= .0166666666f;

                for (int i = 0; i < pickup.Length; i++)
                {
                    if (pickup[i].exists)
                    {
                        ParticleManager.AddBackAdditiveParticle(
                            16,
                            pickup[i].loc,
                            new Vector2(),
                            1.0f,
                            0.0f);

                        ParticleManager.AddAdditiveParticle(
                            16,
                            pickup[i].loc,
                            new Vector2(),
                            1.0f,
                            0.0f);

                        ParticleManager.AddBackAdditiveParticle(
                            17,
                            pickup[i].loc,
                            Rand.GetRandomVec2(0, 50, -200, 0),
                            Rand.GetRandomFloat(.1f, .5f),
                            0.0f);

                        // Falls 3 px per step. If the point 44 px below the new position collides,
                        // the move is undone, so the pickup rests above the ground.
                        Vector2 old = pickup[i].loc;
                        pickup[i].loc.Y += 3;
                        if (CharCols.TestCol(pickup[i].loc + new Vector2(0, 44), true))
                        {
                            pickup[i].loc = old;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a character in state 0 can collect. The test is a box 128 px tall (±64) and 240 px
        /// wide (±120) around the pickup, and the first live slot inside it wins, not the nearest.
        /// For example, a character at (500,300) reaches a pickup at (600,340).
        /// </summary>
        public int GetPickup(Player p)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            float PICKUP_RANGE = 120;
            if (c != null && c.state == 0)
            {
                for (int i = 0; i < pickup.Length; i++)
                {
                    if (pickup[i].exists)
                    {
                        if (pickup[i].loc.Y < c.loc.Y + 64 &&
                            pickup[i].loc.Y > c.loc.Y - 64)
                        {

                            if (c.loc.X < pickup[i].loc.X + PICKUP_RANGE &&
                                c.loc.X > pickup[i].loc.X - PICKUP_RANGE)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        internal void DropAndPickup(string[] drops, string flag) {
        	if (GameStateManager.GetMainPlayer() != null) {
	            for (int i = 0; i < pickup.Length; i++) {
	                if (!pickup[i].exists) {
	                    pickup[i].Set(drops, new Vector2(), flag);
	                    // Set recomputes isSharedDrop, so forcing it true must come after Set.
	                    // Being shared keeps the coop player's copy from being swapped for salt1
	                    // or health_shard.
	                    pickup[i].isSharedDrop = true;
	                    pickup[i].AddToInv(PlayerMgr.GetMainPlayer());
	                    if (GameStateManager.coopPlayerIdx > -1) {
	                        pickup[i].AddToInv(PlayerMgr.GetCoopPlayer());
	                    }
	                    // AddToInv already clears exists on success; this also frees the slot if a
	                    // call returned early. If no slot is free, nothing is handed out.
	                    pickup[i].exists = false;
	                    break;
	                }
	            }
            }
        }
    }
}
