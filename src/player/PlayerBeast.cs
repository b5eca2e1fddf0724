/*
 * Tracks per-monster statistics for one player, keyed by monster name: kills, deaths caused by
 * that monster, and six drop counters. PlayerBeasts owns the dictionary and creates a record the
 * first time a name is used. It serializes the data as a count followed by name and record pairs.
 * The PlayerBeast reader constructor and Write must keep the same field order. CopyFrom and the
 * copy constructor duplicate each record and its drop array, so a copy can change independently of
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonsterEdit.monsters;
using ProjectTower.character;

namespace ProjectTower.player
{
    public class PlayerBeast
    {
        public int kills;
        public int killedBy;

        /// <summary>
        /// Six counters indexed by drop slot. All three constructors fix this size, and the stream
        /// format assumes it.
        /// </summary>
        public int[] drops;

        public PlayerBeast()
        {
            this.kills = 0;
            this.killedBy = 0;
            this.drops = new int[6];
        }

        /// <summary>
        /// Reads kills, killedBy and exactly six drop ints, matching Write. A stream that is too
        /// short makes BinaryReader throw EndOfStreamException.
        /// </summary>
        public PlayerBeast(System.IO.BinaryReader reader)
        {
            this.kills = reader.ReadInt32();
            this.killedBy = reader.ReadInt32();
            this.drops = new int[6];
            for (int i = 0; i < this.drops.Length; i++)
            {
                this.drops[i] = reader.ReadInt32();
            }
        }

        public PlayerBeast(PlayerBeast playerBeast)
        {
            this.kills = playerBeast.kills;
            this.killedBy = playerBeast.killedBy;
            this.drops = new int[6];
            for (int i = 0; i < this.drops.Length; i++)
            {
                this.drops[i] = playerBeast.drops[i];
            }
        }

        internal void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(this.kills);
            writer.Write(this.killedBy);
            for (int i = 0; i < this.drops.Length; i++)
            {
                writer.Write(this.drops[i]);
            }
        }
    }

    public class PlayerBeasts
    {
        Player player;
        public Dictionary<string, PlayerBeast> playerBeast;

        public PlayerBeasts(Player player)
        {
            this.player = player;
            playerBeast = new Dictionary<string, PlayerBeast>();
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(playerBeast.Count);
            foreach (KeyValuePair<string, PlayerBeast> kvp in playerBeast)
            {
                writer.Write(kvp.Key);
                kvp.Value.Write(writer);
            }
        }

        /// <summary>
        /// Replaces the whole dictionary. A repeated name in the stream makes Dictionary.Add throw,
        /// which leaves the dictionary partly filled.
        /// </summary>
        public void Read(System.IO.BinaryReader reader)
        {
            playerBeast = new Dictionary<string, PlayerBeast>();
            int c = reader.ReadInt32();
            for (int i = 0; i < c; i++)
            {
                string s = reader.ReadString();
                PlayerBeast pb = new PlayerBeast(reader);
                playerBeast.Add(s, pb);
            }
        }

        /// <summary>
        /// Counts the kill under the monster's name. A kill of ruinghost also credits ruinknight
        /// and the reverse, so both entries rise together.
        /// </summary>
        internal void AddKill(MonsterDef monsterDef)
        {
            AddKill(monsterDef.name);
            if (monsterDef.name == "ruinghost")
            {
                AddKill("ruinknight");
            }
            if (monsterDef.name == "ruinknight")
            {
                AddKill("ruinghost");
            }
        }

        private void AddKill(string name)
        {
            if (!playerBeast.ContainsKey(name))
            {
                playerBeast.Add(name, new PlayerBeast());
            }
            playerBeast[name].kills++;
        }

        /// <summary>
        /// drop must be 0 to 5. Any other index throws before the counter changes, although a new
        /// entry may already have been added by then.
        /// </summary>
        internal void AddDrop(MonsterDef monsterDef, int drop)
        {
            if (!this.playerBeast.ContainsKey(monsterDef.name))
            {
                playerBeast.Add(monsterDef.name, new PlayerBeast());
            }
            playerBeast[monsterDef.name].drops[drop]++;

        }

        internal bool HasBeast(MonsterDef mDef)
        {
            return this.playerBeast.ContainsKey(mDef.name);
        }

        internal void CopyFrom(PlayerBeasts copyBeasts)
        {
            this.playerBeast = new Dictionary<string, PlayerBeast>();
            foreach (KeyValuePair<string, PlayerBeast> kvp in copyBeasts.playerBeast)
            {
                this.playerBeast.Add(kvp.Key, new PlayerBeast(kvp.Value));
            }
        }

        /// <summary>
        /// True only when the monster has an entry and that drop slot has been counted at least
        /// once.
        /// </summary>
        internal bool HasBeastDrop(MonsterDef mDef, int i)
        {
            if (this.playerBeast.ContainsKey(mDef.name) && this.playerBeast[mDef.name].drops[i] > 0)
            {
                return true;
            }
            return false;
        }

        internal void AddKilledBy(Character character)
        {
            // Resolves the attacker's name through the monster catalog by its monsterIdx, then
            // counts the death in the same way as the string overload.
            MonsterDef mDef = MonsterCatalog.catalog[character.monsterIdx];
            if (!playerBeast.ContainsKey(mDef.name))
            {
                playerBeast.Add(mDef.name, new PlayerBeast());
            }
            playerBeast[mDef.name].killedBy++;
        }

        internal void AddKilledBy(string name)
        {
            if (!playerBeast.ContainsKey(name))
            {
                playerBeast.Add(name, new PlayerBeast());
            }
            playerBeast[name].killedBy++;
        }

        internal void Reset()
        {
            playerBeast = new Dictionary<string, PlayerBeast>();
        }
    }
}
