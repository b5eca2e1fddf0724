/*
 * Shows a message from a bottle as a rune message in a framed dialog box. Init splits the message
 * text into words and fills the RuneMessage, which SelectedDraw then draws inside the box each
 * frame. SelectedUpdate closes the level when the player presses cancel or accept after the level
 * is more than half faded in, or once the reading animation has ended. Until Init loads words,
 * messageCurrentWord is zero and the box shows only its title.
 */
namespace ProjectTower.player.dialog.levels {
	public class ViewMessage : DialogMenuLevel {

		/// <summary>
		/// Filled by Init, and drawn by SelectedDraw through its own Draw method.
		/// </summary>
		private gameservices.messages.RuneMessage message;
		
		const int X_DEL = 0;
		const int A_SELECT = 1;
		const int B_CANCEL = 2;
		const int Y_FINISH = 3;

		public ViewMessage() {
			this.hijackDraw = true;
			this.title = new System.Text.StringBuilder("View Message");
			this.hijackUpdate = true;
			message = new gameservices.messages.RuneMessage();
		}

		public void Init(gameservices.messages.BottleMessage bottleMessage) {
			// Consecutive spaces yield empty words, each of which still takes a slot, so "hi
			// there" gives three words and messageCurrentWord 3.
			string[] words = bottleMessage.message.Split(' ');
			message.messageCurrentWord = words.Length;
			for (int i = 0; i < words.Length; i++) {
				message.messageStr[i] = new System.Text.StringBuilder(words[i]);
				// Each word is passed in lower case, together with its slot index, for mapping
				// into the message's dictionary.
				global::ProjectTower.gameservices.messages.RuneMessage.MapEnglishMessageToDictionary(i, message, words[i].ToLower());
			}
		}

		public override void SelectedDraw(float scale, float alpha, int xOffset, player.Player p) {
			// At scale 0.5 the box is 500 by 106 pixels.
			int dialogBoxWidth = (int)(1000f * scale);
			int dialogBoxHeight = (int)(212f * scale);
			// The box is centered horizontally, and its vertical center sits 175*scale below
			// screen middle; on a 1280x720 screen at scale 1 this gives X 140, Y 429.
			Microsoft.Xna.Framework.Rectangle dialogBox = new Microsoft.Xna.Framework.Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2f) - dialogBoxWidth / 2, (int)(MapEdit.ScrollManager.screenSize.Y / 2f - dialogBoxHeight / 2 + 175 * scale), dialogBoxWidth, dialogBoxHeight);

			// The coop player's box is pushed a further 100*scale down.
			if (p.ID == global::ProjectTower.gamestate.GameStateManager.coopPlayerIdx) {
				dialogBox.Y += (int)(100 * scale);
			}

			// Runs once, with i = 1.
			for (int i = 1; i < 2; i++)
			{
				if (global::ProjectTower.gamestate.GameStateManager.coopPlayerIdx <= -1)
				{
					//content
					ProjectTower.hud.InterfaceRender.DrawRect(dialogBox, alpha);

					float cornerSize = 16f;
					// The same texture region is drawn at all four corners at half scale and
					// quarter alpha, with flips choosing which corner it faces.
					SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, new Microsoft.Xna.Framework.Vector2(dialogBox.X, dialogBox.Y), new Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new Microsoft.Xna.Framework.Color(1,1,1,0.25f*alpha), 0, new Microsoft.Xna.Framework.Vector2(cornerSize, cornerSize), 0.5f*scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1);
					SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, new Microsoft.Xna.Framework.Vector2(dialogBox.Right, dialogBox.Y), new Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new Microsoft.Xna.Framework.Color(1,1,1,0.25f*alpha), 0, new Microsoft.Xna.Framework.Vector2(448-cornerSize, cornerSize), 0.5f*scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 1);
					SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, new Microsoft.Xna.Framework.Vector2(dialogBox.X, dialogBox.Y + 212*scale), new Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new Microsoft.Xna.Framework.Color(1,1,1,0.25f*alpha), 0, new Microsoft.Xna.Framework.Vector2(cornerSize, 320-cornerSize), 0.5f*scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically, 1);
					// The bottom-right corner is rotated by pi instead of being flipped both ways.
					SpriteTools.sprite.Draw(global::ProjectTower.hud.InterfaceRender.interfaceTex, new Microsoft.Xna.Framework.Vector2(dialogBox.Right, dialogBox.Y + 212*scale), new Microsoft.Xna.Framework.Rectangle(128, 128, 448, 320), new Microsoft.Xna.Framework.Color(1,1,1,0.25f*alpha), (float)System.Math.PI, new Microsoft.Xna.Framework.Vector2(cornerSize, cornerSize), 0.5f*scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1);
				}
			}
			float textAlpha = 1;
			
			// In coop a sprite is drawn at the box center in place of the inner border.
			if (global::ProjectTower.gamestate.GameStateManager.coopPlayerIdx > -1) {
				ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(new Microsoft.Xna.Framework.Vector2(dialogBox.Center.X, dialogBox.Center.Y), 0, new Microsoft.Xna.Framework.Vector2(9, 2)*scale, 0, 0, 0, 0, alpha);
			}
			else {
				// Two inset rectangles, 10 and 12 scaled pixels in, form a double inner border.
				ProjectTower.hud.InterfaceRender.DrawRect(new Microsoft.Xna.Framework.Rectangle((int)(dialogBox.X + 10 * scale), (int)(dialogBox.Y + 10 * scale), (int)(dialogBox.Width - 20 * scale), (int)(190 * scale)), 0.25f * alpha, 2);
				ProjectTower.hud.InterfaceRender.DrawRect(new Microsoft.Xna.Framework.Rectangle((int)(dialogBox.X + 12 * scale), (int)(dialogBox.Y + 12 * scale), (int)(dialogBox.Width - 24 * scale), (int)(186 * scale)), 0.25f * alpha, 1);
			}

			// The title appears only when no words have been loaded.
			if (this.message.messageCurrentWord == 0) {
				ProjectTower.hud.Text.DrawText(title, new Microsoft.Xna.Framework.Vector2(dialogBox.Center.X, dialogBox.Y + 105 * scale), new Microsoft.Xna.Framework.Color(1, 1, 1, textAlpha * .5f), 0.55f * scale, 1);
			}
			int playercount = 1;

			int j = playercount;
			message.Draw(p, dialogBox, j, alpha, textAlpha, scale);

			// A button prompt is drawn at the box's bottom-right corner.
			ProjectTower.hud.Text.DrawText(ProjectTower.hud.InterfaceRender.CHAR_A, new Microsoft.Xna.Framework.Vector2(dialogBox.Right - 32f * scale, (float)dialogBox.Bottom), new Microsoft.Xna.Framework.Color(1, 1, 1, textAlpha), 0.6f * scale, 1, p, 4);
		}
		public override void SelectedUpdate(global::ProjectTower.player.Player p) {
			global::ProjectTower.character.Character pc = global::ProjectTower.character.CharMgr.GetPlayerCharacter(p);
			bool animIsDoneReading = false;
			// Reading counts as done once no menu transition is running and the character has left
			// the "bottleread" animation.
			if (pc != null && p.dialog.menuMgr.transMode == DialogMenuMgr.TRANS_NONE &&
			    pc.anim.animName != "bottleread") {
				animIsDoneReading = true;
			}

			// Button presses only count once the level is more than half visible.
			if ((this.alpha > 0.5f && (p.keyBCancel || p.keyAccept)) || animIsDoneReading) {

				if (pc != null) {

				    // consumableIdx is kept across SetAnimation, so it holds the same value after
				    // the switch.
				    int lastBottleIdx = pc.draw.consumableIdx;

					pc.anim.SetAnimation("bottlereadend");

				    pc.draw.consumableIdx = lastBottleIdx;
				}

				p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
				global::ProjectTower.audio.Sound.PlayCancel();
			}
			// Base update runs every frame, whether or not the level closed.
			base.SelectedUpdate(p);
		}
	}
}
