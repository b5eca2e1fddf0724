/*
 * Edits the name of the character built in menu level 3 through a single text field drawn over the
 * creation screen. SelectedDraw shows CreateCharacter's nameStr, creating it from name on first
 * use, plus an underscore cursor while there is room. SelectedUpdate reads the keyboard each frame
 * and passes the new and previous states to NameCharacter.UpdateName. It then runs
 * CreateCharacter's update and NameCharacter.UpdateCharacterName. Select and Cancel both just
 * transition back to level 3.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Input;

using ProjectTower.hud;
using ProjectTower.gamestate;
using Microsoft.Xna.Framework;

namespace ProjectTower.menu.levels
{
    public class SelectName : MenuLevel
    {
        /// <summary>
        /// Holds the keyboard state from the previous update, passed to UpdateName with the current
        /// state. It starts as the default KeyboardState before the first update.
        /// </summary>
        KeyboardState pks;

        public SelectName()
        {
            showParent = 3;
            hijackDraw = true;

            // A single item with an empty label. The field's text comes from CreateCharacter, not
            // from this item.
            item = new MenuItem[] {
                 new MenuItem(0, "")};
        }

        public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
        {
            float hd = MapEdit.ScrollManager.GetHdFactor();

            float height = 36 * hd;

            int width = (int)(200 * hd + 0);
            int height2 = (int)height;

            // The box is 200*hd wide and 36*hd tall, shifted 188*hd left of centre and 134*hd
            // above centre, then raised by CreateCharacter.LINE.
            Rectangle rect = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2
                - (int)(188 * hd), (int)MapEdit.ScrollManager.screenSize.Y / 2 - (int)(134 * hd) +
                (int)CreateCharacter.LINE * -1, width + (int)(hd * 2), height2);

            InterfaceRender.DrawRect(rect, alpha * 0.95f);


            int i = 0;

            InterfaceRender.DrawRect(new Rectangle(rect.X, rect.Y + i, (int)(200 * hd), (int)(36 * hd)),
                alpha * (0.5f + item[0].sel * 0.5f), 1);

            CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];

            // nameStr is built lazily from name on the first draw, so later edits work on that
            // StringBuilder.
            if (cc.nameStr == null)
                cc.nameStr = new StringBuilder(cc.name);

            Vector2 wordPos = new Vector2(rect.X + 4 * hd, rect.Y + i + 17 * hd);
            // The name is drawn with the final argument 184*hd, which matches the box width minus
            // margins.
            Text.DrawText(cc.nameStr, wordPos, new Color(1f, 1f, 1f, alpha * (item[i].sel * 0.5f + 0.5f)), 0.55f * hd, 0, 184 * hd);

            // The cursor is shown only for names shorter than 16 characters whose measured width
            // is under 180*hd. The width is measured at a scale of 0.44*hd, and the text is drawn
            // at 0.55*hd.
            if (cc.nameStr.Length < 16)
            {
                float space = Text.GetStringSpace(cc.nameStr, 0.44000003f * hd, p, 0);
                if (space < 180 * hd)
                {
                    wordPos.X += space;

                    Text.DrawText(new StringBuilder("_"), wordPos, new Color(1f, 1f, 1f, alpha *
                        (item[i].sel * 0.5f + 0.5f)), 0.55f * hd, 0, 184 * hd);
                }
            }

            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            // pks must be updated only after UpdateName has compared it with the new state, so
            // each frame sees the previous frame's keys.
            KeyboardState newKeyboard = GlobalInputMgr.GetKeyboardState();

            NameCharacter.UpdateName(p, newKeyboard, pks, true, false);

            pks = newKeyboard;

            CreateCharacter ccp = (CreateCharacter)p.menuMgr.menuLevel[3];

            // CreateCharacter's SelectedUpdate runs before UpdateCharacterName is passed the same
            // CreateCharacter.
            ccp.SelectedUpdate(p);
            NameCharacter.UpdateCharacterName(ccp);

            base.SelectedUpdate(p);
        }

        /// <summary>
        /// Unlike the other pickers, Select calls neither ConfirmChange nor CancelChange, and
        /// simply returns to level 3.
        /// </summary>
        public override void Select(ProjectTower.player.Player p, int o)
        {
            p.menuMgr.DoLevelTrans(3);

            base.Select(p, o);
        }

        /// <summary>
        /// Cancel returns to level 3 in the same way as Select, without a CancelChange call.
        /// </summary>
        public override void Cancel(ProjectTower.player.Player p, int o)
        {
            p.menuMgr.DoLevelTrans(3);

            base.Cancel(p, o);
        }
    }
}
