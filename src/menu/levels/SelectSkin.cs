/*
 * A skin picker menu shows each of the 14 catalog skins as an icon placed on a map image. A skin
 * is highlighted by hovering or by a direction input that jumps to the nearest skin lying that
 * way. Each update writes the highlighted index into the CreateCharacter level at menuLevel[3] as
 * startingSkin and runs that level's update. Select then commits the change there and Cancel
 * reverts it, and both transition back to level 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.audio;
using ProjectTower.hud;
using ProjectTower.player;

namespace ProjectTower.menu.levels
{
	public class SelectSkin : MenuLevel
	{
		public SelectSkin()
		{
			this.showParent = 3;
			this.hijackDraw = true;
			// Fixed at 14 to match both loops, so SkinCatalog.skin needs at least 14 entries.
			this.item = new MenuItem[14];
			int i = 0;
			while (i < 14) {
				item [i] = new MenuItem (i, SkinCatalog.skin [i].skinName.ToString ());
				i++;
			}
		}

		public override void SelectedDraw (Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor ();
			int panelWidth = (int)(200f * hdFactor);
			int panelHeight = (int)(396f * hdFactor);
			Rectangle panelRect = new Rectangle ((int)MapEdit.ScrollManager.screenSize.X / 2 - panelWidth / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - panelHeight / 2, panelWidth, panelHeight);
			bool mouseInMap = false;
			// The hit area matches the drawn map box, and skin positions are mapVec offsets from
			// its top-left corner, scaled by hdFactor.
			Rectangle mapRect = new Rectangle ((int)((float)panelRect.X - 340f * hdFactor), (int)((float)panelRect.Y + 30f * hdFactor), (int)(320f * hdFactor), (int)(320f * hdFactor));
			SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Rectangle ((int)((float)panelRect.X - 340f * hdFactor), (int)((float)panelRect.Y + 30f * hdFactor), (int)(320f * hdFactor), (int)(320f * hdFactor)), new Rectangle? (new Rectangle (1728, 64, 320, 320)), new Color (1f, 1f, 1f, alpha));
			InterfaceRender.DrawRect (mapRect, alpha, 1);
			int i = 0;
			while (i < 14) {
				Vector2 skinPos = SkinCatalog.skin [i].mapVec * hdFactor + new Vector2 ((float)panelRect.X - 340f * hdFactor, (float)panelRect.Y + 30f * hdFactor);
				if (MouseMgr.IsMouseInRect (p, mapRect)) {
					mouseInMap = true;
				}
				// The hover box spans 16 units either side of skinPos and 32 above it, so hovering
				// sets the highlight and a click also queues an accept.
				if (MouseMgr.IsMouseInRect (p, new Rectangle ((int)(skinPos.X - 16f * hdFactor), (int)(skinPos.Y - 32f * hdFactor), (int)(32f * hdFactor), (int)(32f * hdFactor)))) {
					this.selected = i;
					if (MouseMgr.isClick) {
						p.keyQueueAccept = true;
					}
				}
				// The sprite column alternates by index parity, and the item's sel value brightens
				// the icon up to full alpha.
				SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, skinPos, new Rectangle? (new Rectangle (1408 + i % 2 * 64, 64, 64, 64)), new Color (1f, 1f, 1f, alpha * 0.5f + this.item [i].sel * 0.5f), 0f, new Vector2 (32f, 50f), 0.5f * hdFactor, SpriteEffects.None, 1f);
				if (this.item [i].sel > 0f) {
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, skinPos, new Rectangle? (new Rectangle (1408 + i % 2 * 64, 128, 64, 64)), new Color (1f, 1f, 1f, this.item [i].sel), 0f, new Vector2 (32f, 50f), 0.5f * hdFactor, SpriteEffects.None, 1f);
				}
				if (this.item [i].sel > 0f) {
					Text.DrawText (this.item [i].str [0], new Vector2 ((float)panelRect.X - 340f, (float)panelRect.Y), new Color (1f, 1f, 1f, this.item [i].sel * alpha), 0.6f * hdFactor, 0);
				}
				i++;
			}
			// A click outside the map box cancels the picker.
			if (MouseMgr.IsClick (p) && !mouseInMap) {
				p.keyQueueCancel = true;
			}
		}

		public override void SelectedUpdate (Player p)
		{
			if (p.menuMgr.transMode == 0) {
				CreateCharacter createCharacter = (CreateCharacter)p.menuMgr.menuLevel [3];
				createCharacter.startingSkin = this.selected;
				createCharacter.SelectedUpdate (p);
				Vector2 keyLAnalog = p.keyLAnalog;
				// Digital keys count only when the analog stick is idle, and later checks
				// overwrite earlier ones, so holding left and right together gives right.
				if (p.keyHoldLAnalog.X == 0f && p.keyHoldLAnalog.Y == 0f) {
					if (p.menuMgr.keys.GetLeft (p.ID) > -1) {
						keyLAnalog.X = -1f;
					}
					if (p.menuMgr.keys.GetRight (p.ID) > -1) {
						keyLAnalog.X = 1f;
					}
					if (p.menuMgr.keys.GetUp (p.ID) > -1) {
						keyLAnalog.Y = 1f;
					}
					if (p.menuMgr.keys.GetDown (p.ID) > -1) {
						keyLAnalog.Y = -1f;
					}
				}
				if (keyLAnalog.X != 0f || keyLAnalog.Y != 0f) {
					float angle = Trig.GetAngle (new Vector2 (), new Vector2 (-keyLAnalog.X, keyLAnalog.Y));
					Sound.PlaySelect ();
					int best = -1;
					float bestScore = -1f;
					for (int i = 0; i < this.item.Length; i++) {
						if (i != this.selected) {
							// Each candidate's bearing from the current skin is compared with the
							// input direction.
							float skinAngle = Trig.GetAngle (SkinCatalog.skin [i].mapVec, SkinCatalog.skin [this.selected].mapVec);
							float angleDiff;
							// These loops wrap the difference into the range -π to π.
							for (angleDiff = angle - skinAngle; angleDiff > 3.14159274f; angleDiff -= 6.28318548f) {
							}
							for (; angleDiff < -3.14159274f; angleDiff += 6.28318548f) {
							}
							// Only skins within one radian of the input qualify, scored at 80 per
							// radian of deviation plus map distance. A skin 0.5 rad off and 20
							// units away scores 60, which beats one straight ahead but 70 away.
							if (angleDiff > -1f && angleDiff < 1f) {
								float anglePenalty = ((angleDiff >= 0f) ? angleDiff : (-angleDiff)) * 80f;
								Vector2 offset = SkinCatalog.skin [i].mapVec - SkinCatalog.skin [this.selected].mapVec;
								float score = anglePenalty + offset.Length ();
								if (score < bestScore || best == -1) {
									best = i;
									bestScore = score;
								}
							}
						}
					}
					// If no skin qualifies, the highlight stays put, though the select sound has
					// still played.
					if (best > -1) {
						this.selected = best;
					}
				}
			}
			base.SelectedUpdate (p);
		}

		public override void Select (Player p, int o)
		{
			((CreateCharacter)p.menuMgr.menuLevel [3]).ConfirmChange ();
			p.menuMgr.DoLevelTrans (3);
			base.Select (p, o);
		}

		public override void Cancel (Player p, int o)
		{
			((CreateCharacter)p.menuMgr.menuLevel [3]).CancelChange ();
			p.menuMgr.DoLevelTrans (3);
			base.Cancel (p, o);
		}
	}
}
