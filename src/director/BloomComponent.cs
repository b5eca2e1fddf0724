using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower
{
    /// <summary>
    /// Stands in for the bloom renderer: the scene goes to the goal target (the back buffer when
    /// null) as it is, without the glow of its bright parts.
    /// </summary>
    public static class BloomComponent
    {
        public static void Draw(RenderTarget2D goalTarg, RenderTarget2D sceneTarg, RenderTarget2D lightTarg)
        {
            sceneTarg.GraphicsDevice.SetRenderTarget(goalTarg);
            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(sceneTarg, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();
        }
    }
}
