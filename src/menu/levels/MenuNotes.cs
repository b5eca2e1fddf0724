using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using ProjectTower.hud.notes;

namespace ProjectTower.menu.levels
{
    /// <summary>
    /// Scrollable release notes with no selectable items; Cancel returns to level 1.
    /// </summary>
    public class MenuNotes : MenuLevel
    {
        /// <summary>
        /// Scroll offset in screen pixels, that is already multiplied by the HD factor; drawing
        /// divides it back out.
        /// </summary>
        float noteScroll;

        public MenuNotes()
        {
            title = DialogEdit.LocStrings.GetLocString(228);
            showTitle = false;
            item = new MenuItem[0];
            hijackDraw = true;
        }

        public override void SelectedUpdate(Player p)
        {
            float hdFactor = MapEdit.ScrollManager.GetHdFactor();
            // Scrolls 400 units per second per unit of scroll input, scaled so speed looks the
            // same at any resolution.
            noteScroll += -p.keyScroll * Game1.frameTime * 400f * hdFactor;
            if (noteScroll < 0) noteScroll = 0;
            if (ReleaseNotes.inited)
            {
                // Upper bound is the total note height, 32 per line, less a 300 view; with ten or
                // fewer lines this is negative and the zero clamp above is overridden.
                if (noteScroll > (ReleaseNotes.notes.Length * 32f - 300f) * hdFactor)
                {
                    noteScroll = (ReleaseNotes.notes.Length * 32f - 300f) * hdFactor;
                }
            }
            base.SelectedUpdate(p);
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            // Notes are read lazily on first draw; nothing is drawn until reading has set inited.
            if (!ReleaseNotes.inited)
            {
                ReleaseNotes.Read();
            }
            else
            {
                // draw the release notes
                float hdFactor = MapEdit.ScrollManager.GetHdFactor();
                InterfaceRender.DrawRect(new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2f - 300f * hdFactor), (int)(MapEdit.ScrollManager.screenSize.Y / 2f - 245f * hdFactor), (int)(600f * hdFactor), (int)(490f * hdFactor)), alpha, 0);
                for (int i = 0; i < ReleaseNotes.notes.Length; i++)
                {
                   float y = i * 32f - noteScroll / hdFactor;
                   float ald = 1f;
                    // Lines fade over 30 units at each edge of the visible band from 0 to 400, and
                    // are skipped once fully transparent.
                    if (y < -30)
                    {
                        ald = 0;
                    }
                    else if (y < 0)
                {
                        // Example: y = -15 gives (-30 + 15) / -30 = 0.5 alpha.
                        ald = (-30 - y) / -30f;
                    }
                    else if (y < 400)
                    {
                        ald = 1f;
                    }
                    else if (y < 430)
                    {
                        ald = (430 - y) / 30f;
                    }
                    else
                    {
                        ald = 0;
                    }
                    ald *= alpha;
                    if (ald > 0)
                    {
                        Text.DrawText(ReleaseNotes.notes[i], new Vector2(MapEdit.ScrollManager.screenSize.X / 2f - 260 * hdFactor, MapEdit.ScrollManager.screenSize.Y / 2f - 200f * hdFactor + y*hdFactor), new Color(1, 1, 1, ald), 0.55f*hdFactor, 0, null, 6);
                    }
                }
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void Select(Player p, int o)
        {
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(1);
            base.Cancel(p, o);
        }
    }
}
