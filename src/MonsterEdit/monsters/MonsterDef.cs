using System.IO;
using ProjectTower.character;

namespace MonsterEdit.monsters
{
    /// <summary>
    /// One monster, NPC, trap or prop the map and scripts spawn by name. type 0 is a humanoid
    /// that uses loot equipment and the weapon animation maps; ai is one of charai's ATTACK_*
    /// families; defIdx is the CharDefMgr definition it is drawn and animated with.
    /// </summary>
    public class MonsterDef
    {
        public string name;
        public string[] title;
        public string[] desc;
        public string def;
        public int defIdx;
        public string texture;

        public int type;
        public int ai;
        public int flags;
        public int creature;
        public int attackReach, strongReach, specialReach;

        public float hp, stamina, attack, poiseAttack, poise, salt, runSpeed, scale;
        public float boxWidth, boxHeight;
        public float phaseThresh, crazeThresh;
        public float defense, bladedDef, fireDef, litDef, poisonDef, holyDef, darkDef;
        public int blockReduce, blockDmgReduce, blockMagReduce;

        public bool hover, giant, canJump, bestiary, fadeLayer, slowBack;

        public string idleAnim, runAnim, runStartAnim, runEndAnim, attackAnim, strongAnim, specialAnim;
        public string blockAnim, blockInAnim, blockOutAnim, blockAdvAnim, blockRetAnim, blockAbsAnim;
        public string stepSnd, hitSnd, dieSnd, growlSnd, fierceSnd, jabSnd, laughSnd, screamSnd;

        public MonsterDrop[] monsterDrop;

        public enum MonsterTypes
        {
            Enemy = 0,
            TYPE_NEUTRAL = 3,
            Vendor = 3,
            HTrap = 4,
            Trap = 5,
            TYPE_SENTRY = 5,
            PTrap = 6,
            TYPE_RANGED = 6,
            TYPE_PLANT = 7,
            Chest = 8,
            ETreasurechest = 8
        }

        /// <summary>
        /// The ai families that spawn asleep.
        /// </summary>
        public enum MonsterAI { Skittish = 9, Scarab = 12, Snake = 31 }

        public enum Flags { Battery = 1, Grips = 7 }

        public enum MonsterFlags { Docile = 2 }

        public enum MonsterTypeFlags { FLAG_GROUND = 8 }

        /// <summary>
        /// The type whose characters take no hit animation when their poise breaks.
        /// </summary>
        public const int NPC = 3;

        /// <summary>
        /// No character definition in CharDefMgr is a grim, so no monster matches.
        /// </summary>
        public const int GRIM = -1;

        /// <summary>
        /// Horizontal reach in pixels for a reach step of 0 to 3: 50 to 200, as far as charai's
        /// plain reaches go (it treats a reach over 200 as a long one).
        /// </summary>
        public static float GetRange(int reach)
        {
            return 50f * (reach + 1);
        }

        public bool GetIdle(Character c)
        {
            return c.anim.animName == idleAnim || c.anim.animName.EndsWith("idle");
        }

        public bool GetRun(Character c)
        {
            return c.anim.animName == runAnim || c.anim.animName.EndsWith("run");
        }

        public bool GetRunStart(Character c)
        {
            return c.anim.animName == runStartAnim || c.anim.animName.EndsWith("runstart");
        }

        public bool GetRunEnd(Character c)
        {
            return c.anim.animName == runEndAnim || c.anim.animName.EndsWith("runend");
        }

        public bool GetIdleOrRunning(Character c)
        {
            string n = c.anim.animName;
            return GetIdle(c) || GetRun(c) || GetRunStart(c) || GetRunEnd(c) || n.StartsWith("walk") || n == "runwalk" ||
                n.StartsWith("backup") || n.EndsWith("blockadv") || n.EndsWith("blockret") || n == blockAdvAnim || n == blockRetAnim;
        }

        /// <summary>
        /// The plain fly animation and its one- and two-handed weapon variants.
        /// </summary>
        public bool GetIdleFlying(Character c)
        {
            switch (c.anim.animName)
            {
                case "fly":
                case "hfly":
                case "dfly":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the fields in the order they are declared above: strings, then Int32s, Singles
        /// and Booleans, then the animation and sound names, then an Int32 drop count and each
        /// drop's dropLoot, dropCount and dropRate. title and desc are an Int32 count and strings.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            title = ReadStrings(reader);
            desc = ReadStrings(reader);
            def = reader.ReadString();
            defIdx = reader.ReadInt32();
            texture = reader.ReadString();

            type = reader.ReadInt32();
            ai = reader.ReadInt32();
            flags = reader.ReadInt32();
            creature = reader.ReadInt32();
            attackReach = reader.ReadInt32();
            strongReach = reader.ReadInt32();
            specialReach = reader.ReadInt32();

            hp = reader.ReadSingle();
            stamina = reader.ReadSingle();
            attack = reader.ReadSingle();
            poiseAttack = reader.ReadSingle();
            poise = reader.ReadSingle();
            salt = reader.ReadSingle();
            runSpeed = reader.ReadSingle();
            scale = reader.ReadSingle();
            boxWidth = reader.ReadSingle();
            boxHeight = reader.ReadSingle();
            phaseThresh = reader.ReadSingle();
            crazeThresh = reader.ReadSingle();
            defense = reader.ReadSingle();
            bladedDef = reader.ReadSingle();
            fireDef = reader.ReadSingle();
            litDef = reader.ReadSingle();
            poisonDef = reader.ReadSingle();
            holyDef = reader.ReadSingle();
            darkDef = reader.ReadSingle();
            blockReduce = reader.ReadInt32();
            blockDmgReduce = reader.ReadInt32();
            blockMagReduce = reader.ReadInt32();

            hover = reader.ReadBoolean();
            giant = reader.ReadBoolean();
            canJump = reader.ReadBoolean();
            bestiary = reader.ReadBoolean();
            fadeLayer = reader.ReadBoolean();
            slowBack = reader.ReadBoolean();

            idleAnim = reader.ReadString();
            runAnim = reader.ReadString();
            runStartAnim = reader.ReadString();
            runEndAnim = reader.ReadString();
            attackAnim = reader.ReadString();
            strongAnim = reader.ReadString();
            specialAnim = reader.ReadString();
            blockAnim = reader.ReadString();
            blockInAnim = reader.ReadString();
            blockOutAnim = reader.ReadString();
            blockAdvAnim = reader.ReadString();
            blockRetAnim = reader.ReadString();
            blockAbsAnim = reader.ReadString();
            stepSnd = reader.ReadString();
            hitSnd = reader.ReadString();
            dieSnd = reader.ReadString();
            growlSnd = reader.ReadString();
            fierceSnd = reader.ReadString();
            jabSnd = reader.ReadString();
            laughSnd = reader.ReadString();
            screamSnd = reader.ReadString();

            monsterDrop = new MonsterDrop[reader.ReadInt32()];
            for (int i = 0; i < monsterDrop.Length; i++)
            {
                monsterDrop[i] = new MonsterDrop();
                monsterDrop[i].dropLoot = reader.ReadString();
                monsterDrop[i].dropCount = reader.ReadInt32();
                monsterDrop[i].dropRate = reader.ReadSingle();
            }
        }

        static string[] ReadStrings(BinaryReader reader)
        {
            string[] s = new string[reader.ReadInt32()];
            for (int i = 0; i < s.Length; i++)
                s[i] = reader.ReadString();
            return s;
        }
    }
}
