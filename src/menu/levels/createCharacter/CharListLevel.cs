/*
 * Lists up to ten saved characters in a two-column grid and lets the player load one. Each slot
 * shows the name, level, play time, challenge and new-game-plus markers, and an animated portrait.
 * Init copies labels from Game1.charSaveList into the items, SelectedUpdate animates every saved
 * character, and SelectedDraw lays out the slots, handles mouse picks and draws portraits by
 * briefly repointing the shared ScrollManager camera. Each read of the save list is made under a
 * Monitor lock on charSaveSemaphore with a 1000 ms timeout. Drawing and updating stop early while
 * StorageJobMgr is busy.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.player;
using ProjectTower.hud;
using MapEdit;
using ProjectTower.character.draw;
using ProjectTower.texturesheet;
using ProjectTower.particles;
using ProjectTower.storage;
using ProjectTower.gamestate;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.menu.levels.createCharacter
{
    public class CharListLevel : MenuLevel
    {
        /// <summary>
        /// Zoom used while drawing portraits; SelectedDraw nudges it each frame until slot 0's
        /// portrait lands where its frame expects, and it keeps its value between frames.
        /// </summary>
        float scrollAdjust;
        public CharListLevel()
        {
            // Ten items, one per save slot; the same count is hard-coded in Init and
            // SelectedUpdate.
            this.item = new MenuItem[10];

            for (int i = 0; i < this.item.Length; i++)
            {
                this.item[i] = new MenuItem(i, DialogEdit.LocStrings.GetLocStr(206));
            }

            this.hijackDraw = true;

            this.buttonColumns = true;
            this.title = DialogEdit.LocStrings.GetLocString(207);
        }

        /// <summary>
        /// Must run after the save list is filled and before this level is drawn: SelectedDraw
        /// reads str[1] to str[4] of each existing slot, and only this method fills them. Empty
        /// slots get a fresh item with the placeholder text, so a slot emptied since the last call
        /// loses its old labels.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < 10; i++)
            {
                if (Game1.charSaveList.charSaveChar[i].exists)
                {
                    // The fourth entry is null on a first playthrough, "NG+" when
                    // playthroughNumber is 1 and "NG+" plus the number after that, so 2 gives
                    // "NG+2". SelectedDraw tests it for null and compares the fifth entry against
                    // the literal "Enhanced", so those strings must stay in step.
                    item[i].str = new StringBuilder[]
                    {
                        new StringBuilder(Game1.charSaveList.charSaveChar[i].p.name),
                        new StringBuilder(DialogEdit.LocStrings.GetLocStr(247) + " " + Game1.charSaveList.charSaveChar[i].p.stats.level),
                        Game1.charSaveList.charSaveChar[i].p.elapsedTimeStr,
                        Game1.charSaveList.charSaveChar[i].p.playthroughNumber > 0 ? Game1.charSaveList.charSaveChar[i].p.playthroughNumber == 1 ? 
                        new StringBuilder("NG+") : new StringBuilder("NG+" + Game1.charSaveList.charSaveChar[i].p.playthroughNumber) : null,
                        new StringBuilder(Game1.charSaveList.charSaveChar[i].p.isEnhanced ? "Enhanced" : "Classic")
                    };

                    // Long names are cut so they fit the slot: a 12-character name becomes its
                    // first 9 characters plus "...", while a name of exactly 10 is kept whole.
                    if (item[i].str[0].Length > 10)
                        item[i].str[0] = new StringBuilder(item[i].str[0].ToString().Substring(0, 9) + "...");
                }
                else
                    item[i] = new MenuItem(i, DialogEdit.LocStrings.GetLocStr(206));
            }
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            
            // Cape and robe projections are set for the full screen before any portrait is drawn.
            CharRobeVertexBufferDraw.SetProjection(ScrollManager.screenSize);
            CharCapeVertexBufferDraw.SetProjection(ScrollManager.screenSize);
            float hdFactor = ScrollManager.GetHdFactor();
            int width = (int)(640*hdFactor);
            int height = (int)(480*hdFactor);

            Rectangle editRect = new Rectangle((int)ScrollManager.screenSize.X / 2 - width / 2,
                                        (int)ScrollManager.screenSize.Y / 2 - height / 2, width, height);

            InterfaceRender.DrawRect(editRect, alpha, 4);

            

            Text.DrawText(this.title, new Vector2(editRect.Center.X, editRect.Y + 30*hdFactor), new Color(1, 1, 1, alpha), 
                .55f*hdFactor);
            InterfaceRender.DrawRect(new Rectangle(editRect.X, editRect.Bottom+(int)(5*hdFactor),editRect.Width, (int)(50*hdFactor)), alpha, 4);
            Text.DrawText(InvPicker.strs[79],
                new Vector2(editRect.X + 20*hdFactor, editRect.Bottom + 30*hdFactor), 
                new Color(1, 1, 1, alpha), .45f*hdFactor, 0, p, 1);

            Text.DrawText(InvPicker.strs[147],
                new Vector2(editRect.X + 250*hdFactor, editRect.Bottom + 30*hdFactor),
                new Color(1, 1, 1, alpha), .45f*hdFactor, 0, p, 1);

            Text.DrawText(InvPicker.strs[99],
                new Vector2(editRect.X + 480*hdFactor, editRect.Bottom + 30*hdFactor),
                new Color(1, 1, 1, alpha), .45f*hdFactor, 0, p, 1);

            // While a storage job runs, only the frame, title and footer are drawn; the slots, the
            // camera change and the base call are all skipped.
            if (StorageJobMgr.busy)
                return;
            // The shared camera is saved here and restored after the loop, so the rest of the
            // frame draws with the scroll and zoom it had.
            Vector2 oScroll = ScrollManager.scroll;
            float oZoom = ScrollManager.zoom;
            ScrollManager.zoom = scrollAdjust;
            ScrollManager.UpdateCannedValues();

            // Set during slot 0 once its portrait is aligned and left true for the later slots, so
            // on a given frame either every existing slot's portrait may be drawn or none is.
            bool adjusted = false;
            for (int i = 0; i < item.Length; i++)
            {
                // Slots fill two columns of five: i / 5 picks the column and i % 5 the row, so
                // slot 7 sits 326 across and 216 down (times hdFactor) from the box corner.
                Vector2 perPos = new Vector2(editRect.X + 16*hdFactor + ((i / 5) * 310)*hdFactor, editRect.Y + 56*hdFactor + (i % 5) * 80*hdFactor);

                // If the lock isn't taken within a second, this slot's text is skipped for the
                // frame instead of blocking.
                if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                {
                    try
                    {



                        if (Game1.charSaveList.charSaveChar[i].exists)
                        {
                            Text.DrawText(item[i].str[0], perPos + new Vector2(50,24)*hdFactor, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * .5f)), .55f*hdFactor, 0, 130*scale*hdFactor);
                            Text.DrawText(item[i].str[1], perPos + new Vector2(50,48)*hdFactor, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * .5f)), .55f*hdFactor, 0);
                            Text.DrawText(item[i].str[2], perPos + new Vector2(270,48)*hdFactor, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * .5f)), .55f*hdFactor, 2);
                            bool hasChallenge = false;
                            // The marker shows for challenge mode or a seed above -1, and it is
                            // drawn at half alpha when a new-game-plus label sits beside it.
                            if (Game1.charSaveList.charSaveChar[i].challengeMode || Game1.charSaveList.charSaveChar[i].p.seed > -1)
                            {
                                hasChallenge = true;
                                SpriteTools.sprite.Draw(Text.texture, perPos + new Vector2(245, 24)*hdFactor, new Rectangle(768, 576, 128, 128),
                                new Color(1, 1, 1,item[i].str[3] != null ? alpha*0.5f : alpha), 0, new Vector2(64, 64), .25f*hdFactor,
                                SpriteEffects.None, 1);
                            }
                            StringBuilder str = new StringBuilder("");
                            if (item[i].str[3] != null)
                                str = item[i].str[3];
                            string strr = str.ToString();
                            // Horizontal anchor for the new-game-plus label, moved 20 units left
                            // when the challenge marker takes that spot.
                            float adjust = 251*hdFactor;
                            {
                                str = new StringBuilder(strr);
                                if (hasChallenge)
                                    adjust -= 20*hdFactor;
                            }

                            

                            Text.DrawText(str, perPos + new Vector2(adjust, 24*hdFactor), new Color(1, 1, 0, alpha),
                                .55f*hdFactor, 2);
                            if (item[i].str[4].ToString() == "Enhanced")
                            {
                                // The badge sits left of the label: 6 units left of the anchor, 47
                                // more when any NG+ text is shown and 12 more when that text has a
                                // number, so "NG+2" puts it 65 units left.
                                Vector2 pLoc = perPos + new Vector2(adjust - 6*hdFactor, 24*hdFactor);

                                if (strr.Contains("NG+"))
                                    pLoc.X -= 47 * hdFactor;
                                if (strr.Length > 3)
                                    pLoc.X -= 12 * hdFactor;

                                float pScale = 0.25f*hdFactor;
                                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pLoc, 0, new Vector2(pScale, pScale), 0, 1, 1, 0, alpha);
                                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pLoc, 0, new Vector2(pScale, pScale), 0, 1, 1, 0, alpha);
                                ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pLoc, 0, new Vector2(pScale, pScale), 0, 1, 1, 0, alpha);

                                Vector2 strLoc = new Vector2(pLoc.X - 5*hdFactor, pLoc.Y);
                                Text.DrawText(new StringBuilder("E"), strLoc, new Color(0, 0, 0, alpha), 0.55f*hdFactor, 1);

                            }
                            // A creed icon is drawn only when the saved index is not negative.
                            if (Game1.charSaveList.charSaveChar[i].p.currentCreedIdx > -1)
                                InterfaceRender.DrawCreed(Game1.charSaveList.charSaveChar[i].p.currentCreedIdx,
                                perPos + new Vector2(265, 24)*hdFactor, .45f*hdFactor, alpha);
                        }
                        else {
                            Text.DrawText(item[i].str[0], perPos + new Vector2(140,36)*hdFactor,
                            new Color(1, 1, 1, alpha * (0.5f + item[i].sel * .5f)), .55f*hdFactor, 1);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                    }
                }

                // Hit box for the whole slot, 290 by 78 units from the slot's top-left corner.
                Rectangle pRect = new Rectangle((int)(perPos.X), (int)(perPos.Y), (int)(290*hdFactor), (int)(78*hdFactor));
                bool clicking = false;
                // Mouse input is handled only while level 15 is current. A first click on a slot
                // selects it, and a second click on the already selected slot queues an accept; a
                // right click selects the slot and queues the Y option.
                if (p.menuMgr.curLev == 15 && ProjectTower.hud.MouseMgr.IsMouseInRect(p, pRect))
                {
                    clicking = true;
                    if (ProjectTower.hud.MouseMgr.isClick)
                    {
                        if (selected != i)
                        {
                            selected = i;
                        }
                        else
                        {
                            p.keyQueueAccept = true;
                        }
                    }
                    if (ProjectTower.hud.MouseMgr.isRightClick)
                    {
                        if (selected != i)
                        {
                            selected = i;
                        }
                        p.keyQueueYOption = true;
                    }
                }
                if (clicking)
                    ProjectTower.hud.InterfaceRender.DrawRect(pRect, (alpha * .5f + 0.1f), 1);
                // The outline always has at least 0.1 alpha and brightens with the item's sel
                // value.
                InterfaceRender.DrawRect(pRect, (alpha * item[i].sel * 0.85f) + 0.1f, 1);
                
                // Portraits are drawn only once the level is nearly faded in.
                if (alpha > 0.8f)
                {
                    // The camera is pointed so that the world origin maps to the portrait spot 32
                    // by 70 units inside the slot, and the character is then placed at that
                    // origin.
                    ScrollManager.scroll = perPos + new Vector2(32,70)*hdFactor - ScrollManager.screenSize * .5f; ;
                    
                    ScrollManager.scroll = -ScrollManager.scroll * 1.5f;
                    
                    Vector2 gLoc = ScrollManager.GetScreenLoc(new Vector2(0, 0), 0);

                    // Slot 0 tunes scrollAdjust: 1% of the horizontal error is added each frame,
                    // so an error of 10 pixels raises the zoom by 0.1, and alignment counts as
                    // reached once the error is under a quarter pixel.
                    if (i == 0)
                    {
                        float diff = gLoc.X - (perPos.X+32*hdFactor);
                        scrollAdjust += diff * 0.01f;
                        if (diff > -0.25f && diff < 0.25f)
                            adjusted = true;
                    }

                    if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                    {
                        try
                        {
                            if (Game1.charSaveList.charSaveChar[i].exists)
                            {
                                Game1.charSaveList.charSaveChar[i].c.equipment.active = true;
                                Game1.charSaveList.charSaveChar[i].c.loc = new Vector2(0, 0);
                                if (adjusted)
                                    Game1.charSaveList.charSaveChar[i].c.draw.Draw(ScrollManager.GetScreenLoc(new Vector2(0, 0), 0),
                                        ScrollManager.cannedDepth[0]*hdFactor, -1, false);
                                if (Game1.charSaveList.charSaveChar[i].deadForever)
                                {
                                    ProjectTower.hud.InterfaceRender.DrawIcon(21, perPos + new Vector2(30, 34)*hdFactor, .8f*hdFactor, alpha);
                                }
                            }
                        }
                        finally
                        {
                            Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                        }
                    }
                }
                

            }
            ScrollManager.scroll = oScroll;
            ScrollManager.zoom = oZoom;
            ScrollManager.UpdateCannedValues();
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        /// <summary>
        /// Loads the selected slot only if it holds a character that is not dead forever, storing
        /// the slot in the main player's dataIdx before the special transition; otherwise only the
        /// base Select runs.
        /// </summary>
        public override void Select(Player p, int o)
        {
            if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
            {
                try
                {
                    if (Game1.charSaveList.charSaveChar[selected].exists)
                    {
                        if (!Game1.charSaveList.charSaveChar[selected].deadForever)
                        {
                            GameStateManager.GetMainPlayer().dataIdx = selected;
                            p.menuMgr.DoSpecialTrans(1);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                }
            }
            base.Select(p, o);
        }

        /// <summary>
        /// Advances each saved character's idle animation, cape, charm and cloth once per update so
        /// the portraits move; as in drawing, it returns before the base call while storage is
        /// busy.
        /// </summary>
        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            if (StorageJobMgr.busy)
                return;
            for (int i = 0; i < 10; i++)
            {
                if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                {
                    try
                    {
                        if (Game1.charSaveList.charSaveChar[i].exists)
                        {
                            Game1.charSaveList.charSaveChar[i].c.anim.SetAnimation("idle");
                            Game1.charSaveList.charSaveChar[i].c.anim.Update(Game1.frameTime, false);
                            Game1.charSaveList.charSaveChar[i].c.draw.updateCape = true;
                            Game1.charSaveList.charSaveChar[i].c.draw.updateCharm = true;
                            if (Game1.charSaveList.charSaveChar[i].c.draw.charCloth != null)
                                for (int j = 0; j < Game1.charSaveList.charSaveChar[i].c.draw.charCloth.Length; j++)
                                    Game1.charSaveList.charSaveChar[i].c.draw.charCloth[j].Update();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                    }
                }
                
            }

            // Pressing Y while no transition is running opens level 26, but only for a slot that
            // holds a character.
            if (p.menuMgr.transMode == 0 && p.keyYToggle)
            {
                if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                {
                    try
                    {
                        if (Game1.charSaveList.charSaveChar[selected].exists)
                        {
                            p.menuMgr.DoLevelTrans(26);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                    }
                }
            }
            base.SelectedUpdate(p);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(1);
            base.Cancel(p, o);
        }
    }
}
