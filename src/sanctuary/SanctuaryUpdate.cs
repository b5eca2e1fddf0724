/*
 * Changes a live sanctuary's state. AddMerchant puts a merchant type into one of four slots.
 * AddGuardian spawns two guardian characters beside the sanctuary and points them at the nearer
 * player. Both methods read and write fields of the Sanctuary given to the constructor, and
 * AddGuardian picks the guardian kinds from that sanctuary's desecration wave and creed.
 */
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.player;

namespace ProjectTower.sanctuary {
	public class SanctuaryUpdate {
		private Sanctuary sanctuary;
		
		public SanctuaryUpdate(Sanctuary sanctuary) {
			this.sanctuary = sanctuary;
		}
		
		/// <summary>
		/// Returns the slot it filled, or -2 if every slot it probes holds a positive value. A slot
		/// counts as free when its value is 0 or below.
		/// </summary>
		internal int AddMerchant(int merchantType) {
			int i;
			
			// Flee if this merchant already exists
			for (i = 0; i < 4; i++) {
				if (sanctuary.merchant[i] == merchantType) {
					return -1;
				}
			}
			
			// With origDirection 0 the slots are probed in the order 1, 2, 0, 3. With 1 the order
			// is 2, 1, 3, 0.
			int origDirection = Rand.GetRandomInt(0, 2);
			
			for (int j = 0; j < 4; j++) {
				int checkDir = 1;
				
				switch (origDirection) {
					case 0:
						switch(j) {
							case 0:
								checkDir = 1;
								break;
							case 1:
								checkDir = 2;
								break;
							case 2:
								checkDir = 0;
								break;
							case 3:
								checkDir = 3;
								break;
						}
						break;
					case 1:
						switch(j) {
							case 0:
								checkDir = 2;
								break;
							case 1:
								checkDir = 1;
								break;
							case 2:
								checkDir = 3;
								break;
							case 3:
								checkDir = 0;
								break;
						}
						break;
				}
				
				// The first free slot in probe order gets the type, and its index is returned at
				// once.
				if (sanctuary.merchant[checkDir] <= 0) {
					sanctuary.merchant[checkDir] = merchantType;
					return checkDir;
				}
			}
			
			return -2;
		}
		
		internal void AddGuardian() {
			// loguy decides which spawn, i = 0 or i = 1, gets the first kind in the wave switch.
			// For example, wave 3 with loguy true makes i = 0 a horseman and i = 1 a guardmage.
			bool loguy = Rand.CoinToss(0.5f);
			
			for (int i = 0 ; i < 2; i ++) {
				string charGen = "guardian";
				
				// Waves 1 and 2 pick the same kinds as the default case, and only wave 3 brings in
				// a horseman.
				switch (sanctuary.desecrationWave) {
						case 1:
						if ((loguy && i == 0) || (!loguy && i == 1))
							charGen = "guardmage";
						else charGen = "guardian";
						break;
					case 2:
						if ((loguy && i == 0) || (!loguy && i == 1))
							charGen = "guardmage";
						else charGen = "guardian";
						break;
					case 3:
						if ((loguy && i == 0) || (!loguy && i == 1))
							charGen = "horseman";
						else charGen = "guardmage";
						break;
					default:
						if ((loguy && i == 0) || (!loguy && i == 1))
							charGen = "guardmage";
						else charGen = "guardian";
						break;
				}
				if (charGen != "") {
					// The creed then refines the kind. A guardian becomes guardian_cleric for
					// creed 2, guardian_rotten for 5 and guardian_gen for other creeds, and stays
					// guardian for 3. A guardmage changes only for creed 2, and a horseman is left
					// as it is.
					switch(charGen) {
						case "guardian":
							switch(sanctuary.creed) {
								case 2:
									charGen = "guardian_cleric";
									break;
								case 3:
									charGen = "guardian";
									break;
								case 5:
									charGen = "guardian_rotten";
									break;
								default:
									charGen = "guardian_gen";
									break;
							}
							break;
						case "guardmage":
							if (sanctuary.creed == 2) {
								charGen = "guardmage_cleric";
							}
							break;
					}
					
					// Spawn i = 1 starts at the left edge with direction 1, and spawn i = 0 starts
					// 64 past the right edge with direction 0. For example, left 10 and bottom 20
					// give X 640 and Y 20 * 64 * 0.5 - 64 = 576.
					int direction = i;
					Vector2 loc = new Vector2(sanctuary.left * 64f, sanctuary.bottom * 64f * 0.5f - 64f);
					
					if (i == 0) {
						loc.X = sanctuary.right * 64f + 64f;
						direction = 0;
					}
					
					int guardIdx = -1;
					
					guardIdx = CharMgr.AddCharacter (charGen, loc, direction, -1, 0);
					
					// A negative index means no character was added, so that guardian gets no
					// further setup.
					if (guardIdx > -1) {
						Character character = CharMgr.character[guardIdx];
						character.sanctuaryIdx = sanctuary.ID;
						// Replaces the rough spawn Y with the value CharCols.GetGround returns for
						// that location.
						character.loc.Y = CharCols.GetGround(character.loc);
						character.state = 0;
						character.anim.SetAnimation("idle");
						
						// The target is the main character, or the co-op player's character when
						// co-op is active and that character is closer to the sanctuary by squared
						// distance. On a tie the main character stays the target.
						int targetCharIdx = GameStateManager.GetMainCharacter().ID;
						
						if (GameStateManager.coopPlayerIdx > -1) {
							int coopCharIdx = PlayerMgr.GetCoopPlayer().charIdx;
							
							if ((CharMgr.character[coopCharIdx].loc - sanctuary.loc).LengthSquared() < (CharMgr.character[targetCharIdx].loc - sanctuary.loc).LengthSquared()) {
								targetCharIdx = coopCharIdx;
							}
						}
						
						character.charAI.targetIdx = targetCharIdx;
						character.charAI.alertMode = 2;
						character.charAI.alertFrame = 20f;
						character.charAI.job = 3;
						character.charAI.jobFrame = 10f;
						// aggrod is set together with the AI target fields, so the new guardian
						// starts hostile toward the chosen character.
						character.aggrod = true;
						character.charAI.attackFrame = -1f;
					}
				}
			}
		}
	}
}
