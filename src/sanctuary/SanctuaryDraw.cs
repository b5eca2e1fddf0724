/*
 * Renders a sanctuary in four layers, reading all of its state from the Sanctuary given to the
 * constructor: DrawMapBack draws distant scenery mostly at scroll depth 5, DrawBack draws creed
 * decoration and merchant stalls behind characters, Draw draws the central icon and claim glow,
 * and DrawFore draws merchant pieces in front. Creed 0 draws nothing, a shrine is drawn only by
 * Draw, and a desecrationFrame above 1 fades each non-shrine layer until it bails out. claimFrame
 * drives fade-ins and the claim flash, frame drives pulsing and spinning, and each merchant slot's
 * settingAlpha fades its stall. Several paths end the current SpriteTools batch to draw additively
 * and then begin an alpha batch again, so they expect a batch to be open when called.
 */
using LootEdit.loot;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.character.draw;
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.sanctuary;
using ProjectTower.texturesheet;
using System;

namespace ProjectTower.sanctuary
{
	/// <summary>
	/// Holds no state of its own beyond the sanctuary reference, so every call reflects that
	/// object's fields at the moment of drawing.
	/// </summary>
	public class SanctuaryDraw
	{
		/// <summary>
		/// Source of bounds, creed, merchants, animation frames and location for every draw method.
		/// </summary>
		private Sanctuary sanctuary;

		public SanctuaryDraw(Sanctuary sanctuary)
		{
			this.sanctuary = sanctuary;
		}

		/// <summary>
		/// Draws the creed's decoration above the sanctuary at scroll depth 0, then the back half
		/// of each merchant stall, all scaled by the caller's alpha.
		/// </summary>
		internal void DrawBack(float alpha)
		{
			if (this.sanctuary.shrine)
			{
				return;
			}
			// Creed 0 means nothing is drawn; unlisted creeds still reach the merchant loop below.
			if (this.sanctuary.creed != 0)
			{
				// claimFrame is clamped to 1 so the creed decoration fades in while a claim
				// animates and then stays fully visible.
				float claimFade = this.sanctuary.claimFrame;
				if (claimFade > 1f)
				{
					claimFade = 1f;
				}
				// Fade rule shared by all non-shrine layers: alpha drops by 0.2 per unit of
				// desecrationFrame above 1, so at 3 an alpha of 1 becomes 0.6, and past 6 it goes
				// negative and the method returns.
				if (this.sanctuary.desecrationFrame > 1f)
				{
					alpha -= (this.sanctuary.desecrationFrame - 1f) * 0.2f;
					if (alpha < 0f)
					{
						return;
					}
				}
				// Anchor in world pixels, centred over the sanctuary one tile above its top, with
				// tiles 64 wide and 32 high; left 10, right 14, top 20 gives (800, 608).
				Vector2 anchor = new Vector2(((float)this.sanctuary.right + (float)this.sanctuary.left) / 2f + 0.5f, (float)this.sanctuary.top - 1f) * new Vector2(64f, 32f);
				int creed = this.sanctuary.creed;
				switch (creed)
				{
				// Three sprites, frames 87 to 89: one at the anchor and two 250 px to each side
				// and 50 px lower, each swaying by a tiny cosine rotation phased by its index.
				case 3:
					for (int i = 0; i < 3; i++)
					{
						float sideOffset = 250f;
						Vector2 spriteLoc = anchor;
						if (i == 1)
						{
							spriteLoc = anchor + new Vector2(-sideOffset, 50f);
						}
						if (i == 2)
						{
							spriteLoc = anchor + new Vector2(sideOffset, 50f);
						}
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(spriteLoc, 0), 87 + i, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 1.2f, (float)Math.Cos(MapMgr.map.delta + (float)i) * 0.01f, 1f, 1f, 1f, claimFade * alpha);
					}
					break;
				// Three copies of frame 118 spread 300 px apart, tilted by -1, 0 and 1 radian.
				case 4:
					for (int n = -1; n < 2; n++)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2((float)n * 300f, 100f), 0), 118, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.9f, (float)n, 1f, 1f, 1f, claimFade * alpha);
					}
					break;
				default:
					// Creed 8 draws a layered burst 250 px below the anchor: a large black sprite,
					// additive coloured rays, a white sprite, then a black one after switching
					// back to alpha blending.
					if (creed == 8)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 5f, 0f, 0f, 0f, 0f, alpha);
						// Ending the batch and restarting it additive makes the following sprites
						// brighten what is under them.
						SpriteTools.End();
						SpriteTools.BeginAdditive();
						// Warm rays use frames 41 to 49 and the cool loop below uses frames 50
						// down to 42; width pulses between 0 and 1 with cosine, and rotation is
						// ((l%2)-0.5)*(l/2)*frame*0.5, so l 0 and 1 stay still, l 2 and 3 turn at
						// -0.25 and +0.25 per frame unit, and l 8 at -1.
						for (int l = 0; l < 9; l++)
						{
							Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 41 + l, new Vector2(0.5f + (float)Math.Cos(this.sanctuary.frame * 2f + (float)l) * 0.5f, 0.9f) * ScrollManager.cannedDepth[0] * 1.2f, ((float)(l % 2) - 0.5f) * (float)(l / 2) * this.sanctuary.frame * 0.5f, 1f, 0.5f, 0.4f, alpha * 0.7f);
						}
						for (int m = 0; m < 9; m++)
						{
							Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 50 - m, new Vector2(0.5f + (float)Math.Cos(this.sanctuary.frame * 2f + (float)m) * 0.5f, 0.9f) * ScrollManager.cannedDepth[0] * 1.2f, ((float)(m % 2) - 0.5f) * (float)(m / 2) * this.sanctuary.frame * 0.5f, 0.4f, 0.5f, 1f, alpha * 0.7f);
						}
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f, 1f, 1f, 1f, 1f, alpha);
						SpriteTools.End();
						// Restores alpha blending so the remaining draws in this pass composite
						// normally.
						SpriteTools.BeginAlpha();
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f, 0f, 0f, 0f, 0f, alpha);
					}
					break;
				}
				
				// Each of the four merchant slots may have a stall whose back half is drawn here;
				// slots whose merchant type is not listed draw nothing.
				for (int slot = 0; slot < 4; slot++)
				{
					Vector2 pilgrimLoc = this.sanctuary.GetPilgrimLoc(slot);
					// The stall keeps the pilgrim's X but sits on the row below the sanctuary's
					// bottom tile; bottom 25 gives Y 832.
					pilgrimLoc.Y = (float)((this.sanctuary.bottom + 1) * 32);
					switch (this.sanctuary.merchant[slot])
					{
					case 3:
						// Two-piece stall: frames 80 and 81 at -60 and +60 px from the pilgrim.
						for (int half = 0; half < 2; half++)
						{
							Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2((float)(half * 120 - 60), 0f), 0), 80 + half, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						}
						break;
					// Same two-piece layout as type 3, with frames 82 and 83.
					case 2:
						for (int half = 0; half < 2; half++)
						{
							Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2((float)(half * 120 - 60), 0f), 0), 82 + half, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						}
						break;
					case 6:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(-30f, 0f), 0), 128, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						break;
					case 8:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(-30f, 0f), 0), 131, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.7f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						break;
					// Canopy stall: a tinted canopy, two plain posts, then an additive glow and,
					// for some creeds, a faint copy of the sanctuary icon.
					case 7:
					{
						float canopyRed = 1f;
						float canopyGreen = 1f;
						float canopyBlue = 1f;
						// The canopy tint depends on the sanctuary's creed; creeds not listed keep
						// white.
						switch (this.sanctuary.creed)
						{
						case 5:
							canopyRed = 0.2f;
							canopyGreen = 0.1f;
							canopyBlue = 0.1f;
							break;
						case 4:
							canopyRed = 0.4f;
							canopyGreen = 0.5f;
							canopyBlue = 0.4f;
							break;
						case 3:
							canopyRed = 1f;
							canopyGreen = 0.66f;
							canopyBlue = 0.34f;
							break;
						case 1:
							canopyRed = 0.9f;
							canopyGreen = 0.95f;
							canopyBlue = 1f;
							break;
						case 6:
							canopyRed = 1f;
							canopyGreen = 1f;
							canopyBlue = 0.5f;
							break;
						case 2:
							canopyRed = 0.73f;
							canopyGreen = 0.65f;
							canopyBlue = 0.69f;
							break;
						case 8:
							canopyRed = 0.67f;
							canopyGreen = 0.53f;
							canopyBlue = 0.72f;
							break;
						}
						// The canopy is rotated by three quarters of a turn and squashed
						// vertically to 0.8.
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -118f), 0), 168, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * new Vector2(1f, 0.8f) * 0.8f, 4.712389f, canopyRed, canopyGreen, canopyBlue, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(-30f, 0f), 0), 167, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * new Vector2(0.7f, 0.9f), 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(54f, -200f), 0), 167, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * new Vector2(0.7f, 0.37f), 4.712389f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[slot].settingAlpha);
						// The glow and icon below are drawn additively, then the batch is returned
						// to alpha blending before the next slot.
						SpriteTools.End();
						SpriteTools.BeginAdditive();
						// Each creed picks its own emblem region from the interface texture,
						// centred on its origin and drawn at 10% of alpha; creeds 3 and 5 share
						// the large 320 px region.
						switch (this.sanctuary.creed)
						{
						case 3:
						case 5:
							SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -122f), 0), new Rectangle(1024, 0, 320, 320), new Color(1f, 1f, 1f, alpha * 0.1f), 0f, new Vector2(160f, 160f), ScrollManager.cannedDepth[0] * new Vector2(0.25f, 0.5f), SpriteEffects.None, 1f);
							break;
						case 8:
							SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -122f), 0), new Rectangle(512, 64, 64, 64), new Color(1f, 1f, 1f, alpha * 0.1f), 0f, new Vector2(32f, 32f), ScrollManager.cannedDepth[0] * new Vector2(0.8f, 1f), SpriteEffects.None, 1f);
							break;
						case 2:
							SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -122f), 0), new Rectangle(896, 64, 64, 64), new Color(1f, 1f, 1f, alpha * 0.1f), 0f, new Vector2(32f, 32f), ScrollManager.cannedDepth[0] * new Vector2(0.75f, 0.9f), SpriteEffects.None, 1f);
							break;
						case 6:
							SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -122f), 0), new Rectangle(896, 128, 64, 64), new Color(1f, 1f, 1f, alpha * 0.1f), 0f, new Vector2(32f, 32f), ScrollManager.cannedDepth[0] * new Vector2(0.75f, 0.9f), SpriteEffects.None, 1f);
							break;
						default:
							SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -122f), 0), new Rectangle(960, 192, 64, 64), new Color(1f, 1f, 1f, alpha * 0.1f), 0f, new Vector2(32f, 32f), ScrollManager.cannedDepth[0] * new Vector2(0.8f, 1f), SpriteEffects.None, 1f);
							break;
						}
						// The faint consumable icon is added only for creeds outside 2, 3, 5, 6
						// and 8, such as 1, 4 and 7.
						switch (this.sanctuary.creed)
						{
						case 2:
						case 3:
						case 5:
						case 6:
						case 8:
							break;
						default:
							Textures.tex[Consumables.consumableTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc + new Vector2(15f, -104f), 0), this.sanctuary.imgIdx, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.55f, 0f, 1f, 1f, 1f, 0.1f * alpha);
							break;
						}
						SpriteTools.End();
						SpriteTools.BeginAlpha();
						break;
					}
					}
				}
			}
		}

		/// <summary>
		/// Draws the sanctuary's central icon and its claim flash and glow; unlike the other layers
		/// it also handles shrines.
		/// </summary>
		internal void Draw(float alpha)
		{
			// Shrine icons always use frame 71, and desecration fading does not apply to them.
			if (this.sanctuary.shrine)
			{
				// The icon is skipped until the consumable texture has loaded, but the glow below
				// is still drawn.
				if (Textures.tex[Consumables.consumableTexIdx].IsLoaded())
				{
					Textures.tex[Consumables.consumableTexIdx].Draw(ScrollManager.GetScreenLoc(this.sanctuary.loc, 0), 71, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha);
				}
				Vector2 glowLoc = this.sanctuary.loc + new Vector2(0f, -30f);
				// For a shrine, nothing glows until claimFrame rises above 0.
				if (this.sanctuary.claimFrame > 0f)
				{
					if (this.sanctuary.claimFrame < 1f)
					{
						// The flash fades and grows as claimFrame rises: at 0.25 it draws at 0.75
						// alpha and (2 + 0.25) * 2 = 4.5 times the depth scale.
						float flashAlpha = 1f - this.sanctuary.claimFrame;
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(glowLoc, 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (2f + this.sanctuary.claimFrame) * 2f, 0f, 1f, 0.8f, 0.6f, flashAlpha * alpha);
					}
					// The steady glow ramps in over the first half of the claim, reaching full
					// strength at claimFrame 0.5, and is always drawn at a tenth of that.
					float glowAlpha = this.sanctuary.claimFrame * 2f;
					if (glowAlpha > 1f)
					{
						glowAlpha = 1f;
					}
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(glowLoc, 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f, 0f, 1f, 0.8f, 0.6f, glowAlpha * 0.1f * alpha);
					// A shrine that has started being claimed also gets a candle at its location.
					CharDrawEffects.DrawCandle(ScrollManager.GetScreenLoc(this.sanctuary.loc, 0), ScrollManager.cannedDepth[0] * 0.5f * alpha);
				}
			}
			else if (this.sanctuary.creed != 0)
			{
				if (this.sanctuary.desecrationFrame > 1f)
				{
					alpha -= (this.sanctuary.desecrationFrame - 1f) * 0.2f;
					if (alpha < 0f)
					{
						return;
					}
				}
				if (Textures.tex[Consumables.consumableTexIdx].IsLoaded())
				{
					Textures.tex[Consumables.consumableTexIdx].Draw(ScrollManager.GetScreenLoc(this.sanctuary.loc, 0), this.sanctuary.imgIdx, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha);
				}
				Vector2 glowLoc = this.sanctuary.loc + new Vector2(0f, -30f);
				// Without a shrine's claimFrame check, a sanctuary at claimFrame 0 shows the flash
				// at full alpha and no steady glow.
				if (this.sanctuary.claimFrame < 1f)
				{
					float flashAlpha = 1f - this.sanctuary.claimFrame;
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(glowLoc, 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (2f + this.sanctuary.claimFrame) * 2f, 0f, 1f, 0.8f, 0.6f, flashAlpha * alpha);
				}
				float glowAlpha = this.sanctuary.claimFrame * 2f;
				if (glowAlpha > 1f)
				{
					glowAlpha = 1f;
				}
				Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(glowLoc, 0), 0, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f, 0f, 1f, 0.8f, 0.6f, glowAlpha * 0.1f * alpha);
			}
		}

		/// <summary>
		/// Draws the front pieces of each merchant stall so they overlap characters; the layout
		/// matches the stall position used by DrawBack.
		/// </summary>
		internal void DrawFore(float alpha)
		{
			if (this.sanctuary.shrine)
			{
				return;
			}
			if (this.sanctuary.creed != 0)
			{
				if (this.sanctuary.desecrationFrame > 1f)
				{
					alpha -= (this.sanctuary.desecrationFrame - 1f) * 0.2f;
					if (alpha < 0f)
					{
						return;
					}
				}
				for (int i = 0; i < 4; i++)
				{
					Vector2 pilgrimLoc = this.sanctuary.GetPilgrimLoc(i);
					pilgrimLoc.Y = (float)((this.sanctuary.bottom + 1) * 32);
					// Each merchant type maps to one front frame; types 4 and 7 share frame 85,
					// with type 7 mirrored, and unlisted types draw nothing.
					switch (this.sanctuary.merchant[i])
					{
					case 3:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 79, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 2:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 84, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 4:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 85, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 6:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 129, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 7:
						Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 85, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 5:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 127, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					case 1:
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pilgrimLoc, 0), 86, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, 0f, 1f, 1f, 1f, 1f * alpha * this.sanctuary.sanctuaryChar[i].settingAlpha);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Draws distant creed scenery, mostly at scroll layer 5 so it moves with that layer's
		/// parallax; creed 2 and parts of creed 8 use layer 0.
		/// </summary>
		internal void DrawMapBack(float alpha)
		{
			if (this.sanctuary.shrine)
			{
				return;
			}
			if (this.sanctuary.creed != 0)
			{
				if (this.sanctuary.desecrationFrame > 1f)
				{
					alpha -= (this.sanctuary.desecrationFrame - 1f) * 0.2f;
					if (alpha < 0f)
					{
						return;
					}
				}
				// Same clamp as DrawBack, applied here after the desecration fade check.
				float claimFade = this.sanctuary.claimFrame;
				if (claimFade > 1f)
				{
					claimFade = 1f;
				}
				Vector2 anchor = new Vector2(((float)this.sanctuary.right + (float)this.sanctuary.left) / 2f + 0.5f, (float)this.sanctuary.top - 1f) * new Vector2(64f, 32f);
				int creed = this.sanctuary.creed;
				switch (creed)
				{
				// Like DrawBack's creed 3 set, but 200 px apart, 100 px higher, and with the sway
				// phase shifted by 3.
				case 3:
					for (int i = 0; i < 3; i++)
					{
						float sideOffset = 200f;
						Vector2 spriteLoc = anchor;
						if (i == 1)
						{
							spriteLoc = anchor + new Vector2(-sideOffset, 50f);
						}
						if (i == 2)
						{
							spriteLoc = anchor + new Vector2(sideOffset, 50f);
						}
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(spriteLoc + new Vector2(0f, -100f), 5), 87 + i, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * 1.2f, (float)Math.Cos(MapMgr.map.delta + (float)i + 3f) * 0.01f, 1f, 1f, 1f, claimFade * alpha);
					}
					return;
				// One upright frame 117 far below the anchor, then three mirrored frame 118
				// sprites tilted by -1, 0 and 1 radian.
				case 4:
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 580f), 5), 117, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * 1.2f, 0f, 1f, 1f, 1f, claimFade * alpha);
					for (int j = -1; j < 2; j++)
					{
						Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(anchor + new Vector2((float)j * 300f, 100f), 5), 118, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * 0.9f, (float)j, 1f, 1f, 1f, claimFade * alpha);
					}
					return;
				}
				// Three sprites 500 px below the anchor: frame 115 in the centre and frame 116 at
				// 250 px to each side.
				if (creed == 1)
				{
					for (int k = 0; k < 3; k++)
					{
						float sideOffset = 250f;
						Vector2 spriteLoc = anchor + new Vector2(0f, 500f);
						if (k == 1)
						{
							spriteLoc = anchor + new Vector2(-sideOffset, 500f);
						}
						if (k == 2)
						{
							spriteLoc = anchor + new Vector2(sideOffset, 500f);
						}
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(spriteLoc, 5), (k == 0) ? 115 : 116, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * 1.2f, 0f, 1f, 1f, 1f, claimFade * alpha);
					}
					return;
				}
				// Only creed 2 draws here among creeds other than 1, 3, 4 and 8, with a single
				// frame 90 at layer 0.
				if (creed != 8)
				{
					if (creed == 2)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 500f), 0), 90, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.9f, 0f, 1f, 1f, 1f, claimFade * alpha);
						return;
					}
					return;
				}
				else
				{
					// Creed 8 draws its pillars twice: pass 0 with alpha blending at scale 0.8 and
					// a steady fade, pass 1 additive at scale 0.9 with pulsing alpha and spinning
					// rays.
					for (int n = 0; n < 2; n++)
					{
						if (n == 1)
						{
							SpriteTools.End();
							SpriteTools.BeginAdditive();
						}
						float pillarScale = 0.8f;
						float pillarAlpha = claimFade;
						if (n == 1)
						{
							// In the additive pass alpha follows cosine between 0 and claimFade,
							// and each later piece re-phases it so pieces pulse out of step.
							pillarAlpha = claimFade * ((float)Math.Cos(this.sanctuary.frame * 1f) * 0.5f + 0.5f);
							pillarScale = 0.9f;
							// Each ray draws frame 21 twice, a large copy at half alpha and a
							// smaller one at 2.5 times alpha; spin rates are frame times -0.5, 0.5
							// and 1.5, with the smaller copy turning 1.4 times faster.
							for (int ray = 0; ray < 3; ray++)
							{
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 21, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * pillarScale * 1.6f, this.sanctuary.frame * ((float)ray - 0.5f), 1f, 1f, 1f, alpha * 0.5f);
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(anchor + new Vector2(0f, 250f), 0), 21, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * pillarScale * 1.1f, this.sanctuary.frame * ((float)ray - 0.5f) * 1.4f, 1f, 1f, 1f, alpha * 2.5f);
							}
						}
						// Pillar 0 is the centre, 1 the left and 2 the right; the far pieces use
						// frame 136, while near pieces use frame 135 for the centre and frame 136
						// for the sides.
						for (int pillar = 0; pillar < 3; pillar++)
						{
							float pillarSpacing = 200f;
							Vector2 pillarLoc = anchor;
							if (pillar == 1)
							{
								pillarLoc = anchor + new Vector2(-pillarSpacing, 0f);
							}
							if (pillar == 2)
							{
								pillarLoc = anchor + new Vector2(pillarSpacing, 0f);
							}
							// Side pillars (1 and 2) have a far pair, upright and flipped by
							// π, at depth 5. The centre one is skipped there.
							if (pillar > 0)
							{
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pillarLoc + new Vector2(0f, 600f), 5), (pillar != 0) ? 136 : 135, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * pillarScale, 0f, 1f, 1f, 1f, pillarAlpha * alpha);
								if (n == 1)
								{
									// The phase offsets 1 to 4 plus the pillar index give each
									// piece a different point in the pulse.
									pillarAlpha = claimFade * ((float)Math.Cos(this.sanctuary.frame + (float)pillar + 1f) * 0.5f + 0.5f);
								}
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pillarLoc + new Vector2(0f, -100f), 5), (pillar != 0) ? 136 : 135, new Vector2(1f, 1f) * ScrollManager.cannedDepth[5] * pillarScale, 3.1415927f, 1f, 1f, 1f, pillarAlpha * alpha);
							}
							// The near set is pulled in to 140 px; because pillarLoc is reassigned
							// only for 1 and 2, the centre piece stays at the anchor.
							pillarSpacing = 140f;
							if (pillar == 1)
							{
								pillarLoc = anchor + new Vector2(-pillarSpacing, 0f);
							}
							if (pillar == 2)
							{
								pillarLoc = anchor + new Vector2(pillarSpacing, 0f);
							}
							if (n == 1)
							{
								pillarAlpha = claimFade * ((float)Math.Cos(this.sanctuary.frame + (float)pillar + 2f) * 0.5f + 0.5f);
							}
							if (pillar == 0)
							{
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pillarLoc + new Vector2(0f, -100f), 0), (pillar != 0) ? 136 : 135, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * pillarScale, 3.1415927f, 1f, 1f, 1f, pillarAlpha * alpha);
							}
							if (n == 1)
							{
								pillarAlpha = claimFade * ((float)Math.Cos(this.sanctuary.frame + (float)pillar + 3f) * 0.5f + 0.5f);
							}
							// Near pillar base, 600 px below the anchor for the centre and 550 px
							// for the sides.
							Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pillarLoc + new Vector2(0f, 600f + ((pillar > 0) ? -50f : 0f)), 0), (pillar != 0) ? 136 : 135, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * pillarScale, 0f, 1f, 1f, 1f, pillarAlpha * alpha);
							if (n == 1)
							{
								pillarAlpha = claimFade * ((float)Math.Cos(this.sanctuary.frame + (float)pillar + 4f) * 0.5f + 0.5f);
							}
							if (pillar > 0)
							{
								// Side pillars get a flipped near top at -50 px, while the
								// centre's flipped top sits at -100 px.
								Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(pillarLoc + new Vector2(0f, -50f), 0), (pillar != 0) ? 136 : 135, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * pillarScale, 3.1415927f, 1f, 1f, 1f, pillarAlpha * alpha);
							}
						}
						// Returns the batch to alpha blending after the additive pass so later
						// drawing is unaffected.
						if (n == 1)
						{
							SpriteTools.End();
							SpriteTools.BeginAlpha();
						}
					}
					return;
				}
			}
		}
	}
}
