/*
 * Central static hub for the loaded map. It loads the backdrop textures and creates every
 * sub-manager, draws the tinted backdrop and fixed ranges of map layers, and advances the map, its
 * managers, lightning, sequences and per-player ambient sound each frame. It spawns smashables
 * from layers 5 and 15 and characters from entity layer 19, where each segment's script is parsed
 * into entityScript and gated by player flags. entityScript is a parallel array to layer 19's
 * segments and records which live or reserve character each segment produced; ProcessFlagSet and
 * SanctuaryRefresh read and rewrite that record. Init must run first, and CreateMonsters (through
 * ProcessEntities or SanctuaryRefresh) must run before ProcessFlagSet, because it builds
 * entityScript.
 */
using ProjectTower.smash;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.npcs;
using Microsoft.Xna.Framework.Content;
using MapEdit;
using MapEdit.map;
using MapEdit.glows;
using ProjectTower.map.entities;
using ProjectTower.map.pickups;
using ProjectTower.sanctuary;
using ProjectTower.player;
using ProjectTower.character;
using ProjectTower.audio;
using MonsterEdit.monsters;
using ProjectTower.gameservices;
using System.Collections.Generic;
using ProjectTower.gamestate;
using ProjectTower.config;
using ProjectTower.debug;
using ProjectTower.particles;
using ProjectTower.texturesheet;

namespace ProjectTower.map
{
    /// <summary>
    /// Every member is static, so only one map and one set of managers exist at a time, shared by
    /// all callers.
    /// </summary>
    public class MapMgr
    {
        /// <summary>
        /// The single loaded map. Init creates it empty and ReadMaster fills it. The draw, update
        /// and spawn methods read this field, not a parameter; GameInit's parameter of the same
        /// name shadows it.
        /// </summary>
        public static Map map;
        public static int curMap;
        public static GlowMgr glowMgr;
        /// <summary>
        /// Three backdrop images indexed by map.background: 0 by default, 1 while the camera is on
        /// layer 25 and 2 on layer 26.
        /// </summary>
        public static Texture2D[] mapBack;
		public static Texture2D worldMap;
        public static MapEntityMgr entityMgr;
        public static PickupMgr pickupMgr;
        public static PortalGlowMgr portalGlow;
        public static SanctuaryMgr sanctuaryMgr;

        /// <summary>
        /// Tried before the live pools: AddMapCharacter and AddMapSmashable are called first, and a
        /// character or smashable is created through CharMgr or SmashMgr only when they return
        /// false.
        /// </summary>
        public static ReserveEntities reserveEntities;

        /// <summary>
        /// Counts down by Game1.frameTime in Update and is reset to a random 3 to 10 when it
        /// reaches zero. DrawBack turns the last 0.3 of each countdown into a flash.
        /// </summary>
        public static float lightningFrame; // Interval between lightning flashes.

        /// <summary>
        /// Parsed script and spawn bookkeeping for one layer 19 segment. charIdx holds the spawned
        /// character's ID and reserveCharIdx a reserve slot, with -1 meaning none; ProcessFlagSet
        /// uses both to decide whether to spawn or remove.
        /// </summary>
        public struct EntityScript
        {
            /// <summary>
            /// One row per script line, split into space-separated tokens, with the first token as
            /// the keyword. It stays null when the segment has no script text, and callers test for
            /// null.
            /// </summary>
            public string[][] script;
            public int charIdx;
            public int reserveCharIdx;

            /// <summary>
            /// For example, strFlag "boss b1\r\nflag x" becomes {{"boss","b1"},{"flag","x"}}. With
            /// empty text nothing is assigned, so script keeps the null it had when the array was
            /// allocated.
            /// </summary>
            internal void Init(Seg seg)
            {
                if (seg.strFlag.Length > 0)
                {
                    string[] lines = seg.strFlag.Split('\n');
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // This strips the carriage return left by CRLF line endings, so the last
                        // token on a line compares equal to keywords and flag names.
                        if (lines[i].EndsWith("\r"))
                        {
                            lines[i] = lines[i].Substring(0, lines[i].Length - 1);
                        }
                    }

                    script = new string[lines.Length][];
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Splitting on single spaces means doubled spaces give empty tokens. A
                        // blank line gives one empty token, which matches no keyword.
                        string[] p = lines[i].Split(' ');
                        script[i] = p;
                    }
                }
            }
        }

        // indexes of Map.segments will match entity indexes
        public static EntityScript[] entityScript;

        /// <summary>
        /// Creates every manager the other members use, so it must run once before GameInit,
        /// Update, the spawn methods or any draw call. Only the GlowMgr receives the
        /// ContentManager.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            // The backdrops and world map as the mode switches load them, so the title can draw.
            mapBack = new Texture2D[] { Content.Load<Texture2D>("gfx/mapback0"), Content.Load<Texture2D>("gfx/mapback1"), Content.Load<Texture2D>("gfx/mapback2") };
            worldMap = Content.Load<Texture2D>("gfx/worldmap");
            map = new Map();
            glowMgr = new GlowMgr(Content);
            entityMgr = new MapEntityMgr();
            pickupMgr = new PickupMgr();
            portalGlow = new PortalGlowMgr();
            sanctuaryMgr = new SanctuaryMgr();
           
            reserveEntities = new ReserveEntities();
        }

        /// <summary>
        /// Draws a full-screen backdrop, then map layers 0 and 4 through map.Draw. With a player,
        /// the tint blends the previous and current camera layers' background colours by
        /// layerTransitionFrame. Without a player, the tint is a grey of 0.9 × alpha. If either
        /// camera layer index is -1, no backdrop is drawn, but the map layers still are.
        /// </summary>
        public static void DrawBack(Effect bloomTintEffect, float alpha, Player p = null)
        {
            // Reset to the default backdrop on each call; the layer switch below may choose 1 or 2
            // for this frame.
            map.background = 0;
            if (map.background > -1)
            {
                float a = alpha * 0.9f;
                if (p != null)
                {
                    if (p.camMgr.curLayer > -1 && p.camMgr.prevLayer > -1)
                    {
                        // Linear blend from the previous layer's colour to the current one. For
                        // example, prev bgR 0.2, cur bgR 0.6 and layerTransitionFrame 0.5 give 0.2
                        // + 0.4 × 0.5 = 0.4; g and b work the same way.
                        float r = (LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgR + (LayerTintCatalog.layerTintData[p.camMgr.curLayer].bgR - LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgR) * p.camMgr.layerTransitionFrame);
                        float g = (LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgG + (LayerTintCatalog.layerTintData[p.camMgr.curLayer].bgG - LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgG) * p.camMgr.layerTransitionFrame);
                        float b = (LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgB + (LayerTintCatalog.layerTintData[p.camMgr.curLayer].bgB - LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgB) * p.camMgr.layerTransitionFrame);

                        switch (p.camMgr.curLayer)
                        {
                            case 7:
                            case 12: // Thunderstorm
                                // f is the remaining countdown. From 0.3 down to 0.25 the boost
                                // ramps from 0 to 1, it holds at 1 down to 0.1, then it fades to 0
                                // as the timer reaches zero. For example, f 0.27 gives 0.03 × 20 =
                                // 0.6, and f 0.05 gives 0.5. The same amount is added to every
                                // channel, pushing the tint toward white.
                                float f = lightningFrame;
                                if (f < 0.3f)
                                {
                                    if (f < 0.1f)
                                    {
                                        f *= 10.0f;
                                    }
                                    else if (f < 0.25f)
                                    {
                                        f = 1.0f;
                                    }
                                    else if (f < 0.3f)
                                    {
                                        f = (0.3f - f) * 20.0f;
                                    }
                                    else
                                    {
                                        f = 0;
                                    }

                                    if (f > 0)
                                    {
                                        r += f;
                                        g += f;
                                        b += f;
                                    }
                                }
                                break;
                            case 25: // Sacred temple
                                map.background = 1;
                                break;
                            case 26: // Source
                                map.background = 2;
                                break;
                        }
                        // The XNA float Color constructor clamps each channel to 0–1, so the
                        // lightning boost cannot exceed full white.
                        SpriteTools.sprite.Draw(mapBack[map.background], new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(r, g, b, 1));

                        if (p.camMgr.curLayer == 26)
                        {
                            // Layer 26's star is drawn over its own backdrop but under the fading
                            // previous backdrop drawn next.
                            p.camMgr.dotsMgr.DrawStar();
                        }

                        // During a transition, the previous layer's image is laid on top with
                        // alpha 1 − layerTransitionFrame, so the new image shows through as the
                        // frame rises. This is skipped when both layers use the same image,
                        // because the tint blend above already covers that case.
                        if (p.camMgr.layerTransitionFrame > 0)
                        {
                            int prevBackI = 0;
                            if (p.camMgr.prevLayer == 25)
                            {
                                prevBackI = 1;
                            }
                            if (p.camMgr.prevLayer == 26)
                            {
                                prevBackI = 2;
                            }
                            if (prevBackI != map.background)
                            {
                                // The fading image uses the previous layer's colour as is, not the
                                // blended tint.
                                r = LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgR;
                                g = LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgG;
                                b = LayerTintCatalog.layerTintData[p.camMgr.prevLayer].bgB;

                                SpriteTools.sprite.Draw(mapBack[prevBackI], new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(r, g, b, 1 - p.camMgr.layerTransitionFrame));
                            }
                        }
                    }
                }
                else
                {
                    // Only reached when no player is given.
                    SpriteTools.sprite.Draw(mapBack[map.background], new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(a, a, a, 1));
                }
            }

            // Map layers are drawn after the backdrop, whichever backdrop branch ran.
            map.Draw(0, 4, glowMgr, bloomTintEffect, alpha, p);
        }

        /// <summary>
        /// Draws map layers 11 and 14 for interiors; the caller decides where this falls among the
        /// other draw passes.
        /// </summary>
        public static void DrawIndoorBack(Effect bloomTintEffect, float alpha, Player p)
        {
            map.Draw(11, 14, glowMgr, bloomTintEffect, alpha, p);
        }

        /// <summary>
        /// Draws only the given layer and the one after it, using the effect the caller passes.
        /// </summary>
        public static void DrawBloodBack(int layer, float alpha, Effect pmaEffect, Player p)
        {
            map.Draw(layer, layer + 1, glowMgr, pmaEffect, alpha, p);
        }

        /// <summary>
        /// Draws map layers 16 and 19 for interior foreground.
        /// </summary>
        public static void DrawIndoorFore(Effect bloomTintEffect, float alpha, Player p = null)
        {
            map.Draw(16, 19, glowMgr, bloomTintEffect, alpha, p);
        }

        /// <summary>
        /// Passes the given map only to the entity manager. Reset calls this with the static map
        /// before map.Reset.
        /// </summary>
        public static void GameInit(Map map)
        {

            entityMgr.Init(map);

        }

        /// <summary>
        /// Draws map layers 6 and 11 as the outdoor foreground.
        /// </summary>
        public static void DrawFore(Effect bloomTintEffect, float alpha, Player p = null)
        {
            map.Draw(6, 11, glowMgr, bloomTintEffect, alpha, p);
        }

        /// <summary>
        /// Per-frame step. It advances the map's own updater, then each manager, then the lightning
        /// timer, map sequences and per-player ambient sounds, in that order.
        /// DebugMgr.disableMapUpdates freezes all of it, including the lightning countdown.
        /// </summary>
        internal static void Update()
        {
            if (DebugMgr.disableMapUpdates)
            {
                return;
            }
            
            GetMap().mapUpdate.Update();

            entityMgr.Update();

            pickupMgr.Update();

            portalGlow.Update();

            sanctuaryMgr.Update(Game1.frameTime);

            glowMgr.Update();
            reserveEntities.Update();

            bool doPlaySnd = false;

            
            // doPlaySnd is true only on the frame the countdown wraps. That is the frame the
            // DrawBack flash fades to zero, so thunder sounds as the flash ends.
            lightningFrame -= Game1.frameTime;
            if (lightningFrame <= 0)
            {
                lightningFrame = Rand.GetRandomFloat(3, 10);
                doPlaySnd = true;
            }

            // Animate/play map sequences
            for(int i = 0; i < map.sequenceMgr.sequences.Length; i++)
            {
                // Every sequence advances by frame time against the current map, whether or not it
                // was fired.
                map.sequenceMgr.sequences[i].Update(map, Game1.frameTime);
            }

            // Play local player landed sounds.
            bool doneFirst = false;
            // Only the first active player drives portalGlow.Update(player). Every active player
            // with a character gets its own sound cues.
            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                if (PlayerMgr.player[i].active)
                {
                    if (!doneFirst)
                    {
                        portalGlow.Update(PlayerMgr.player[i]);
                        doneFirst = true;
                    }

                    Character character = CharMgr.GetPlayerCharacter(PlayerMgr.player[i]);
                    if (character != null)
                    {
                        // The collision layer is sampled 16 units above the character's location.
                        // Each listed layer value maps to a fixed set of Sound.PlaySpre indexes
                        // called every frame the player is there; unlisted values play nothing.
                        switch (CharCols.GetLayer(character.loc + new Vector2(0, -16)))
                        {
                            case 0:
                                Sound.PlaySpre(0);
                                break;
                            case 3:
                                Sound.PlaySpre(14);
                                break;
                            case 9:
                                Sound.PlaySpre(14);
                                Sound.PlaySpre(15);
                                break;
                            case 1:
                            case 13:
                            case 14:
                                Sound.PlaySpre(14);
                                break;
                            case 8:
                                Sound.PlaySpre(9);
                                break;
                            case 5:
                                Sound.PlaySpre(13);
                                Sound.PlaySpre(11);
                                Sound.PlaySpre(12);
                                break;
                            case 4:
                                Sound.PlaySpre(12);
                                break;
                            case 15:
                                Sound.PlaySpre(12);
                                break;
                            case 11:
                                Sound.PlaySpre(12);
                                Sound.PlaySpre(11);
                                break;
                            case 10:
                                Sound.PlaySpre(9);
                                Sound.PlaySpre(10);
                                break;
                            case 19:
                                Sound.PlaySpre(9);
                                break;
                            case 6:
                                Sound.PlaySpre(8);
                                Sound.PlaySpre(7);
                                break;
                            case 7:
                                Sound.PlaySpre(5);
                                Sound.PlaySpre(6);
                                Sound.PlaySpre(8);
                                // Thunder here and in case 12 plays only on the wrap frame. With
                                // two players in such layers, it is requested once per player.
                                if (doPlaySnd)
                                {
                                    Sound.PlaySnd("rainthunder");
                                }
                                break;
                            case 12:
                                Sound.PlaySpre(5);
                                if (doPlaySnd)
                                {
                                    Sound.PlaySnd("rainthunder");
                                }
                                break;
                            case 20:
                                Sound.PlaySpre(0);
                                Sound.PlaySpre(10);
                                break;
                        }
                    }
                }
            }

        }

        internal static Map GetMap()
        {
            return map;
        }

        /// <summary>
        /// Glows are cleared right after drawing, so they must be added again before each DrawLight
        /// call. They are drawn with the particle sprite sheet inside an additive batch.
        /// </summary>
        internal static void DrawLight()
        {
            SpriteTools.BeginAdditive();
            glowMgr.Draw(Textures.tex[ParticleManager.spritesTexIdx]);
            glowMgr.Clear();
            SpriteTools.End();
        }

        /// <summary>
        /// Draws one player's portal glow inside its own additive batch.
        /// </summary>
        internal static void DrawPortals(Player p)
        {
            SpriteTools.BeginAdditive();
            portalGlow.Draw(p);
            SpriteTools.End();
        }

        /// <summary>
        /// Rebuilds the population after a sanctuary refresh. It clears desecrated sanctuaries and
        /// their characters, removes respawnable map characters and loose characters, purges
        /// reserve copies, then respawns through CreateMonsters in refresh mode.
        /// </summary>
        internal static void SanctuaryRefresh()
        {
            // Remove desecrated sanctuaries.
            for (int s = 0; s < sanctuaryMgr.sanctuaries.Length; s++)
            {
                if (sanctuaryMgr.sanctuaries[s] != null)
                {
                    if (sanctuaryMgr.sanctuaries[s].desecrationFrame > 0)
                    {
                        for (int i = 0; i < CharMgr.maxChars; i++)
                        {
                            Character c = CharMgr.character[i];
                            // Every character bound to this sanctuary index is removed, whatever
                            // its type.
                            if (c.sanctuaryIdx == s)
                            {
                                c.exists = false;
                            }
                        }
                        // Resetting the desecration values means a later call will not treat this
                        // sanctuary as desecrated again.
                        sanctuaryMgr.sanctuaries[s].desecrationFrame = 0;
                        sanctuaryMgr.sanctuaries[s].desecrationAlpha = 0;
                    }
                }
            }

            // Remove all entites that are supposed to be static, unless they're special characters (bosses or brand bearers)
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                // Every slot up to maxChars is checked, whether it exists or not; clearing exists
                // on an empty slot changes nothing here.
                Character c = CharMgr.character[i];

                MonsterDef def = MonsterCatalog.catalog[c.monsterIdx];

                if (c.mapIdx > -1)
                {
                    // Types 2 and 3, and any other unlisted type, survive with their current
                    // state. CreateMonster in refresh mode re-adds only the listed types, so those
                    // survivors are not duplicated.
                    switch (def.type)
                    {
                        case 0: // If monster, disable monster to force respawn
                        case 1: // If boss monster, ditto.
                        case 4: // fall through - locks
                        case 5: // fall through - toggles
                        case 6: // fall through - traps
                        case 7: // fall through - switches
                        case 9: // fall through - drops
                        case 8:
                            c.exists = false;
                            break;
                    }
                }
                else
                {
                    // Characters not placed from the map survive only when they are tied to a
                    // sanctuary or a player.
                    if (c.sanctuaryIdx > -1 || c.playerIdx > -1)
                    {
                        // Special character (Brand bearer or boss). Keep.
                    }
                    else
                    {
                        // Remove all other characters
                        c.exists = false;
                    }
                }
            }

            // Also destory all reserve surplus characters (deceased enemies, etc.)
            for (int i = 0; i < reserveEntities.reserveChar.Length; i++)
            {
                if (reserveEntities.reserveChar[i].exists)
                {
                    // Unlike the live pass, ordinary type 0 monsters in reserve are kept unless
                    // they are NPCs (npcIdx > -1).
                    MonsterDef def = MonsterCatalog.catalog[reserveEntities.reserveChar[i].monsterIdx];
                    switch (def.type)
                    {
                        case 0: // If monster, only remove it when it is an NPC
                            if (reserveEntities.reserveChar[i].npcIdx > -1)
                            {
                                reserveEntities.reserveChar[i].exists = false;
                            }
                            break;
                        case 1: // If boss monster, disable to force respawn
                        case 4: // fall through - locks
                        case 5: // fall through - toggles
                        case 6: // fall through - traps
                        case 7: // fall through - switches
                        case 8: // fall through - chests
                        case 9: // fall through - drops
                            reserveEntities.reserveChar[i].exists = false;
                            break;
                    }
                }
            }

            // Refresh mode respawns only the types cleared above.
            CreateMonsters(true, false);

        }

        /// <summary>
        /// Populates a freshly read map. It turns smashable segments on layers 5 and 15 into
        /// smashables, spawns every layer 19 entity without refresh, then lets the sanctuary
        /// manager read the map. It must run before ProcessFlagSet, because CreateMonsters builds
        /// entityScript.
        /// </summary>
        internal static void ProcessEntities()
        {
            for (int k = 0; k < 2; k++)
            {
                Layer layer = map.layer[k == 0 ? 5 : 15];

                for (int i = 0; i < layer.seg.Length; i++)
                {
                    Seg seg = layer.seg[i];
                    // Only segments drawn from the smashable texture count.
                    if (seg.textureIdx == SmashMgr.smashIdx)
                    {
                        // get smashable index
                        int idx = 0;
                        // Finds the catalog entry whose image matches the segment's image index.
                        // With no match, idx stays 0, the first entry.
                        for (int j = 0; j < SmashMgr.catalog.smash.Length; j++)
                        {
                            if (SmashMgr.catalog.smash[j].image == seg.idx)
                            {
                                idx = j;
                                break;
                            }
                        }
                        // Y is snapped down to a 32-unit row, then raised by 8, and X is kept. For
                        // example, Y 100 gives 3 × 32 − 8 = 88.
                        Vector2 loc = new Vector2(seg.loc.X, (int)(seg.loc.Y / 32f) * 32 - 8);

                        // The reserve takes it first; a live smashable is added only when the
                        // reserve returns false.
                        if (!reserveEntities.AddMapSmashable(loc, idx))
                        {
                            SmashMgr.AddSmashable(loc, idx);
                        }
                    }
                }
            }

            CreateMonsters(false, false);

            sanctuaryMgr.InitFromMap();
        }

        /// <summary>
        /// Spawns characters for every layer 19 segment, records their indexes in entityScript,
        /// adds salt bats at the players' saltOwnerVec and sets up arenas. refresh limits which
        /// types respawn. saltBatsOnly skips segment spawning and arena setup and only replaces
        /// salt bats.
        /// </summary>
        public static void CreateMonsters(bool refresh, bool saltBatsOnly)
        {
            long prevTime = DateTime.UtcNow.Ticks;
            bool addSaltBat = false;
            bool addSaltBat2 = false;

            Vector2 saltBatVec = new Vector2();
            Vector2 saltBatVec2 = new Vector2();

            // In salt-bat mode, existing saltbat characters are removed first so the re-add below
            // does not duplicate them. In full mode, prop characters are reset instead, since the
            // loop re-adds them.
            if (saltBatsOnly)
            {
                for (int i = 0; i < CharMgr.maxChars; i++)
                {
                    if (CharMgr.character[i].exists)
                    {
                        if (MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].name == "saltbat")
                        {
                            CharMgr.character[i].exists = false;
                        }
                    }
                }
                
            }
            else
            {
                PropCharMgr.Reset();
            }

            Player mainPlayer = GameStateManager.GetMainPlayer();
            // A zero on either axis means there is no salt position. For example, (0, 500) spawns
            // nothing.
            if (mainPlayer.saltOwnerVec.X != 0 && mainPlayer.saltOwnerVec.Y != 0)
            {
                addSaltBat = true;
                saltBatVec = mainPlayer.saltOwnerVec;
            }
            if (GameStateManager.coopPlayerIdx > -1)
            {
                Player coopPlayer = PlayerMgr.GetCoopPlayer();
                if (coopPlayer.saltOwnerVec.X != 0 && coopPlayer.saltOwnerVec.Y != 0)
                {
                    addSaltBat2 = true;
                    saltBatVec2 = coopPlayer.saltOwnerVec;
                }
            }

            Layer layer = map.layer[19];

            if (!saltBatsOnly)
            {
                // Scripts are parsed only when the array is missing or the segment count changed,
                // so a refresh with the same count reuses them. entityScript[i] pairs with layer
                // 19 segment i.
                if (entityScript == null || entityScript.Length != layer.seg.Length)
                {
                    entityScript = new EntityScript[layer.seg.Length];
                    for (int i = 0; i < entityScript.Length; i++)
                    {
                        entityScript[i].Init(layer.seg[i]);
                    }
                }
            }
            for (int i = 0; i < layer.seg.Length; i++)
            {
                Seg seg = layer.seg[i];

                if (!saltBatsOnly)
                {
                    // Tracking indexes are cleared before each spawn, so any segment not spawned
                    // live stays at -1.
                    entityScript[i].reserveCharIdx = -1;
                    entityScript[i].charIdx = -1;
                }
                
                // A salt bat is dropped when a map segment sits exactly at its position, using
                // exact float equality.
                if (seg.loc.X == saltBatVec.X && seg.loc.Y == saltBatVec.Y)
                {
                    addSaltBat = false; 
                }
                if (addSaltBat2 && seg.loc.X == saltBatVec2.X && seg.loc.Y == saltBatVec2.Y)
                {
                    addSaltBat2 = false;
                }

                if (!saltBatsOnly)
                {
                    CreateMonster(i, mainPlayer, refresh, true);
                }
                
            }

            string saltBatString = "saltbat";
            if (addSaltBat)
            {
                // AddCharacter returns -1 on failure; origVec records the spawn point only when it
                // succeeds.
                int idx = CharMgr.AddCharacter(saltBatString, saltBatVec, 0, -1, 1);
                if (idx > -1)
                {
                    CharMgr.character[idx].origVec = saltBatVec;
                }
            }
            if (addSaltBat2)
            {
                int idx = CharMgr.AddCharacter(saltBatString, saltBatVec2, 0, -1, 1);
                if (idx > -1)
                {
                    CharMgr.character[idx].origVec = saltBatVec2;
                }
            }
            if (!saltBatsOnly)
            {
                // Arenas are set up after the characters are placed.
                map.triggerMgr.InitArenas(map);
            }

            if (GameModeMgr.IsGameEnhanced())
            {
                Player p = PlayerMgr.GetMainPlayer();
                // Randomized enhanced runs reshape the arena around the tree segment chosen by
                // treeSegIdx.
                if (p != null && p.IsRandomized() && p.treeSegIdx > -1)
                {


                    Vector2 treeVec = map.layer[19].seg[mainPlayer.treeSegIdx].loc;
                    
                    // This finds the arena containing the tree location. The arena is resized to
                    // 9.5 × 15, then shifted so its X is treeVec.X + 300 minus half the scale read
                    // back, keeping its Y. For example, tree X 1000 and scale X 9.5 give 1295.25.
                    int arenaIdx = map.triggerMgr.GetActiveArenaIdx(treeVec, false);
                    map.triggerMgr.arena[arenaIdx].SetScale(new Vector2(9.5f, 15f));

                    Vector2 arenaLoc = map.triggerMgr.arena[arenaIdx].GetLoc();
                    Vector2 arenaScale = map.triggerMgr.arena[arenaIdx].GetScale();

                    int monsterIdx = MonsterCatalog.GetIdxFromString(map.layer[19].seg[mainPlayer.treeSegIdx].texture);
                    MonsterDef def = MonsterCatalog.catalog[monsterIdx];
                    Vector2 monsterScale = new Vector2(def.boxWidth, def.boxHeight);

                    map.triggerMgr.arena[arenaIdx].SetLoc(new Vector2(treeVec.X + 300 - (arenaScale.X / 2), arenaLoc.Y));

                }
            }
            long curTime = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Spawns the entity of layer 19 segment i, checking script flags against player p, and
        /// writes entityScript[i].charIdx. With includingPropChars false, deadprop segments are
        /// ignored, which ProcessFlagSet relies on.
        /// </summary>
        private static void CreateMonster(int i, Player p, bool refresh, bool includingPropChars)
        {
            


            Seg seg = map.layer[19].seg[i];
            bool addMonster;

            // Dead props bypass the monster catalog and the reserve entirely.
            if (seg.texture == "deadprop")
            {
                // Add static prop charecter (dead monster/deco)
                if (includingPropChars)
                {
                    PropCharMgr.AddPropChar(seg);
                }
            }
            else
            {
                int idx = MonsterCatalog.GetIdxFromString(seg.texture);
                // A texture name missing from the monster catalog spawns nothing.
                if (idx > -1)
                {
                    MonsterDef def = MonsterCatalog.catalog[idx];

                    // In refresh mode, only types 0, 1 and 4 to 9 are added; other types were kept
                    // alive by SanctuaryRefresh.
                    if (refresh)
                    {
                        addMonster = false;
                        switch (def.type)
                        {
                            case 0: // If monster, disable monster to force respawn
                            case 1: // If boss monster, ditto.
                            case 4: // fall through - locks
                            case 5: // fall through - toggles
                            case 6: // fall through - traps
                            case 7: // fall through - switches
                            case 9: // fall through - drops
                            case 8: // fall through - chests
                                addMonster = true;
                                break;
                        }
                    }
                    else
                    {
                        addMonster = true;
                    }

                    if (addMonster)
                    {
                        // If the reserve accepts the entity, this method stops here and leaves
                        // entityScript[i] as it was.
                        if (!reserveEntities.AddMapCharacter(seg, idx, i))
                        { 

                            int monsterIdx = CharMgr.AddCharacter(seg, idx, i);
                            if (monsterIdx > -1)
                            {

                                int type = def.type;
                                Character c = CharMgr.character[monsterIdx];
                                c.origVec = seg.loc;
                                // Hovering characters start in state 2, targeting their spawn
                                // point. Others drop to the floor through CharCols.GetMinY and
                                // start in state 0.
                                if (def.hover)
                                {
                                    c.state = 2;
                                    c.charAI.hoverTarg = c.loc;
                                }
                                else
                                {
                                    c.loc.Y = CharCols.GetMinY(c.loc);
                                    c.state = 0;
                                }

                                c.anim.SetAnimation("idle");
                                // AI kinds 12, 31 and 9 start asleep, and type 8 switches to
                                // chest. Script lines below may set another animation.
                                if (def.ai == 12 || def.ai == 31 || def.ai == 9)
                                {
                                    c.anim.SetAnimation("sleep");
                                }

                                if (type == 8)
                                {
                                    c.anim.SetAnimation("chest");
                                }

                                // intFlag 0 gives face 1, and intFlag 1 gives face 0.
                                c.face = 1 - seg.intFlag;

                                // Flag value 5 spawns a marauder holding this character. The pair
                                // is linked through grabbedBy and grabbing, and the marauder is
                                // marked removeIfReserve.
                                if (def.flags == 5)
                                {
                                    int idx2 = CharMgr.AddCharacter("marauder", c.loc, c.face, -1, 1);
                                    if (idx2 > -1)
                                    {
                                        Character marCharHead = CharMgr.character[idx2];
                                        marCharHead.removeIfReserve = true;
                                        c.grabbedBy = idx2;
                                        CharMgr.character[idx2].grabbing = c.ID;
                                        c.anim.SetAnimation("banim", true, true);
                                        c.aggrod = true;
                                    }
                                    
                                }

                                if (entityScript[i].script != null)
                                {
                                    // initial character flags
                                    List<string> dropList = null;
                                    // Lines run in order, and later lines overwrite earlier ones.
                                    // A flag line after a boss line sets boss back to false, and
                                    // the last animation set wins. Unknown keywords are ignored.
                                    for (int j = 0; j < entityScript[i].script.Length; j++)
                                    {
                                        string[] p2 = entityScript[i].script[j];
                                        switch (p2[0])
                                        {
                                            case "disabledflag":
                                                if (p2.Length > 1)
                                                {
                                                    // "a&b" removes the character only when the main
                                                    // player holds every listed flag. A single name is
                                                    // checked against p.flags instead.
                                                    if (p2[1].Contains("&"))
                                                    {
                                                        string[] files = p2[1].Split('&');
                                                        bool success = true;
                                                        for (int k = 0; k < files.Length; k++)
                                                        {
                                                            if (!PlayerMgr.GetMainPlayerFlag(files[k]))
                                                            {
                                                                success = false;
                                                                break;
                                                            }
                                                        }
                                                        if (success)
                                                        {
                                                            c.exists = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (p.flags.Contains(p2[1]))
                                                        {
                                                            c.exists = false;
                                                        }
                                                    }
                                                }
                                                break;
                                            case "enabledflag":
                                                if (p2.Length > 1)
                                                {
                                                    // Removes the character when p lacks the flag.
                                                    if (!p.flags.Contains(p2[1]))
                                                    {
                                                        c.exists = false;
                                                    }
                                                }
                                                break;
                                            case "npcstyle":
                                                if (p2.Length > 1)
                                                {
                                                    // Convert.ToInt32 throws FormatException on
                                                    // non-numeric text.
                                                    c.npcStyle = Convert.ToInt32(p2[1]);
                                                    c.anim.SetNPCIdle();
                                                }
                                                break;
                                            case "brandfire":
                                                if (p2.Length > 1)
                                                {
                                                    int fireIdx = Convert.ToInt32(p2[1]);

                                                    NPCMgr.SetBrandFire(def, fireIdx);
                                                }
                                                break;
                                            case "trap":
                                                if (p2.Length > 1)
                                                {
                                                    c.anim.SetAnimation(p2[1]);
                                                }
                                                break;
                                            case "boss":
                                                if (p2.Length > 1)
                                                {
                                                    c.flag = p2[1];
                                                    c.boss = true;

                                                    // A boss starts at full HP from its stats, with gHP
                                                    // matched, in the inactive animation.
                                                    c.hp = c.stats.GetMaxHP();
                                                    c.update.gHP = c.hp;
                                                    c.anim.SetAnimation("inactive");
                                                }
                                                break;
                                            case "talkphase":
                                                if (p2.Length > 1)
                                                {
                                                    // Stored as "talkphase " plus the value, for example
                                                    // "talkphase 2".
                                                    c.flag = "talkphase " + p2[1];
                                                }
                                                break;
                                            case "flag":
                                                if (p2.Length > 1)
                                                {
                                                    c.flag = p2[1];
                                                    c.boss = false;
                                                }
                                                break;
                                            case "deadin":
                                                {
                                                    c.spawnin = 3.0f;
                                                    c.anim.SetAnimation("deadin");
                                                }
                                                break;
                                            case "drop":
                                            case "switch":
                                            case "chest":
                                                if (p2.Length > 1)
                                                {
                                                    // Drop, switch and chest lines all go into one list
                                                    // in script order, which becomes c.drops after the
                                                    // loop.
                                                    if (dropList == null)
                                                    {
                                                        dropList = new List<string>();
                                                    }
                                                    dropList.Add(p2[1]);
                                                }
                                                break;
                                        }
                                    }
                                    if (dropList != null)
                                    {
                                        c.drops = dropList.ToArray();
                                    }

                                    // Once the main player holds the character's flag, the entity
                                    // shows its finished state. Type 6 vanishes for AI 34 and
                                    // otherwise shows trap. Type 2 shows opened. Type 3 fires and
                                    // sets its linked sequences on, unless it is an on/off switch
                                    // (flags 3). Any other type is removed. This runs only for
                                    // scripted entities.
                                    if (PlayerMgr.GetMainPlayerFlag(c.flag))
                                    {
                                        switch (type)
                                        {
                                            case 6:
                                                if (def.ai == 34)
                                                {
                                                    c.exists = false;
                                                }
                                                else
                                                {
                                                    c.anim.SetAnimation("trap", true, true);
                                                }
                                                break;
                                            case 2:
                                                c.anim.SetAnimation("opened", true, true);
                                                break;
                                            case 3:
                                                if (def.flags == 3) // OnOff
                                                {
                                                    // do nothing
                                                }
                                                else
                                                {
                                                    c.anim.SetAnimation("fired", true, true);
                                                    SetSequenceToOn(c.drops);
                                                }
                                                break;
                                            default:
                                                c.exists = false;
                                                break;
                                        }
                                    }
                                }

                                // Removed characters record -1, so ProcessFlagSet can spawn them
                                // again once flags allow.
                                if (c.exists)
                                {
                                    entityScript[i].charIdx = c.ID;
                                }
                                else
                                {
                                    entityScript[i].charIdx = -1;
                                }

                                entityScript[i].reserveCharIdx = -1;

                                // Non-boss salt characters get double their current HP; bosses
                                // keep the max HP set above.
                                if (PlayerMgr.IsSaltCharacter(c))
                                {
                                    if (!c.boss)
                                    {
                                        c.hp *= 2;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the verbose overload with verbose off.
        /// </summary>
        internal static void ProcessFlagSet(Player p)
        {
            ProcessFlagSet(p, false);
        }

        /// <summary>
        /// After flags change, re-checks only the disabledflag and enabledflag lines of each
        /// scripted entity against p. It spawns entities that are now allowed and untracked, and
        /// removes ones now disallowed. verbose adds per-flag reasons to the add and remove logs.
        /// </summary>
        internal static void ProcessFlagSet(Player p, bool verbose)
        {


            // Always refresh, so CreateMonster re-adds only types 0, 1 and 4 to 9, and add and
            // remove messages are always logged.
            bool refresh = true;

            int verboseLevel = 1;
            if (verbose)
            {
                verboseLevel = 2;
            }


            for (int i = 0; i < entityScript.Length; i++)
            {
                if (entityScript[i].script != null)
                {
                    Seg seg = map.layer[19].seg[i];
                    bool success = true;
                    bool found = false;

                    for (int j = 0; j < entityScript[i].script.Length; j++)
                    {
                        string[] p2 = entityScript[i].script[j];
                        switch (p2[0])
                        {
                            case "disabledflag":
                                found = true;
                                if (p2.Length > 1)
                                {
                                    if (p2[1].Contains("&"))
                                    {
                                        string[] files = p2[1].Split('&');
                                        bool s = true;
                                        for (int k = 0; k < files.Length; k++)
                                        {
                                            if (!PlayerMgr.GetMainPlayerFlag(files[k]))
                                            {
                                                s = false;
                                                break;
                                            }
                                        }
                                        if (s)
                                        {
                                            // Only the first failing condition is logged, since
                                            // success is cleared right after.
                                            if (success && verboseLevel >= 2)
                                            {
                                                GameConsole.WriteLine(p.ID.ToString() + " disabled " + MonsterCatalog.catalog[MonsterCatalog.GetIdxFromString(seg.texture)].name + " : " + seg.loc.ToString() + ", has flag " + p2[1]);
                                            }
                                            success = false;
                                        }
                                    }
                                    else
                                    {
                                        if (p.flags.Contains(p2[1]))
                                        {
                                            if (success && verboseLevel >= 2)
                                            {
                                                GameConsole.WriteLine(p.ID.ToString() + " disabled " + MonsterCatalog.catalog[MonsterCatalog.GetIdxFromString(seg.texture)].name + " : " + seg.loc.ToString() + ", has flag " + p2[1]);
                                            }
                                            success = false;
                                        }
                                    }
                                }
                                break;
                            case "enabledflag":
                                found = true;
                                if (!p.flags.Contains(p2[1]))
                                {
                                    if (success && verboseLevel >= 2)
                                    {
                                        GameConsole.WriteLine(p.ID.ToString() + " disabled " + MonsterCatalog.catalog[MonsterCatalog.GetIdxFromString(seg.texture)].name + " : " + seg.loc.ToString() + ", doesn't have flag " + p2[1]);
                                    }

                                    success = false;
                                }
                                break;
                        }
                    }

                    // Entities with no flag lines are left as CreateMonsters made them.
                    if (found)
                    {
                        if (success)
                        {
                            // Spawns only when the entity is tracked neither live nor in reserve,
                            // so repeated calls do not duplicate it.
                            if (entityScript[i].reserveCharIdx == -1 && entityScript[i].charIdx == -1)
                            {
                                if (refresh)
                                {
                                    int def4Idx = MonsterCatalog.GetIdxFromString(seg.texture);
                                    if (verboseLevel >= 1)
                                    {
                                        GameConsole.WriteLine("*** Added character " + MonsterCatalog.catalog[def4Idx].name + " : " + seg.loc.ToString());
                                    }
                                }
                                CreateMonster(i, p, refresh, false);
                            }
                        }
                        else
                        {
                            if (entityScript[i].reserveCharIdx > -1)
                            {
                                if (refresh)
                                {
                                    if (verboseLevel >= 1)
                                    {
                                        GameConsole.WriteLine("***Removed reserve character " + MonsterCatalog.catalog[reserveEntities.reserveChar[entityScript[i].reserveCharIdx].monsterIdx].name + " : " + reserveEntities.reserveChar[entityScript[i].reserveCharIdx].loc.ToString());
                                    }
                                }
                                // The reserve copy is disabled, and its slot is no longer tracked
                                // for this segment.
                                if (reserveEntities.reserveChar[entityScript[i].reserveCharIdx].exists)
                                {
                                    reserveEntities.reserveChar[entityScript[i].reserveCharIdx].exists = false;
                                }
                                entityScript[i].reserveCharIdx = -1;
                            }
                            else if (entityScript[i].charIdx > -1)
                            {
                                if (refresh)
                                {
                                    if (verboseLevel >= 1)
                                    {
                                        GameConsole.WriteLine("*** Removed character " + MonsterCatalog.catalog[CharMgr.character[entityScript[i].charIdx].monsterIdx].name + " (flagged for removal): " + CharMgr.character[entityScript[i].charIdx].loc.ToString());
                                    }
                                }
                                // A live character is flagged for removal rather than removed. The
                                // index is cleared only when the character still exists; otherwise
                                // it keeps its index.
                                if (CharMgr.character[entityScript[i].charIdx].exists)
                                {
                                    CharMgr.character[entityScript[i].charIdx].flagForNPCRemoval = true;
                                    entityScript[i].charIdx = -1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The entity manager is re-initialised first, then the map is reset and reserve entities
        /// are emptied.
        /// </summary>
        internal static void Reset()
        {
            GameInit(map);
            map.Reset();
            reserveEntities.Clear();
        }

        /// <summary>
        /// For each name, activates every idle (playState 0) sequence with that name and sets every
        /// platform with that name active. Duplicate names all fire, and unmatched names do
        /// nothing.
        /// </summary>
        internal static void FireSequence(string[] p)
        {
            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < map.sequenceMgr.sequences.Length; j++)
                {
                    if (map.sequenceMgr.sequences[j] != null)
                    {
                        if (map.sequenceMgr.sequences[j].name == p[i])
                        {
                            if (map.sequenceMgr.sequences[j].playState == 0)
                            {
                                map.sequenceMgr.sequences[j].Activate();
                            }
                        }
                    }
                }

                for (int j = 0; j < entityMgr.platformCount; j++)
                {
                    if (entityMgr.platform[j].platName == p[i])
                    {
                        entityMgr.platform[j].active = true;
                    }
                }
                
            }
        }

        /// <summary>
        /// Like FireSequence, but idle sequences are put straight into their on state through
        /// SetToOn. CreateMonster uses this for switches already fired.
        /// </summary>
        internal static void SetSequenceToOn(string[] p)
        {
            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < map.sequenceMgr.sequences.Length; j++)
                {
                    if (map.sequenceMgr.sequences[j] != null)
                    {
                        if (map.sequenceMgr.sequences[j].name == p[i])
                        {
                            if (map.sequenceMgr.sequences[j].playState == 0)
                            {
                                map.sequenceMgr.sequences[j].SetToOn(map);
                            }
                        }
                    }
                }

                for (int j = 0; j < entityMgr.platformCount; j++)
                {
                    if (entityMgr.platform[j].platName == p[i])
                    {
                        entityMgr.platform[j].active = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only sequences in playState 1 are turned off; platforms are left active.
        /// </summary>
        internal static void SetSequenceToOff(string[] p)
        {
            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < map.sequenceMgr.sequences.Length; j++)
                {
                    if (map.sequenceMgr.sequences[j] != null)
                    {
                        if (map.sequenceMgr.sequences[j].name == p[i])
                        {
                            if (map.sequenceMgr.sequences[j].playState == 1)
                            {
                                map.sequenceMgr.sequences[j].SetToOff(map);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When character c stands in a sanctuary whose creed its player's standing is below zero,
        /// c is moved to a respawn location snapped to the centre of a 64-unit column.
        /// </summary>
        internal static void CheckSafeSanctuary(Character c, Player p)
        {
            int sanctuaryIdx = sanctuaryMgr.GetSanctuaryIn(c);
            if (sanctuaryIdx > -1)
            {
                // A coop player is judged by the main player's standing and sent to the main
                // player's respawn location, without the writ or the second check.
                if (p.ID == GameStateManager.coopPlayerIdx)
                {
                    Player main = PlayerMgr.GetMainPlayer();
                    if (main.creedStanding[sanctuaryMgr.sanctuaries[sanctuaryIdx].creed] < 0)
                    {
                        c.loc = main.sanctuaryRespawnLoc;
                        // For example, X 130 becomes (int)(2.03) × 64 + 32 = 160.
                        c.loc.X = (int)(c.loc.X / 64f) * 64f + 32f;
                        return;
                    }  
                }
                else if (p.creedStanding[sanctuaryMgr.sanctuaries[sanctuaryIdx].creed] < 0)
                {
                    c.loc = p.sanctuaryRespawnLoc;
                    c.loc.X = (int)(c.loc.X / 64f) * 64f + 32f;

                    // The writ is added only once.
                    if (!p.playerInv.HasKey("bloody_writ"))
                    {
                        p.AddInvItem("bloody_writ");
                    }

                    // Recheck if it's still safe here.
                    sanctuaryIdx = sanctuaryMgr.GetSanctuaryIn(c);
                    if (sanctuaryIdx > -1)
                    {
                        if (p.creedStanding[sanctuaryMgr.sanctuaries[sanctuaryIdx].creed] < 0)
                        {
                            c.loc = new Vector2(900, 14800);
                            c.loc.Y = CharCols.GetGround(c.loc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// indoors works as a blend: below 1 draws outdoor additives on layer 4, and above 0 draws
        /// indoor ones on layer 14. Strictly between 0 and 1, both are drawn.
        /// </summary>
        internal static void DrawBackAdditives(float indoors, int curLayer, int prevLayer, float layerProg)
        {
            if (indoors < 1)
            {
                map.mapDraw.DrawAdditives(map, 4, curLayer, prevLayer, layerProg);
            }
            if (indoors > 0)
            {
                map.mapDraw.DrawAdditives(map, 14, curLayer, prevLayer, layerProg);
            }
        }

        /// <summary>
        /// Same blend rule as DrawBackAdditives, with layers 5 and 15.
        /// </summary>
        internal static void DrawForeAdditives(float indoors, int curLayer, int prevLayer, float layerProg)
        {
            if (indoors < 1)
            {
                map.mapDraw.DrawAdditives(map, 5, curLayer, prevLayer, layerProg);
            }
            if (indoors > 0)
            {
                map.mapDraw.DrawAdditives(map, 15, curLayer, prevLayer, layerProg);
            }
        }

        /// <summary>
        /// Only reads the map data; entities are spawned later by ProcessEntities.
        /// </summary>
        public static void ReadMaster()
        {
            map.Read("/enhanced/fortress");
        }
    }
}
