/*
 * Shows a list of six starting-supply choices over the CreateCharacter at menuLevel[3]. The labels
 * come from the first six SuppliesCatalog entries. While transMode is 0, each update writes
 * selected into cc.startingSupplies, runs cc's own update and, when the choice has changed,
 * refreshes each cloth piece of the preview. Hovering a row in draw also sets
 * needsEquipmentUpdate. Select calls ConfirmChange and Cancel calls CancelChange, and both return
 * to level 3.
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
using ProjectTower.map;

namespace ProjectTower.menu.levels
{
    public class SelectSupplies : MenuLevel
    {

        public SelectSupplies()
        {
            showParent = 3;
            hijackDraw = true;
            // Needs at least six SuppliesCatalog entries; fewer would make the constructor index
            // past the catalog.
            item = new MenuItem[6];
            for (int i = 0; i < 6; i++)
            {
                item[i] = new MenuItem(i, SuppliesCatalog.supplies[i].name.ToString());
            }
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            float hdFactor = MapEdit.ScrollManager.GetHdFactor();
            float height = 36f * hdFactor;
            bool drawn = false;
            int width = (int)(200f * hdFactor);
            // Six rows of 36 units each make 216 at hdFactor 1. The panel's top is found by
            // subtracting this height, so its bottom stays at screen centre minus 131 units plus
            // CreateCharacter.LINE times 9, and the list grows upward from there.
            int totalHeight = 6 * (int)height;
            Rectangle mResultRect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2f - width / 2 - 164f * hdFactor - 24f * hdFactor), (int)(MapEdit.ScrollManager.screenSize.Y / 2f - 131f * hdFactor + (int)CreateCharacter.LINE * 9 - totalHeight), (int)(width + 2 * hdFactor), totalHeight);
            InterfaceRender.DrawRect(mResultRect, alpha * 0.95f);
            int extraSpace = 0;
            for (int i = 0; i < 6; i++)
            {
                Rectangle mRect = new Rectangle(mResultRect.X, mResultRect.Y + extraSpace + i * (int)height, (int)(200f * hdFactor), (int)(36f * hdFactor));
                // selected and needsEquipmentUpdate change only when the hovered row differs from
                // the current one, so the flag is set once per change, not on every frame.
                if (MouseMgr.IsMouseInRect(p, mRect))
                {
                    drawn = true;
                    if (selected != i)
                    {
                        selected = i;
                        ((CreateCharacter)p.menuMgr.menuLevel[3]).needsEquipmentUpdate = true;
                    }
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }
                InterfaceRender.DrawRect(mRect, alpha * (0.5f + item[i].sel * 0.5f), 1);
                Text.DrawText(item[i].str[0], new Vector2(mResultRect.X + 4 * hdFactor,
                    mResultRect.Y + extraSpace + 17f * hdFactor + i * height), new Color(1, 1, 1, alpha * (item[i].sel * 0.5f + 0.5f)), 0.55f * hdFactor, 0, 185 * scale * hdFactor);
            }
            // drawn is true when the mouse was over any row this frame; a click anywhere else
            // queues a cancel.
            if (MouseMgr.IsClick(p) && !drawn)
            {
                p.keyQueueCancel = true;
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(Player p)
        {
            if (p.menuMgr.transMode == 0)
            {
                // Reads and drives the parent level directly, so menuLevel[3] must be a
                // CreateCharacter or the cast throws.
                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                int old = cc.startingSupplies;
                cc.startingSupplies = selected;
                cc.SelectedUpdate(p);
                // On the update where the choice changes, each cloth piece gets updateTime 0.1 and
                // one DrawUpdate call.
                if (selected != old)
                {
                    if (cc.createChar.draw.charCloth != null)
                    {
                        for (int i = 0; i < cc.createChar.draw.charCloth.Length; i++)
                        {
                            cc.createChar.draw.charCloth[i].updateTime = 0.1f;
                            cc.createChar.draw.charCloth[i].DrawUpdate();
                        }
                    }
                }
            }
            base.SelectedUpdate(p);
        }

        public override void Select(Player p, int o)
        {
            CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
            // startingSupplies was already set by the updates; ConfirmChange and CancelChange
            // decide whether it is kept.
            cc.ConfirmChange();
            p.menuMgr.DoLevelTrans(3);
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
            cc.CancelChange();
            p.menuMgr.DoLevelTrans(3);
            base.Cancel(p, o);
        }
    }
}
