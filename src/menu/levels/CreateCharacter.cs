/*
 * Runs the character-creation screen. The chosen class, appearance and supplies are held as
 * indices into the catalogs. Each update copies them into a preview Character and resets the
 * player's stats to that class's defaults. Picking a row records the current choices with
 * ConfirmChange and opens a sub-menu level on the current value, so CancelChange can restore them.
 * PrepareCreateCharacter renders the preview character into charTarg, and SelectedDraw shows that
 * target only once it exists. SelectedDraw also draws the option rows, an equipment and skill
 * preview, and the challenge and combat panels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character;
using ProjectTower.character.draw;
using ProjectTower.hud;
using ProjectTower.player;
using ProjectTower.player.challenges;
using LootEdit.loot;
using SkillTreeEdit.skilltree;
using MapEdit;
using System.Text;

namespace ProjectTower.menu.levels {
	/// <summary>
	/// A menu level whose rows are the constants below. Each selection sends the player to a
	/// numbered sub-menu level through p.menuMgr.
	/// </summary>
	public class CreateCharacter : MenuLevel {

		/// <summary>
		/// Vertical spacing between option rows. It is static but is overwritten on every
		/// SelectedDraw with 33 times the HD factor.
		/// </summary>
		public static float LINE = 33;

		/// <summary>
		/// Values 0 to 10 also equal each item's position in the item array. The draw loop relies
		/// on this for rows 0 to 9, where i is used both as item[i] and as the case label.
		/// </summary>
		public const int NAME = 0;
		public const int SEX = 1;
		public const int HAIR = 2;
		public const int HAIR_COLOR = 3;
		public const int BEARD = 4;
		public const int BEARD_COLOR = 5;
		public const int EYE_COLOR = 6;
		public const int SKIN = 7;
		public const int CLASS = 8;
		public const int SUPPLIES = 9;
		public const int VENTURE_FORTH = 10;
		public const int CHALLENGES = 11;
		public const int COMBAT_MODE = 12;

		/// <summary>
		/// Preview character whose equipment and appearance fields are rewritten from the starting*
		/// choices in SelectedUpdate.
		/// </summary>
		public Character createChar;

		/// <summary>
		/// Current choices, used as indices into ClassCatalog.startingClass, SkinCatalog,
		/// HairCatalog, BeardCatalog, EyeCatalog and SuppliesCatalog. Init does not reroll
		/// startingSkinClass and startingBeard, so they keep their previous values (0 on a new
		/// instance).
		/// </summary>
		public int startingClass;
		public int startingSkin;
		public int startingEyes;
		public int startingSkinClass;
		public int startingHair;
		public int startingHairColor;
		public int startingBeard;
		public int startingBeardColor;
		public int startingSupplies;

		/// <summary>
		/// Snapshot of the choices taken by ConfirmChange and written back by CancelChange.
		/// </summary>
		int pstartingClass;
		int pstartingSkin;
		int pstartingEyes;
		int pstartingSkinClass;
		int pstartingHair;
		int pstartingHairColor;
		int pstartingBeard;
		int pstartingBeardColor;
		int pstartingSupplies;

		/// <summary>
		/// Text shown in the NAME row. It is read from the shared NameCharacter.NameBuffer at
		/// construction.
		/// </summary>
		public string name;

		public StringBuilder nameStr;

		/// <summary>
		/// Offscreen target holding the rendered preview character. It is created lazily on the
		/// first PrepareCreateCharacter call at that call's HD factor and is not resized
		/// afterwards.
		/// </summary>
		public RenderTarget2D charTarg;

		CharEquipment pEquip;

		/// <summary>
		/// When set, the next SelectedUpdate reloads the class gear and supplies into the preview
		/// equipment and then clears the flag.
		/// </summary>
		public bool needsEquipmentUpdate;

		/// <summary>
		/// Builds the rows, rolls random starting choices without touching any player, then creates
		/// the preview character. Init sets needsEquipmentUpdate before createChar exists, which is
		/// harmless because the flag is only read in SelectedUpdate.
		/// </summary>
		public CreateCharacter() : base() {
			item = new MenuItem[] {
				new MenuItem(NAME, DialogEdit.LocStrings.GetLocStr(211)),
				new MenuItem(SEX, DialogEdit.LocStrings.GetLocStr(212)),
				new MenuItem(HAIR, DialogEdit.LocStrings.GetLocStr(213)),
				new MenuItem(HAIR_COLOR, DialogEdit.LocStrings.GetLocStr(214)),
				new MenuItem(BEARD, DialogEdit.LocStrings.GetLocStr(215)),
				new MenuItem(BEARD_COLOR, DialogEdit.LocStrings.GetLocStr(216)),
				new MenuItem(EYE_COLOR, DialogEdit.LocStrings.GetLocStr(217)),
				new MenuItem(SKIN, DialogEdit.LocStrings.GetLocStr(218)),
				new MenuItem(CLASS, DialogEdit.LocStrings.GetLocStr(130)),
				new MenuItem(SUPPLIES, DialogEdit.LocStrings.GetLocStr(219)),

				new MenuItem(VENTURE_FORTH,DialogEdit.LocStrings.GetLocStr(220)),
				new MenuItem(COMBAT_MODE,""),
				new MenuItem(CHALLENGES,DialogEdit.LocStrings.GetLocStr(1132))
			};
			this.hijackDraw = true;
			Init(null);

			// The preview uses the last index of CharMgr.character, starts in the "idle"
			// animation, and pEquip takes a copy of its initial equipment.
			createChar = new Character(CharMgr.character.Length - 1);
			createChar.Init("hero", new Vector2(), 0, -1, 0);
			createChar.anim.SetAnimation("idle");
			pEquip = new CharEquipment(createChar);
			pEquip.CopyFrom(createChar.equipment);

			// NameBuffer is static and shared. Only the first instance seeds it with "New Player";
			// later instances reuse whatever text it already holds.
			if (NameCharacter.NameBuffer == null) {
				name = "New Player";
				NameCharacter.NameBuffer = new StringBuilder(name);
			} else {
				name = NameCharacter.NameBuffer.ToString();
			}
		}

		/// <summary>
		/// Rolls new class, skin, hair, hair colour, eye and supplies indices. Beard colour is set
		/// equal to hair colour so the two start matching. Given a player, it also resets
		/// challenges, sets the seed to -1 and clears level 33's infos, so DrawChallengesItem
		/// rebuilds that text on the next draw.
		/// </summary>
		public void Init(Player p) {
			startingClass = Rand.GetRandomInt(0, 8);
			startingSkin = Rand.GetRandomInt(0, 14);
			startingHair = Rand.GetRandomInt(0, 26 - 1);
			startingHairColor = Rand.GetRandomInt(0, 18);
			startingBeardColor = startingHairColor;
			startingEyes = Rand.GetRandomInt(0, 10);
			startingSupplies = Rand.GetRandomInt(0, 6);

			if (p != null) {
				p.challenge.Reset();
				p.seed = -1;
				p.menuMgr.menuLevel[33].infos = null;
			}

			// Makes the next SelectedUpdate reapply gear for the new class and supplies.
			needsEquipmentUpdate = true;
		}

		/// <summary>
		/// Called just before each sub-menu transition, so that backing out of the sub-menu can
		/// restore the choices exactly.
		/// </summary>
		public void ConfirmChange() {
			pstartingClass = startingClass;
			pstartingSkin = startingSkin;
			pstartingEyes = startingEyes;
			pstartingSkinClass = startingSkinClass;
			pstartingHair = startingHair;
			pstartingHairColor = startingHairColor;
			pstartingBeard = startingBeard;
			pstartingBeardColor = startingBeardColor;
			pstartingSupplies = startingSupplies;
		}


		/// <summary>
		/// Restores the snapshot. It also flags an equipment refresh, because the restored class or
		/// supplies may differ from what the preview is currently wearing.
		/// </summary>
		public void CancelChange() {
			startingClass = pstartingClass;
			startingSkin = pstartingSkin;
			startingEyes = pstartingEyes;
			startingSkinClass = pstartingSkinClass;
			startingHair = pstartingHair;
			startingHairColor = pstartingHairColor;
			startingBeard = pstartingBeard;
			startingBeardColor = pstartingBeardColor;
			startingSupplies = pstartingSupplies;
			needsEquipmentUpdate = true;
		}




		/// <summary>
		/// Acts on the highlighted row. Each sub-menu level's selected field is set to the current
		/// choice before the transition, so the list opens on it. NAME and VENTURE_FORTH move on
		/// without a snapshot. base.Select runs after every case.
		/// </summary>
		public override void Select(Player p, int o) {
			switch (selected) {
				case NAME:
					p.menuMgr.DoLevelTrans(10);
					break;
				case CLASS:
					ConfirmChange();
					p.menuMgr.menuLevel[4].selected = startingClass;
					p.menuMgr.DoLevelTrans(4);
					break;
				case SKIN:
					ConfirmChange();
					p.menuMgr.menuLevel[5].selected = startingSkin;
					p.menuMgr.DoLevelTrans(5);
					break;
				// Hair colour only opens while startingHair is above 0. Otherwise the press does
				// nothing here, and the row is drawn at half alpha.
				case HAIR_COLOR:
					if (startingHair > 0) {
						ConfirmChange();
						p.menuMgr.menuLevel[7].selected = startingHairColor;
						p.menuMgr.DoLevelTrans(7);
					}
					break;
				case HAIR:
					ConfirmChange();
					p.menuMgr.menuLevel[6].selected = startingHair;
					p.menuMgr.DoLevelTrans(6);
					break;
				// Same gate as hair colour, based on startingBeard.
				case BEARD_COLOR:
					if (startingBeard > 0) {
						ConfirmChange();
						p.menuMgr.menuLevel[14].selected = startingBeardColor;
						p.menuMgr.DoLevelTrans(14);
					}
					break;
				case BEARD:
					ConfirmChange();
					p.menuMgr.menuLevel[13].selected = startingBeard;
					p.menuMgr.DoLevelTrans(13);
					break;
				case EYE_COLOR:
					ConfirmChange();
					p.menuMgr.menuLevel[8].selected = startingEyes;
					p.menuMgr.DoLevelTrans(8);
					break;
				case SEX:
					ConfirmChange();
					p.menuMgr.menuLevel[9].selected = startingSkinClass;
					p.menuMgr.DoLevelTrans(9);
					break;
				case SUPPLIES:
					ConfirmChange();
					p.menuMgr.menuLevel[29].selected = startingSupplies;
					p.menuMgr.DoLevelTrans(29);
					break;
				// The challenge and combat levels are initialised with the player after the
				// transition, and their selection starts at row 0.
				case CHALLENGES:
					ConfirmChange();
					p.menuMgr.menuLevel[33].selected = 0;
					p.menuMgr.DoLevelTrans(33);
					((SelectChallenge)p.menuMgr.menuLevel[33]).Init(p);
					break;
				case COMBAT_MODE:
					ConfirmChange();
					p.menuMgr.menuLevel[41].selected = 0;
					p.menuMgr.DoLevelTrans(41);
					((SelectEnhancedCombat)p.menuMgr.menuLevel[41]).Init(p);
					break;
				case VENTURE_FORTH:
					p.menuMgr.DoLevelTrans(11);
					break;
			}
			base.Select(p, o);
		}

		/// <summary>
		/// Runs every frame while this level is selected. Gear is reloaded only when flagged, but
		/// the animation, cloth, appearance fields and player stats are refreshed on every call.
		/// </summary>
		public override void SelectedUpdate(Player p) {
			if (needsEquipmentUpdate) {
				needsEquipmentUpdate = false;
				// The armour slots use 2 as the first SetForNPC argument, the same LootCatalog
				// category index the equipment preview reads for these slots.
				createChar.equipment.helm.SetForNPC(2, ClassCatalog.startingClass[startingClass].helm);
				createChar.equipment.armor.SetForNPC(2, ClassCatalog.startingClass[startingClass].armor);
				createChar.equipment.gloves.SetForNPC(2, ClassCatalog.startingClass[startingClass].gloves);
				createChar.equipment.boots.SetForNPC(2, ClassCatalog.startingClass[startingClass].boots);
				// The loadout has 2 rows of 3 columns, each filled from the class's matching
				// loadout entry.
				for (int i = 0; i < 2; i++) {
					for (int j = 0; j < 3; j++) {
						createChar.equipment.loadout[i, j].SetForNPC(-1, ClassCatalog.startingClass[startingClass].loadout[i, j]);
						if (j == 1 && createChar.equipment.loadout[i, j].catalogIdx > -1 && createChar.equipment.loadout[i, j].category == 0) {//category check to only change shield graphics instead of everything
							// Example: a column-1 item in category 0 with catalogIdx 3 becomes
							// 131. Case 5 of the equipment preview sees a value of 128 or more and
							// looks up category 0 at 131 - 128 = 3.
							createChar.equipment.loadout[i, j].catalogIdx += 128;//change to arm1 shield
						}
					}
				}
				for (int i = 0; i < createChar.equipment.incantation.Length; i++) {
					createChar.equipment.incantation[i].SetForNPC(5, ClassCatalog.startingClass[startingClass].incantation[i]);
				}
				for (int i = 0; i < createChar.equipment.consumable.Length; i++) {
					createChar.equipment.consumable[i].SetForNPC(4, ClassCatalog.startingClass[startingClass].consumable[i]);
				}
				// Supplies fill only the consumable slots the class left empty (catalogIdx -1), in
				// order, until the supply list runs out. Example: slots [a, -1, b, -1] with one
				// supply item put it in slot 1, then stop at slot 3.
				if (SuppliesCatalog.supplies[startingSupplies].loot != null) {
					int idx = 0;
					for (int i = 0; i < createChar.equipment.consumable.Length; i++) {
						if (createChar.equipment.consumable[i].catalogIdx <= -1) {
							if (idx >= SuppliesCatalog.supplies[startingSupplies].loot.Length) {
								break;
							}
							createChar.equipment.consumable[i].SetForNPC(-1, SuppliesCatalog.supplies[startingSupplies].loot[idx]);
							idx++;
						}
					}
				}
			}
			// Advances the preview's animation and cloth simulation every frame, so the preview
			// keeps moving while the player browses.
			createChar.anim.Update(Game1.frameTime, false);
			if (createChar.draw.charCloth != null) {
				for (int i = 0; i < createChar.draw.charCloth.Length; i++) {
					createChar.draw.charCloth[i].Update();
				}
			}

			// Appearance is copied every frame rather than through needsEquipmentUpdate, so
			// sub-menu changes show on the preview at once.
			createChar.equipment.skinClass = startingSkinClass;
			createChar.equipment.skinIdx = startingSkin;
			createChar.equipment.hairColor = startingHairColor;
			createChar.equipment.hair = startingHair;
			createChar.equipment.beardColor = startingBeardColor;
			createChar.equipment.beard = startingBeard;
			createChar.equipment.eyeColor = startingEyes;

			// Rebuilds the player's stats from scratch each frame: every stat becomes 10, skills
			// and level come from the chosen class, and UpdateStats recomputes the derived values.
			if (p != null) {
				for (int i = 0; i < p.stats.stat.Length; i++) {
					p.stats.stat[i] = 10;
				}
				for (int i = 0; i < p.stats.classUnlocks.Length; i++) {
					p.stats.classUnlocks[i] = ClassCatalog.startingClass[startingClass].startingSkill[i];
				}
				p.stats.level = ClassCatalog.startingClass[startingClass].startingLevel;
				p.stats.UpdateStats();
			}

			base.SelectedUpdate(p);
		}

		/// <summary>
		/// Draws the panel, the preview image, the skill and equipment previews, the option rows
		/// with their values, the side panels and the begin button. Hovering a row, a panel or the
		/// button while curLev is 3 also selects it here.
		/// </summary>
		public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect) {
			float hdF = ScrollManager.GetHdFactor();
			LINE = 33 * hdF;//for hd adaptation, remove in vanilla

			// A 960 by 500 panel scaled by the HD factor and centred on the screen.
			int width = (int)(960 * hdF);
			int height = (int)(500 * hdF);
			Rectangle drawRect = new Rectangle((int)ScrollManager.screenSize.X / 2 - width / 2, (int)ScrollManager.screenSize.Y / 2 - height / 2, width, height);
			Rectangle r;
			float alo;
			bool fullAlpha;
			Vector2 startPlayerPos;
			
			#region draw bg
			float backEdgeSize = 64;
			// The same 448x384 source region is drawn at all four corners. Horizontal flips and a
			// rotation of PI mirror it into each corner, with the origin offset by backEdgeSize.
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.X, drawRect.Y), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, alpha), 0, new Vector2(backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.Right, drawRect.Y), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, alpha), 0, new Vector2(448 - backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.FlipHorizontally, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.Right, drawRect.Bottom), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, alpha), (float)Math.PI, new Vector2(backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.X, drawRect.Bottom), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, alpha), (float)Math.PI, new Vector2(448 - backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.FlipHorizontally, 1);
			InterfaceRender.DrawRect(drawRect, alpha * .8f);
			// Box where charTarg is drawn. The target is 280x320 and is stretched to this 280x324
			// rectangle.
			Rectangle r2 = new Rectangle(drawRect.Left + (int)(400 * hdF), drawRect.Y + (int)(83 * hdF), (int)(280 * hdF), (int)(324 * hdF));
			if (charTarg != null) {
				SpriteTools.sprite.Draw(charTarg, r2, new Color(1, 1, 1, alpha));
			}
			InterfaceRender.DrawRect(r2, alpha * .5f, 1);
			#endregion
			
			#region draw unlocked skills
			// Skills and gear fade out as the challenge level fades in. Example: a level 33 alpha
			// of .6 leaves otherMenA at .4.
			float otherMenA = 1;
			if (p.menuMgr.menuLevel[33].alpha > 0) {
				otherMenA -= p.menuMgr.menuLevel[33].alpha;
			}
			if (otherMenA > 0) {
				for (int i = 0; i < 2; i++) {
					// Shows the first two class unlocks; -1 means none. Each icon is drawn as
					// three layers: a faint backing at scale .5, a frame at .45, and the node
					// image at .45.
					if (p.stats.classUnlocks[i] > -1) {
						SkillNode node = SkillTree.nodes[p.stats.classUnlocks[i]];
						Vector2 pos = new Vector2(drawRect.X + 719 * hdF + i * 62 * hdF, drawRect.Y + 114 * hdF);
						SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, pos, p.skillTreeDraw.GetSkillRect(-1), new Color(1, 1, 1, alpha * .35f * otherMenA), 0, new Vector2(64, 64), .5f * hdF, SpriteEffects.None, 1);
						SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, pos, p.skillTreeDraw.GetSkillRect(-1), new Color(1, 1, 1, alpha * .8f * otherMenA), 0, new Vector2(64, 64), .45f * hdF, SpriteEffects.None, 1);
						SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, pos, p.skillTreeDraw.GetSkillRect(node.img), new Color(1, 1, 1, alpha * .8f * otherMenA), 0, new Vector2(64, 64), .45f * hdF, SpriteEffects.None, 1);
					}
				}
			}
			#endregion

			#region draw equipment preview
			if (otherMenA > 0) {
				// Twelve slots in 4 columns and 3 rows: column i % 4, row i / 4. Example: i = 6
				// lands in column 2, row 1. Slots 0 to 3 hold armour, 4 to 7 hold weapons, and 8
				// to 11 hold consumables drawn dimmer.
				for (int i = 0; i < 12; i++) {
					Rectangle slotR = new Rectangle(drawRect.X + (int)(688 * hdF) + (int)(i % 4 * 62 * hdF), drawRect.Y + (int)(147 * hdF + i / 4 * 64 * hdF), (int)(64 * hdF), (int)(64 * hdF));
					InterfaceRender.DrawRect(slotR, alpha * (i < 8 ? .35f : .125f) * otherMenA, 1);
					Vector2 pos = new Vector2(slotR.Center.X, slotR.Center.Y);
					float itemDrawScale = .5f * hdF;
					switch (i) {
						case 0:
							if (createChar.equipment.helm.catalogIdx > -1) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[2].loot[createChar.equipment.helm.catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 1:
							if (createChar.equipment.armor.catalogIdx > -1) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[2].loot[createChar.equipment.armor.catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 2:
							if (createChar.equipment.gloves.catalogIdx > -1) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[2].loot[createChar.equipment.gloves.catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 3:
							if (createChar.equipment.boots.catalogIdx > -1) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[2].loot[createChar.equipment.boots.catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 4:
							if (createChar.equipment.loadout[0, 0].catalogIdx > -1) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[0].loot[createChar.equipment.loadout[0, 0].catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 6:
							// The second loadout row's main weapon is hidden when it is the same
							// catalog entry as the first row's.
							if (createChar.equipment.loadout[1, 0].catalogIdx > -1 && createChar.equipment.loadout[1, 0].catalogIdx != createChar.equipment.loadout[0, 0].catalogIdx) {
								InterfaceRender.DrawItem(pos, LootCatalog.category[0].loot[createChar.equipment.loadout[1, 0].catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
							}
							break;
						case 5:
							if (createChar.equipment.loadout[0, 1].catalogIdx > -1) {
								// An index of 128 or more is the shield marker added in
								// SelectedUpdate, so the image comes from weapon category 0 after
								// removing the offset.
								if (createChar.equipment.loadout[0, 1].catalogIdx >= 128) {
									InterfaceRender.DrawItem(pos, LootCatalog.category[0].loot[createChar.equipment.loadout[0, 1].catalogIdx - 128].img, 1, alpha * otherMenA, itemDrawScale);
								} else {
									// The off-hand category depends on the main weapon's type:
									// type 8 reads category 4, type 10 reads category 5, and any
									// other type reads category 1. A category-1 entry whose own
									// type is 4 is not drawn.
									int type = 1;
									int wepType = LootCatalog.category[0].loot[createChar.equipment.loadout[0, 0].catalogIdx].type;
									switch (wepType) {
										case 8:
											type = 4;
											break;
										case 10:
											type = 5;
											break;
									}
									if (type == 1 && LootCatalog.category[1].loot[createChar.equipment.loadout[0, 1].catalogIdx].type == 4) {
										type = -1;
									}
									if (type > -1) {
										InterfaceRender.DrawItem(pos, LootCatalog.category[type].loot[createChar.equipment.loadout[0, 1].catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
									}
								}
							}
							break;
						case 7:
							if (createChar.equipment.loadout[1, 1].catalogIdx > -1) {
								// Same category choice as slot 5, except that weapon types 9 and
								// 14 also map to category 4, and no 128 offset is checked.
								int type = 1;
								int wepType = LootCatalog.category[0].loot[createChar.equipment.loadout[1, 0].catalogIdx].type;
								switch (wepType) {
									case 8:
									case 9:
									case 14:
										type = 4;
										break;
									case 10:
										type = 5;
										break;
								}
								if (type == 1 && LootCatalog.category[1].loot[createChar.equipment.loadout[1, 1].catalogIdx].type == 4) {
									type = -1;
								}
								if (type > -1) {
									InterfaceRender.DrawItem(pos, LootCatalog.category[type].loot[createChar.equipment.loadout[1, 1].catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
								}
							}
							break;
						case 8:
						case 9:
						case 10:
						case 11:
							if (createChar.equipment.consumable[i - 8].catalogIdx > -1) {
								// Any exception from the category or item lookup is swallowed, so
								// that slot just draws nothing.
								try {
									InterfaceRender.DrawItem(pos, LootCatalog.category[createChar.equipment.consumable[i - 8].category].loot[createChar.equipment.consumable[i - 8].catalogIdx].img, 1, alpha * otherMenA, itemDrawScale);
								} catch {

								}
							}
							break;
					}
				}
			}
			#endregion

			#region draw items
			// alo is the highest alpha among the sub-menu levels 6, 7, 14, 13, 4, 9, 5, 10 and 8.
			// While any of them is visible, the option rows dim.
			alo = 0;
			if (p.menuMgr.menuLevel[6].alpha > alo) {
				alo = p.menuMgr.menuLevel[6].alpha;
			}
			if (p.menuMgr.menuLevel[7].alpha > alo) {
				alo = p.menuMgr.menuLevel[7].alpha;
			}
			if (p.menuMgr.menuLevel[14].alpha > alo) {
				alo = p.menuMgr.menuLevel[14].alpha;
			}
			if (p.menuMgr.menuLevel[13].alpha > alo) {
				alo = p.menuMgr.menuLevel[13].alpha;
			}
			if (p.menuMgr.menuLevel[4].alpha > alo) {
				alo = p.menuMgr.menuLevel[4].alpha;
			}
			if (p.menuMgr.menuLevel[9].alpha > alo) {
				alo = p.menuMgr.menuLevel[9].alpha;
			}
			if (p.menuMgr.menuLevel[5].alpha > alo) {
				alo = p.menuMgr.menuLevel[5].alpha;
			}
			if (p.menuMgr.menuLevel[10].alpha > alo) {
				alo = p.menuMgr.menuLevel[10].alpha;
			}
			if (p.menuMgr.menuLevel[8].alpha > alo) {
				alo = p.menuMgr.menuLevel[8].alpha;
			}
			fullAlpha = false;
			// For these sub-menu levels the rows dim fully with alo. Otherwise they dim by 70%,
			// and the highlight adds some alpha back. Example: alo 1 with sel 1 gives a = 1 - .7 +
			// .3 = .6.
			switch (p.menuMgr.curLev) {
				case 5:
				case 8:
				case 6:
				case 7:
				case 13:
				case 14:
					fullAlpha = true;
					break;
			}
			for (int i = 0; i < 10; i++) {
				float a = 1 - alo * (fullAlpha ? 1 : .7f);
				if (!fullAlpha && item[i].sel > 0) {
					a += item[i].sel * .3f;
				}
				// Colour rows are drawn at half alpha while there is no hair or beard to colour,
				// matching the gate in Select.
				if ((i == HAIR_COLOR && startingHair == 0) || (i == BEARD_COLOR && startingBeard == 0)) {
					a *= .5f;
				}
				//left side
				startPlayerPos = new Vector2(drawRect.X + 20 * hdF, drawRect.Y + 100 * hdF + i * LINE);
				r = new Rectangle((int)(startPlayerPos.X - 5 * hdF), (int)(startPlayerPos.Y - 18 * hdF), (int)(176 * hdF), (int)(38 * hdF));
				// The hover area covers the label plus the value box to its right (176 + 186
				// scaled pixels). A click sets keyQueueAccept so the press is handled as an
				// accept.
				if (MouseMgr.IsMouseInRect(p, new Rectangle(r.X, r.Y, r.Width + (int)(186 * hdF), r.Height)) && p.menuMgr.curLev == 3) {
					selected = i;
					if (MouseMgr.isClick) {
						p.keyQueueAccept = true;
					}
				}
				if (item[i].sel > 0) {
					InterfaceRender.DrawRect(r, alpha * (item[i].sel * (.7f)) * .85f * a, 1);
				}
				Text.DrawText(item[i].str[0], startPlayerPos, new Color(1, 1, 1, alpha * (item[i].sel * .5f + .5f) * a), .55f * hdF, Text.LEFT, 158 * hdF);
				//right side
				InterfaceRender.DrawRect(new Rectangle(drawRect.X + (int)(186 * hdF), drawRect.Y + (int)(83 * hdF) + i * (int)LINE, (int)(200 * hdF), (int)(36 * hdF)), alpha * (.5f + item[i].sel * .5f) * a, 1);
				// Rows without a case here draw only their label.
				StringBuilder str = null;
				switch (i) {
					case CLASS:
						str = ClassCatalog.startingClass[startingClass].name;
						break;
					case SKIN:
						str = SkinCatalog.skin[startingSkin].skinName;
						break;
					case SEX:
						str = SkinCatalog.skinClasses[startingSkinClass];
						break;
					case HAIR:
						str = HairCatalog.hairType[startingHair].name;
						break;
					case HAIR_COLOR:
						str = HairCatalog.hairColor[startingHairColor].name;
						break;
					case BEARD:
						str = BeardCatalog.beardType[startingBeard].name;
						break;
					case BEARD_COLOR:
						str = HairCatalog.hairColor[startingBeardColor].name;
						break;
					case EYE_COLOR:
						str = EyeCatalog.eyeColor[startingEyes].name;
						break;
					case NAME:
						// nameStr is built from name only once. Later edits reach this row only
						// through the nameStr object itself.
						if (nameStr == null) {
							nameStr = new StringBuilder(name);
						}
						str = nameStr;
						break;
					case SUPPLIES:
						str = SuppliesCatalog.supplies[startingSupplies].name;
						break;
				}
				if (str != null) {
					Vector2 startPos = new Vector2(drawRect.X + 190 * hdF, drawRect.Y + 100 * hdF + i * LINE);
					Text.DrawText(str, startPos, new Color(1, 1, 1, alpha * (item[i].sel * .5f + .5f) * a), .55f * hdF, Text.LEFT, 184 * hdF);
				}
			}
			DrawChallengesItem(p, drawRect, alo, fullAlpha);//CHALLENGES
			DrawCombatSelect(p, drawRect, alo, fullAlpha);

			//BEGIN
			startPlayerPos = new Vector2(drawRect.X + 200 * hdF, drawRect.Y + 100 * hdF + 10 * LINE + 25 * hdF);
			r = new Rectangle((int)(startPlayerPos.X - 90 * hdF), (int)(startPlayerPos.Y - 18 * hdF), (int)(180 * hdF), (int)(38 * hdF));
			if (MouseMgr.IsMouseInRect(p, r) && p.menuMgr.curLev == 3) {
				selected = VENTURE_FORTH;
				if (MouseMgr.isClick) {
					p.keyQueueAccept = true;
				}
			}
			InterfaceRender.DrawRect(r, alpha * (item[VENTURE_FORTH].sel * (.7f) + .3f) * .85f, 1);
			Text.DrawText(item[VENTURE_FORTH].str[0], startPlayerPos, new Color(1, 1, 1, alpha * (item[VENTURE_FORTH].sel * .5f + .5f)), .55f * hdF, Text.CENTER, 160 * hdF);
			#endregion

			base.SelectedDraw(p, alpha, scale, dRect);
		}

		/// <summary>
		/// Draws the challenge panel in the lower right. Its text lines come from the
		/// SelectChallenge level and are rebuilt whenever that level's infos is null. The box alpha
		/// uses this level's own alpha field, while menuA dims the text.
		/// </summary>
		void DrawChallengesItem(Player p, Rectangle createRect, float menuA, bool fullAlpha) {
			float lightAlpha = p.menuMgr.menuLevel[33].alpha;
			float hdF = ScrollManager.GetHdFactor();

			Rectangle r = new Rectangle(createRect.X + (int)(688 * hdF), (int)(createRect.Y + 350 * hdF), (int)(252 * hdF), (int)(112 * hdF));
			if (MouseMgr.IsMouseInRect(p, r) && p.menuMgr.curLev == 3) {
				selected = CHALLENGES;
				if (MouseMgr.isClick) {
					p.keyQueueAccept = true;
				}
			}
			InterfaceRender.DrawRect(r, alpha * (item[CHALLENGES].sel * (.7f) + .3f) * .85f, 1);

			float a = 1 - menuA * (fullAlpha ? 1 : .7f);

			//text is drawn from SelectChallenge
			SelectChallenge menu = (SelectChallenge)p.menuMgr.menuLevel[33];
			if (p.menuMgr.menuLevel[33].infos == null) {
				if (!menu.inited) {
					menu.Init(p);
				}
				menu.CreateInfosText();
			}
			// The title is drawn only when there are fewer than three info lines. With three or
			// more lines, the first line takes the title's place.
			if (menu.infos.Length < 3) {
				Text.DrawText(p.menuMgr.menuLevel[33].title, new Vector2(r.Center.X, r.Y + 24 * hdF), new Color(1, 1, 1, alpha * (item[CHALLENGES].sel * .5f + .5f) * a), .55f * hdF, Text.CENTER);
			}

			// True if any challenge category has an active challenge. In that case the lines turn
			// yellow instead of grey.
			bool anyActiveChallenge = false;
			foreach (ChallengeCategory cat in p.challenge.category) {
				if (cat.activeChallenge > -1) {
					anyActiveChallenge = true;
				}
			}

			for (int i = 0; i < menu.infos.Length; i++) {
				// Example: with three lines the offset is -1, so they land at 24, 54 and 84 scaled
				// pixels below the box top, the first one where the title would have been.
				Text.DrawText(menu.infos[i], new Vector2(r.Center.X, r.Y + 54 * hdF + (i + (menu.infos.Length >= 3 ? -1 : 0)) * 30 * hdF), !anyActiveChallenge ? new Color(.5f, .5f, .5f, alpha * (item[CHALLENGES].sel * .5f + .5f) * a) : new Color(1, 1, .5f, alpha * (item[CHALLENGES].sel * .5f + .5f) * a), .55f * hdF, Text.CENTER);
			}
		}

		/// <summary>
		/// Draws the combat-mode panel beside the challenge panel. Its text comes from the
		/// SelectEnhancedCombat level the same way, but the title is always drawn and the lines are
		/// always grey.
		/// </summary>
		void DrawCombatSelect(Player p, Rectangle createRect, float menuA, bool fullAlpha) {
			float hdF = ScrollManager.GetHdFactor();

			Rectangle r = new Rectangle((int)(createRect.X + 415 * hdF), (int)(createRect.Y + 350 * hdF + 58 * hdF), (int)(252 * hdF), (int)(84 * hdF));
			if (MouseMgr.IsMouseInRect(p, r) && p.menuMgr.curLev == 3) {
				selected = COMBAT_MODE;
				if (MouseMgr.isClick) {
					p.keyQueueAccept = true;
				}
			}
			InterfaceRender.DrawRect(r, alpha * (item[COMBAT_MODE].sel * (.7f) + .3f) * .85f, 1);

			float a = 1 - menuA * (fullAlpha ? 1 : .7f);

			//text is drawn from SelectEnhancedCombat
			SelectEnhancedCombat menu = (SelectEnhancedCombat)p.menuMgr.menuLevel[41];
			if (p.menuMgr.menuLevel[41].infos == null) {
				if (!menu.inited) {
					menu.Init(p);
				}
				menu.CreateInfosText();
			}
			Text.DrawText(p.menuMgr.menuLevel[41].title, new Vector2(r.Center.X, r.Y + 24 * hdF), new Color(1, 1, 1, alpha * (item[COMBAT_MODE].sel * .5f + .5f) * a), .55f * hdF, Text.CENTER);

			for (int i = 0; i < menu.infos.Length; i++) {
				Text.DrawText(menu.infos[i], new Vector2(r.Center.X, r.Y + 54 * hdF + (i + (menu.infos.Length >= 3 ? -1 : 0)) * 30 * hdF), new Color(.5f, .5f, .5f, alpha * (item[COMBAT_MODE].sel * .5f + .5f) * a), .55f * hdF, Text.CENTER);
			}
		}

		/// <summary>
		/// Backing out of character creation moves to level 12 before the base handling runs.
		/// </summary>
		public override void Cancel(Player p, int o) {
			p.menuMgr.DoLevelTrans(12);
			base.Cancel(p, o);
		}

		/// <summary>
		/// Renders the preview character into charTarg. It switches the device's render target to
		/// charTarg and does not switch it back, so the caller must restore the target before
		/// drawing to the screen.
		/// </summary>
		internal void PrepareCreateCharacter(Player p, GraphicsDevice GraphicsDevice) {
			float hdF = ScrollManager.GetHdFactor();

			if (charTarg == null) {
				charTarg = new RenderTarget2D(GraphicsDevice, (int)(280 * hdF), (int)(320 * hdF));
			}
			// Robe and cape meshes are projected for the target's size, so they line up with the
			// sprites drawn into it.
			CharRobeVertexBufferDraw.SetProjection(new Vector2(charTarg.Width, charTarg.Height));
			CharCapeVertexBufferDraw.SetProjection(new Vector2(charTarg.Width, charTarg.Height));

			GraphicsDevice.SetRenderTarget(charTarg);
			GraphicsDevice.Clear(new Color(.1f, .1f, .1f, 1f));
			SpriteTools.BeginAlpha();

			float backEdgeSize = 64;
			Rectangle drawRect = new Rectangle(0, 0, charTarg.Width, charTarg.Height);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.X, drawRect.Y), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, .5f), 0, new Vector2(backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.Right, drawRect.Y), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, .5f), 0, new Vector2(448 - backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.FlipHorizontally, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.Right, drawRect.Bottom), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, .5f), (float)Math.PI, new Vector2(backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(drawRect.X, drawRect.Bottom), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, .5f), (float)Math.PI, new Vector2(448 - backEdgeSize, backEdgeSize), .7f * hdF, SpriteEffects.FlipHorizontally, 1);

			Vector2 c = new Vector2(drawRect.Center.X, drawRect.Center.Y);
			Vector2 spriteOffset = new Vector2(1, 1) * 32;
			float spriteTransp = .4f;
			float spriteSizeMultiply = .8f;
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, c + spriteOffset, new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, spriteTransp), 0, new Vector2(backEdgeSize, backEdgeSize), spriteSizeMultiply * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, c + spriteOffset * new Vector2(-1, 1), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, spriteTransp), 0, new Vector2(448 - backEdgeSize, backEdgeSize), spriteSizeMultiply * hdF, SpriteEffects.FlipHorizontally, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, c + spriteOffset * new Vector2(-1, -1), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, spriteTransp), (float)Math.PI, new Vector2(backEdgeSize, backEdgeSize), spriteSizeMultiply * hdF, SpriteEffects.None, 1);
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, c + spriteOffset * new Vector2(1, -1), new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, spriteTransp), (float)Math.PI, new Vector2(448 - backEdgeSize, backEdgeSize), spriteSizeMultiply * hdF, SpriteEffects.FlipHorizontally, 1);

			// The helm is hidden except on level 4 (the class menu), to keep the hair and face
			// visible. The saved index is restored after drawing, so the equipment data stays
			// unchanged.
			int prevHelm = createChar.equipment.helm.catalogIdx;
			if (p.menuMgr.curLev != 4) {
				createChar.equipment.helm.catalogIdx = -1;
			}
			float charZoom = 0;
			// On the eye, hair and beard sub-menus the camera zooms with a cosine ease of that
			// level's alpha. Example: a charZoom of 1 gives zoom 3.25 and moves the character 20
			// pixels right and 120 scaled pixels down.
			switch (p.menuMgr.curLev) {
				case 8:
				case 6:
				case 7:
				case 13:
				case 14:
					charZoom = Trig.GetCosProg(p.menuMgr.menuLevel[p.menuMgr.curLev].alpha);
					break;
			}
			float charTargZoom = 2.25f + charZoom;
			Vector2 charPos = new Vector2(charTarg.Width / 2f + 10 * hdF + charZoom * 20, charTarg.Height - 40 * hdF + 120 * charZoom * hdF);
			createChar.draw.Draw(charPos, charTargZoom * hdF, false);
			createChar.equipment.helm.catalogIdx = prevHelm;
			SpriteTools.End();
		}
	}
}
