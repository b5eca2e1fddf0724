/*
 * Keeps a fixed pool of up to twenty message bottles placed at world positions, each with a
 * sender, text, recipient and vote count. AddMessage fills the first free slot unless an active
 * bottle already sits at that exact spot, and UpdateMessages, Draw and GetBottle walk only the
 * slots below a high-water count. A bottle starts aging once it has been drawn on screen, or at
 * once if it is a demo bottle, and is retired when its frame timer runs out. AddMessage and Draw
 * lock on the pool array, so Init must run before either.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.gamestate;
using System.Threading;
using ProjectTower.player;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.texturesheet;
using MapEdit;
using ProjectTower.hud;
using ProjectTower.steam;
using ProjectTower.debug;

namespace ProjectTower.gameservices.messages
{
    public class BottleMessage
    {
        public string sender;
        public string recipient;
        public string message;
        public int votes;
        public Vector2 loc;

        public const int MSG_AUTHOR=0;
        public const int MSG_MESSAGE=1;
        public const int MSG_VOTES=2;
        public const int MSG_X=3;
        public const int MSG_Y=4;
        public const int MSG_RECIPIENT=5;
        public const int MSG_TIME=6;
        private const int BOTTLE_IDX=30;
        private const int BOTTLE_GREEN_IDX=35;
        /// <summary>
        /// Set by Draw once the bottle appears on screen; from then on Update counts frame down.
        /// </summary>
        public bool seen;
        public bool active;
        /// <summary>
        /// Remaining life in Game1.frameTime units; above 28 the sprite fades in and below 1 it
        /// fades out.
        /// </summary>
        public float frame;
        public const float MAX_FRAME=29;
        /// <summary>
        /// True when the sender is DEMO_OWNER; such bottles age without being seen and survive when
        /// online play is unavailable.
        /// </summary>
        private bool demoBottle;
        public const string DEMO_OWNER="!@#D3MO!@#";

        public void Update(bool canOnline)
        {
            // Only seen or demo bottles age, so an unseen online bottle waits until the player
            // scrolls to it.
            if (seen || demoBottle)
                frame-=Game1.frameTime;

            if (frame <= 0)
                active = false;
            // Non-demo bottles are dropped as soon as online play is unavailable, even with time
            // left.
            if (!canOnline)
                if (sender != DEMO_OWNER)
                    active = false;
        }

        public void Draw()
        {
            // Alpha ramps from 0 to 1 over the first unit below MAX_FRAME and back to 0 over the
            // last unit; frame 28.5 gives 0.5, frame 0.25 gives 0.25, and anything from 1 to 28
            // gives 1.
            float a = 1;
            if(frame>28)
                a=MAX_FRAME-frame;
            if (frame < 1)
                a = frame;
            // Until the consumable sheet is loaded nothing is drawn and seen stays false, so the
            // countdown cannot start early.
            if (Textures.tex[LootEdit.loot.Consumables.consumableTexIdx].IsLoaded())
            {
                // The sprite is anchored 12 units above the bottle and drawn only when that point
                // lies strictly inside the screen.
                Vector2 pos = ScrollManager.GetScreenLoc(loc + new Vector2(0f, -12f), 0);
                if (pos.X > 0 && pos.Y > 0 && pos.X < ScrollManager.screenSize.X && pos.Y < ScrollManager.screenSize.Y)
                {
                    Textures.tex[LootEdit.loot.Consumables.consumableTexIdx].Draw(pos, BOTTLE_IDX, new Vector2(1, 1) * 0.5f * ScrollManager.cannedDepth[0], 0, 1.0f, 1.0f, 1, a);
                    seen = true;
                }
                else if (DebugMgr.showBottlesBeyondBounds)
                {
                    //draw an arrow towards the bottle if it's offscreen
                    float arrowAngle = Trig.GetAngle(pos, ScrollManager.screenSize / 2);
                    // The debug arrow sits on a circle around the screen centre whose radius is
                    // 30% of screen height; it is green while unseen and red once seen.
                    pos = ScrollManager.screenSize / 2 + new Vector2((float)Math.Cos(arrowAngle), (float)Math.Sin(arrowAngle)) * ScrollManager.screenSize.Y * 0.3f;
                    SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, pos, new Rectangle(576, 128, 64, 64), (!seen ? new Color(0, 1, 0, frame) : new Color(1, 0, 0, frame)), arrowAngle,
                        new Vector2(32, 32), 1, SpriteEffects.None, 1);
                }
            }
        }

        /// <summary>
        /// Readies a pooled slot for reuse: seen is cleared so aging waits for the next on-screen
        /// draw, and demo status is derived from owner.
        /// </summary>
        internal void Init(string owner, Vector2 loc, string message, string recipient, int votes, float frame)
        {
            this.sender=owner;
            this.loc = loc;
            this.message=message;
            this.recipient = recipient;
            this.votes = votes;
            this.active=true;
            this.frame = frame;
            this.seen=false;
            this.demoBottle = (sender == DEMO_OWNER);
            if (!this.demoBottle)
                if (SteamServiceMgr.verbose)
                    GameConsole.WriteLine("Message inited: " + message+loc.ToString());
        }
    }

    public class BottleMessageMgr
    {
        /// <summary>
        /// Fixed pool built by Init; slots are reused rather than replaced, and the array doubles
        /// as the lock object.
        /// </summary>
        public static BottleMessage[] bottleMessage;
        /// <summary>
        /// One past the highest slot that may be active; loops stop here instead of scanning every
        /// slot.
        /// </summary>
        private static int totalBottleMessages;
        public const int MAX_CHARS = 100;
        public const int TOTAL_BOTTLE_MESSAGES=20;

        public static void Init()
        {
            bottleMessage = new BottleMessage[TOTAL_BOTTLE_MESSAGES];
            for (int i = 0; i < bottleMessage.Length; i++)
                bottleMessage[i] = new BottleMessage();
        }

        public static void AddMessage(string owner, Vector2 loc, string message, string recipient, int votes, float frame)
        {
            // Waits up to a second for the lock; if it is not obtained, the message is silently
            // dropped.
            if (Monitor.TryEnter(bottleMessage, 1000))
            {
                try
                {
                    for (int i = 0; i < bottleMessage.Length; i++)
                    {
                        if (bottleMessage[i].active && bottleMessage[i].loc == loc)
                            return;
                    }
                    // Takes the first inactive slot; when all twenty are active, the message is
                    // dropped.
                    for (int i = 0; i < bottleMessage.Length; i++)
                    {
                        if (!bottleMessage[i].active)
                        {
                            bottleMessage[i].Init(owner, loc, message,recipient,votes,frame);
                            // Raises the high-water count to cover the new slot; filling slot 6
                            // while the count is 4 makes it 7.
                            if (i >= totalBottleMessages)
                                totalBottleMessages = i + 1;
                            return;
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(bottleMessage);
                }
            }
        }

        public static void Draw()
        {
            if (Monitor.TryEnter(bottleMessage, 1000))
            {
                try
                {
                    for (int i = 0; i < totalBottleMessages; i++)
                        if (bottleMessage[i].active)
                            bottleMessage[i].Draw();
                }
                finally
                {
                    System.Threading.Monitor.Exit(bottleMessage);
                }
            }
        }

        /// <summary>
        /// Makes every active bottle start aging; unlike AddMessage and Draw it takes no lock.
        /// </summary>
        public static void SetSeen()
        {
            for (int i = 0; i < bottleMessage.Length; i++)
            {
                if (bottleMessage[i].active)
                    bottleMessage[i].seen = true;
            }
        }

        public static void UpdateMessages()
        {
            bool canOnline=PlayerMgr.GetOnlineCapable();
            for (int i = 0; i < totalBottleMessages; i++)
                if (bottleMessage[i].active)
                    bottleMessage[i].Update(canOnline);
            // Shrinks the count by at most one slot per call and only from the top: with count 5
            // and slots 3 and 4 inactive, two calls bring it to 3, while inactive slots lower down
            // stay in range and are skipped.
            if (totalBottleMessages > 0)
                if (!bottleMessage[totalBottleMessages - 1].active)
                    totalBottleMessages--;
        }

        /// <summary>
        /// Resets the count and marks every slot inactive so AddMessage can reuse any of them.
        /// </summary>
        internal static void Clear()
        {
            if (bottleMessage != null)
                for (int i = 0; i < bottleMessage.Length; i++)
                    bottleMessage[i].active = false;
            totalBottleMessages = 0;
        }

        /// <summary>
        /// Returns the first active bottle the character faces within 100 units horizontally, with
        /// the character's Y between bottle Y − 64 and bottle Y + 32 (exclusive), or -1. Face 1
        /// needs the bottle at greater X and face 0 at smaller X, so equal X never matches; a
        /// bottle at (500, 300) with the character at (450, 310) and face 1 is a hit.
        /// </summary>
        internal static int GetBottle(Character c)
        {
            float range = 100;
            for (int i = 0; i < totalBottleMessages; i++)
            {
                if (bottleMessage[i].active && c.loc.Y < bottleMessage[i].loc.Y + 32 && c.loc.Y > bottleMessage[i].loc.Y - 64)
                {
                    if (c.loc.X < bottleMessage[i].loc.X && c.face == 1)
                        if (c.loc.X > bottleMessage[i].loc.X - range)
                            return i;
                    if (c.loc.X > bottleMessage[i].loc.X && c.face == 0)
                        if (c.loc.X < bottleMessage[i].loc.X + range)
                            return i;
                }
            }
            return -1;
        }
    }
}
