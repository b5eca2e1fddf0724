using System;
using System.IO;
using DialogEdit.dialog;
using LootEdit.loot;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.character.def;
using ProjectTower.character.trigs;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.hit;
using ProjectTower.particles;
using ProjectTower.player;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;
using SkillTreeEdit.skilltree;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class CharacterTests
    {
        /// <summary>
        /// Loads what a character needs in the start's order (as DialogTests does for a player).
        /// </summary>
        static void Load()
        {
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), "charactertests-home"));
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // The sheets are read without their art, which needs a graphics device.
            string[] files = Directory.GetFiles(Textures.SHEET_DIR, "*.zsx");
            Textures.tex = new XTexture[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                Textures.tex[i] = new XTexture();
                Textures.tex[i].name = Path.GetFileNameWithoutExtension(files[i]);
                Textures.tex[i].Read(files[i]);
            }
            LootCatalog.Init();
            LootCatalog.ReadLoot("/enhanced/loot");
            using (BinaryReader reader = new BinaryReader(File.Open("dialog/data/enhanced/dialog.zdx", FileMode.Open, FileAccess.Read)))
                DialogMgr.Read(reader, false);
            MonsterCatalog.Init();
            SkillTree.Init();
            PlayerStats.Init();
            InvPicker.Init();
            HairCatalog.Init();
            BeardCatalog.Init();
            ClassCatalog.Init();
            SkinCatalog.Init();
            EyeCatalog.Init();
            SuppliesCatalog.Init();
            Creeds.Init();
            LevelMgr.Init();
            CharDefMgr.Init();
            CharTrigMgr.Init();
            CharMgr.Init();
            PlayerMgr.Init();
            GameStateManager.coopPlayerIdx = -1;
            ParticleManager.Init();
            Game1.frameTime = 1f / 60f;
        }

        static Character Spawn(int slot, float x, int face)
        {
            Character c = CharMgr.character[slot];
            c.Init("hero", new Vector2(x, 1000f), face, -1, 1);
            c.state = Character.STATE_GROUND;
            return c;
        }

        /// <summary>
        /// Steps the character's animation until it leaves the attack, and returns the sword hit
        /// its strike added (or null).
        /// </summary>
        static Particle StepAttack(Character c)
        {
            c.anim.SetAnimation("attack");
            Assert.Equal("attack", c.anim.animName);
            Particle hit = null;
            for (int i = 0; i < 300 && c.anim.animName == "attack"; i++)
            {
                c.anim.Update(Game1.frameTime, false);
                foreach (Particle p in ParticleManager.particleList[4].particle)
                {
                    if (p.exists && p.type == 5 && p.owner == c.ID) { hit = p; }
                }
            }
            return hit;
        }

        /// <summary>
        /// The hero's definition loads (the enhanced set falls back to the classic files), and a
        /// character plays its attack through: the strike key adds one sword hit carrying the
        /// slash trigger, and the last key's script hands back to idle.
        /// </summary>
        [Fact]
        public void HeroAttackStrikesOnceThenReturnsToIdle()
        {
            Load();
            xCharEdit.Character.CharDef hero = CharDefMgr.charDefList[CharDefMgr.DEF_MALE];
            Assert.Equal("skin", hero.path);
            Assert.Same(CharDefMgr.classicList[CharDefMgr.DEF_MALE], hero);
            foreach (string name in new[] { "idle", "run", "jump", "fly", "land", "attack", "punch", "block", "roll", "hit", "die" })
            {
                Assert.True(hero.GetHasAnimation(name), name);
            }

            Character c = Spawn(1, 1000f, Character.FACE_RIGHT);
            Particle hit = StepAttack(c);

            Assert.NotNull(hit);
            Assert.Equal(xCharEdit.Triggers.TRIGGER_SLASH_SWORD, hit.flags);
            Assert.Equal("idle", c.anim.animName);
            Assert.Equal(0, c.anim.key);
        }

        /// <summary>
        /// Keyframes are drawn facing left and mirrored for a right-facing character: a strike
        /// facing right reaches a character standing to the right and misses one behind.
        /// </summary>
        [Fact]
        public void StrikeReachesOnlyTheFacingSide()
        {
            Load();
            Character c = Spawn(1, 1000f, Character.FACE_RIGHT);
            Character front = Spawn(2, 1100f, Character.FACE_LEFT);
            Character behind = Spawn(3, 900f, Character.FACE_RIGHT);

            Particle hit = StepAttack(c);

            Assert.NotNull(hit);
            Assert.True(HitPoint.CheckHitPoint(hit, front));
            Assert.False(HitPoint.CheckHitPoint(hit, behind));
        }

        /// <summary>
        /// Every script line in the shipped definitions names a command, so no keyframe silently
        /// skips one (DoScript passes over lines that parse to nothing).
        /// </summary>
        [Fact]
        public void EveryShippedScriptLineNamesACommand()
        {
            Load();
            foreach (xCharEdit.Character.CharDef def in CharDefMgr.classicList)
            {
                foreach (xCharEdit.Character.Animation a in def.animation)
                {
                    foreach (xCharEdit.Character.KeyFrame k in a.keyFrame)
                    {
                        Assert.InRange(k.frameRef, 0, def.frame.Length - 1);
                        for (int i = 0; i < k.script.Length; i++)
                        {
                            Assert.True(k.scriptCommand[i] != null, def.path + " " + a.name + ": " + k.script[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new Hunter's bolt takes its blade factor from the crossbow in his off hand: a crossbow
        /// with special 4 closes half the gap to full damage.
        /// </summary>
        [Fact]
        public void BoltTakesTheOffhandCrossbowsSpecial()
        {
            TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            ProjectTower.menu.levels.CreateCharacter create = (ProjectTower.menu.levels.CreateCharacter)p.menuMgr.menuLevel[3];
            int startingClass = create.startingClass;
            create.startingClass = ClassCatalog.CLASS_HUNTER;
            NewGameManager.NewGame(p);
            create.startingClass = startingClass;
            Character hero = CharMgr.character[p.charIdx];
            Assert.True(hero.GetOffhandWeapon(out LootEdit.LootDef crossbow));
            Assert.Equal(9, crossbow.type);
            Particle bolt = new Particle { type = 117, owner = p.charIdx };
            float plain = HitFunctions.GetBladeFac(bolt);
            int special = crossbow.special;
            try
            {
                crossbow.special = 4;
                Assert.Equal(plain + (1f - plain) * 0.5f, HitFunctions.GetBladeFac(bolt), 4);
            }
            finally
            {
                crossbow.special = special;
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A new paladin (class 2) starts with "waterpot/5": the class's count suffix is split off,
        /// so the waterpot is found in the catalog and stacks five in the inventory.
        /// </summary>
        [Fact]
        public void NewGameGivesClassConsumablesTheirCount()
        {
            TestGame.Start();
            Player p = PlayerMgr.GetMainPlayer();
            ProjectTower.menu.levels.CreateCharacter create = (ProjectTower.menu.levels.CreateCharacter)p.menuMgr.menuLevel[3];
            int startingClass = create.startingClass;
            create.startingClass = 2;
            NewGameManager.NewGame(p);
            create.startingClass = startingClass;
            Character c = CharMgr.GetPlayerCharacter(p);
            Assert.True(c.equipment.consumable[0].catalogIdx > -1);
            Assert.Equal(5, p.playerInv.inventory[c.equipment.consumable[0].invIdx].count);
        }

        /// <summary>
        /// A boss the map marks ("boss dread") and that the new game parks in the reserve comes
        /// back from it in its inactive animation, which its definition must hold.
        /// </summary>
        [Fact]
        public void ReserveBossComesBackInactive()
        {
            TestGame.Start();
            NewGameManager.NewGame(PlayerMgr.GetMainPlayer());
            ProjectTower.map.ReserveEntities.ReserveChar[] reserve = ProjectTower.map.MapMgr.reserveEntities.reserveChar;
            int r = Array.FindIndex(reserve, x => x.exists && x.boss);
            Assert.True(r > -1);
            reserve[r].InitToCharacter();
            Character boss = Array.Find(CharMgr.character, x => x.exists && x.boss);
            Assert.Equal("inactive", boss.anim.animName);
        }

        /// <summary>
        /// On a second playthrough a map character that the new game parks in the reserve comes
        /// back at the playthrough's full hp; a hurt marauder that is parked and brought back keeps
        /// its hurt hp.
        /// </summary>
        [Fact]
        public void ReserveCharacterComesBackAtFullHpAndAHurtOneKeepsItsDamage()
        {
            TestGame.Start();
            Player p = PlayerMgr.GetMainPlayer();
            NewGameManager.NewGame(p);
            Vector2 scroll = p.camMgr.scroll;
            int playthrough = GameStateManager.playthroughCount;
            ProjectTower.map.ReserveEntities reserveEntities = ProjectTower.map.MapMgr.reserveEntities;
            try
            {
                GameStateManager.playthroughCount = 1;
                int r = Array.FindIndex(reserveEntities.reserveChar, x => x.exists && !x.boss && x.npcIdx == -1 && x.mapIdx > -1);
                Assert.True(r > -1);
                int mapIdx = reserveEntities.reserveChar[r].mapIdx;
                Vector2 near = reserveEntities.reserveChar[r].loc;
                p.camMgr.scroll = near;
                reserveEntities.Update();
                Character c = Array.Find(CharMgr.character, x => x.exists && x.mapIdx == mapIdx);
                Assert.Equal(c.stats.GetMaxHP(), c.hp);

                Vector2 loc = near + new Vector2(300f, 0f);
                Character m = CharMgr.character[CharMgr.AddCharacter("marauder", loc, 0, -1, 1)];
                m.hp = m.hp / 2;
                float hurt = m.hp;
                p.camMgr.scroll = near + new Vector2(3200f * 4, 0f);
                reserveEntities.Update();
                Assert.False(m.exists);
                p.camMgr.scroll = near;
                reserveEntities.Update();
                m = Array.Find(CharMgr.character, x => x.exists && x.loc == loc && MonsterCatalog.catalog[x.monsterIdx].name == "marauder");
                Assert.Equal(hurt, m.hp);
                m.exists = false;
            }
            finally
            {
                GameStateManager.playthroughCount = playthrough;
                p.camMgr.scroll = scroll;
            }
        }
    }
}
