using ProjectTower.audio;
using ProjectTower.hud;
using ProjectTower.menu.levels.createCharacter;
using ProjectTower.player;
using System.Linq;

namespace ProjectTower.menu.levels
{
    #region Select Class

    /// <summary>
    /// SelectClass is a class picker drawn over the character creation level, which is level 3 and
    /// stays visible beneath it. It lists eight starting classes and draws the whole panel itself.
    /// Hovering a row selects it, and a click outside every row queues cancel. While no transition
    /// runs, SelectedUpdate writes the selected class into the CreateCharacter level every frame so
    /// the preview follows the highlight, and restarts the cloth pieces when the class changes.
    /// Select confirms and Cancel reverts that change on CreateCharacter before going back to level
    /// 3.
    /// </summary>
    public class SelectClass : MenuLevel
    {

        public SelectClass()
        {

            showParent = 3;
            hijackDraw = true;

            // The count is fixed at eight, so ClassCatalog.startingClass needs at least eight
            // entries.
            item = new MenuItem[8];

            for (int i = 0; i < 8; ++i)
            {
                item[i] = new MenuItem(i, ClassCatalog.startingClass[i].name.ToString());
            }

        }

        public override void SelectedDraw(Player p, float alpha, float scale, Microsoft.Xna.Framework.Rectangle dRect)
        {
            float hdFac = MapEdit.ScrollManager.GetHdFactor();

            float y = 36 * hdFac;

            int x = (int)(200 * hdFac);
            // The panel height is eight rows of the truncated row height, so hdFac 1.5 gives rows
            // of 54 and a height of 432.
            int mh = 8 * (int)y;

            Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2 - (x / 2) - 164 * hdFac - 24 * hdFac), 
                (int)(MapEdit.ScrollManager.screenSize.Y / 2 - 134 * hdFac + (int)CreateCharacter.LINE * 3 * hdFac), (int)(x + 2 * hdFac), mh);

            InterfaceRender.DrawRect(rect, alpha * 0.95f);

            bool mouse = false;
            int rw = 0;

            for (int i = 0; i < 8; ++i)
            {

                Microsoft.Xna.Framework.Rectangle minRect = new Microsoft.Xna.Framework.Rectangle(rect.X, rect.Y + rw + i * (int)y, (int)(200 * hdFac), (int)(36 * hdFac));

                if (MouseMgr.IsMouseInRect(p, minRect))
                {
                    mouse = true;

                    // A hover only flags an equipment update when it changes the selection, so
                    // staying over the same row does not refresh every frame.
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

                InterfaceRender.DrawRect(minRect, alpha * (0.5f + item[i].sel * 0.5f), 1);

                Text.DrawText(item[i].str[0], new Microsoft.Xna.Framework.Vector2(rect.X + 4 * hdFac, rect.Y + rw + 17 * hdFac + (i * y)), 
                    new Microsoft.Xna.Framework.Color(1, 1, 1, alpha * (item[i].sel * 0.5f + 0.5f)), 0.55f * hdFac, 0);

            }

            // This runs after every row has been tested, so only a click that missed all rows
            // queues cancel.
            if (MouseMgr.IsClick(p) && !mouse)
            {
                p.keyQueueCancel = true;
            }

            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(Player p)
        {

            if (p.menuMgr.transMode == MenuMgr.TRANS_NONE)
            {

                CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
                // The previous class is kept to detect a change, and each cloth piece then gets
                // updateTime 0.1 and an immediate DrawUpdate.
                int t = cc.startingClass;
                cc.startingClass = selected;
                cc.SelectedUpdate(p);

                if (selected != t && cc.createChar.draw.charCloth != null)
                {
                    for (int i = 0; i < cc.createChar.draw.charCloth.Length; ++i)
                    {
                        cc.createChar.draw.charCloth[i].updateTime = 0.1f;
                        cc.createChar.draw.charCloth[i].DrawUpdate();
                    }
                }

            }

            base.SelectedUpdate(p);
        }

        public override void Select(Player p, int o)
        {

            ((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            ((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();
            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }

    }
    #endregion
}
