/*
 * Beard-colour picker that works with the CreateCharacter level at menuLevel[3], showing one tile
 * for each of the first 18 HairCatalog colours. Drawing lays the tiles out five per row and lets
 * mouse hover set the selection. Each tile previews its colour on the current starting skin and
 * beard. While no transition runs, every update writes selected into
 * CreateCharacter.startingBeardColor and runs that level's update, so the preview follows the
 * selection. Select commits through ConfirmChange and cancel reverts through CancelChange; both
 * then return to level 3.
 */
using Microsoft.Xna.Framework;
using ProjectTower.hud;
using ProjectTower.gamestate;
using ProjectTower.texturesheet;


namespace ProjectTower.menu.levels
{
	public class SelectBeardColor : MenuLevel
	{
		public SelectBeardColor()
		{
			showParent = 3;
			hijackDraw = true;
			// The 18 here must match the loop in SelectedDraw, and HairCatalog.hairColor needs at
			// least 18 entries.
			item = new MenuItem[18];
			for(int i = 0; i < 18; i++){
				item[i] = new MenuItem(i, ProjectTower.player.HairCatalog.hairColor[i].name.ToString());
			}
			gridButtons = true;
		}

		public override void SelectedDraw(ProjectTower.player.Player p, float alpha, float scale, Rectangle dRect)
		{
			float hdFactor = MapEdit.ScrollManager.GetHdFactor();
			int nameWindowWidth = (int)(200.0f*hdFactor);
			int nameWindowHeight = (int)(396.0f*hdFactor);

			bool isHoveringOnButton = false;

			Rectangle nameWindow = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - nameWindowWidth / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - nameWindowHeight / 2, nameWindowWidth, nameWindowHeight);

			int tileSize = (int)(64.0f*hdFactor);

			for (int i = 0; i < 18; i++)
			{
				// Tile i sits at column i%5 and row i/5, placed 340 scaled units left of the
				// window; e.g. i = 7 at hdFactor 1 gives x = window.X - 340 + 128 and y = window.Y
				// + 30 + 64.
				Rectangle colorChoiceButton = new Rectangle((int)(nameWindow.X - 340.0f*hdFactor + i % 5 * tileSize), (int)(nameWindow.Y + 30.0f*hdFactor + i / 5 * tileSize), (int)(64.0f*hdFactor), (int)(64.0f*hdFactor));
				if (MouseMgr.IsMouseInRect(p, colorChoiceButton))
				{
					isHoveringOnButton = true;
					// Hover alone changes the selection, so moving the mouse updates
					// startingBeardColor through SelectedUpdate.
					selected = i;

					if (MouseMgr.isClick)
					{
						// A click on a tile queues an accept for the player.
						p.keyQueueAccept = true;
					}
				}
				InterfaceRender.DrawRect(colorChoiceButton, alpha * (0.5f + item[i].sel*0.5f), (1));
				if (item[i].sel > 0)
				{
					InterfaceRender.DrawRect(new Rectangle((int)(nameWindow.X - 340.0f*hdFactor + i % 5 * tileSize), (int)(nameWindow.Y + 30.0f*hdFactor + i / 5 * tileSize), (int)(64.0f*hdFactor), (int)(64.0f*hdFactor)), alpha*item[i].sel, 0);
				}
				if(item[i].sel > 0){
					Text.DrawText(item[i].str[0], new Vector2(nameWindow.X - 340.0f*hdFactor, nameWindow.Y), new Color(1.0f,1.0f,1.0f,item[i].sel*alpha), (0.6f*hdFactor), 0);
				}
				// The colour swatch is drawn only once alpha exceeds 0.9.
				if(alpha > 0.9f)
				{
					// A 12x12 swatch in the tile's lower-right corner, tinted with the catalog
					// colour's channels divided by 256.
					SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Rectangle((int)(nameWindow.X - 340.0f*hdFactor + i%5*tileSize + 48.0f*hdFactor), (int)(nameWindow.Y + 30.0f*hdFactor + i/5*tileSize + 48.0f*hdFactor), (int)(12.0f*hdFactor), (int)(12.0f*hdFactor)), new Rectangle(128, 64, 32, 32),
						new Color(ProjectTower.player.HairCatalog.hairColor[i].color.R/256.0f, ProjectTower.player.HairCatalog.hairColor[i].color.G/256.0f, ProjectTower.player.HairCatalog.hairColor[i].color.B/256.0f, ProjectTower.player.HairCatalog.hairColor[i].color.A/256.0f));
				}

				CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
				// Any exception thrown while looking up or drawing the preview is swallowed, so
				// that tile is simply shown without its preview.
				try
				{
					// The skin texture is chosen by the starting skin and its class; the beard
					// texture is chosen by startingBeard.
					int textureIdx = ProjectTower.player.SkinCatalog.skin[cc.startingSkin].skinTextureIdx[cc.startingSkinClass];
					SheetEdit.TextureSheet.XTexture skinTexture = Textures.tex[textureIdx];

					if (skinTexture.IsLoaded())
					{
						float drawScale = 0.9f*hdFactor;
						Vector2 drawPosition = new Vector2(nameWindow.X - 340.0f*hdFactor + i%5 * 64 * hdFactor + 32.0f*hdFactor, nameWindow.Y + 30.0f*hdFactor + i/5 * 64 * hdFactor + 48.0f*hdFactor);
						// The skin is drawn at quarter alpha behind the beard, which is tinted
						// with the tile's colour at full menu alpha.
						skinTexture.Draw(drawPosition, 1, new Vector2(1.0f, 1.0f) * drawScale, 0.0f, 1.0f, 1.0f, 1.0f, 0.25f * alpha);


						textureIdx = ProjectTower.player.BeardCatalog.beardType[cc.startingBeard].textureIdx;
						SheetEdit.TextureSheet.XTexture beardTexture = Textures.tex[textureIdx];

						if (beardTexture.IsLoaded())
						{
							beardTexture.Draw(drawPosition, 1, new Vector2(1.0f, 1.0f) * drawScale, 0.0f, 
								ProjectTower.player.HairCatalog.hairColor[i].color.R/256.0f, 
								ProjectTower.player.HairCatalog.hairColor[i].color.G/256.0f, 
								ProjectTower.player.HairCatalog.hairColor[i].color.B/256.0f
								, alpha);
						}
					}
				}
				catch
				{ }
			}
			// A click that lands on no tile queues a cancel.
			if (MouseMgr.IsClick(p) && !isHoveringOnButton)
			{
				p.keyQueueCancel = true;
			}
		}

		

		public override void SelectedUpdate(ProjectTower.player.Player p)
		{
			// Skipped while a transition runs, so the selection is not pushed into CreateCharacter
			// mid-transition.
			if (p.menuMgr.transMode == 0)
			{
				CreateCharacter cc = (CreateCharacter)p.menuMgr.menuLevel[3];
				cc.startingBeardColor = selected;
				cc.SelectedUpdate(p);
			}
			base.SelectedUpdate(p);
		}

		public override void Select(ProjectTower.player.Player p, int o)
		{
			((CreateCharacter)p.menuMgr.menuLevel[3]).ConfirmChange();
			p.menuMgr.DoLevelTrans(3);
			base.Select(p, o);
		}

		public override void Cancel(ProjectTower.player.Player p, int o)
		{
			((CreateCharacter)p.menuMgr.menuLevel[3]).CancelChange();
			p.menuMgr.DoLevelTrans(3);
			base.Cancel(p, o);
		}
	}
}
