/*
 * Decides once per frame which interaction prompt a player sees and where it sits, and shows short
 * timed messages. Update clears all five prompt slots. Then, if the player has a character and
 * neither inventory nor dialog is open, UpdatePrompts asks GetCharacterInteraction for the first
 * usable character. When none is found it checks doors, pickups, sanctuaries, NPCs and bottle
 * messages in a fixed priority. A message started with MakeMessage hides every prompt until it
 * runs out. Draw renders the message with a fade, then each prompt whose alpha is above zero.
 */
using Microsoft.Xna.Framework;
using System.Text;
using ProjectTower.map;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.gameservices.messages;
using MonsterEdit.monsters;
using LootEdit.loot;
namespace ProjectTower.player
{
public class PlayerPrompts
{
	/// <summary>
	/// Owning player; its character, inventory, dialog, runes, creed levels and NPC standing drive
	/// every check below.
	/// </summary>
	private Player p;

	/// <summary>
	/// One slot per PROMPT_ constant. The slot says which kind of prompt it is, and msgIdx picks
	/// its text variant.
	/// </summary>
	public Prompt[] prompt;

	public const int PROMPT_OPEN = 0;

	public const int PROMPT_PICK_UP = 1;

	public const int PROMPT_DOOR = 2;

	public const int PROMPT_SANCTUARY_CLAIM = 3;

	public const int PROMPT_SANCTUARY_BUY = 4;

	public const int TOTAL_PROMPTS = 5;

	/// <summary>
	/// PROMPT_TYPE_ values go in promptPoint.X with the matching character index in Y; (-1, -1)
	/// means there is nothing to interact with.
	/// </summary>
	public const int PROMPT_TYPE_SWITCH = 0;

	public const int PROMPT_TYPE_CHEST = 1;

	public const int PROMPT_TYPE_EXE = 2;

	public const int PROMPT_TYPE_NPC = 3;

	public const int PROMPT_TYPE_STOMP = 4;

	public const int PROMPT_TYPE_EXTRACT = 5;

	/// <summary>
	/// Last result of GetCharacterInteraction, refreshed only when UpdatePrompts runs.
	/// </summary>
	public Point promptPoint;

	private StringBuilder message;

	/// <summary>
	/// Seconds left on the current message; MakeMessage sets it to 3 and Update counts it down by
	/// frame time.
	/// </summary>
	private float messageFrame;

	public void MakeMessage (string message)
	{
		// A new message is accepted only when none is showing or the current one has under 0.25
		// seconds left. Otherwise it is dropped, not queued.
		if (this.messageFrame < 0.25f) {
			this.message = new System.Text.StringBuilder (message);
			this.messageFrame = 3f;
		}
	}

	public PlayerPrompts (Player p)
	{
		this.p = p;
		// Each Prompt is built with its own slot index.
		this.prompt = new Prompt[TOTAL_PROMPTS];
		for (int i = 0; i < TOTAL_PROMPTS; i++) {
			this.prompt [i] = new Prompt (i);
		}
	}

	public void Update ()
	{
		for (int i = 0; i < TOTAL_PROMPTS; i++) {
			// Slots start inactive each frame, so only the prompts chosen again below stay on.
			this.prompt [i].active = false;
		}
		Character playerCharacter = CharMgr.GetPlayerCharacter (this.p);
		if (playerCharacter != null && (!this.p.playerInv.active && !this.p.dialog.active)) {
			this.UpdatePrompts (playerCharacter);
		}
		// While a message is up, the prompts chosen above are switched off again, so the message
		// replaces them. The countdown can end a little below zero, which the > 0 checks treat as
		// finished.
		if (this.messageFrame > 0f) {
			this.messageFrame -= Game1.frameTime;
			for (int j = 0; j < this.prompt.Length; j++) {
				this.prompt [j].active = false;
			}
		}
		// Every slot's Update runs, whether or not it is active this frame.
		for (int k = 0; k < TOTAL_PROMPTS; k++) {
			this.prompt [k].Update ();
		}
	}

	/// <summary>
	/// Picks prompts in priority order: finish, stomp or extract on a character; then a door; then
	/// a switch or chest; then a pickup; then a sanctuary claim or purchase; then an NPC; last a
	/// bottle message. Most branches return, or skip the rest, once a prompt is set.
	/// </summary>
	private void UpdatePrompts (Character c)
	{
		this.promptPoint = this.GetCharacterInteraction ();
		// Finish, stomp and extract all use the open slot with msgIdx 1, placed 140 units above
		// the target.
		if (this.promptPoint.X == PROMPT_TYPE_EXE || this.promptPoint.X == PROMPT_TYPE_STOMP || this.promptPoint.X == PROMPT_TYPE_EXTRACT) {
			this.prompt [0].active = true;
			Character target = CharMgr.character [this.promptPoint.Y];
			this.prompt [0].msgIdx = 1;
			this.prompt [0].loc = target.loc + new Vector2 (0f, -140f);
		} else {
			int door = this.GetDoor ();
			bool doorShown = false;
			if (door > -1) {
				int triggerType = MapMgr.map.triggerMgr.GetTriggerType (door);
				// Trigger type 3 shows no door prompt and lets the checks below run. Any other
				// type becomes the door prompt's msgIdx directly.
				if (triggerType != 3) {
					this.prompt [2].active = true;
					this.prompt [2].msgIdx = triggerType;
					doorShown = true;
				}
			}
			if (doorShown) {
				return;
			}
			if (this.promptPoint.X == PROMPT_TYPE_SWITCH) {
				this.prompt [0].active = true;
				Character target = CharMgr.character [this.promptPoint.Y];
				// Switches whose catalog flags equal 3 get msgIdx 3 and sit 20 units higher than
				// other switches (-120 against -100).
				if (MonsterCatalog.catalog [target.monsterIdx].flags == 3) {
					this.prompt [0].msgIdx = 3;
					this.prompt [0].loc = target.loc + new Vector2 (0f, -120f);
				} else {
					this.prompt [0].msgIdx = 1;
					this.prompt [0].loc = target.loc + new Vector2 (0f, -100f);
				}
			} else if (this.promptPoint.X == PROMPT_TYPE_CHEST) {
				Character target = CharMgr.character [this.promptPoint.Y];
				// A chest whose catalog flags equal 4 reuses the pick-up slot, 85 units above. Any
				// other chest gets the open prompt with msgIdx 0.
				if (MonsterCatalog.catalog [target.monsterIdx].flags == 4) {
					this.prompt [1].active = true;
					this.prompt [1].loc = target.loc + new Vector2 (0f, -85f);
				} else {
					this.prompt [0].active = true;
					this.prompt [0].msgIdx = 0;
					this.prompt [0].loc = target.loc + new Vector2 (0f, -100f);
				}
			} else {
				int pickup = MapMgr.pickupMgr.GetPickup (this.p);
				if (pickup > -1) {
					this.prompt [1].active = true;
					this.prompt [1].loc = MapMgr.pickupMgr.pickup [pickup].loc + new Vector2 (0f, -60f);
				} else {
					int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn (c);
					if (sanctuaryIn > -1) {
						// GetSanctuaryClaim gives -1 for none, a sanctuary index below 1000, or an
						// index plus 1000 for the second case handled below.
						int claim = this.GetSanctuaryClaim (sanctuaryIn);
						if (claim > -1 && claim < 1000) {
							this.prompt [3].active = true;
							this.prompt [3].msgIdx = 1;
							// The location uses sanctuaryIn while the shrine test uses claim; for
							// the creed branches the prompt keeps whatever loc it already had.
							if (MapMgr.sanctuaryMgr.sanctuaries [claim].shrine) {
								this.prompt [3].loc = MapMgr.sanctuaryMgr.sanctuaries [sanctuaryIn].loc + new Vector2 (0f, -30f);
								this.prompt [3].msgIdx = 5;
								return;
							} else if (this.p.playerInv.GetEquippedCreed () > -1) {
								this.prompt [3].msgIdx = 0;
								return;
							} else if (this.p.playerInv.GetSlottedCreed () > -1) {
								this.prompt [3].msgIdx = 2;
								return;
							}
						} else if (claim >= 1000) {
							// For example, a claim of 1002 refers to sanctuary 2.
							claim -= 1000;
							// Needs a sanctuary that is not a shrine, a creed level at or below 0
							// for its creed, an equipped creed usable of 58 or 85, and a
							// desecrationFrame at or below 0. Only then does prompt 3 show msgIdx
							// 4.
							if (!MapMgr.sanctuaryMgr.sanctuaries [claim].shrine && this.p.creedLevel [MapMgr.sanctuaryMgr.sanctuaries [claim].creed] <= 0) {
								int equippedCreedusable = this.p.playerInv.GetEquippedCreedusable ();
								if (equippedCreedusable > -1 && (equippedCreedusable == 58 || equippedCreedusable == 85) && MapMgr.sanctuaryMgr.sanctuaries [claim].desecrationFrame <= 0f) {
									this.prompt [3].active = true;
									this.prompt [3].msgIdx = 4;
									return;
								}
							}
						}
						// Reached when no claim prompt returned, so the same sanctuary can still
						// offer a purchase.
						if (!this.p.dialog.active) {
							int sanctuaryBuy = this.GetSanctuaryBuy (sanctuaryIn);
							if (sanctuaryBuy > -1) {
								this.prompt [4].active = true;
								// Values 0 to 3 index sanctuaryChar and also serve as msgIdx. The
								// prompt goes 140 above that character, or a net 100 above (-140 +
								// 40) when it sits. A value of 8 shows msgIdx 4 at the sanctuary
								// itself.
								if (sanctuaryBuy <= 3) {
									this.prompt [4].msgIdx = sanctuaryBuy;
									int charIdx = MapMgr.sanctuaryMgr.sanctuaries [sanctuaryIn].sanctuaryChar [sanctuaryBuy].charIdx;
									this.prompt [4].loc = CharMgr.character [charIdx].loc + new Vector2 (0f, -140f);
									if (CharMgr.character [charIdx].anim.animName == "sit") {
										this.prompt [4].loc.Y = this.prompt [4].loc.Y + 40f;
									}
									return;
								} else if (sanctuaryBuy == 8) {
									this.prompt [4].msgIdx = 4;
									this.prompt [4].loc = MapMgr.sanctuaryMgr.sanctuaries [sanctuaryIn].loc + new Vector2 (0f, -60f);
									return;
								}
							}
						}
					}
					// The NPC talk prompt uses slot 4 with msgIdx 5. It starts 140 above the NPC,
					// moves 50 further up for jest, 40 back down for sadledge or sit, and another
					// 60 up for a scarecrow.
					if (!this.p.dialog.active && this.promptPoint.X == PROMPT_TYPE_NPC) {
						this.prompt [4].active = true;
						this.prompt [4].msgIdx = 5;
						this.prompt [4].loc = CharMgr.character [this.promptPoint.Y].loc + new Vector2 (0f, -140f);
						string animName = CharMgr.character [this.promptPoint.Y].anim.animName;
						switch (animName) {
						case "jest":
							this.prompt [4].loc.Y = this.prompt [4].loc.Y - 50f;
							break;
						case "sadledge":
							this.prompt [4].loc.Y = this.prompt [4].loc.Y + 40f;
							break;
						case "sit":
							this.prompt [4].loc.Y = this.prompt [4].loc.Y + 40f;
							break;
						}
						if (MonsterCatalog.catalog [CharMgr.character [this.promptPoint.Y].monsterIdx].def == "scarecrow") {
							this.prompt [4].loc.Y = this.prompt [4].loc.Y - 60f;
						}
					} else {
						// Bottle messages have the lowest priority and use the open slot with
						// msgIdx 2.
						int bottle = this.GetBottle ();
						if (bottle > -1) {
							this.prompt [0].active = true;
							this.prompt [0].msgIdx = 2;
							this.prompt [0].loc = BottleMessageMgr.bottleMessage [bottle].loc + new Vector2 (0f, -70f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// UpdatePrompts treats any value above -1 as a trigger index for GetTriggerType.
	/// </summary>
	public int GetDoor ()
	{
		return MapMgr.map.triggerMgr.GetDoorIntersect (this.p);
	}

	public int GetSanctuaryClaim (int sanctIn)
	{
		return MapMgr.sanctuaryMgr.GetSanctuaryClaim (this.p, sanctIn);
	}

	public int GetSanctuaryBuy (int sanctIn)
	{
		return MapMgr.sanctuaryMgr.GetSanctuaryBuy (this.p, sanctIn);
	}

	/// <summary>
	/// Returns -1 when there is no character or the player is in an arena found by
	/// GetCannedArenaIdx, so no bottle prompt appears there; otherwise the answer comes from
	/// BottleMessageMgr.
	/// </summary>
	public int GetBottle ()
	{
		Character playerCharacter = CharMgr.GetPlayerCharacter (this.p);
		if (playerCharacter == null) {
			return -1;
		}
		if (MapMgr.map.triggerMgr.GetCannedArenaIdx (playerCharacter) > -1) {
			return -1;
		}
		return BottleMessageMgr.GetBottle (playerCharacter);
	}

	/// <summary>
	/// Scans characters in index order and returns the first interaction found as (PROMPT_TYPE_,
	/// index), or (-1, -1). The player must exist and be in state 0. Most tests need the player's Y
	/// to lie within 64 units below and 32 above the target's Y value, and a horizontal gap under
	/// the reach.
	/// </summary>
	public Point GetCharacterInteraction ()
	{
		Character playerCharacter = CharMgr.GetPlayerCharacter (this.p);
		if (playerCharacter == null) {
			return new Point (-1, -1);
		}
		if (playerCharacter.state != 0) {
			return new Point (-1, -1);
		}
		// Reach in world units; finish and stomp use a wider 180 through finishReach.
		float reach = 120f;
		for (int i = 0; i < CharMgr.maxChars; i++) {
			Character character = CharMgr.character [i];
			if (character.exists) {
				MonsterDef monsterDef = MonsterCatalog.catalog [character.monsterIdx];
				switch (monsterDef.type) {
				// Type 2 is handled entirely by CheckOpenChest and never reaches the checks after
				// the switch.
				case 2:
				{
					Point point = this.CheckOpenChest (playerCharacter, character, monsterDef, reach, i);
					if (point.X > -1 && point.Y > -1) {
						return point;
					}
					continue;
				}
				case 3:
					if (playerCharacter.loc.Y < character.loc.Y + 32f && playerCharacter.loc.Y > character.loc.Y - 64f) {
						bool canUse = false;
						// With flags 3, the player needs runes[0] and must face the target within
						// reach. Otherwise the target's own facing decides, and the target must
						// also be in its open animation.
						if (monsterDef.flags == 3) {
							if (this.p.runes [0]) {
								if (playerCharacter.loc.X < character.loc.X) {
									if (playerCharacter.face == 1 && playerCharacter.loc.X > character.loc.X - reach) {
										canUse = true;
									}
								} else if (playerCharacter.face == 0 && playerCharacter.loc.X < character.loc.X + reach) {
									canUse = true;
								}
							}
						} else if (playerCharacter.loc.X < character.loc.X) {
							if (character.face == 1 && character.loc.X < playerCharacter.loc.X + reach) {
								canUse = true;
							}
						} else if (character.face == 0 && character.loc.X > playerCharacter.loc.X - reach) {
							canUse = true;
						}
						if (canUse) {
							if (character.anim.animName == "open") {
								return new Point (PROMPT_TYPE_SWITCH, i);
							}
							if (MonsterCatalog.catalog [character.monsterIdx].flags == 3) {
								return new Point (PROMPT_TYPE_SWITCH, i);
							}
						}
					}
					continue;
				}
				// Only types other than 2 and 3 get here. Type 8 is tested as a chest, and only
				// while in its chest animation.
				if (monsterDef.type == 8) {
					if (!(character.anim.animName != "chest")) {
						Point point = this.CheckOpenChest (playerCharacter, character, monsterDef, reach, i);
						if (point.X > -1 && point.Y > -1) {
							return point;
						}
					}
				} else if (monsterDef.type != 2 && monsterDef.type != 3 && monsterDef.type != 5 && monsterDef.type != 6 && monsterDef.type != 4) {
					bool onBlockingPlatform = false;
					// (uint)(type - 4) <= 1 holds only for platform types 4 and 5; standing on
					// either blocks the NPC prompt.
					if (playerCharacter != null && playerCharacter.platform > -1 && MapMgr.entityMgr.platform [playerCharacter.platform].active) {
						int type = MapMgr.entityMgr.platform [playerCharacter.platform].type;
						if ((uint)(type - 4) <= 1u) {
							onBlockingPlatform = true;
						}
					}
					// Talking needs a nonnegative standing with that NPC, a Y gap under 10 units,
					// and the player facing the NPC within reach. The player's face is 1 when it
					// stands left of the target and 0 when right.
					if (!onBlockingPlatform && character.npcIdx > -1 && !character.ethereal && this.p.npcStanding [character.npcIdx] >= 0 && playerCharacter.loc.Y < character.loc.Y + 10f && playerCharacter.loc.Y > character.loc.Y - 10f && ((playerCharacter.loc.X < character.loc.X && playerCharacter.loc.X > character.loc.X - reach && playerCharacter.face == 1) || (playerCharacter.loc.X > character.loc.X && playerCharacter.loc.X < character.loc.X + reach && playerCharacter.face == 0))) {
						return new Point (PROMPT_TYPE_NPC, i);
					}
					if (playerCharacter.loc.Y < character.loc.Y + 32f && playerCharacter.loc.Y > character.loc.Y - 64f) {
						float finishReach = 180f;
						// Type 9 characters in their die animation can be extracted within the
						// normal 120 reach.
						if (MonsterCatalog.catalog [character.monsterIdx].type == 9 && character.anim.animName == "die") {
							bool canExtract = false;
							if (playerCharacter.loc.X < character.loc.X) {
								if (playerCharacter.face == 1 && playerCharacter.loc.X > character.loc.X - reach) {
									canExtract = true;
								}
							} else if (playerCharacter.face == 0 && playerCharacter.loc.X < character.loc.X + reach) {
								canExtract = true;
							}
							if (canExtract) {
								return new Point (PROMPT_TYPE_EXTRACT, i);
							}
						}
						// A staggered target, or a downed one that allows stomping, can be
						// finished from up to 180 away if it is not on the player's team. canStomp
						// is checked first, so a staggered target with canStomp yields STOMP.
						if (character.anim.animName == "stagger" || (character.anim.animName == "downed" && character.update.canStomp)) {
							if (!HitTeam.GetSameTeam (character, playerCharacter)) {
								bool canFinish = false;
								if (playerCharacter.loc.X < character.loc.X) {
									if (playerCharacter.face == 1 && playerCharacter.loc.X > character.loc.X - finishReach) {
										canFinish = true;
									}
								} else if (playerCharacter.face == 0 && playerCharacter.loc.X < character.loc.X + finishReach) {
									canFinish = true;
								}
								if (canFinish) {
									if (character.update.canStomp) {
										return new Point (PROMPT_TYPE_STOMP, i);
									}
									// Execution needs an empty first loadout slot or a weapon
									// whose loot type is not 8, 11 or 21. With those types no
									// point is returned and the scan moves on.
									if (playerCharacter.equipment.loadout [playerCharacter.equipment.loadoutIdx, 0].catalogIdx > -1) {
										int weaponType = LootCatalog.category [0].loot [playerCharacter.equipment.loadout [playerCharacter.equipment.loadoutIdx, 0].catalogIdx].type;
										if (weaponType != 8 && weaponType != 11 && weaponType != 21) {
											return new Point (PROMPT_TYPE_EXE, i);
										}
									} else {
										return new Point (PROMPT_TYPE_EXE, i);
									}
								}
							}
						}
					}
				}
			}
		}
		return new Point (-1, -1);
	}

	/// <summary>
	/// Tests whether player c can open chest other: the usual vertical band and a horizontal gap
	/// under w. By default the chest must face 1 when the player is on its left and 0 when on its
	/// right. Type 8 swaps this, and flags 4 ignores facing. Only the chest's facing is tested, not
	/// the player's.
	/// </summary>
	private Point CheckOpenChest (Character c, Character other, MonsterDef mDef, float w, int i)
	{
		int faceFromLeft = 1;
		int faceFromRight = 0;
		if (mDef.type == 8) {
			faceFromLeft = 0;
			faceFromRight = 1;
		}
		if (c.loc.Y < other.loc.Y + 32f && c.loc.Y > other.loc.Y - 64f) {
			bool canOpen = false;
			if (c.loc.X < other.loc.X) {
				if ((other.face == faceFromLeft || mDef.flags == 4) && other.loc.X < c.loc.X + w) {
					canOpen = true;
				}
			} else if (other.face == faceFromRight || mDef.flags == 4) {
				if (other.loc.X > c.loc.X - w) {
					canOpen = true;
				}
			}
			if (canOpen && other.anim.animName == "chest") {
				return new Point (PROMPT_TYPE_CHEST, i);
			}
		}
		return new Point (-1, -1);
	}

	internal void Draw ()
	{
		if (this.messageFrame > 0f) {
			if (this.message != null) {
				float hdFactor = MapEdit.ScrollManager.GetHdFactor ();
				float msgAlpha = 1f;
				// Fades in over the first half second and out over the last. At messageFrame 2.75,
				// alpha is (3 - 2.75) * 2 = 0.5; from 2.5 down to 0.5 it is 1; at 0.25 it is 0.5.
				if (this.messageFrame < 0.5f) {
					msgAlpha = this.messageFrame * 2f;
				} else if (this.messageFrame < 2.5f) {
					msgAlpha = 1f;
				} else {
					msgAlpha = (3f - this.messageFrame) * 2f;
				}
				Rectangle textRect = Prompt.GetTextRect (this.p, this.message);
				// Raised by 100 units times the HD factor, which also scales the 0.55 text size.
				// The backing rectangle is drawn at 70% of the text alpha.
				textRect.Y -= (int)(100f * hdFactor);
				ProjectTower.hud.InterfaceRender.DrawRect (textRect, msgAlpha * 0.7f, 4);
				ProjectTower.hud.Text.DrawText (this.message, new Vector2 (textRect.Center.X, textRect.Center.Y), new Color (1f, 1f, 1f, msgAlpha), 0.55f * hdFactor, 1, this.p, 2);
			}
		}
		// Prompts are drawn after the message, and only while their alpha is above zero.
		for (int i = 0; i < this.prompt.Length; i++) {
			if (this.prompt [i].alpha > 0f) {
				this.prompt [i].Draw (this.p);
			}
		}
	}
}
}
