/*
 * Shows a small centred yes/no box over character creation and sends the answer to another menu
 * level. The constructor sets up the two items and layout flags. SelectedDraw draws the box and
 * handles mouse hover and click. SelectedUpdate keeps the CreateCharacter level at index 3
 * animating underneath. Select sends Yes to level 1 and No back to level 3, and Cancel does the
 * same as No.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.player;
using ProjectTower.hud;
using ProjectTower.storage;
using MapEdit;
using ProjectTower.character;

namespace ProjectTower.menu.levels.createCharacter
{
    public class CancelCreate:MenuLevel
    {
        /// <summary>
        /// Item indices; Select switches on selected against these, so they must follow the order
        /// of the item array.
        /// </summary>
        const int YES = 0;
        const int NO = 1;

        public CancelCreate()
        {
            this.item = new MenuItem[] 
            {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };

            this.hijackDraw = true;
            this.horizontalButtons = true;
            this.title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(210) + "?");
            this.showParent = 3;
        }

        public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
        {
            float hdFactor = ScrollManager.GetHdFactor();
            int width = (int)(260 * hdFactor);
            int height = (int)(108 * hdFactor);

            // The box is centred on the screen; at hdFactor 1 it is 260 by 108 pixels.
            Rectangle editRect = new Rectangle((int)ScrollManager.screenSize.X / 2 - width / 2,
                                        (int)ScrollManager.screenSize.Y / 2 - height / 2, width, height);

            InterfaceRender.DrawRect(editRect, alpha, 4);


            Text.DrawText(this.title, new Vector2(editRect.Center.X, editRect.Y+30*hdFactor), new Color(1, 1, 1, alpha),
                .55f*hdFactor);

            for (int i = 0; i < item.Length; i++)
            {
                // Buttons sit at (1+i)/(n+1) of the box width: with two items that is 1/3 and 2/3,
                // about 87 and 173 pixels in at hdFactor 1.
                Vector2 perPos = new Vector2(editRect.X + editRect.Width*((1+i) / (item.Length+1f)), 
                    editRect.Y + 72*hdFactor);
                Text.DrawText(item[i].str[0], perPos, new Color(1, 1, 1, alpha * (.5f + item[i].sel * .5f)), .55f*hdFactor);
                Rectangle pRect = new Rectangle((int)(perPos.X-40*hdFactor), (int)(perPos.Y-18*hdFactor), (int)(80*hdFactor), (int)(38*hdFactor));

                // Hovering sets selected directly, without waiting for keyboard navigation; a
                // click also sets keyQueueAccept on the player.
                if (ProjectTower.hud.MouseMgr.IsMouseInRect(p, pRect))
                {
                    selected = i;
                    if (ProjectTower.hud.MouseMgr.isClick)
                        p.keyQueueAccept = true;
                }

                // The highlight box appears only while the item's sel value is above zero and
                // fades with it.
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(pRect,
                        alpha * item[i].sel * 0.85f, 1);

                }

            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(Player p)
        {
            // Forwarding the update keeps level 3's preview animating while this dialog covers it;
            // the cast throws if level 3 is not a CreateCharacter.
            CreateCharacter createChar = (CreateCharacter)p.menuMgr.menuLevel[3];
            createChar.SelectedUpdate(p);
            
            base.SelectedUpdate(p);
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case YES:
                    p.menuMgr.DoLevelTrans(1);
                    break;
                case NO:
                    p.menuMgr.DoLevelTrans(3);
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            // Backing out returns to level 3, the same target as choosing No.
            p.menuMgr.DoLevelTrans(3);
            base.Cancel(p, o);
        }
    }
}
