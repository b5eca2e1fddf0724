/*
 * Runs the timed world layer of the game: shared counters parsed from the map, the map sequences
 * and events those counters trigger, queued on-screen notices, and "deadprop" figures that show
 * incoming author/equipment data at map-placed spots. GameServicesMgr.Start fills the counters
 * from the map, and GameServicesMgr.Update then drives WorldEventsMgr.Update before
 * WorldValuesMgr.Update each frame. That order matters because the event sequence array a counter
 * reads is built lazily inside WorldEventsMgr.Update. PropCharMgr runs apart from these: map
 * segments register prop spots, queued data is given to at most one free on-screen spot per frame,
 * and eight shared draw slots are lent to active spots.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Text;
using MapEdit.map.sequence;
using ProjectTower.hud;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.map;
using ProjectTower.player;
using ProjectTower.character;
using ProjectTower.character.def;
using MonsterEdit.monsters;
using CharDef = xCharEdit.Character.CharDef;
using Animation = xCharEdit.Character.Animation;
using Seg = MapEdit.map.Seg;

namespace ProjectTower.gameservices
{
    public class WorldEventsMgr
    {

        /// <summary>
        /// Filled by Init with two fixed keys; WorldValue.Update indexes it by those keys, so Init
        /// has to run before any counter crosses its threshold.
        /// </summary>
        public static Dictionary<string, WorldEvent> events;
        /// <summary>
        /// Binds a map sequence, found by its first name, to its index and center so counters can
        /// check distance to it and switch it on.
        /// </summary>
        public struct EventSequence
        {
            public Vector2 loc;
            public string []name;
            public bool undo;
            public int sequenceIdx;
            public EventSequence(string []name, bool undo)
            {
                this.name = name;
                loc = new Vector2();
                this.undo = undo;
                sequenceIdx = -1;
                // Scans every non-null sequence without breaking, so if several share the name the
                // last match sets loc and sequenceIdx; with no match the index stays -1 and loc
                // stays at zero.
                for (int checkSeq = 0; checkSeq < MapMgr.map.sequenceMgr.sequences.Length; checkSeq++)
                {
                    Sequence s = MapMgr.map.sequenceMgr.sequences[checkSeq];
                    if (s == null) continue;
                    if (s.name == name[0])
                    {
                        loc = s.center;
                        sequenceIdx = checkSeq;
                    }
                }
            }

            internal Sequence GetSequence()
            {
                if (sequenceIdx > -1)
                {
                    return MapMgr.map.sequenceMgr.sequences[sequenceIdx];
                }
                return null;
            }

            /// <summary>
            /// Returns false while the player's camera is locked to an arena. Otherwise it returns
            /// true only if the scroll position is 1600 or more from loc on either axis: scroll
            /// minus loc of (1000, 0) is near and gives false, (2000, 0) gives true.
            /// </summary>
            internal bool FarEnoughAway(Player p)
            {
                if (p.camMgr.latestArenaIdx > -1) return false;
                float totalDist = 1600;
                Vector2 dist = (ScrollManager.scroll - this.loc);
                if (dist.X > -totalDist && dist.X < totalDist && dist.Y > -totalDist && dist.Y < totalDist) return false;
                return true;
            }
        }
        /// <summary>
        /// A queued notice whose text is word-wrapped once at construction and shown for FRAME_MAX
        /// seconds of frame time.
        /// </summary>
        public class WorldMessage
        {
            public const float FRAME_MAX = 5f;
            public StringBuilder[] message;
            public float frame;
            public WorldMessage(string s)
            {
                message = WordWrap.Wrap(null, s, 100, 0);
                frame = FRAME_MAX;
            }

            public void Update()
            {
                frame -= Game1.frameTime;
            }
            public void Draw()
            {
                float alpha = 1;
                if (frame > (FRAME_MAX - 1f)) alpha = FRAME_MAX - frame;
                if (frame < (1f)) alpha = (frame);
                alpha = 1f;
                float large = 60;
                float y = ScrollManager.screenSize.Y - 200f;
                for (int i = 0; i < message.Length; i++)
                {
                    Text.DrawText(message[i], new Vector2(large, y + (message.Length * 32)) + new Vector2(0, -100 + ((float)i * 32)), new Color(1, 1, 1, alpha), .5f, 0);
                }
            }
        }
        /// <summary>
        /// Created lazily by AddMessage, so Draw and Update treat null the same as an empty list.
        /// </summary>
        public static List<WorldMessage> worldMessage;

        /// <summary>
        /// Indexed by the EVENT_SEQ_ constants; it stays null until the first Update, because
        /// building it needs the loaded map.
        /// </summary>
        public static EventSequence []eventSequence;
        public const int EVENT_SEQ_BODIES_PIT_ON_1 = 0;
        public const int EVENT_SEQ_BODIES_PIT_ON_2 = 1;
        public const int EVENT_SEQ_BODIES_PIT_OFF = 2;
        const int TOTAL_EVENT_SEQS = 3;
        public static List<string> write;
        private const string BODIES_PIT_1 = "bodiespit1";
        private const string BODIES_PIT_2 = "bodiespit2";

        public const string EVENT_DEATH_HILL = "death_hill";
        public const string EVENT_CANDLE_TREE = "candle_tree";

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling Init again is safe only because it
        /// first replaces the dictionaries.
        /// </summary>
        public static void Init()
        {
            events = new Dictionary<string, WorldEvent>();
            write = new List<string>();
            AddEvent(WorldEventsMgr.EVENT_DEATH_HILL, 3600);
            AddEvent(WorldEventsMgr.EVENT_CANDLE_TREE, 3600);
        }

        private static void AddEvent(string s, float activeWindow)
        {
            events.Add(s, new WorldEvent(s, activeWindow));
        }

        internal static void Draw()
        {
            if (worldMessage != null)
            {
                if (worldMessage.Count > 0)
                {
                    worldMessage[0].Draw();
                }
            }
        }
        public static float candleVal;
        public static bool candleMode = false;
        /// <summary>
        /// Only the head of the message list counts down and is drawn, so notices play one after
        /// another and each blocks the next for about five seconds.
        /// </summary>
        internal static void Update(Player p)
        {
            if (worldMessage != null)
            {
                if (worldMessage.Count > 0)
                {
                    worldMessage[0].Update();
                    if (worldMessage[0].frame <= 0f)
                    {
                        worldMessage.RemoveAt(0);
                    }
                }
            }

            // Built here and not in Init because each EventSequence constructor scans MapMgr.map,
            // which has to exist by the first frame. The off entry lists the second pit before the
            // first.
            if (eventSequence == null)
            {
                //init vars
                eventSequence = new EventSequence[3];
                eventSequence[EVENT_SEQ_BODIES_PIT_ON_1] = new EventSequence(new string[] { BODIES_PIT_1 }, false);
                eventSequence[EVENT_SEQ_BODIES_PIT_ON_2] = new EventSequence(new string[] { BODIES_PIT_2 }, false);
                eventSequence[EVENT_SEQ_BODIES_PIT_OFF] = new EventSequence(new string[] {BODIES_PIT_2, BODIES_PIT_1 }, true);
            }

            foreach (KeyValuePair<string, WorldEvent> kvp in events)
            {
                kvp.Value.Update(p);
            }
        }
        

        internal static void AddMessage(string p)
        {
            if (worldMessage == null)
            {
                worldMessage = new List<WorldMessage>();
            }
            worldMessage.Add(new WorldMessage(p));
        }
    }

    /// <summary>
    /// A reusable render slot holding its own Character. pcIdx is -1 while the slot is free, and
    /// otherwise holds the ID of the PropChar using it.
    /// </summary>
    public class PropCharDraw
    {
        public Character character;
        public int ID;
        public int pcIdx = -1;
        public PropCharDraw(int ID)
        {
            this.ID = ID;
            character = new Character(0);
            character.Init("deadprop", new Vector2(), 0, -1, 0);
        }

        internal void Update(PropChar pc)
        {
            character.anim.Update(Game1.frameTime, false);
            if (character.draw.charCloth != null)
            {
                for (int i = 0; i < character.draw.charCloth.Length; i++)
                {
                    character.draw.charCloth[i].Update();
                }
            }
        }
        /// <summary>
        /// Returns false, without drawing, when the prop is more than 100 pixels outside the
        /// screen; PropCharMgr.Draw uses that result to reclaim slots.
        /// </summary>
        internal bool Draw(PropChar pc)
        {
            // Fade factor from the prop's countdown: near 1 through the middle of its life, rising
            // over the first second and falling over the last. At frame 23.0 f is 0.5, so spawnin
            // is 0.5; at frame 10 spawnin is 0.
            float f = 1;
            if (pc.frame > PropChar.FRAME_TOTAL - 1f) f = PropChar.FRAME_TOTAL - pc.frame;
            if (pc.frame < (1f)) f = (pc.frame);
            character.spawnin = 1 - f;

            character.draw.consumableIdx = 0;
            CharDef charDef = CharDefMgr.charDefList[MonsterCatalog.catalog[character.monsterIdx].defIdx];

            int frame1 = 0;
           character.loc = pc.loc;
            Vector2 screenLoc = ScrollManager.GetScreenLoc(pc.loc, 0);
            if (screenLoc.X < -100 || screenLoc.X > ScrollManager.screenSize.X + 100
                || screenLoc.Y < -100 ||screenLoc.Y > ScrollManager.screenSize.Y + 100)
            {
                return false;
            }

            Animation animation = charDef.animation[character.anim.anim];
            // A key left over from an earlier animation may not fit this one's key list, so it is
            // reset to 0 before indexing.
            if ((character.anim.key < 0) || (character.anim.key >= animation.keyFrame.Length))
            {
                character.anim.key = 0;
            }
            if (animation.keyFrame[character.anim.key].lerp)
            {

                frame1 = animation.keyFrame[character.anim.key].frameRef;
                if (frame1 < 0) frame1 = 0;
                // Interpolated keys blend toward the next key's frame, and the last key wraps to
                // key 0. Only the first frame reference is clamped at 0.
                int frame2 = character.anim.key + 1;
                if (frame2 >= animation.keyFrame.Length)
                {
                    frame2 = 0;
                }
                character.draw.Draw(charDef, ScrollManager.GetScreenLoc(pc.loc, 0),  pc.face, ScrollManager.cannedDepth[0]*1, frame1, animation.keyFrame[frame2].frameRef, false, -1, false, false, false);
            }
            else
            {
                frame1 = animation.keyFrame[character.anim.key].frameRef;
                if (frame1 < 0) frame1 = 0;
                character.draw.Draw(charDef, ScrollManager.GetScreenLoc(pc.loc, 0) ,  pc.face, ScrollManager.cannedDepth[0], frame1, -1, false, -1, false, false, false);

            }

            return true;
        }
    }

    /// <summary>
    /// Entry point that ties the world value and event systems into the game loop.
    /// </summary>
    public class GameServicesMgr
    {
        public static bool isEnabled = true;
        static int getPlayerIdx = 0;
        public static void Init()
        {
        }

        /// <summary>
        /// Map counters are built only when there is a main character with a player attached;
        /// otherwise worldValue keeps whatever it held before.
        /// </summary>
        public static void Start()
        {
            Character c = gamestate.GameStateManager.GetMainCharacter();
            if(c == null)
            {
                return;
            }

            if(c.GetPlayer() == null)
            {
                return;
            }
            WorldValuesMgr.InitFromMap();
        }

        static float bottleMessageUpdate = 0f;

        /// <summary>
        /// Events update before values, so eventSequence exists by the time the hill counter reads
        /// it.
        /// </summary>
        internal static void Update()
        {
            Player p = gamestate.GameStateManager.GetMainPlayer();
            WorldEventsMgr.Update(p);
            WorldValuesMgr.Update(p);
        }
    }

    /// <summary>
    /// One map-placed spot where a figure can appear. It holds a draw slot (pcdIdx) only while
    /// active, and frame counts down its remaining life from FRAME_TOTAL.
    /// </summary>
    public class PropChar
    {
        public Vector2 loc;
        public int face;
        public int anim;
        public const float FRAME_TOTAL = 23.5f;
        public float frame;
        public int ID;
        public string name;
        public int pcdIdx = -1;
        public PropChar(int ID)
        {
            this.ID = ID;
        }


        /// <summary>
        /// Claims the first free draw slot. If all eight are taken, pcdIdx stays -1 and the prop
        /// stays hidden, though its name is still set.
        /// </summary>
        public void Init(string name, string equipment)
        {
            this.name = name;
            pcdIdx = -1;
            for (int i = 0; i < PropCharMgr.TOTAL_PROP_CHAR_DRAWS; i++)
            {
                if (PropCharMgr.propCharDraw[i].pcIdx == -1)
                {
                    pcdIdx = i;
                    break;
                }
            }
            PropCharDraw pcd;
            if (pcdIdx > -1)
            {
                pcd = PropCharMgr.propCharDraw[pcdIdx];
                pcd.pcIdx = this.ID;
                pcd.character.equipment.InitFromString(equipment);
                // Clears the loadout entry at [0, 1] when its catalog index is 128 or more and
                // points into loot category 0 at an item of type 15.
                if (pcd.character.equipment.loadout[0, 1].catalogIdx >= 128 && pcd.character.equipment.loadout[0, 1].catalogIdx - 128 < LootEdit.loot.LootCatalog.category[0].loot.Length && LootEdit.loot.LootCatalog.category[0].loot[pcd.character.equipment.loadout[0, 1].catalogIdx - 128].type == 15) pcd.character.equipment.loadout[0, 1].catalogIdx = -1;
                pcd.character.anim.anim = anim;
                pcd.character.anim.frame = 0;
                pcd.character.anim.key = 0;
                // Resetting to FRAME_TOTAL starts the fade-in measured in PropCharDraw.Draw.
                frame = FRAME_TOTAL;
            }
        }
        internal void Update()
        {
            if (pcdIdx > -1)
            {
                {
                    PropCharMgr.propCharDraw[pcdIdx].Update(this);
                    frame -= Game1.frameTime;
                    // Between 11.75 and 3 the countdown is pinned at 11.75 while the spot is
                    // strictly on screen. Each tick then lowers it a little and sets it back, so
                    // the figure stays up while it is watched and resumes toward its fade-out only
                    // once off screen.
                    if (frame > 3f
                        && frame < 11.75f)
                    {
                        Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(loc, 0);
                        {
                            if (screenLoc.X > 0 && screenLoc.Y > 0
                                && screenLoc.X < ScrollManager.screenSize.X
                                && screenLoc.Y < ScrollManager.screenSize.Y)
                            {

                                frame = 11.75f;
                            }
                        }
                    }
                    // When the countdown ends, the draw slot goes back to the pool and the prop
                    // becomes free to take new queued data.
                    if (frame <= 0)
                    {

                        PropCharMgr.propCharDraw[pcdIdx].pcIdx = -1;
                        pcdIdx = -1;
                    }
                }
            }
        }

        internal bool Draw()
        {
            if (pcdIdx > -1)
            {
                return PropCharMgr.propCharDraw[pcdIdx].Draw(this);
            }
            return false;
        }

        /// <summary>
        /// Sets the spot from a map segment; the segment's intFlag becomes the facing.
        /// </summary>
        internal void InitFromSeg(Seg seg, int animIdx)
        {
            loc = seg.loc;
            face = seg.intFlag;
            anim = animIdx;
        }
    }
    /// <summary>
    /// Keeps 64 prop spots, 8 shared draw slots and a 32-item queue of incoming author/equipment
    /// data, and pairs them up one item per frame.
    /// </summary>
    class PropCharMgr
    {
        public static PropChar[] propChar;
        public static PropCharDraw[] propCharDraw;
        public const int TOTAL_PROP_CHARS = 64;
        public const int TOTAL_PROP_CHAR_DRAWS = 8;
        public static int totalPropChars = 0;
        public const int MSG_AUTHOR = 0;
        public const int MSG_EQUIPMENT = 1;
        public const int MSG_X = 2;
        public const int MSG_Y = 3;
        /// <summary>
        /// A pending piece of incoming data, waiting for a free prop spot near the screen.
        /// </summary>
        struct PropCharDataQueueItem
        {
            public Vector2 loc;
            public string author;
            public string equipment;
            public PropCharDataQueueItem(Vector2 loc, string author, string equipment)
            {
                this.loc = loc;
                this.author = author;
                this.equipment = equipment;
            }

            public void CopyFrom(PropCharDataQueueItem queueItem)
            {
                this.loc = queueItem.loc;
                this.author = queueItem.author;
                this.equipment = queueItem.equipment;
            }
        }

        private static PropCharDataQueueItem []propCharDataQueueItem;
        private static int totalPropCharDataQueueItems = 0;
        const int TOTAL_PROP_CHAR_DATA_QUEUE_ITEMS = 32;
        /// <summary>
        /// Inserts at the front by shifting every item back one place, so index 0 is always the
        /// newest. When 32 items are already waiting, the new one is dropped.
        /// </summary>
        public static void AddPropCharDataQueueItem(Vector2 loc, string author, string equipment)
        {
            if (totalPropCharDataQueueItems < TOTAL_PROP_CHAR_DATA_QUEUE_ITEMS)
            {
                for (int i = totalPropCharDataQueueItems; i > 0; i--)
                {
                    propCharDataQueueItem[i].CopyFrom(propCharDataQueueItem[i - 1]);
                }
                totalPropCharDataQueueItems++;
                propCharDataQueueItem[0] = new PropCharDataQueueItem(loc, author, equipment);
            }
         }

        public static void Init()
        {
            propChar = new PropChar[PropCharMgr.TOTAL_PROP_CHARS];
            propCharDraw = new PropCharDraw[PropCharMgr.TOTAL_PROP_CHAR_DRAWS];
            propCharDataQueueItem = new PropCharDataQueueItem[TOTAL_PROP_CHAR_DATA_QUEUE_ITEMS];
            for (int i = 0; i < PropCharMgr.TOTAL_PROP_CHARS; i++)
            {
                propChar[i] = new PropChar(i);
            }
            for (int i = 0; i < PropCharMgr.TOTAL_PROP_CHAR_DRAWS; i++)
            {
                propCharDraw[i] = new PropCharDraw(i);
            }
        }

        /// <summary>
        /// Only queues the data; it reaches a prop in a later Update, and only once a free spot is
        /// near the screen.
        /// </summary>
        public static void SetPropChar(string name, Vector2 loc, string equipment)
        {
            AddPropCharDataQueueItem(loc,name,equipment);
        }

        /// <summary>
        /// Registers a spot from segments whose flag reads like "deadprop idle\r". The token after
        /// the first space, cut at '\r', is resolved to an animation index through the first draw
        /// slot's character, which also sets that character's current animation.
        /// </summary>
        internal static void AddPropChar(Seg seg)
        {
            if (seg.strFlag != null && seg.strFlag.StartsWith("deadprop"))
            {
                //deadprop\r
                string[] split = seg.strFlag.Split(new char[] { ' ' });
                if (split.Length > 1)
                {
                    string animString = split[1].Split(new char[] { '\r' })[0];
                    propCharDraw[0].character.anim.SetAnimation(animString);
                    int anim = propCharDraw[0].character.anim.anim;
                    CharDef charDef = CharDefMgr.charDefList[MonsterEdit.monsters.MonsterCatalog.catalog[propCharDraw[0].character.monsterIdx].defIdx];
                    
                    // Spots are appended in map order at totalPropChars, which only Reset sets
                    // back to zero.
                    propChar[totalPropChars].InitFromSeg(seg, anim);
                    totalPropChars++;
                }
            }
        }

        /// <summary>
        /// Walks the queue from newest to oldest, looking for a free prop spot within 100 pixels of
        /// the screen to receive the item.
        /// </summary>
        internal static void Update()
        {
            //grab most recent
            if (totalPropCharDataQueueItems > 0)
            {
                bool foundIt = false;
                for (int j = 0; j < totalPropCharDataQueueItems; j++)
                {
                    for (int i = 0; i < totalPropChars; i++)
                    {

                        if (propChar[i].pcdIdx < 0)
                        {

                            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(propChar[i].loc, 0);
                            if (screenLoc.X < -100 || screenLoc.X > ScrollManager.screenSize.X + 100
                                || screenLoc.Y < -100 || screenLoc.Y > ScrollManager.screenSize.Y + 100)
                            {
                                continue;
                            }
                            else
                            {

                                // Skips the spot if an active prop by the same author stands
                                // within about 316 units (squared distance under 100000) of it, so
                                // one author's data is not shown twice in the same area.
                                bool redoOne = false;
                                for (int k = 0; k < totalPropChars; k++)
                                {
                                    if (propChar[k].pcdIdx > -1)
                                    {
                                        if (propChar[k].name == propCharDataQueueItem[j].author)
                                        {
                                            //new loc, so same author in same category
                                            if ((propChar[k].loc - propChar[i].loc).LengthSquared() < 100000f)
                                            {
                                                redoOne = true;
                                                break;
                                            }

                                        }
                                    }
                                }
                                if(redoOne == false)
                                {

                                    propChar[i].Init(propCharDataQueueItem[j].author, propCharDataQueueItem[j].equipment);



                                    // Removes item j by copying each later item down one place.
                                    // The last slot keeps a stale copy, but it falls outside the
                                    // new count.
                                    for (int jj = j; jj < totalPropCharDataQueueItems; jj++)
                                    {
                                        if (jj < totalPropCharDataQueueItems - 1)
                                        {
                                            propCharDataQueueItem[jj].CopyFrom(propCharDataQueueItem[jj + 1]);
                                        }
                                    }
                                    totalPropCharDataQueueItems--;
                                    foundIt = true;
                                    // Stops after one hand-off, so at most one queued item becomes
                                    // visible per frame.
                                    break;
                                }

                            }
                        }
                    }
                    if (foundIt)
                    {
                        break;
                    }
                }
            }

            // Every spot is updated each frame, but PropChar.Update does nothing for spots without
            // a draw slot.
            for (int i = 0; i < totalPropChars; i++)
            {

                    propChar[i].Update();

            }
        }

        internal static void Draw()
        {
            if (ProjectTower.player.PlayerMgr.GetOnlineCapable())
            {
                for (int i = 0; i < totalPropChars; i++)
                {
                    if (propChar[i].Draw() == false)
                    {
                        // Once the queue holds more than 16 items, off-screen props give up their
                        // slot reference so newer data can take the spot. The draw slot itself
                        // is freed for reuse.
                        if (propChar[i].pcdIdx > -1 && totalPropCharDataQueueItems > 16)
                        {
                            propCharDraw[propChar[i].pcdIdx].pcIdx = -1;
                            propChar[i].pcdIdx = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the count is cleared; the spot objects, their draw slot links and the queue are
        /// left as they are.
        /// </summary>
        internal static void Reset()
        {
            totalPropChars = 0;
        }
    }

    /// <summary>
    /// A named integer counter. SetValue marks it dirty, and WorldValuesMgr.Update then runs the
    /// rule matching friendlyValue once and clears the mark.
    /// </summary>
    public class WorldValue
    {
        /// <summary>
        /// The value before the most recent SetValue, used to detect when a threshold is crossed
        /// and to roll a change back.
        /// </summary>
        private int pValue;
        public int value;
        public string friendlyValue;
        public int flags;
        /// <summary>
        /// Read lazily from the companion threshold counter and cached. It is looked up again on
        /// each update while it remains 0.
        /// </summary>
        private int threshhold;
        public bool needsUpdate;
        public const int FLAGS_WIN = 0;
        public const int FLAGS_LOSE = 1;
        public const int FLAGS_NONE = 2;

        public WorldValue(int value, string friendlyValue, int flags)
        {
            this.value = value;
            this.friendlyValue = friendlyValue;
            this.flags = flags;
        }

        public WorldValue(int value)
        {
            this.value = value;
        }

        internal void SetValue(int number)
        {
            this.pValue = this.value;
            this.value = number;
            this.needsUpdate = true;
        }

        /// <summary>
        /// Runs rules only for the candle and hill counters; every other name just clears
        /// needsUpdate.
        /// </summary>
        internal void Update(Player p)
        {
            switch (this.friendlyValue)
            {
                case WorldValuesMgr.CANDLE_COUNT:
                    if (this.threshhold == 0)
                    {
                        if (WorldValuesMgr.worldValue.ContainsKey(WorldValuesMgr.CANDLE_THRESHOLD))
                        {
                            this.threshhold = WorldValuesMgr.worldValue[WorldValuesMgr.CANDLE_THRESHOLD].value;
                        }
                    }
                    // With a threshold of 10, a value of 7 gives candleVal 0.7. Reaching 10 gives
                    // 1.0, which resets the count and sets the candle tree event's activeTime to
                    // 0.
                    if (this.threshhold > 0)
                    {
                        WorldEventsMgr.candleVal = (float)this.value / (float)this.threshhold;
                        if (WorldEventsMgr.candleVal >= 1f)
                        {
                            this.value = 0;
                            WorldEventsMgr.events[WorldEventsMgr.EVENT_CANDLE_TREE].activeTime = 0;
                        }
                    }
                    break;
                case WorldValuesMgr.HILL_BODYCOUNT:
                    if (this.threshhold == 0)
                    {
                        if (WorldValuesMgr.worldValue.ContainsKey(WorldValuesMgr.HILL_BODY_THRESHOLD))
                        {
                            this.threshhold = WorldValuesMgr.worldValue[WorldValuesMgr.HILL_BODY_THRESHOLD].value;
                        }
                    }
                    if (this.threshhold > 0)
                    {
                        // Fires only on the update that crosses half the threshold. With 10, going
                        // from 5 to 6 fires, but going from 6 to 7 does not.
                        if (this.value > this.threshhold / 2 && this.pValue <= this.threshhold / 2)
                        {
                            WorldEventsMgr.EventSequence bodiesPit1Seq = WorldEventsMgr.eventSequence[WorldEventsMgr.EVENT_SEQ_BODIES_PIT_ON_1];
                            Sequence sequence = bodiesPit1Seq.GetSequence();
                            // A missing second pit sequence counts as not playing. The first pit
                            // only starts while the second is not playing
                            // (playState 1).
                            Sequence sequence2 = WorldEventsMgr.eventSequence[WorldEventsMgr.EVENT_SEQ_BODIES_PIT_ON_2].GetSequence();
                            if ((sequence2 == null || sequence2.playState != 1) && sequence != null )
                            {
                                if (bodiesPit1Seq.FarEnoughAway(p))
                                {
                                    if (sequence.playState == 0)
                                    {
                                        WorldEventsMgr.AddMessage("A pile of the dead has formed somewhere...");
                                        sequence.SetToOn(MapMgr.map);
                                    }
                                }
                                else
                                {
                                    // The player is too close or inside an arena, so the increment
                                    // is undone. The same crossing is tried again on the next
                                    // increment.
                                    this.value = this.pValue;
                                }
                            }
                        }
                        // Past the full threshold the count resets to 0 and the death hill event's
                        // activeTime is set to 0; this check runs even when the half-way crossing
                        // fired in the same update.
                        if (this.value > this.threshhold)
                        {
                            this.value = 0;
                            WorldEventsMgr.events[WorldEventsMgr.EVENT_DEATH_HILL].activeTime = 0;
                        }
                    }
                    else
                    {
                        // With no threshold found, every change is undone, so the counter never
                        // moves.
                        this.value = this.pValue;
                    }
                    break;
            }
            this.needsUpdate = false;
        }
    }

    /// <summary>
    /// Holds the map's world counters by name. InitFromMap rebuilds them and Update applies their
    /// rules once per change.
    /// </summary>
    public class WorldValuesMgr
    {
        public static Dictionary<string, WorldValue> worldValue;
        public static Dictionary<string, WorldValue> writeValue;
        public static Dictionary<string, WorldValue> setValue;
        public const string WIN = "_win";
        public const string LOSS = "_loss";
        public const string OVERALL_BODYCOUNT = "overall_bodycount";
        public const string HILL_BODYCOUNT = "hill_bodycount";
        public const string HILL_BODY_THRESHOLD = "hill_body_threshold";
        public const string CANDLE_COUNT = "candle_count";
        public const string CANDLE_THRESHOLD = "candle_threshold";

        public static void Init()
        {
            worldValue = new Dictionary<string, WorldValue>();
            writeValue = new Dictionary<string, WorldValue>();
            setValue = new Dictionary<string, WorldValue>();
        }

        /// <summary>
        /// Returns the character's flag as the boss name only when the trigger manager places the
        /// character in an arena, and null otherwise.
        /// </summary>
        public static string GetBossFromCharacter(Character c)
        {
            if (MapMgr.map.triggerMgr.GetArenaIdx(c) > -1)
            {
                return c.flag;
            }
            return null;
        }

        /// <summary>
        /// Adds one to the external stat named by the upper-cased boss name plus "_win": a flag of
        /// "ogre" becomes "OGRE_WIN".
        /// </summary>
        public static void BossWin(Character c)
        {
            string boss = GetBossFromCharacter(c);
            if (boss != null)
            {
                steam.SteamServiceMgr.IncrementStat((boss + WIN).ToUpper(), 1);
            }
        }

        public static void BossLoss(Character c)
        {
            string boss = GetBossFromCharacter(c);
            if (boss != null)
            {
                steam.SteamServiceMgr.IncrementStat((boss + LOSS).ToUpper(), 1);
            }
        }

        /// <summary>
        /// Unknown names are ignored, so callers may report counters the current map does not
        /// define.
        /// </summary>
        public static void IncrementValue(string name, int value)
        {
            if (worldValue.ContainsKey(name))
            {
                worldValue[name].SetValue(worldValue[name].value + value);
            }
        }

        public static void SetValue(string name, int value)
        {
            if (worldValue.ContainsKey(name))
            {
                worldValue[name].SetValue(value);
            }
        }

        /// <summary>
        /// Rebuilds the counters from the segments on map layer 19, then adds the five fixed
        /// counters. Each of those thresholds starts at 10, so the hill pile fires on the count
        /// after 5.
        /// </summary>
        public static void InitFromMap()
        {
            worldValue.Clear();
            for (int i = 0; i < ProjectTower.map.MapMgr.map.layer[19].seg.Length; i++)
            {
                Seg seg = ProjectTower.map.MapMgr.map.layer[19].seg[i];
                if (seg != null)
                {
                    // Each segment flag holds lines ending in "\n" or "\r\n". The trailing '\r' is
                    // stripped so that the space split below gives clean tokens.
                    string[] flagSections = seg.strFlag.Split(new char[] { '\n' });
                    for (int a = 0; a < flagSections.Length; a++)
                    {
                        if (flagSections[a].EndsWith("\r"))
                        {
                            flagSections[a] = (flagSections[a].Substring(0, flagSections[a].Length - 1));
                        }
                    }
                    for (int a = 0; a < flagSections.Length; a++)
                    {
                        string[] flag = flagSections[a].Split(new char[] { ' ' });
                        // A line such as "boss ogre" adds the ogre_win and ogre_loss counters. A
                        // boss name repeated across segments would make Dictionary.Add throw.
                        if (flag[0] == "boss")
                        {
                            AddBossWorldValue(flag[1]);
                        }
                    }
                }
            }

            worldValue.Add(OVERALL_BODYCOUNT, new WorldValue(0, WorldValuesMgr.OVERALL_BODYCOUNT, 2));
            worldValue.Add(HILL_BODYCOUNT, new WorldValue(0, WorldValuesMgr.HILL_BODYCOUNT, 2));
            worldValue.Add(HILL_BODY_THRESHOLD, new WorldValue(10, WorldValuesMgr.HILL_BODY_THRESHOLD, 2));
            worldValue.Add(CANDLE_COUNT, new WorldValue(0, WorldValuesMgr.CANDLE_COUNT, 2));
            worldValue.Add(CANDLE_THRESHOLD, new WorldValue(10, WorldValuesMgr.CANDLE_THRESHOLD, 2));
        }

        /// <summary>
        /// Does nothing while game services are disabled. The win and loss counters share the
        /// friendly name "boss " plus the name, and are told apart by flags 0 and 1.
        /// </summary>
        private static void AddBossWorldValue(string p)
        {
            if (!GameServicesMgr.isEnabled) return;
            worldValue.Add(p + WIN, new WorldValue(0, "boss " + p, 0));
            worldValue.Add(p + LOSS, new WorldValue(0, "boss " + p, 1));
        }


        /// <summary>
        /// Skips counters that have not changed since their last rule run, so each SetValue or
        /// IncrementValue leads to at most one run.
        /// </summary>
        internal static void Update(Player p)
        {
            foreach (KeyValuePair<string, WorldValue> kvp in worldValue)
            {
                if (kvp.Value.needsUpdate)
                {
                    kvp.Value.Update(p);
                }
            }
        }
    }
}
