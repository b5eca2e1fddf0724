/*
 * Draws one player's HUD counters for salt and gold, each with a short-lived "+amount" popup, and
 * a stack of up to seven recent pickups showing item icon and title. The layout is mirrored to the
 * right edge when the player's ID equals the co-op player index, either through the flip-adjust
 * helpers or by choosing the X position directly. The popups fade with per-player frame counters.
 * DrawGoldAndSalt also writes the player's drawGoldOffset, so its result depends on earlier calls.
 * DrawPickups works out a shared fade and then calls DrawPickup once for each shown entry.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.gamestate;
using MapEdit;
namespace ProjectTower.player {
    class PlayerDrawPickups {
        private Player p;
        public PlayerDrawPickups(Player player) { p = player; }
        public void DrawGoldAndSalt(float scale, Rectangle saltRect) {
            float alpha = 1;
            // The popup anchor sits 240 scaled units above the bottom of the screen, and its X is
            // set a few lines below.
            Vector2 goldLoc = new Vector2(0, ScrollManager.screenSize.Y - 240 * scale);

            // The co-op player's HUD is mirrored so that the two players' counters sit on opposite
            // sides.
            bool flip = GameStateManager.coopPlayerIdx == p.ID;


            goldLoc.X = (80) * scale;
            bool Iflip = flip;

            hud.InterfaceRender.DrawRect(hud.InterfaceRender.GetFlipAdjustedRect(saltRect, Iflip), 0.8f * alpha, 4);
            hud.InterfaceRender.DrawSaltIcon(hud.InterfaceRender.GetFlipAdjustedVec(new Vector2(saltRect.X + 16 * scale, saltRect.Center.Y), Iflip), 0.5f * scale, alpha);
            hud.Text.DrawScore(p.drawSalt, hud.InterfaceRender.GetFlipAdjustedVec(new Vector2(saltRect.Right - 14 * scale, saltRect.Bottom - 18 * scale), Iflip), new Color(1, 1, 1, 1 * alpha), 0.5f * scale, Iflip ? 0 : 2);

            // Popup alpha is the frame counter times 2, so it is fully opaque while the counter is
            // at least 0.5 and fades below that; a counter of 0.25 gives alpha 0.5.
            if (p.drawSaltAddFrame > 0) {
                hud.InterfaceRender.DrawSaltIcon(hud.InterfaceRender.GetFlipAdjustedVec(goldLoc, Iflip), 0.5f * scale, p.drawSaltAddFrame * 2 * alpha);
                hud.Text.DrawText(hud.InterfaceRender.CHAR_PLUS, hud.InterfaceRender.GetFlipAdjustedVec(goldLoc + new Vector2(12, 0) * scale, Iflip), new Color(1, 1, 1, p.drawSaltAddFrame * 2 * alpha), 0.5f * scale, flip ? 2 : 0);
                hud.Text.DrawScore(p.drawSaltAdd, hud.InterfaceRender.GetFlipAdjustedVec(goldLoc + new Vector2(34, 0) * scale, Iflip), new Color(1, 1, 1, p.drawSaltAddFrame * 2 * alpha), 0.5f * scale, flip ? 2 : 0);
            }
            // gold
            Rectangle rect = new Rectangle(saltRect.X, (int)(saltRect.Y - 28 * scale), saltRect.Width, saltRect.Height);

            hud.InterfaceRender.DrawGoldIcon(hud.InterfaceRender.GetFlipAdjustedVec(new Vector2(rect.X + 16 * scale, rect.Center.Y), Iflip), 0.5f * scale, alpha);


            hud.Text.DrawScore(p.drawGold, hud.InterfaceRender.GetFlipAdjustedVec(new Vector2(rect.Right - 14 * scale, rect.Bottom - 18 * scale), Iflip), new Color(1, 1, 1, 1 * alpha), 0.5f * scale, Iflip ? 0 : 2);

            
            if (p.drawGoldAddFrame > 0) {

                if (p.drawSaltAddFrame > 0) {
                    // While the salt popup shows, the offset moves halfway toward 1 on each call
                    // (0, 0.5, 0.75, ...), sliding the gold popup sideways off the salt one. At
                    // exactly 0 neither branch runs and the offset holds.
                    p.drawGoldOffset += (1 - p.drawGoldOffset) * 0.5f;

                }
                if (p.drawSaltAddFrame < 0) {
                    p.drawGoldOffset += (0 - p.drawGoldOffset) * 0.5f;
                }


                float shiftAmnt = 100;
                float shiftPlusMult = 10;

                // The slide grows by 10 for each threshold the salt amount passes, to make room
                // for a wider number; 5000 passes 100 and 1000, giving 120.
                if (p.drawSaltAdd > 100)
                    shiftAmnt += shiftPlusMult;
                if (p.drawSaltAdd > 1000)
                    shiftAmnt += shiftPlusMult;
                if (p.drawSaltAdd > 10000)
                    shiftAmnt += shiftPlusMult;
                if (p.drawSaltAdd > 100000)
                    shiftAmnt += shiftPlusMult;


                goldLoc = goldLoc + new Vector2(p.drawGoldOffset * shiftAmnt, 0) * scale;

                hud.InterfaceRender.DrawGoldIcon(hud.InterfaceRender.GetFlipAdjustedVec(goldLoc, Iflip), 0.5f * scale, p.drawGoldAddFrame * 2 * alpha);
                hud.Text.DrawText(hud.InterfaceRender.CHAR_PLUS, hud.InterfaceRender.GetFlipAdjustedVec(goldLoc + new Vector2(12, 0) * scale, Iflip), new Color(1, 1, 1, p.drawGoldAddFrame * 2 * alpha), 0.5f * scale, flip ? 2 : 0);
                hud.Text.DrawScore(p.drawGoldAdd, hud.InterfaceRender.GetFlipAdjustedVec(goldLoc + new Vector2(34, 0) * scale, Iflip), new Color(1, 1, 1, p.drawGoldAddFrame * 2 * alpha), 0.5f * scale, flip ? 2 : 0);
            }
        }
        public void DrawPickups(float scale, bool flip) {
            float width = 0;
            int fil = p.pickup.Count;
            // At most seven entries are shown; any extra entries are neither measured nor drawn.
            if (fil > 7) fil = 7;

            for (int i = 0; i < fil; i++) {
                float w = hud.Text.GetStringSpace(LootEdit.loot.LootCatalog.category[p.pickup[i].category].loot[p.pickup[i].catalogIdx].titleStr, 0.55f, p, 0) + 80;
                if (w > width) width = w;
            }

            float alpha = 1;
            // Fades in over the first 0.25 of pickupFrame and fades out between 2.75 and 3; for
            // example 2.9 gives (3 - 2.9) * 4 = 0.4.
            if (p.pickupFrame < 0.25f) alpha = p.pickupFrame * 4;
            if (p.pickupFrame > 2.75f) alpha = (3 - p.pickupFrame) * 4;
            

            for (int i = 0; i < fil; i++) {
                DrawPickup(i, alpha, scale, flip);
            }
        }
        /// <summary>
        /// Here p is the entry index, so the player is reached through this.p.
        /// </summary>
        public void DrawPickup(int p, float alpha, float scale, bool flip) {
            LootEdit.LootDef loot = LootEdit.loot.LootCatalog.category[this.p.pickup[p].category].loot[this.p.pickup[p].catalogIdx];
            Vector2 loc = new Vector2(60, 220) * scale;
            bool Iflip = this.p.ID == GameStateManager.coopPlayerIdx;
            float width = hud.Text.GetStringSpace(loot.titleStr, 0.44f, this.p, 0) * scale;


            loc.Y = ScrollManager.screenSize.Y - 250 * scale;
            if (GameStateManager.coopPlayerIdx == this.p.ID)
                loc.X = ScrollManager.screenSize.X - 80 * scale;
            else loc.X = 80 * scale;

            // Each entry is raised 40 scaled units per slot. Because f = 1 - inFrame, a new entry
            // with inFrame 1 starts at the base and eases up along a sine curve. f is capped at 1
            // so the rise never overshoots.
            float ind = (p + 1);
            float f = 1 - this.p.pickup[p].inFrame;
            if (f > 1) f = 1;
            ind *= (float)Math.Sin(f * MathHelper.PiOver2);


            // A dim bar, stretched 3 by 0.8, is drawn behind the title and centred on its width.
            texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(loc + new Vector2(width / 2, ind * -40 * scale), 0, new Vector2(3, 0.8f) * scale, 0, 0, 0, 0, alpha * 0.3f);

            // An invIdx of -1 passes a null item to DrawItem.
            hud.InterfaceRender.DrawItem(loc + new Vector2(0, ind * -40 * scale), this.p.pickup[p].invIdx > -1 ? this.p.playerInv.inventory[this.p.pickup[p].invIdx] : null, alpha, 0.45f * scale, this.p, character.CharMgr.GetPlayerCharacter(this.p), false, this.p.pickup[p].count);

            hud.Text.DrawText(loot.titleStr, loc + new Vector2((Iflip ? -28 : 20) * scale, ind * -40 * scale), new Color(1, 1, 1, alpha), 0.55f * scale, Iflip ? 2 : 0);

            // During the entry flash, ifAlpha = sin(inFrame * pi), which peaks at inFrame 0.5.
            // Four sparkles spread across the title width cycle through sprite frames 41 to 49 and
            // spin in alternating directions.
            if (this.p.pickup[p].inFrame > 0) {
                float ifAlpha = (float)Math.Sin(this.p.pickup[p].inFrame * MathHelper.Pi);
                texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(loc + new Vector2((Iflip ? -1 : 1) * width / 2, ind * -40 * scale), 0, new Vector2(3, 0.8f) * scale, 0, 1, 1, 1, ifAlpha * 0.25f);
                for (int i = 0; i < 4; i++) {
                    texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(loc + new Vector2(width * (i / 4f) * (Iflip ? -1 : 1), ind * -40 * scale), 41 + (p + i) % 9, new Vector2(1, 1) * scale, this.p.pickup[p].inFrame * (i % 2 - .5f), 1, 1, 1, ifAlpha * 0.35f);
                }
            }
        }
    }
}
