/*
 * Keeps four Player objects in a static array that every method shares, so Init must run before
 * Update, Draw, the input queries or any lookup, because those index the array with no null
 * checks. Update and Draw touch only active slots, but most lookups scan all four. The input
 * helpers turn a player's key flags into that player's index, or -1, so callers can test for a
 * result above -1. Other helpers map gamepads to players, match salt owners by a character's
 * origin vector, regroup coop characters that drift apart, and split kill rewards using the main
 * and coop indices in GameStateManager.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.map;
using System;
namespace ProjectTower.player
{
    public class PlayerMgr
    {
        /// <summary>
        /// After Init this holds exactly four non-null slots. Inactive slots stay in the array and
        /// GetPlayerFromGamepad can claim them again.
        /// </summary>
        public static Player[] player;
        public static void Init() {
            player = new Player[4];
            // Each constructor receives its slot index.
            for (int i = 0; i < player.Length; i++) {
                player[i] = new Player(i);
            }
        }
        public static void Update() {
            for (int i = 0; i < player.Length; i++) {
                if (player[i].active) {
                    player[i].Update();
                }
            }
        }
        /// <summary>
        /// Unlike the other methods, this one checks for a null array and null slots, so it can be
        /// called before Init without throwing.
        /// </summary>
        public static void EndLogging() {
            if (player != null) {
                for (int i = 0; i < PlayerMgr.player.Length; i++) {
                    if (player[i] != null && player[i].active) {
                        player[i].debug.EndLog();
                    }
                }
            }
        }
        public static void Draw(Effect bloomTintEffect) {
            // Players are drawn in slot order, so a higher slot draws over a lower one.
            for (int i = 0; i < player.Length; i++) {
                if (player[i].active) {
                    int thisPlayerId = player[i].ID;

                    int mainP = GameStateManager.mainPlayerIdx;
                    player[i].Draw();
                }
            }
        }

        public static bool GetOnlineCapable() {
            return true;
        }

        /// <summary>
        /// Returns the first connected pad, scanning 0 to 3, that holds Start or the accept button
        /// (A under button config 0, B under config 1). Under any other config value, only the
        /// keyboard can match. Example: pad 0 disconnected and pad 1 holding Start returns 1.
        /// Returns -1 whenever the window lacks focus.
        /// </summary>
        internal static int GetAcceptGamepadIdx(bool allowkeyboard) {
            if (GameStateManager.activeFocus == false) {
                return -1;
            }
            for (int gamepadIdx = 0; gamepadIdx < 4; gamepadIdx++) {
                GamePadState state = GamePad.GetState((PlayerIndex)gamepadIdx);
                if (state.IsConnected) {
                    switch (ConfigMgr.buttonConfig) {
                        case 0:
                            if (state.Buttons.A == ButtonState.Pressed ||
                               state.Buttons.Start == ButtonState.Pressed)
                                return gamepadIdx;
                            break;
                        case 1:
                            if (state.Buttons.B == ButtonState.Pressed ||
                               state.Buttons.Start == ButtonState.Pressed)
                                return gamepadIdx;
                            break;
                    }
                }
            }
            // The keyboard is checked only after all pads, so a pad press wins. Keyboard Enter
            // reports index 0, the same as pad 0.
            if (allowkeyboard && GlobalInputMgr.GetKeyboardEnter() == true) {
                return 0;
            } else {
                return -1;
            }
        }       
        internal static int GetCancel(int owner) {
            // Like GetRight, GetLeft, GetDown and GetUp, this needs owner from 0 to 3, because -1
            // would index outside the array.
            if (PlayerMgr.player[owner].keyBCancel == true) {
                return owner;
            } else {
                return -1;
            }
        }
        // when owner is -1, check all 4 players and return owner
        internal static int GetAccept(int owner) {
            if (owner == -1) {
                // The lowest index wins when several players press accept. Inactive slots are
                // scanned too, since there is no active check here.
                for (int i = 0; i < player.Length; ++i) {
                    if (player[i].keyAccept == true) {
                        return i;
                    }
                }
                return -1;
            } else if (player[owner].keyAccept == true) {
                return owner;
            } else {
                return -1;
            }
        }
        internal static int GetRight(int owner) {
            if (player[owner].keyRight == true) {
                return owner;
            } else {
                return -1;
            }
        }
        internal static int GetLeft(int owner) {
            if (player[owner].keyLeft == true) {
                return owner;
            } else {
                return -1;
            }
        }
        internal static int GetDown(int owner) {
            if (player[owner].keyDown == true) {
                return owner;
            } else {
                return -1;
            }
        }
        internal static int GetUp(int owner) {
            if (player[owner].keyUp == true) {
                return owner;
            } else {
                return -1;
            }
        }
        /// <summary>
        /// Resolves a gamepad in three steps: a pad shared by coop and main, then the active player
        /// already bound to the pad, then the first inactive slot, which is bound to it.
        /// </summary>
        internal static Player GetPlayerFromGamepad(int gIdx) {
            // check if gIdx belongs to coop player's assigned controller
            if (GameStateManager.gameState == 1 && 
                GameStateManager.coopPlayerIdx > -1 &&
                player[GameStateManager.coopPlayerIdx].gamepadIdx == player[GameStateManager.mainPlayerIdx].gamepadIdx &&
                player[GameStateManager.coopPlayerIdx].gamepadIdx == gIdx) {
                // In gameState 1, when the coop and main players share one pad, that pad resolves
                // to the coop player, never to the main player.
                return player[GameStateManager.coopPlayerIdx];
            }
            for (int i = 0; i < player.Length; i++) {
                if (player[i].active && player[i].gamepadIdx == gIdx) {
                    return player[i];
                }
            }
            // Claiming a slot writes gIdx but leaves active false, so later calls keep returning
            // the same slot until something activates it. Returns null when all four slots are
            // active.
            for (int i = 0; i < player.Length; i++) {
                if (player[i].active == false) {
                    player[i].gamepadIdx = gIdx;
                    return player[i];
                }
            }
            return null;
        }
        internal static bool IsSaltCharacter(Character character) {
            // A zero coordinate marks no owner, because RecoverSalt resets saltOwnerVec to a zero
            // vector. Origins at or below zero therefore can never match.
            if (character.origVec.X <= 0 ||
                character.origVec.Y <= 0) {
                return false;
            }
            return PlayerMgr.IsSaltCharacter(character.origVec);
        }
        /// <summary>
        /// Despite being a query, a match records lastSaltLoc and clears lastSaltLocReserve on the
        /// first active matching player, then stops.
        /// </summary>
        internal static bool IsSaltCharacter(Vector2 origVec) {            
            for (int i = 0; i < PlayerMgr.player.Length; i++) {
                if (player[i].active) {
                    if (player[i].saltOwnerVec.X > 0 && player[i].saltOwnerVec.Y > 0 &&
                        origVec.X == player[i].saltOwnerVec.X && origVec.Y == player[i].saltOwnerVec.Y) {
                        player[i].lastSaltLoc = origVec;
                        player[i].lastSaltLocReserve.X = player[i].lastSaltLocReserve.Y = 0;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike IsSaltCharacter, every matching active player recovers salt. Zeroing saltOwnerVec
        /// afterwards makes later matches fail the above-zero check, so the same salt cannot be
        /// recovered twice.
        /// </summary>
        internal static void RecoverSalt(Character c) {
            for (int i = 0; i < PlayerMgr.player.Length; i++) {
                if (player[i].active) {
                    if (player[i].saltOwnerVec.X > 0 && player[i].saltOwnerVec.Y > 0 &&
                        c.origVec.X == player[i].saltOwnerVec.X && c.origVec.Y == player[i].saltOwnerVec.Y) {
                        player[i].AddSalt(player[i].saltTiedUp, 1);
                        player[i].saltTiedUp = 0;
                        player[i].saltOwnerVec = new Vector2();
                    }
                }
            }
        }
        /// <summary>
        /// Falls back to slot 0 when no main index is set, so this never returns null.
        /// </summary>
        internal static Player GetMainPlayer() {
            if (GameStateManager.mainPlayerIdx < 0) {
                return player[0];
            } else {
                return player[GameStateManager.mainPlayerIdx];
            }
        }
        /// <summary>
        /// Matches on exact coordinates only, with no above-zero check, and marks the reserve
        /// location on every active player whose owner vector equals loc.
        /// </summary>
        internal static void CheckReserveSaltChar(Vector2 loc) {
            for (int i = 0; i < PlayerMgr.player.Length; i++) {
                if (player[i].active) {
                    if (player[i].saltOwnerVec.X == loc.X && player[i].saltOwnerVec.Y == loc.Y) {
                        player[i].lastSaltLocReserve = loc;
                    }
                }
            }
        }
        internal static Player GetCoopPlayer() {
            if (GameStateManager.coopPlayerIdx < 0) {
                return player[0];
            } else {
                return player[GameStateManager.coopPlayerIdx];
            }
        }
        internal static void SetMainPlayerFlag(string flag) {
            Player p = PlayerMgr.GetMainPlayer();
            if (p != null) {
                p.SetFlag(flag);
            }
        }
        internal static void SetCoopPlayerFlag(string flag) {
            // This guard is needed because GetCoopPlayer falls back to slot 0, which would
            // otherwise put the flag on slot 0.
            if (GameStateManager.coopPlayerIdx > -1) {
                Player p = PlayerMgr.GetCoopPlayer();
                if (p != null) {
                    p.SetFlag(flag);
                }
            }
        }
        internal static bool GetMainPlayerFlag(string flag) {
            Player p = PlayerMgr.GetMainPlayer();
            // A null or empty flag always reads as false.
            return (p != null && !string.IsNullOrEmpty(flag) && p.flags.Contains(flag));
        }
        /// <summary>
        /// Does nothing in pvp mode or without a coop player. When the two characters are on
        /// different layers, or at least 500 units apart, one is moved onto the other. Example:
        /// same layer and 600 units apart triggers a move. Both in layer 2 counts as the castle and
        /// is skipped, as is a dying closing character or a dead or dying other character.
        /// </summary>
        internal static void CloseCoopPlayers(Player closingPlayer) {
            if (GameStateManager.pvpMode) return;
            if (GameStateManager.coopPlayerIdx > -1) {
                Character closingChar = CharMgr.GetPlayerCharacter(closingPlayer);
                Player otherPlayer = (closingPlayer.ID ==
                                      GameStateManager.mainPlayerIdx) ?
                                          PlayerMgr.GetCoopPlayer() :
                                          PlayerMgr.GetMainPlayer();
                Character otherChar = CharMgr.GetPlayerCharacter(otherPlayer);
                // Layers are sampled 10 units above each character's location.
                int closingLayer = CharCols.GetLayer(closingChar.loc + new Vector2(0, -10f));
                int otherLayer = CharCols.GetLayer(otherChar.loc + new Vector2(0, -10f));
                // skip if in castle
                bool inCastle = false;
                if (closingLayer == 2 && otherLayer == 2) {
                    inCastle = true;
                }
                if (!inCastle) {
                    if (closingLayer != otherLayer ||
                        !((closingChar.loc - otherChar.loc).Length() < 500)) {
                        if (closingChar.dyingFrame <= 0 && 
                            otherChar.hp > 0 && otherChar.dyingFrame <= 0) {
                            // Handles weird case when other player was on an elevator
                            // this makes the closing player to disappear
                            bool secIdle = false;
                            // Standing on platform type 4 or 5 reverses the direction, so the
                            // other character is pulled to the closing one. secIdle then blocks
                            // the default move.
                            if (closingChar.platform > -1) {
                                int platformtype = MapMgr.entityMgr.platform[closingChar.platform].type;
                                if (platformtype == 4 || platformtype == 5) {
                                    MoveCoopCharToMainChar(otherChar, closingChar);
                                    secIdle = true;
                                }
                            }
                            
                            if (!secIdle) {
                                MoveCoopCharToMainChar(closingChar, otherChar);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies position, platform, last grounded location and state from mainChar. State 0 picks
        /// the idle animation and any other state picks fly. Any ladder animation overrides that
        /// with ladder, copies facing and zeroes the trajectory.
        /// </summary>
        internal static void MoveCoopCharToMainChar(Character coopChar,
            Character mainChar) {
            coopChar.loc = mainChar.loc;
            coopChar.platform = mainChar.platform;
            coopChar.update.lastGroundedLoc = mainChar.update.lastGroundedLoc;

            coopChar.state = mainChar.state;
            if (mainChar.state == 0) {
                coopChar.anim.SetAnimation("idle");
            } else {
                coopChar.anim.SetAnimation("fly");
            }

            string animName = mainChar.anim.animName;
            if (animName == "ladder" || animName == "ladderup" || 
                animName == "ladderdown" || animName == "ladderslide") {
                coopChar.anim.SetAnimation("ladder");
                coopChar.face = mainChar.face;
                coopChar.traj = new Vector2();
            }
            // Buff 16 is set to 30 while mainChar is upside down, and set to 0 when only coopChar
            // was upside down.
            if (mainChar.buffs.GetUpsideDown()) {
                coopChar.buffs.SetBuff(16, 30);
            } else if (coopChar.buffs.GetUpsideDown()) {
                coopChar.buffs.SetBuff(16, 0);
            }
        }
        /// <summary>
        /// The main and coop players each receive the full reward independently, with no split: a
        /// beast kill record, salt for the monster, and one more kill. Each reward depends only on
        /// its own index being set.
        /// </summary>
        internal static void AddBeastKill(MonsterEdit.monsters.MonsterDef monsterDef, Character character) {
            if (GameStateManager.mainPlayerIdx > -1) {
                player[GameStateManager.mainPlayerIdx].playerBeasts.AddKill(
                    monsterDef
                );
                player[GameStateManager.mainPlayerIdx].AddSalt(
                    monsterDef, character
                );
                player[GameStateManager.mainPlayerIdx].kills++;
            }
            if (GameStateManager.coopPlayerIdx > -1) {
                player[GameStateManager.coopPlayerIdx].playerBeasts.AddKill(
                    monsterDef
                );
                player[GameStateManager.coopPlayerIdx].AddSalt(
                    monsterDef, character
                );
                player[GameStateManager.coopPlayerIdx].kills++;
            }
        }
    }
}
