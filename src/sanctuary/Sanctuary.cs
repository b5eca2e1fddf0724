using Microsoft.Xna.Framework;
using LootEdit.loot;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.player;
using ProjectTower.settings;
using ProjectTower.steam;

namespace ProjectTower.sanctuary
{
    /// <summary>
    /// Sanctuary bonuses, indexed like Player.sanctuaryBonus and Sanctuary.merchant.
    /// </summary>
    public enum Bonus
    {
        Greed = 2
    }

    /// <summary>
    /// One sanctuary (or shrine) of the map. left, right, top and bottom bound it in collision
    /// cells (64 wide, 32 tall); loc is its idol. creed 0 is unclaimed. Up to four merchants
    /// stand in it, one per slot: merchant[] holds each slot's merchant type (1 cleric, 2
    /// merchant, 3 blacksmith, 4 mage, 5 alchemist, 6 guide, 7 leader, 8 sellsword) and
    /// sanctuaryChar[] the character standing there.
    /// </summary>
    public class Sanctuary
    {
        public static class Creed
        {
            public const int None = 0;
        }

        public struct SanctuaryChar
        {
            public int charIdx;
            public float settingAlpha;
        }

        static readonly string[] MERCHANT_MONSTER = { "", "priest", "merchant", "blacksmith", "mage", "alchemist", "guide", "leader", "sellsword" };
        static readonly float[] PILGRIM_X = { -420f, -240f, 240f, 420f };

        public int ID;
        public Vector2 loc;
        public int left, right, top, bottom;
        public bool shrine;
        public int creed;
        public int imgIdx;
        public int[] merchant;
        public SanctuaryChar[] sanctuaryChar;

        public float frame;
        public float claimFrame;
        public float desecrationFrame;
        public float desecrationAlpha;
        public int desecrationWave;
        public int desecrationWavesTotal;

        /// <summary>
        /// False for the unused entries of the sanctuary table.
        /// </summary>
        internal bool placed;

        internal SanctuaryDraw draw;
        internal SanctuaryUpdate update;

        public Sanctuary(int ID)
        {
            this.ID = ID;
            merchant = new int[4];
            sanctuaryChar = new SanctuaryChar[4];
            for (int i = 0; i < sanctuaryChar.Length; i++)
                sanctuaryChar[i].charIdx = -1;
            draw = new SanctuaryDraw(this);
            update = new SanctuaryUpdate(this);
        }

        /// <summary>
        /// The floor is the row beneath bottom (GetPilgrimLoc stands the merchants on it), so a
        /// character standing there, its feet at (bottom + 1) * 32, is inside.
        /// </summary>
        public bool Contains(Vector2 v)
        {
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 32f);
            return placed && tX >= left && tX <= right && tY >= top && tY <= bottom + 1;
        }

        /// <summary>
        /// Within reach of the idol: 120 to either side, 200 above or below.
        /// </summary>
        internal bool NearIdol(Vector2 v)
        {
            return System.Math.Abs(v.X - loc.X) < 120f && System.Math.Abs(v.Y - loc.Y) < 200f;
        }

        public Vector2 GetPilgrimLoc(int i)
        {
            return new Vector2(loc.X + PILGRIM_X[i], (bottom + 1) * 32);
        }

        public bool ContainsSanctuaryChar(Character c)
        {
            for (int i = 0; i < sanctuaryChar.Length; i++)
            {
                if (sanctuaryChar[i].charIdx == c.ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The monster that fills a merchant slot of this type; type 1, the cleric, is also the
        /// priest who raises a fallen player.
        /// </summary>
        public static string GetSanctuaryCharMonsterIdx(int type, int creed)
        {
            return type > 0 && type < MERCHANT_MONSTER.Length ? MERCHANT_MONSTER[type] : MERCHANT_MONSTER[1];
        }

        /// <summary>
        /// The merchant type a statue offering (a material's flag) brings.
        /// </summary>
        internal static int GetStatueMerchant(int flags)
        {
            switch (flags)
            {
                case Materials.FLAGS_STATUE_CLERIC:
                case Materials.FLAGS_STATUE_CLERIC_2:
                case Materials.FLAGS_STATUE_CLERIC_3: return 1;
                case Materials.FLAGS_STATUE_MERCHANT:
                case Materials.FLAGS_STATUE_MERCHANT_2:
                case Materials.FLAGS_STATUE_MERCHANT_3: return 2;
                case Materials.FLAGS_STATUE_BLACKSMITH:
                case Materials.FLAGS_STATUE_BLACKSMITH_2:
                case Materials.FLAGS_STATUE_BLACKSMITH_3: return 3;
                case Materials.FLAGS_STATUE_MAGE:
                case Materials.FLAGS_STATUE_MAGE_2:
                case Materials.FLAGS_STATUE_MAGE_3: return 4;
                case Materials.FLAGS_STATUE_ALCHEMIST: return 5;
                case Materials.FLAGS_STATUE_GUIDE: return 6;
                case Materials.FLAGS_STATUE_LEADER: return 7;
                case Materials.FLAGS_STATUE_SELLSWORD: return 8;
            }
            return 0;
        }

        /// <summary>
        /// Joining creed 1 to 8 earns that creed's achievement where it has one.
        /// </summary>
        public static void SetCreedAchievement(int creed, Player p)
        {
            switch (creed)
            {
                case 1: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_IRON, p); break;
                case 2: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_CLERIC, p); break;
                case 3: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_THREE, p); break;
                case 4: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_WOODS, p); break;
                case 5: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_DARK, p); break;
                case 7: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_FOOL, p); break;
                case 8: Achievements.AwardAchievement(Achievements.ACHIEVEMENT_CREED_FIRE_SKY, p); break;
            }
        }

        /// <summary>
        /// The creed's idol is the consumable whose flag is the creed; its picture is values[0].
        /// </summary>
        internal void SetCreed(int creed)
        {
            this.creed = creed;
            imgIdx = 0;
            LootEdit.LootDef[] loot = LootCatalog.category[4].loot;
            for (int i = 0; i < loot.Length; i++)
            {
                if (loot[i].flags == creed && creed >= Consumables.FLAGS_ICON_IRON && creed <= Consumables.FLAGS_ICON_BONES)
                {
                    imgIdx = (int)loot[i].values[0];
                    break;
                }
            }
        }

        /// <summary>
        /// The claim is sent to the SANCTUARY board: this sanctuary, its creed, the player's level
        /// and devotion, then what the hero wears, so that other players see the hero here as a
        /// pilgrim.
        /// </summary>
        public void Claim(int creed, Player p)
        {
            SetCreed(creed);
            claimFrame = 0.01f;
            Achievements.AwardAchievement(Achievements.ACHIEVEMENT_SANCTUARY, p);
            if (SteamServiceMgr.sanctuaryBuffer == null)
                SteamServiceMgr.sanctuaryBuffer = new int[12];
            int[] b = SteamServiceMgr.sanctuaryBuffer;
            b[SteamServiceMgr.SANCTUARY_IDX] = ID;
            b[SteamServiceMgr.SANCTUARY_CREED] = creed;
            b[SteamServiceMgr.SANCTUARY_PLAYER_LEVEL] = p.stats.level;
            b[SteamServiceMgr.SANCTUARY_DEVOTION] = p.creedLevel[creed];
            SteamDataConversion.StringToIntArray(CharMgr.GetPlayerCharacter(p).equipment.SerializeToString(), b, SteamServiceMgr.SANCTUARY_DATA_HEADER, 8);
            SteamServiceMgr.GetLeaderboard("SANCTUARY", 13);
        }

        /// <summary>
        /// Puts a character in every merchant slot that has lost its own, and counts a visit.
        /// </summary>
        public void RefreshChar(Player p)
        {
            if (ID < p.sanctuaryVisitCount.Length)
                p.sanctuaryVisitCount[ID]++;
            for (int i = 0; i < merchant.Length; i++)
            {
                if (merchant[i] <= 0 || (sanctuaryChar[i].charIdx > -1 && CharMgr.character[sanctuaryChar[i].charIdx].exists))
                    continue;
                string name = GetSanctuaryCharMonsterIdx(merchant[i], creed);
                int monsterIdx = MonsterCatalog.GetIdxFromString(name);
                if (monsterIdx < 0)
                    continue;
                int idx = CharMgr.AddCharacter(name, monsterIdx, GetPilgrimLoc(i), i < 2 ? 1 : 0, -1, 1);
                if (idx < 0)
                    continue;
                Character c = CharMgr.character[idx];
                c.sanctuaryIdx = ID;
                c.loc.Y = CharCols.GetGround(c.loc);
                c.charAI.job = CharAI.JOB_SANCTUARY_SPOT;
                sanctuaryChar[i].charIdx = idx;
                sanctuaryChar[i].settingAlpha = 0f;
            }
        }

        /// <summary>
        /// A member respawning here gets the creed's sanctuary items back, each at its base count
        /// plus the upgrades bought for that slot (Player.creedUnlocks).
        /// </summary>
        public void SetCreedLoadout(Player p)
        {
            if (creed <= 0 || p.creedLevel[creed] <= 0 || Creeds.creedDef == null)
                return;
            string[] items = Creeds.creedDef[creed].consumable;
            for (int i = 0; i < items.Length; i++)
            {
                string[] a = items[i].Split('/');
                int count = (a.Length > 1 ? int.Parse(a[1]) : 1) + (i < 4 ? p.creedUnlocks[creed, i] : 0);
                bool found = false;
                for (int j = 0; j < p.playerInv.inventory.Length; j++)
                {
                    InvLoot loot = p.playerInv.inventory[j];
                    if (loot != null && loot.name == a[0] && loot.sanctuaryConsumableCreed == creed)
                    {
                        loot.count = count;
                        found = true;
                    }
                }
                if (!found)
                {
                    InvLoot loot = new InvLoot();
                    loot.InitFromName(a[0]);
                    loot.sanctuaryConsumableCreed = creed;
                    p.playerInv.Add(loot, false, count);
                }
            }
        }

        internal void Update(float frameTime)
        {
            frame += frameTime;
            if (claimFrame > 0f)
                claimFrame += frameTime;
            for (int i = 0; i < sanctuaryChar.Length; i++)
            {
                bool here = sanctuaryChar[i].charIdx > -1 && CharMgr.character[sanctuaryChar[i].charIdx].exists;
                sanctuaryChar[i].settingAlpha = MathHelper.Clamp(sanctuaryChar[i].settingAlpha + (here ? frameTime : -frameTime), 0f, 1f);
            }
            if (desecrationFrame > 0f)
                UpdateDesecration(frameTime);
        }

        /// <summary>
        /// A desecration fades the sanctuary out, then sends its guards in waves; once the last
        /// wave has fallen the sanctuary is unclaimed.
        /// </summary>
        void UpdateDesecration(float frameTime)
        {
            desecrationFrame += frameTime;
            desecrationAlpha = MathHelper.Clamp(desecrationFrame - 1f, 0f, 1f);
            if (desecrationFrame < 6f)
                return;
            for (int i = 0; i < CharMgr.maxChars; i++)
            {
                Character c = CharMgr.character[i];
                if (c.exists && c.sanctuaryIdx == ID && !ContainsSanctuaryChar(c) && c.hp > 0f)
                    return;
            }
            if (desecrationWave > 0 && desecrationWave <= desecrationWavesTotal)
            {
                update.AddGuardian();
                desecrationWave++;
                return;
            }
            SetCreed(0);
            claimFrame = 0f;
            for (int i = 0; i < merchant.Length; i++)
                merchant[i] = 0;
            desecrationFrame = 0f;
            desecrationAlpha = 0f;
            desecrationWave = 0;
            Player main = PlayerMgr.GetMainPlayer();
            if (main != null && ID < main.sanctuaryCreed.Length)
                main.sanctuaryCreed[ID] = 0;
        }
    }
}
