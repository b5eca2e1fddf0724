/*
 * Simulates and draws a torch flame as a 16-node trail. Set is called with the emitter position
 * while the torch is held: it pins node[0] to that spot and, every MAX_FRAME seconds, shifts every
 * node one slot down the array and respawns the head with a random drifting trajectory. Update
 * ages and moves the nodes, pulls middle nodes toward their neighbours, and clears active once Set
 * has stopped resetting the spawn timer for over a second. Draw renders each neighbouring pair of
 * nodes as one stretched sprite, tinted by the player's runes 4 and 5, and does nothing until the
 * first Set call has set inited.
 */
using System;
using ProjectTower.particles;
using Microsoft.Xna.Framework;
using MapEdit;
namespace ProjectTower.character
{
    public class CharTorch
    {
        /// <summary>
        /// One trail point. frame is its remaining life in seconds; it moves only while frame is
        /// above zero and is drawn only while frame is above 0.1.
        /// </summary>
        public struct TorchNode
        {
            public Vector2 loc;
            public Vector2 traj;
            public int idx;
            public float frame;
            public bool active;
            /// <summary>
            /// Copies position, trajectory, frame and sprite index; the active flag is left as it
            /// was.
            /// </summary>
            public void CopyFrom(TorchNode node)
            {
                this.loc = node.loc;
                this.traj = node.traj;
                this.frame = node.frame;
                this.idx = node.idx;
            }
            /// <summary>
            /// Draws the segment from this node to node, centred on their midpoint and angled along
            /// them. Width is distance times 0.0115, thickness 0.25*(frame+0.4), alpha frame*2.
            /// Example: nodes 100 apart with frame 0.3 give width 1.15, thickness 0.175 and alpha
            /// 0.6, before depth scaling.
            /// </summary>
            public void Draw(TorchNode node, float r, float g, float b)
            {
                if (frame > 0.1f)
                {
                    ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc((loc + node.loc) / 2f),
                        idx,
                        new Vector2((loc - node.loc).Length() * 0.0115f, 0.25f * (frame + 0.4f)) * ScrollManager.cannedDepth[0],
                        Trig.GetAngle(loc, node.loc), r, g, b, frame * 2f);
                }
            }
            /// <summary>
            /// Respawns the node at loc with a sprite index from 5 to 9, a drift of -200..300 in X
            /// and -300..-100 in Y, and 0.35 to 0.4 seconds of life.
            /// </summary>
            internal void Init(Vector2 loc)
            {
                this.loc = loc;
                this.idx = Rand.GetRandomInt(5, 9);
                this.traj = Rand.GetRandomVec2(-200, 300, -300, -100);
                // One spawn in ten gets an extra kick of up to 1000 per axis, flinging that node
                // well away from the trail.
                if (Rand.CoinToss(0.1f))
                {
                    this.traj += Rand.GetRandomVec2(-1, 1, -1, 1) * 1000f;
                }
                this.frame = Rand.GetRandomFloat(0.35f, 0.4f);
            }

            internal void Update()
            {
                if (frame > 0)
                {
                    frame -= Game1.frameTime;
                    loc += traj * Game1.frameTime;
                }
            }
        }
        /// <summary>
        /// Set by the first Set call; until then Draw returns at once.
        /// </summary>
        public bool inited = false;
        public const int MAX_NODES = 16;
        public TorchNode[] node;
        /// <summary>
        /// Seconds between head respawns; also the value Set restores to frame.
        /// </summary>
        const float MAX_FRAME = 0.05f;
        float frame;
        public bool active = false;
        /// <summary>
        /// Clock wrapping over 0..1 seconds, used only to detect 1/60-second ticks.
        /// </summary>
        float uberFrame = 0;
        bool addParticle = false;
        Character c;

        public CharTorch(Character c)
        {
            node = new TorchNode[MAX_NODES];
            this.c = c;
        }

        public void Draw()
        {
            if (!inited)
            {
                return;
            }
            float r = 1f, g = 1f, b = 1f;
            // Tint only applies to player characters. Both runes give (1, 0.25, 1), rune 4 alone
            // (1, 0.5, 0.5), rune 5 alone (0.5, 0.6, 1).
            if (c.playerIdx > -1)
            {
                ProjectTower.player.Player player = c.GetPlayer();
                if (player.runes[4] && player.runes[5])
                {
                    g = 0.25f;
                }
                else if (player.runes[4])
                {
                    g = 0.5f;
                    b = 0.5f;
                }
                else if (player.runes[5])
                {
                    r = 0.5f;
                    g = 0.6f;
                }
            }

            // Starts at 1 because each segment needs the node before it.
            for (int i = 1; i < node.Length; i++)
            {
                node[i].Draw(node[i - 1],r,g,b);
            }
            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(node[0].loc),
                node[0].idx,
                new Vector2(1, 1) * 0.2f * ScrollManager.cannedDepth[0],
                node[0].frame * 1f, r, g, b, 1);
        }
        public void Update()
        {
            // Keeps counting down even while Set is not called, so it doubles as the idle timer
            // tested below.
            frame -= Game1.frameTime;
            if (active)
            {
                addParticle = false;
                float oldFrame = uberFrame;
                uberFrame += Game1.frameTime;
                if (uberFrame > 1f)
                {
                    uberFrame--;
                }
                // Compares whole 1/60-second ticks. Example: 0.015 to 0.02 goes from tick 0 to
                // tick 1, so addParticle is set, and Set spawns rune particles on at most one call
                // per tick.
                if ((int)(oldFrame * 60) != (int)(uberFrame * 60))
                {
                    addParticle = true;
                }
            }
            for (int i = 0; i < node.Length; i++)
            {
                node[i].Update();
            }
            // The end nodes are left alone. A middle node moves toward its neighbours' midpoint at
            // 20 times frameTime per second, only when the squared length of the sum of the
            // neighbours' positions exceeds 500000.
            for (int i = 1; i < node.Length - 1; i++)
            {
                if ((node[i - 1].loc + node[i + 1].loc).LengthSquared() > 500000f)
                {
                    Vector2 fVec = (node[i - 1].loc + node[i + 1].loc) / 2f;
                    node[i].loc += (fVec - node[i].loc) * Game1.frameTime * 20f;
                }
            }
            // frame goes below -1 only after more than a second without Set resetting it.
            if (frame < -1)
            {
                active = false;
            }
        }
        public void Set(Vector2 loc)
        {
            active = true;
            node[0].loc = loc;
            // On a tick, nodes 4 to 7 each have two independent 10% rolls, one for rune 5 and one
            // for rune 4. A hit spawns particle 141 at that node with a tenth of its drift; the
            // two runes differ in the sixth argument, 1 or 0.
            if (addParticle && c.playerIdx > -1)
            {
                ProjectTower.player.Player player = c.GetPlayer();
                for(int i = 4; i < 8; i++)
                {
                    if (player.runes[5] && Rand.CoinToss(0.1f))
                    {
                        var selection = Rand.GetRandomFloat(0, (float)Math.PI * 2);
                        var r = Rand.GetRandomFloat(0f, 100f);
                        ParticleManager.AddAdditiveParticle(141, node[i].loc, node[i].traj * 0.1f,
                            Rand.GetRandomFloat(0.01f, 0.2f), 0f, 1, c.ID);
                    }
                    if (player.runes[4] && Rand.CoinToss(0.1f))
                    {
                        var selection = Rand.GetRandomFloat(0, (float)Math.PI * 2);
                        var r = Rand.GetRandomFloat(0f, 100f);
                        ParticleManager.AddAdditiveParticle(141, node[i].loc, node[i].traj * 0.1f,
                            Rand.GetRandomFloat(0.01f, 0.2f), 0f, 0, c.ID);
                    }
                }
            }
            ProjectTower.audio.Sound.PlaySpre(3, loc);
            // Shifts from the tail down so each node copies its predecessor before that
            // predecessor is overwritten. The old tail is dropped and node[0] is respawned.
            if (frame <= 0)
            {
                frame = MAX_FRAME;
                for (int i = MAX_NODES - 1; i > 0; i--)
                {
                    node[i].CopyFrom(node[i - 1]);
                }
                node[0].Init(loc);
                // Mirrors the head's vertical drift for upside-down characters.
                if (c.buffs.GetUpsideDown())
                {
                    node[0].traj.Y *= -1f;
                }
            }
            // On the first call, every other node is placed at loc. Their frame is still zero, so
            // Update does not move them and Draw skips them until the shift copies real nodes over
            // them.
            if (!inited)
            {
                for (int i = 1; i < node.Length; i++)
                {
                    node[i].loc = loc;
                    node[i].traj = Rand.GetRandomVec2(-1, 1, -1, 1) * 1000f;
                }
                inited = true;
            }
        }
    }
}
