/*
 * Applies a trial display mode and asks the player to keep it before a countdown runs out. Init
 * stores the requested width, height, fullscreen flag, vsync and frame-rate cap, applies them at
 * once through Game1.SetResolution and starts the countdown at 15. SelectedUpdate lowers the
 * countdown by Game1.frameTime; at zero or below it moves to level 20 and calls the parameterless
 * Game1.SetResolution. Accepting copies the stored values into ConfigMgr and writes them. The
 * Cancel item and Cancel make the same parameterless SetResolution call and transition as the
 * timeout, without saving.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.hud;
using ProjectTower.player;
using ProjectTower.menu.levels;
using ProjectTower.gamestate;
using ProjectTower.hud.notes;
using ProjectTower.config;

namespace ProjectTower.menu.levels
{
    public class AcceptVideo : MenuLevel
    {
        /// <summary>
        /// Countdown set to 15 by Init and lowered in each SelectedUpdate; it is drawn truncated to
        /// an int, so 14.7 shows as 14.
        /// </summary>
        float timeOut;
        /// <summary>
        /// Select switches on selected, so these ids must match each item's index in the array the
        /// constructor builds.
        /// </summary>
        public const int ACCEPT = 0, CANCEL = 1;

        /// <summary>
        /// Pending settings kept by Init for the ACCEPT branch; fullscreen goes to
        /// ConfigMgr.fullScreen as-is, while vsync is turned into 1 or 0 there.
        /// </summary>
        public int width, height, fullscreen;
        public bool vsync;
        public int framerate;

        public AcceptVideo()
        {
            title = DialogEdit.LocStrings.GetLocString(224);
            item = new MenuItem[] { new MenuItem(ACCEPT,
                DialogEdit.LocStrings.GetLocStr(222)), new MenuItem(CANCEL, DialogEdit.LocStrings.GetLocStr(99))};
            hijackDraw = true;
            horizontalButtons = true;
            // Level 20 here is the same level that every exit path of this dialog transitions to.
            showParent = 20;
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            // In play the panel is drawn unscaled (the caller's scale holds the HD factor); on the
            // front end it follows the HD factor.
            float hdFactor = 1f;
            if (GameStateManager.gameState != GameStateManager.GAME_STATE_PLAYING)
            {
                hdFactor = MapEdit.ScrollManager.GetHdFactor();
            }
            // The panel is 400 by 200 base units; at scale 1 and hdFactor 1.5 it is 600 by 300,
            // centred by subtracting half of each size from the screen centre.
            int width = (int)(400 * scale * hdFactor);
            int height = (int)(200 * scale * hdFactor);
            Rectangle outer = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);
            InterfaceRender.DrawRect(outer, alpha);
            // Four corner ornaments: i % 2 picks the left or right edge and i / 2 the top or
            // bottom, so i = 3 anchors at (outer.Right, outer.Bottom) with origin (384, 320) and
            // both flips, mirroring one source region into every corner.
            for (int i = 0; i < 4; i++)
            {
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2(((i % 2 == 0) ? (outer.X) : (outer.Right)), (i / 2 == 0) ? (outer.Y) : (outer.Bottom)),
                    new Rectangle(128, 128, 448, 384), new Color(1, 1, 1, alpha*.45f), 0,
                    new Vector2(64 + ((i % 2 == 0) ? (0) : (320)), 64 + ((i / 2 == 0) ? 0 : 256)), .65f*scale, ((i % 2 == 0) ? (SpriteEffects.None) : (SpriteEffects.FlipHorizontally)) |
                    ((i / 2 == 0) ? (SpriteEffects.None) : (SpriteEffects.FlipVertically)), 1f);
            }
            Text.DrawText(title, new Vector2(outer.Center.X, outer.Y + 40f * scale * hdFactor), new Color(1, 1, 1, alpha), 0.55f * scale * hdFactor, 1);
            // Shows the remaining countdown, truncated toward zero.
            Text.DrawScore((int)timeOut, new Vector2(outer.Center.X, outer.Y + 80f * scale * hdFactor), new Color(1, 1, 1, alpha), 0.55f * scale * hdFactor, 1);
            Rectangle vRect = outer;
            vRect.X = (int)(vRect.Center.X - 100 * scale * hdFactor);
            vRect.Y = (int)(vRect.Y + 78 * scale * hdFactor);
            Vector2 baseLoc = new Vector2(vRect.X + 4 * scale * hdFactor, vRect.Y + 17 * scale * hdFactor);
            // Buttons sit at fractions (i + 1) / (n + 1) of the panel width; with two items that
            // is one third and two thirds, 142 base units below the top.
            for (int i = 0; i < item.Length; i++)
            {
                // The hit box is as wide as the label measured at size 0.65, centred on the label,
                // and 38 units tall starting 18 units above it.
                int width2 = (int)(Text.GetStringSpace(item[i].str[0], 0.65f, p, 0)*scale*hdFactor);
                baseLoc = new Vector2(outer.X + outer.Width * ((1f + (float)i) / ((float)item.Length + 1f)), outer.Y + 142*scale*hdFactor);
                Text.DrawText(item[i].str[0], baseLoc, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale * hdFactor, 1);
                Rectangle mRect = new Rectangle((int)baseLoc.X - width2/2, (int)(baseLoc.Y - 18 * scale * hdFactor), width2, (int)(38 * scale * hdFactor));
                // Hovering makes this button the selection; a click only sets p.keyQueueAccept
                // instead of calling Select here.
                if (MouseMgr.IsMouseInRect(p, mRect))
                {
                    selected = i;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }
                // The highlight's alpha follows the item's sel value, and the label's alpha runs
                // from 0.5 to 1 with it.
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(mRect, alpha * item[i].sel * 0.85f, 1);
                }
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(Player p)
        {
            // Runs on every update while this level is selected; once the countdown passes zero it
            // takes the same steps as the Cancel item.
            timeOut -= Game1.frameTime;
            if (timeOut <= 0)
            {
                p.menuMgr.DoLevelTrans(20);
                Game1.SetResolution();
            }
            base.SelectedUpdate(p);
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case ACCEPT:
		            // Init already applied this mode, so accepting makes no SetResolution call;
		            // these lines only copy the values into ConfigMgr and write them.
		            ConfigMgr.displayWidth = width;
                    ConfigMgr.displayHeight = height;
                    ConfigMgr.fullScreen = fullscreen;
                    ConfigMgr.vSync = vsync ? 1 : 0;
                    ConfigMgr.frameRateCap = framerate;
                    ConfigMgr.Write();
                    p.menuMgr.DoLevelTrans(20);
                    break;
                case CANCEL:
                    p.menuMgr.DoLevelTrans(20);
                    Game1.SetResolution();
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // No ConfigMgr values are touched, so the stored settings stay as they were before
            // Init.
            Game1.SetResolution();
            p.menuMgr.DoLevelTrans(20);
            base.Cancel(p, o);
        }

        /// <summary>
        /// Must run each time the dialog opens: it applies the mode now and restarts the countdown,
        /// and without it a timeout left at zero or below would end the dialog on the first update.
        /// </summary>
        internal void Init(int width, int height, int fullscreen, bool vsync, int framerate)
        {
            this.width = width;
            this.height = height;
            this.fullscreen = fullscreen;
            this.vsync = vsync;
            this.framerate = framerate;
            Game1.SetResolution(width, height, fullscreen, vsync, framerate);
            timeOut = 15;
        }
    }
}
