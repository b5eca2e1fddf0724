/*
 * Manages a fixed pool of 256 breakable props. SmashMgr.Init loads the definition catalog and
 * texture indexes and fills the pool; AddSmashable reuses the first slot whose exists flag is
 * false; Draw and DoHit walk every live slot. A hit at a point destroys the first live, fully
 * opaque smashable whose rectangle contains that point, which plays material sounds, adds dust and
 * debris particles, and frees the slot. Smashables linked to a character sequence through seqIdx
 * fade in or out depending on whether the player is online capable, and one that has fully faded
 * out is removed.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.gameservices;
using ProjectTower.gameservices.charSequence;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.texturesheet;

using SmashEdit.smashables;

namespace ProjectTower.smash
{
    /// <summary>
    /// One pool slot. exists marks whether it is live, and ID is its fixed index in
    /// SmashMgr.smashable, which is compared against a sequence's smashIdx back-reference.
    /// </summary>
    public class Smashable
    {
        public Vector2 loc;

        /// <summary>
        /// Index into SmashMgr.catalog.smash, which supplies the image, size and spawn data.
        /// </summary>
        public int defIdx;

        int ID;

        public bool exists;

        /// <summary>
        /// Hit area in world coordinates, centred horizontally on loc with its bottom edge at
        /// loc.Y; built in Init.
        /// </summary>
        public Rectangle rect;

        /// <summary>
        /// Sound kind chosen in Destroy and passed to type-0 debris particles. It stays NONE (-1)
        /// when no spawn entry names a material.
        /// </summary>
        public const int SMASH_SND_NONE = -1;
        public const int SMASH_SND_WOOD = 0;
        public const int SMASH_SND_METAL = 1;
        public const int SMASH_SND_POTTERY = 2;
        public const int SMASH_SND_ROCK = 3;

        /// <summary>
        /// Hit rectangles shorter than this are stretched upward to this height.
        /// </summary>
        private const int MIN_HEIGHT = 90;

        /// <summary>
        /// Index into CharSequenceMgr.charSequence, or -1 when unlinked; Init sets -1, and only
        /// linked smashables fade.
        /// </summary>
        public int seqIdx;
        /// <summary>
        /// Opacity from 0 to 1; DoHit ignores any smashable below 1.
        /// </summary>
        public float drawAlpha;

        public Smashable(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Returns false and leaves the slot free when reading the catalog entry throws, for
        /// example for an out-of-range defIdx. For example, size (20, 30) doubles to 40 by 60; at
        /// loc (100, 500) that gives X 80, Y 440, and because 60 is below 90, 30 is added to the
        /// height and taken from Y, giving Y 410 and height 90.
        /// </summary>
        public bool Init(Vector2 loc, int defIdx)
        {
            this.loc = loc;
            this.defIdx = defIdx;
            this.exists = true;
            this.seqIdx = -1;

            try
            {
                Vector2 dim = SmashMgr.catalog.smash[defIdx].size * 2f;
                this.rect = new Rectangle((int)(loc.X - (dim.X / 2)), (int)(loc.Y - dim.Y), (int)(dim.X), (int)(dim.Y));
                this.drawAlpha = 1f;

                // The rectangle grows upward so its bottom edge stays at loc.Y.
                if (this.rect.Height < MIN_HEIGHT)
                {
                    int h = MIN_HEIGHT - this.rect.Height;
                    this.rect.Height += h;
                    this.rect.Y -= h;
                }
                return true;
            }
            catch
            {
                exists = false;
            }
            return false;
        }

        /// <summary>
        /// Culls against the visible scroll bounds, with a 100-unit margin horizontally and 200
        /// vertically, then draws at the depth-0 screen position and scale.
        /// </summary>
        public void Draw(bool onlineCapable)
        {
            if (loc.X > MapEdit.ScrollManager.tL.X - 100 && loc.X < MapEdit.ScrollManager.bR.X + 100)
            {
                if (loc.Y > MapEdit.ScrollManager.tL.Y - 200 && loc.Y < MapEdit.ScrollManager.bR.Y + 200)
                {
                    SmashEdit.smashables.SmashDef def = SmashMgr.catalog.smash[defIdx];
                    Textures.tex[SmashMgr.smashIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0),
                        def.image, new Vector2(1, 1)*MapEdit.ScrollManager.cannedDepth[0], 0f, 1,1,1,drawAlpha);

                    // Fading only happens on frames that get past the culling, so an off-screen
                    // linked smashable keeps its alpha. Each step is 1/60, so a full fade takes 60
                    // draws.
                    if (seqIdx > -1)
                    {
                        if (onlineCapable)
                        {
                            if (drawAlpha < 1)
                            {
                                drawAlpha += 1.0f / 60.0f;
                                if (drawAlpha > 1)
                                {
                                    drawAlpha = 1;
                                }
                            }
                        }
                        else
                        {
                            // Once alpha reaches 0, the slot is freed on the following draw.
                            if (drawAlpha > 0)
                            {
                                drawAlpha -= 1.0f / 60.0f;
                                if (drawAlpha < 0)
                                {
                                    drawAlpha = 0;
                                }
                            }
                            else if (!onlineCapable)
                            {
                                this.exists = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// traj is the push from the hit; a random share of it is added to the velocity of each
        /// debris piece.
        /// </summary>
        public void Destroy(Vector2 traj)
        {
            QuakeManager.SetQuake(.5f, loc);

            SmashEdit.smashables.SmashDef def = SmashMgr.catalog.smash[defIdx];
            int snd = SMASH_SND_NONE;
            // Every spawn entry of type 5 to 8 plays its sound. When several are present, all of
            // them play and the last one decides snd.
            for (int i = 0; i < def.totalSpawns; i++)
            {
                switch (def.spawn[i].type)
                {
                    case 5:
                        Sound.Play3DSound("wood", this.loc, 0);
                        snd = SMASH_SND_WOOD;
                        break;

                    case 6:
                        Sound.Play3DSound("pottery", this.loc, 0);
                        snd = SMASH_SND_POTTERY;
                        break;

                    case 7:
                        Sound.Play3DSound("rock", this.loc, 0);
                        snd = SMASH_SND_ROCK;
                        break;

                    case 8:
                        Sound.Play3DSound("junk", this.loc, 0);
                        snd = SMASH_SND_METAL;
                        break;
                }
            }

            //Add some dust.
            if (Rand.CoinToss(.5f))
            {
                // dsize / d + 1 uses integer division, so dsize 7 spread over 3 puffs gives size 3
                // each. When d is 0, the loop adds nothing and the division never runs.
                int dsize = Rand.GetRandomInt(1, 10);

                int d = Rand.GetRandomInt(0, 4);
                for (int dd = 0; dd < d; dd++)
                {
                    ParticleManager.AddAdditiveParticle(112, this.loc + Rand.GetRandomVec2(-20, 20, -50, -40), 
                        new Vector2(), Rand.GetRandomFloat(0f,.5f), 0, dsize / d + 1, -1);
                }
            }

            // Clears the sequence's link only while it still points at this slot's ID.
            if (seqIdx > -1 && CharSequenceMgr.charSequence[seqIdx].smashIdx == ID)
            {
                CharSequenceMgr.charSequence[seqIdx].smashIdx = -1;
            }

            // Spawn types 0, 1 and 4 create count particles each. Each particle starts at loc plus
            // a random offset within ±locRange, and its trajectory is the entry's traj plus a
            // random ±trajRange. Other types add nothing here.
            for (int i = 0; i < def.totalSpawns; i++)
            {
                for (int j = 0; j < def.spawn[i].count; j++)
                {
                    Vector2 iLoc = def.spawn[i].loc + Rand.GetRandomVec2(-def.spawn[i].locRange.X, def.spawn[i].locRange.X,
                        -def.spawn[i].locRange.Y, def.spawn[i].locRange.Y);
                    Vector2 iTraj = def.spawn[i].traj + Rand.GetRandomVec2(-def.spawn[i].trajRange.X, def.spawn[i].trajRange.X,
                        -def.spawn[i].trajRange.Y, def.spawn[i].trajRange.Y);

                    switch (def.spawn[i].type)
                    {
                        case 0:
                            // Type-0 pieces take between 0 and 1 of the hit push and carry snd.
                            // When the add succeeded (pIdx above -1), one in five also gets a spin
                            // and is flung faster and upward.
                            int pIdx = ParticleManager.AddBackNormalParticle(18, loc + iLoc,
                                        iTraj + Rand.GetRandomFloat(0f, 1f) * traj, 1, def.spawn[i].rotation,
                                        def.spawn[i].idx, snd);
                            if (Rand.CoinToss(.2f) && pIdx > -1)
                            {
                                Particle p = ParticleManager.particleList[1].particle[pIdx];
                                p.rDir = Rand.GetRandomFloat(-50f, 50f);
                                p.traj *= Rand.GetRandomFloat(1f, 3f);
                                p.traj.Y -= Rand.GetRandomFloat(100, 500);
                            }
                            break;

                        // Types 1 and 4 take smaller shares of the push, up to 0.1 and 0.5 of
                        // traj.
                        case 1:
                            ParticleManager.AddBackNormalParticle(19, loc + iLoc,
                                        iTraj + Rand.GetRandomFloat(0f, 0.1f) * traj, def.spawn[i].rotation,
                                        0, 0, -1);
                            break;

                        case 4:
                            ParticleManager.AddBackNormalParticle(20, loc + iLoc,
                                        iTraj + Rand.GetRandomFloat(  0f,  0.5f) * traj, def.spawn[i].rotation,
                                        0, 0, -1);
                            break;
                    }
                }
            }

            // Frees the slot so AddSmashable can reuse it.
            this.exists = false;
        }
    }

    public class SmashMgr
    {
        /// <summary>
        /// Texture index used by every Smashable.Draw, so Init must run before any drawing.
        /// </summary>
        public static int smashIdx;
        public static int smashBitIdx;
        public static SmashCatalog catalog;
        public static Smashable[] smashable;
        public const int TOTAL_SMASHABLES = 256;

        public static void Init()
        {
            catalog = new SmashCatalog();
            catalog.Read("smash/data/master.zsx");

            smashIdx = Textures.GetTextureIdx("smashables");
            smashBitIdx = Textures.GetTextureIdx("smashbits");
            smashable = new Smashable[TOTAL_SMASHABLES];
            for (int i = 0; i < smashable.Length; i++)
                smashable[i] = new Smashable(i);
        }

        /// <summary>
        /// Frees every slot. A linked sequence that still points at a slot gets its phase set to 0,
        /// but its smashIdx is left unchanged.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < smashable.Length; i++)
            {
                if (smashable[i].seqIdx > -1 && CharSequenceMgr.charSequence[smashable[i].seqIdx].smashIdx == i)
                {
                    CharSequenceMgr.charSequence[smashable[i].seqIdx].phase = 0;
                }
                smashable[i].exists = false;
            }
        }

        /// <summary>
        /// Only the first free slot is tried: if its Init fails, -1 is returned without trying
        /// later slots. Also returns -1 when all 256 slots are live.
        /// </summary>
        public static int AddSmashable(Vector2 loc, int defIdx)
        {
            for (int i = 0; i < smashable.Length; i++)
            {
                if (!smashable[i].exists)
                {
                    if (smashable[i].Init(loc, defIdx))
                        return i;
                    else
                        return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Stops at the first match in slot order, so a hit breaks only one of several overlapping
        /// smashables. Coordinates are truncated to int before the containment test.
        /// </summary>
        internal static void DoHit(Vector2 loc, Vector2 traj)
        {
            for (int i = 0; i < smashable.Length; i++)
            {
                if (smashable[i].exists &&
                    smashable[i].drawAlpha >= 1 &&
                    smashable[i].rect.Contains((int)(loc.X), (int)(loc.Y)))
                {
                    smashable[i].Destroy(traj);
                    return;
                }
            }
        }

        internal static void Draw()
        {
            // Queried once per frame and shared by all slots, so linked smashables fade in step.
            bool onlineCapable = PlayerMgr.GetOnlineCapable();

            for (int i = 0; i < smashable.Length; i++)
            {
                if (smashable[i].exists)
                {
                    smashable[i].Draw(onlineCapable);
                }
            }
        }

        /// <summary>
        /// For type-5 particles the push is horizontal only and comes from the owner's facing: face
        /// 1 gives +100 and face 0 gives -100, and an owner of -1 leaves it at zero. Other particle
        /// types use a tenth of the particle's own trajectory.
        /// </summary>
        internal static void DoHit(Particle p)
        {
            Vector2 traj = new Vector2();
            if (p.type == 5)
            {
                if (p.owner > -1)
                {
                    traj.X = (CharMgr.character[p.owner].face - .5f) * 200f;
                }
            }
            else
            {
                traj = p.traj * .1f;
            }
            DoHit(p.loc, traj);
        }
    }
}
