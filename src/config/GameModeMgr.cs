/*
 * Switches the game's global data between classic and enhanced content to match a player's
 * isEnhanced flag. SetGameModeFromPlayer first stores the game's ContentManager and GraphicsDevice
 * in static fields, which the setters need for texture loading. It then calls SetEnhanced or
 * SetClassic only when the mode actually changes. Both setters run the same sequence with their
 * own tables and data paths: reset the map, swap the shared tables, reinitialise managers, load
 * loot and the fortress map, then spawn and equip a hero. IsGameEnhanced answers from the main
 * player's flag, not from currentMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectTower.player;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.character.def;
using MonsterEdit.monsters;

using DialogEdit.dialog;

using ProjectTower.sanctuary;
using ProjectTower.particles;

using SkillTreeEdit.skilltree;

using MapEdit;

using LootEdit.loot;
using ProjectTower.gameservices;
using ProjectTower.gameservices.charSequence;

namespace ProjectTower.config
{
    class GameModeMgr
    {
        public const int MODE_CLASSIC = 0;
        public const int MODE_ENHANCED = 1;
        public const int MODE_GAUNTLET = 2;

        /// <summary>
        /// Starts as enhanced, so the first call with an enhanced player reloads nothing, while a
        /// classic player triggers SetClassic.
        /// </summary>
        public static int currentMode = MODE_ENHANCED;
        public static ContentManager Content;
        public static GraphicsDevice GraphicsDevice;

        /// <summary>
        /// A player whose flag already matches currentMode causes no work. When currentMode is
        /// MODE_GAUNTLET, one of the two branches always fires, because neither mode matches it.
        /// </summary>
        public static void SetGameModeFromPlayer(Player p)
        {
            Content = Game1.game.Content;
            GraphicsDevice = Game1.game.GraphicsDevice;


            if (p.isEnhanced && currentMode != MODE_ENHANCED)
            {
                SetEnhanced(p);

            }
            else if(!p.isEnhanced && currentMode != MODE_CLASSIC)
            {
                SetClassic(p);
            }
        }

        static void SetGauntlet(Player player)
        {
            currentMode = MODE_GAUNTLET;
        }

        static void SetEnhanced(Player player)
        {
            currentMode = MODE_ENHANCED;
            MapMgr.Reset();
            
            MapMgr.entityScript = null;

            // The shared tables are pointed at the enhanced sets first, so the Init calls below
            // already run with those tables in place.
            MonsterCatalog.catalog = MonsterCatalog.enhanced;
            DialogMgr.dialogList = DialogMgr.enhancedDialog;
            CharDefMgr.charDefList = CharDefMgr.enhancedList;


            PropCharMgr.Init();
            CharMgr.Init();
            Creeds.Init();
            ParticleManager.Init();

            SkillTree.nodes = SkillTree.enhancedNodes;
            
            LootCatalog.Init();
            // Loot and the fortress map are read from /enhanced paths. SetClassic uses /classic
            // paths instead.
            LootCatalog.ReadLoot("/enhanced/loot");

            MapMgr.mapBack = new Texture2D[] { 
                Content.Load<Texture2D>("gfx/mapback0"),
                Content.Load<Texture2D>("gfx/mapback1"),
                Content.Load<Texture2D>("gfx/mapback2")
            };

            MapMgr.worldMap = Content.Load<Texture2D>("gfx/worldmap");

            CharSequenceMgr.Init(GraphicsDevice, Content);
            PropCharMgr.Init();
            MapMgr.Init(Game1.game.Content);
            MapMgr.map.Read("/enhanced/fortress");

            int idx = -1;
            // -700 only feeds CharCols.GetGround, whose result replaces the y coordinate. The
            // final spawn point is therefore x=700 at the height GetGround returns.
            idx = CharMgr.AddCharacter("hero", new Vector2(700, -700), 1, player.ID, 0);
            Character c = CharMgr.character[idx];
            c.loc.Y = CharCols.GetGround(c.loc);
            c.SetPlayerIdx(0);

            if (player != null)
            {
                player.Activate(0);
                // Vector2 is a struct, so respawnLoc receives a copy of the grounded spawn point.
                player.respawnLoc = c.loc;


                c.equipment.boots.SetAndAddToInventory(2, "cleric_boots", c, false);
                c.equipment.armor.SetAndAddToInventory(2, "knight_armor", c, false);
                c.equipment.gloves.SetAndAddToInventory(2, "shroud_gloves", c, false);

                c.equipment.loadout[0,0].SetAndAddToInventory(0, "sword", c, false);
                c.equipment.loadout[1,0].SetAndAddToInventory(0, "halberd", c, false);
                c.equipment.loadout[0,1].SetAndAddToInventory(1, "shield_tower", c, false);

                c.equipment.consumable[0].SetAndAddToInventory(4, "salt1", c, false);
                c.equipment.consumable[1].SetAndAddToInventory(4, "salt2", c, false);
                c.equipment.consumable[2].SetAndAddToInventory(4, "icon_three", c, false);

                // Current hp, mp and stamina are read from the player's stats after the starting
                // gear is set.
                c.hp = player.stats.GetHP();
                c.mp = player.stats.GetMP();
                c.stamina = player.stats.GetSP();


                // Appearance is overwritten with the same fixed values for every player who enters
                // this mode.
                player.hair = 3;
                player.hairColor = 0;
                player.skinIdx = 2;
                player.skinClass = 1;
                player.eyeColor = 2;
            }


            // The scroll position is set to the hero before ProcessEntities runs for the newly
            // read map.
            ScrollManager.scroll = c.loc; 
            MapMgr.ProcessEntities();

        }

        /// <summary>
        /// Same sequence as SetEnhanced but with the classic tables and /classic paths. A change to
        /// either setter should be made in the other as well.
        /// </summary>
        static void SetClassic(Player player)
        {
            currentMode = MODE_CLASSIC;
            MapMgr.Reset();

            MapMgr.entityScript = null;

            MonsterCatalog.catalog = MonsterCatalog.classic;
            DialogMgr.dialogList = DialogMgr.classicDialog;
            CharDefMgr.charDefList = CharDefMgr.classicList;


            PropCharMgr.Init();
            CharMgr.Init();
            Creeds.Init();
            ParticleManager.Init();

            SkillTree.nodes = SkillTree.classicNodes;
            
            LootCatalog.Init();
            LootCatalog.ReadLoot("/classic/loot");

            MapMgr.mapBack = new Texture2D[] { 
                Content.Load<Texture2D>("gfx/mapback0"),
                Content.Load<Texture2D>("gfx/mapback1"),
                Content.Load<Texture2D>("gfx/mapback2")
            };

            MapMgr.worldMap = Content.Load<Texture2D>("gfx/worldmap");

            CharSequenceMgr.Init(GraphicsDevice, Content);
            PropCharMgr.Init();
            MapMgr.Init(Game1.game.Content);
            MapMgr.map.Read("/classic/fortress");

            int idx = -1;
            idx = CharMgr.AddCharacter("hero", new Vector2(700, -700), 1, player.ID, 0);
            Character c = CharMgr.character[idx];
            c.loc.Y = CharCols.GetGround(c.loc);
            c.SetPlayerIdx(0);

            if (player != null)
            {
                player.Activate(0);
                player.respawnLoc = c.loc;


                c.equipment.boots.SetAndAddToInventory(2, "cleric_boots", c, false);
                c.equipment.armor.SetAndAddToInventory(2, "knight_armor", c, false);
                c.equipment.gloves.SetAndAddToInventory(2, "shroud_gloves", c, false);

                c.equipment.loadout[0,0].SetAndAddToInventory(0, "sword", c, false);
                c.equipment.loadout[1,0].SetAndAddToInventory(0, "halberd", c, false);
                c.equipment.loadout[0,1].SetAndAddToInventory(1, "shield_tower", c, false);

                c.equipment.consumable[0].SetAndAddToInventory(4, "salt1", c, false);
                c.equipment.consumable[1].SetAndAddToInventory(4, "salt2", c, false);
                c.equipment.consumable[2].SetAndAddToInventory(4, "icon_three", c, false);

                c.hp = player.stats.GetHP();
                c.mp = player.stats.GetMP();
                c.stamina = player.stats.GetSP();


                player.hair = 3;
                player.hairColor = 0;
                player.skinIdx = 2;
                player.skinClass = 1;
                player.eyeColor = 2;
            }


            ScrollManager.scroll = c.loc; 
            MapMgr.ProcessEntities();
        }

        /// <summary>
        /// Returns false whenever there is no main player, whatever currentMode holds.
        /// </summary>
        internal static bool IsGameEnhanced()
        {
            if(PlayerMgr.GetMainPlayer() != null && PlayerMgr.GetMainPlayer().isEnhanced)
            {
                return true;
            }
            return false;
        }
    }
}
