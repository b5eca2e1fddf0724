/*
 * Holds every character in a fixed pool of 128 slots that are reused through each character's
 * exists flag. maxChars tracks one past the highest slot in use, so the update and draw loops can
 * stop early. Update advances the existing characters and recomputes maxChars, then updates prop
 * characters and character sequences. Draw walks the slots from high to low and draws the
 * non-sanctuary, non-grabbed characters. AddCharacter claims the first free slot and raises
 * maxChars at once, so new characters are drawn before the next Update. Init must run before any
 * other call, because it allocates the pool.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ProjectTower.character;
using ProjectTower.gamestate;
using MapEdit.map;
using ProjectTower.storage;
using ProjectTower.character.draw;
using System.Security.Cryptography;
using ProjectTower.gameservices.charSequence;
using MonsterEdit.monsters;

namespace ProjectTower.character
{
    public class CharMgr
    {
        public const int MAX_CHARS = 128;

        public static Character[] character;

        public static bool areEnemies;

        public static int maxChars = 0;

        public static void Init()
        {
            // Every slot gets a Character built once with its own index, which is why later code
            // reuses slots rather than creating objects.
            character = new Character[MAX_CHARS];
            for (int i = 0; i < character.Length; i++)
            {
                character[i] = new Character(i);
            }
        }
        /// <summary>
        /// Only the exists flags are cleared; maxChars drops back on the next Update, when no slot
        /// is found existing.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < character.Length; i++)
            {
                character[i].exists = false;
            }
        }
        public static void Update(float frameTime)
        {
            // With character updates disabled, only the input of player-owned slots is refreshed.
            // maxChars, prop characters and sequences are then left as they are.
            if (debug.DebugMgr.disableCharUpdates)
            {
                for (int i = 0; i < character.Length; i++)
                {
                    if (character[i].playerIdx > -1)
                    {
                        character[i].keys.Update(character[i].GetPlayer().gamepadIdx);
                    }
                }
                return;
            }
            int tempMaxChars = 0;
            for (int i = 0; i < character.Length; i++)
            {
                if (character[i].exists)
                {
                    character[i].Update(frameTime);
                    // Ends as one past the last existing slot. With slots 0, 3 and 7 existing it
                    // becomes 8, even though 5 and 6 are empty.
                    tempMaxChars = i + 1;
                }
            }
            maxChars = tempMaxChars;
            ProjectTower.gameservices.PropCharMgr.Update();
            ProjectTower.gameservices.charSequence.CharSequenceMgr.Update();
        }
        public static void Draw()
        {
            director.CharEffects.dyingBossMode = false;

            if (debug.DebugMgr.disableCharDraw)
            {
                return;
            }
            if (!debug.DebugMgr.drawChars)
            {
                return;
            }

            CharRobeVertexBufferDraw.SetProjection(MapEdit.ScrollManager.screenSize);
            CharCapeVertexBufferDraw.SetProjection(MapEdit.ScrollManager.screenSize);

            gameservices.PropCharMgr.Draw();

            areEnemies = false;
            // A grabbed character is skipped in its own slot and drawn right after the character
            // grabbing it, so the pair is drawn together.
            for (int i = maxChars - 1; i >= 0; i--)
            {
                if (character[i].exists && character[i].sanctuaryIdx == -1 && character[i].grabbedByExe == -1)
                {
                    character[i].Draw(false);
                    if (character[i].grabbingExe > -1)
                    {
                        character[character[i].grabbingExe].Draw(false);
                    }
                }
            }

            ProjectTower.gameservices.charSequence.CharSequenceMgr.Draw();
        }
        internal static int AddCharacter(string monster, Vector2 loc, int face, int keyIdx, int team)
        {
            return AddCharacter(monster, -1, loc, face, keyIdx, team);
        }
        /// <summary>
        /// Takes the first free slot other than the main character's. A monsterIdx above -1 selects
        /// initialisation by catalog index, otherwise by name. Returns the slot index, or -1 when
        /// all 128 are taken.
        /// </summary>
        internal static int AddCharacter(string monster, int monsterIdx, Vector2 loc, int face, int keyIdx, int team)
        {
            for (int i = 0; i < character.Length; i++)
            {
                if (i != GameStateManager.GetMainCharacter().ID)
                {
                    if (!character[i].exists)
                    {
                        if (monsterIdx > -1)
                        {
                            character[i].Init(monster, monsterIdx, loc, face, keyIdx, team);
                        }
                        else
                        {
                            character[i].Init(monster, loc, face, keyIdx, team);
                        }
                        if (i >= maxChars)
                        {
                            maxChars = i + 1;
                        }
                        return i;
                    }
                }
            }
            return -1;
        }
        public static int GetClosestEnemy(Character me)
        {
            return -1;
        }
        /// <summary>
        /// Spawns from a map segment, using its texture as the monster name, its intFlag as facing,
        /// no key index and team 1. On success it records the map index the character came from.
        /// </summary>
        internal static int AddCharacter(Seg seg, int monsterIdx, int mapIdx)
        {
            int idx = AddCharacter(seg.texture, monsterIdx, seg.loc, seg.intFlag, -1, 1);
            if (idx > -1)
            {
                character[idx].mapIdx = mapIdx;
            }
            return idx;
        }

        internal static Character GetPlayerCharacter(ProjectTower.player.Player player)
        {
            if (player.charIdx > -1)
            {
                return character[player.charIdx];
            }
            return null;
        }

        internal static void DrawSanctuaryChars()
        {
            CharRobeVertexBufferDraw.SetProjection(MapEdit.ScrollManager.screenSize);
            CharCapeVertexBufferDraw.SetProjection(MapEdit.ScrollManager.screenSize);
            for (int i = maxChars - 1; i >= 0; i--)
            {
                if (character[i].exists && character[i].sanctuaryIdx > -1)
                {
                    character[i].Draw(false);
                }
            }
        }

        /// <summary>
        /// Draws, in the dying-boss mode, bosses in the "die" animation whose dyingFrame is between
        /// 0 and 1.6 exclusive.
        /// </summary>
        internal static void DrawDyingBosses()
        {
            for (int i = maxChars - 1; i >= 0; i--)
            {
                if (character[i].exists && character[i].boss && character[i].dyingFrame > 0 &&
                    character[i].dyingFrame < 1.6f &&
                    character[i].anim.animName == "die")
                {
                    character[i].Draw(true);
                }
            }
        }

        /// <summary>
        /// Places a copy of an existing character in the first free slot, re-created from its
        /// catalog entry and then given the source's hp and stamina. Unlike the other overloads it
        /// does not skip the main character's slot or raise maxChars; the next Update recomputes
        /// the latter.
        /// </summary>
        internal static int AddCharacter(Character c)
        {
            for (int i = 0; i < character.Length; i++)
            {
                if (!character[i].exists)
                {
                    character[i].Init(MonsterCatalog.catalog[c.monsterIdx].name, c.monsterIdx, c.loc, c.face, c.playerIdx, c.team);
                    character[i].hp = c.hp;
                    character[i].stamina = c.stamina;
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Clears aggro on every team-1 slot, existing or not, except names equal to "smith" or
        /// "chemist" or containing "smith_" or "chemist_". For example "smith_b" keeps its aggro.
        /// </summary>
        public static void ResetAllAggro()
        {
            for (int i = 0; i < character.Length; i++)
            {
                Character c = character[i];
                if (c.team == 1)
                {
                    string s = MonsterCatalog.catalog[c.monsterIdx].name;
                    if (s != "smith" && !s.Contains("smith_")
                        && s != "chemist" && !s.Contains("chemist_"))
                    {
                        character[i].aggrod = false;
                    }
                }
            }
        }
    }
}
