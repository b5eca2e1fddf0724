/*
 * Routes a numbered action-frame trigger to a fixed table of activators, and can log the numbers
 * that none of them handle. Init must run before TryTrigs, because TryTrigs walks the array that
 * Init fills.
 */
using System;
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;
using ProjectTower.audio;
using ProjectTower.character.trigs.activators;
using xCharEdit.Character;
using ProjectTower.player;

namespace ProjectTower.character.trigs
{
    public class CharTrigMgr
    {
        #region Fields

        public static CharTrigActivator[] activator;
        private static bool verbose = false;

        #endregion

        #region Methods

        public static void Init()
        {
            // There are ten slots, one per activator, so adding an activator means growing this
            // size as well. Slot order decides which activator wins when two of them handle the
            // same number.
            activator = new CharTrigActivator[10];
            activator[0] = new CharTrigEnv();
            activator[1] = new CharTrigGore();
            activator[2] = new CharTrigHit();
            activator[3] = new CharTrigItems();
            activator[4] = new CharTrigMonsters();
            activator[5] = new CharTrigRangedAtks();
            activator[6] = new CharTrigSanctuary();
            activator[7] = new CharTrigSmash();
            activator[8] = new CharTrigSpells();
            activator[9] = new CharTrigTraps();
        }

        public static void TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c,
            Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            bool pass = false;

            foreach (CharTrigActivator i in activator)
            {
                // Because || short-circuits, the activators after the first one that returns true
                // are not called. Example: if slots 0 and 2 both handled trigger 38, only slot 0
                // would fire.
                pass = pass || i.TryTrigs(trig, location, rotation, face, straj, c, part, continuous, mDef,
                    scaling, flip, lastFlame);
            }

            // An unhandled trigger is harmless; it is only reported when verbose is set.
            if (!pass)
            {
                if (verbose)
                    Console.WriteLine("Missing trig: " + trig);
            }
        }

        #endregion
    }
}
