/*
 * Debug category that loads the selected texture asset from the gfx folder on a background thread
 * and remembers which item is toggled on. Each Fire starts a new load; curIdx, busy and texture
 * are the state the loading thread and the caller share.
 */
using System.Text;
using System.Threading;
using ProjectTower.character;
using ProjectTower.texturesheet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.player.debug
{
	public class DebugTextureTest : DebugCategory
	{
		public DebugTextureTest() : base()
		{
			this.curIdx = -1;
			this.scale = 1f;
			this.item = new StringBuilder[]
			{
				new StringBuilder("jptext"),
				new StringBuilder("text")
			};
		}

		public override void Fire(Character c, Player p)
		{
			// The thread starts before curIdx is updated, and it reads selItem when it runs.
			// Firing the selected item again sets curIdx back to -1, which means none, while the
			// load still goes ahead.
			Thread thread = new Thread(new ThreadStart(this.ThreadedRead));
			thread.Start();
			if (this.selItem == this.curIdx)
			{
				this.curIdx = -1;
				return;
			}
			this.curIdx = this.selItem;
		}

		public void ThreadedRead()
		{
			// busy stays true for the whole load. If the texture lock is not taken within 1000 ms,
			// texture keeps its previous value.
			this.busy = true;
			string assetName = this.item[this.selItem].ToString();
			if (Monitor.TryEnter(Textures.textureSemaphore, 1000))
			{
				try
				{
					this.texture = Textures.StreamingContent.Load<Texture2D>("gfx/" + assetName);
				}
				finally
				{
					Monitor.Exit(Textures.textureSemaphore);
				}
			}
			this.busy = false;
		}

		public int curIdx;

		public Vector2 loc;

		public float scale;

		public Texture2D texture;

		public bool busy;
	}
}
