using MapEdit.map;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.player;

namespace ProjectTower.sanctuary
{
    /// <summary>
    /// The map's sanctuaries. A map places one with a segment whose strFlag is "sanctuary" or
    /// "shrine" at its idol, intFlag giving the creed it starts with. The table always holds
    /// TOTAL_SANCTUARIES entries, in the order the map lists them; the rest stay unplaced. A
    /// player keeps each sanctuary's creed and merchants (sanctuaryCreed, sanctuaryPilgrim) under
    /// the same index.
    /// </summary>
    public class SanctuaryMgr
    {
        public const int TOTAL_SANCTUARIES = 40;

        public Sanctuary[] sanctuaries;

        public SanctuaryMgr()
        {
            Clear();
        }

        void Clear()
        {
            sanctuaries = new Sanctuary[TOTAL_SANCTUARIES];
            for (int i = 0; i < sanctuaries.Length; i++)
                sanctuaries[i] = new Sanctuary(i);
        }

        /// <summary>
        /// The sanctuary spans 10 cells to each side of its idol, from 12 cells above it to 5
        /// below.
        /// </summary>
        public void InitFromMap()
        {
            Clear();
            int n = 0;
            Map map = MapMgr.map;
            for (int l = 0; l < map.layer.Length && n < sanctuaries.Length; l++)
            {
                if (map.layer[l] == null || map.layer[l].seg == null)
                    continue;
                foreach (Seg seg in map.layer[l].seg)
                {
                    if (seg == null || (seg.strFlag != "sanctuary" && seg.strFlag != "shrine") || n >= sanctuaries.Length)
                        continue;
                    Sanctuary s = sanctuaries[n++];
                    s.placed = true;
                    s.shrine = seg.strFlag == "shrine";
                    s.loc = seg.loc;
                    s.left = (int)(seg.loc.X / 64f) - 10;
                    s.right = (int)(seg.loc.X / 64f) + 10;
                    s.top = (int)(seg.loc.Y / 32f) - 12;
                    s.bottom = (int)(seg.loc.Y / 32f) + 5;
                    s.SetCreed(seg.intFlag);
                    s.claimFrame = s.creed != 0 ? 1f : 0f;
                }
            }
        }

        /// <summary>
        /// Records every sanctuary's creed and merchants in the player (a new game takes the
        /// map's starting state).
        /// </summary>
        public void InitToPlayer(Player p)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                p.sanctuaryCreed[i] = sanctuaries[i].creed;
                for (int j = 0; j < 4; j++)
                    p.sanctuaryPilgrim[i, j] = sanctuaries[i].merchant[j];
            }
        }

        /// <summary>
        /// Sets every placed sanctuary from the player's record and brings in its merchants.
        /// </summary>
        public void InitFromPlayer(Player p)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                Sanctuary s = sanctuaries[i];
                if (!s.placed)
                    continue;
                s.SetCreed(p.sanctuaryCreed[i]);
                s.claimFrame = s.creed != 0 ? 1f : 0f;
                for (int j = 0; j < 4; j++)
                    s.merchant[j] = p.sanctuaryPilgrim[i, j];
                s.RefreshChar(p);
            }
        }

        /// <summary>
        /// Stores the creed of the sanctuary the player stands in and returns it, or -1 outside.
        /// </summary>
        public int GetSanctuaryCreed(Player p)
        {
            int i = GetSanctuaryIn(CharMgr.GetPlayerCharacter(p));
            if (i < 0)
                return -1;
            p.sanctuaryCreed[i] = sanctuaries[i].creed;
            for (int j = 0; j < 4; j++)
                p.sanctuaryPilgrim[i, j] = sanctuaries[i].merchant[j];
            return sanctuaries[i].creed;
        }

        public int GetSanctuaryIn(Character c)
        {
            if (c == null)
                return -1;
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                if (sanctuaries[i].Contains(c.loc))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// At the idol of sanctuary sanctIn: its index while unclaimed, index + 1000 once claimed,
        /// -1 away from the idol.
        /// </summary>
        public int GetSanctuaryClaim(Player p, int sanctIn)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            Sanctuary s = sanctuaries[sanctIn];
            if (c == null || !s.NearIdol(c.loc))
                return -1;
            return s.creed == 0 ? sanctIn : sanctIn + 1000;
        }

        /// <summary>
        /// What the player can use in sanctuary sanctIn: the merchant slot (0 to 3) of a merchant
        /// within 100, else 8 at the idol of a claimed sanctuary that accepts the player, else -1.
        /// Shrines have neither.
        /// </summary>
        public int GetSanctuaryBuy(Player p, int sanctIn)
        {
            Character c = CharMgr.GetPlayerCharacter(p);
            Sanctuary s = sanctuaries[sanctIn];
            if (c == null || s.shrine)
                return -1;
            for (int i = 0; i < s.sanctuaryChar.Length; i++)
            {
                int idx = s.sanctuaryChar[i].charIdx;
                if (idx > -1 && CharMgr.character[idx].exists && System.Math.Abs(CharMgr.character[idx].loc.X - c.loc.X) < 100f)
                    return i;
            }
            if (s.creed != 0 && s.NearIdol(c.loc) && p.creedStanding[s.creed] >= 0)
                return 8;
            return -1;
        }

        /// <summary>
        /// Takes the character out of its merchant slot and returns the slot, or -1 when it held
        /// none.
        /// </summary>
        public int TransferSanctuaryCharToReserve(Character c)
        {
            Sanctuary s = sanctuaries[c.sanctuaryIdx];
            for (int i = 0; i < s.sanctuaryChar.Length; i++)
            {
                if (s.sanctuaryChar[i].charIdx == c.ID)
                {
                    s.sanctuaryChar[i].charIdx = -1;
                    return i;
                }
            }
            return -1;
        }

        public void TransferReserveCharToSanctuary(int sanctuaryIdx, int slot, Character c)
        {
            sanctuaries[sanctuaryIdx].sanctuaryChar[slot].charIdx = c.ID;
        }

        public void Update(float frameTime)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                if (sanctuaries[i].placed)
                    sanctuaries[i].Update(frameTime);
            }
        }

        /// <summary>
        /// The sanctuaries stand outdoors: indoors is how far the view has gone inside.
        /// </summary>
        public void DrawMapBack(float indoors)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                if (sanctuaries[i].placed)
                    sanctuaries[i].draw.DrawMapBack(1f - indoors);
            }
        }

        public void Draw(float indoors)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                if (sanctuaries[i].placed)
                {
                    sanctuaries[i].draw.DrawBack(1f - indoors);
                    sanctuaries[i].draw.Draw(1f - indoors);
                }
            }
        }

        public void DrawFore(float indoors)
        {
            for (int i = 0; i < sanctuaries.Length; i++)
            {
                if (sanctuaries[i].placed)
                    sanctuaries[i].draw.DrawFore(1f - indoors);
            }
        }
    }
}
