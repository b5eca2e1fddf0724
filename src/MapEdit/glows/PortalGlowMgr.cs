using ProjectTower.player;

namespace MapEdit.glows
{
    /// <summary>
    /// The portal glow that MapMgr updates and draws. No piece of this version's maps is a
    /// portal, so there is no glow to keep or draw.
    /// </summary>
    public class PortalGlowMgr
    {
        public void Update()
        {
        }

        public void Update(Player p)
        {
        }

        public void Draw(Player p)
        {
        }
    }
}
