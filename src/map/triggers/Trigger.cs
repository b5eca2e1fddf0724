/*
 * Turns a map segment into a rectangular trigger. Init sets its kind from the source sprite's
 * flags value, its sequence number from the segment's intFlag, an optional key from the segment
 * text, and its hit box from the sprite cell. SetFromPlayer disables it when the player's flags
 * already hold its sequence name. Fire checks the key, runs the sequence and stores its name as a
 * main-player flag.
 */
using System;

using Microsoft.Xna.Framework;

using ProjectTower.player;

namespace ProjectTower.map.triggers
{
    public class Trigger
    {
        private Vector2 loc;
        private Vector2 scale;
        /// <summary>
        /// One of the TYPE_ constants below, chosen in Init.
        /// </summary>
        public int type;
        public const int TYPE_TRIG = 0;
        public const int TYPE_DOOR = 1;
        public const int TYPE_LADDER_KICK = 2;
        public const int TYPE_SECRET_DOOR = 3;
        public const int TYPE_SECRET_SLASH = 4;
        public const int TYPE_AREA = 5;
        public const int TYPE_CANDLE_TREE = 6;
        /// <summary>
        /// Index into MapMgr.map.sequenceMgr.sequences; candle trees do not take it from the
        /// segment.
        /// </summary>
        private int seq;
        private Vector2 srcScale;
        /// <summary>
        /// Cleared when the trigger fires or when the player's flags show its sequence is done;
        /// Init sets it again.
        /// </summary>
        public bool firable;
        /// <summary>
        /// Key id the player must hold to fire the trigger, or null when no key is needed.
        /// </summary>
        public string key;

        public Trigger(MapEdit.map.Seg seg)
        {
            this.Init(seg);
        }

        internal void Init(MapEdit.map.Seg seg)
        {
            this.loc = seg.loc;
            this.scale = seg.scaling;
            this.key = null;

            SheetEdit.TextureSheet.XSprite data = ProjectTower.texturesheet.Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx);
            // A flags value with no case here leaves type and seq unchanged.
            switch (data.flags)
            {
                case 13:
                    this.type = TYPE_TRIG;
                    this.seq = seg.intFlag;
                    break;
                case 14:
                    this.type = TYPE_DOOR;
                    this.seq = seg.intFlag;
                    break;
                case 86:
                    this.type = TYPE_CANDLE_TREE;
                    break;
                case 29:
                    this.type = TYPE_SECRET_DOOR;
                    this.seq = seg.intFlag;
                    break;
                case 30:
                    this.type = TYPE_SECRET_SLASH;
                    this.seq = seg.intFlag;
                    break;
                case 15:
                    this.type = TYPE_LADDER_KICK;
                    this.seq = seg.intFlag;
                    break;
            }

            this.srcScale = new Vector2((float)data.srcRect.Width, (float)data.srcRect.Height);
            this.srcScale /= 2f;

            // strFlag is read line by line with CRLF endings trimmed. A line whose first word is
            // "key" sets key to its second word, so "key gate" gives "gate", and a later such line
            // overrides an earlier one.
            if (seg.strFlag != null)
            {
                string[] lines = seg.strFlag.Split('\n');

                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].EndsWith("\r"))
                    {
                        lines[i] = lines[i].Substring(0, lines[i].Length - 1);
                    }
                }

                for (int i = 0; i < lines.Length; i++)
                {
                    var split = lines[i].Split(' ');

                    if (split[0] == "key")
                    {
                        this.key = split[1];
                    }
                }
            }

            firable = true;
        }

        public bool GetIntersect(Vector2 v)
        {
            if (!(v.X > this.loc.X - this.srcScale.X * this.scale.X) || !(v.X < this.loc.X + this.srcScale.X * this.scale.X) || !(v.Y > this.loc.Y - this.srcScale.Y * this.scale.Y) || !(v.Y < this.loc.Y + this.srcScale.Y * this.scale.Y))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disables the trigger when any player flag equals the name of its sequence; candle trees
        /// are never disabled here.
        /// </summary>
        internal void SetFromPlayer(Player p)
        {
            for (int i = 0; i < p.flags.Count; i++)
            {
                if (this.type != TYPE_CANDLE_TREE && MapMgr.map.sequenceMgr.sequences[this.seq].name == p.flags[i])
                {
                    firable = false;
                }
            }
        }

        /// <summary>
        /// With a key set, a player who lacks it gets localized message 1062 and the trigger stays
        /// firable; otherwise message 1063 is shown with [key] replaced by the key's name.
        /// </summary>
        internal void Fire(Player p)
        {
            if (this.key != null)
            {
                if (!p.playerInv.HasKey(this.key))
                {
                    p.prompts.MakeMessage(DialogEdit.LocStrings.GetLocStr(1062));
                    return;
                }

                p.prompts.MakeMessage(DialogEdit.LocStrings.GetLocStr(1063).Replace("[key]", p.playerInv.GetKeyName(this.key)));
            }

            // firable is cleared before the sequence runs. The sequence name becomes a main-player
            // flag, which SetFromPlayer on that player later uses to keep the trigger disabled.
            firable = false;
            MapMgr.map.sequenceMgr.sequences[this.seq].Activate();

            PlayerMgr.SetMainPlayerFlag(MapMgr.map.sequenceMgr.sequences[seq].name);
        }
    }
}
