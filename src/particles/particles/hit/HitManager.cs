/*
 * Resolves what happens when an attack particle reaches characters, smashable props and salt
 * statues. CheckHit first sweeps the particle against smashables, then walks every character slot
 * and filters out targets that cannot be hit. For each remaining target it fills the shared hVal
 * array with per-slot attack values and settles facing, blocking and parrying. It then applies
 * poise loss, knockback, launches, grabs, sounds and blood, and handles death and gibbing. Damage
 * and MakeBloodSplash read hVal, so they only make sense after CheckHit has filled it for the same
 * particle; GetSameTeam and GetBigHit are the lookups CheckHit uses to decide eligibility and
 * launch strength.
 */
using System;
using ProjectTower.character.physics;
using MonsterEdit.monsters;
using ProjectTower.player;
using ProjectTower.character;
using ProjectTower.smash;
using LootEdit;

namespace ProjectTower.particles.particles.hit{
/// <summary>
/// Static-only class: the only mutable state is hVal, which is overwritten for every character a
/// particle hits.
/// </summary>
public class HitManager{
const int HIT_SLASH_UP=0;
const int HIT_SLASH_DOWN=1;
/// <summary>
/// Ten per-slot attack values for the hit being resolved. CheckHit fills them from the attacker's
/// stats, then splits slot 0 into slot 6 and may double them. Damage applies each positive slot,
/// and MakeBloodSplash checks slot 8 for an extra burst.
/// </summary>
public static float[] hVal=new float[10];
/// <summary>
/// Launch categories returned by GetBigHit; CheckHit switches on them to choose the trajectory for
/// a staggered target and the extra push on a blocked one.
/// </summary>
const int BIG_HIT_NONE=0;
const int BIG_HIT_UPPER=1;
const int BIG_HIT_KICK=2;
const int BIG_HIT_BLAST=3;
const int BIG_HIT_GREATSWORD=4;
const int BIG_HIT_TRAMPLE=5;
const int BIG_HIT_LIFTER=6;
const int BIG_HIT_MEGALIFTER=7;
const int BIG_HIT_SLAM=8;
const int BIG_HIT_SPINBLAST=9;
const int BIG_HIT_TORTURETREE=10;

/// <summary>
/// Spawns the swing-arc visual. The particle always gets a non-negative X velocity, and its
/// direction is carried by face instead: face is 1 when traj.X&gt;0. For example traj (-200,50)
/// gives face 0 and velocity (200,50).
/// </summary>
public static void AddArc(Microsoft.Xna.Framework.Vector2 loc,Microsoft.Xna.Framework.Vector2 traj,float rotation,int owner,int type,int flags){
int face=traj.X>0?1:0;
int i=ParticleManager.AddNormalParticle(3,loc,new Microsoft.Xna.Framework.Vector2(face==0?-traj.X:traj.X,traj.Y),0f,rotation,face,owner);
// A negative index means no particle was added, so nothing is patched. On success the arc's face
// field is reused to hold the arc type and aux holds the flags, in the particle list that
// AddNormalParticle's index refers to.
if(i>-1){ParticleManager.particleList[4].particle[i].face=type;ParticleManager.particleList[4].particle[i].aux=flags;}
}

/// <summary>
/// Returns the outcome for the last character processed: true for a hit, block or invincible
/// target, and false when a ring flag turned a projectile back. It stays false when no character
/// passed the filters.
/// </summary>
public static bool CheckHit(Particle p){
bool retVal=false;
// Smashables are swept first, so props break even when no character is in reach.
CheckSmashableHit(p);
for(int i=0;i<CharMgr.maxChars;i++){
Character c=CharMgr.character[i];
if(!c.exists)continue;
if(i==p.owner)continue;
// The monster definition supplies type, block animation names, AI id and creature kind for every
// later decision on this target.
MonsterDef m=MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
if(c.ethereal)continue;
if(GetSameTeam(c,p))continue;
// etherealFrame is set to .1 below on every hit, so this check stops one particle from hitting the
// same character again during that window.
if(c.etherealFrame>0f)continue;
if(c.grabbingExe>-1)continue;
if(c.spawnin>0f)continue;
if(c.grabbing>-1)continue;
if(c.grabbedBy>-1)continue;
if(m.type==2)continue;
if(m.type==3)continue;
if(m.type==5)continue;
if(m.type==4)continue;
if(m.type==7)continue;
// The geometric test runs only after all the cheap state filters have passed.
if(!HitPoint.CheckHitPoint(p,c))continue;
// A boss can be hit only when the main character or the co-op player stands in a canned arena
// whose trigger allows that boss. When neither is in an arena, hitboss stays false. A positive
// co-op check replaces the main character's result.
bool hitboss=true;
if(c.boss){
hitboss=false;
Character pMain=gamestate.GameStateManager.GetMainCharacter();
if(pMain!=null){int roomIdx=map.MapMgr.map.triggerMgr.GetCannedArenaIdx(pMain);if(roomIdx>-1){hitboss=map.MapMgr.map.triggerMgr.GetArenaBossOk(roomIdx,c.ID);}}
if(gamestate.GameStateManager.coopPlayerIdx>-1){var pl=PlayerMgr.GetCoopPlayer();if(pl!=null){Character pChar=CharMgr.character[pl.charIdx];if(pChar!=null){int roomIdx=map.MapMgr.map.triggerMgr.GetCannedArenaIdx(pChar);if(roomIdx>-1){hitboss=map.MapMgr.map.triggerMgr.GetArenaBossOk(roomIdx,c.ID);}}}}
}
if(!hitboss)continue;
// Death status is captured before any damage, so a corpse can still be gibbed. wasAnimDead marks a
// target already in a die animation, or already dead while in state 1.
bool wasDead=c.hp<=0f;
bool wasAnimDead=false;
if(wasDead){wasAnimDead=c.anim.animName=="die" || c.anim.animName=="hitlanddie" || (wasDead && c.state==1);}
// face is the hit direction: 1 when the particle moves right. Types 144 and 154 instead take it
// from which side of the particle the target stands on.
int face=p.traj.X>0?1:0;
switch(p.type){case 144:case 154:face=c.loc.X>p.loc.X?1:0;break;}
// backupHP keeps the pre-hit HP for the 75% boss threshold, the death check and the overkill test
// used for gibbing.
float backupHP=c.hp;
c.etherealFrame=.1f;
c.lastHitBy=p.owner;
// Hits from owners whose monster type is 2 to 6 are not credited, so lastHitBy becomes -1 and the
// camera bump on gibbing is skipped.
switch(MonsterEdit.monsters.MonsterCatalog.catalog[CharMgr.character[p.owner].monsterIdx].type){case 2:case 3:case 4:case 5:case 6:c.lastHitBy=-1;break;}
if(c.playerIdx<0){switch(p.type){case 11:c.arrowHitCount++;break;case 117:c.boltHitCount++;break;}}
// A non-player target that is not yet aggroed is aggroed on its first hit.
if(!c.aggrod && c.playerIdx<0){c.Aggro(false);}
// For listed type-5 flags the direction follows the vertical trajectory: downward motion gives
// face 0. Flag 73 from a type-5 monster inverts it. Flags 90, 91, 180 and 184 use the target's
// side of the owner instead.
if(p.type==5){
switch(p.flags){
case 0:case 1:case 2:case 4:
case 17:case 18:case 19:case 20:case 21:case 22:case 23:case 24:case 25:case 26:case 27:case 28:case 29:case 30:case 31:case 32:case 33:case 34:
case 36:case 37:
case 39:case 40:case 41:case 42:case 43:case 44:case 45:case 46:case 47:case 48:case 49:case 50:case 51:case 52:case 53:case 54:case 55:case 56:case 57:
case 63:case 64:case 65:
case 67:case 68:case 69:case 70:case 71:case 72:case 73:case 74:case 75:case 76:
case 79:case 86:case 110:case 113:
case 123:case 124:case 125:case 126:case 127:case 128:case 129:case 130:case 131:case 132:case 133:case 134:case 135:case 136:case 137:case 138:case 139:case 140:case 141:case 142:
case 146:case 147:case 153:case 155:case 164:case 173:case 187:case 189:case 190:
case 205:case 206:case 207:case 208:case 209:case 210:case 211:case 212:case 213:case 214:
case 218:case 219:case 220:case 221:case 222:case 223:case 224:case 225:case 226:case 227:case 228:
case 230:case 235:case 237:
if(p.traj.Y>0){face=0;}else{face=1;}
if(p.flags==73 && p.owner>-1){Character c4=CharMgr.character[p.owner];MonsterDef m4=MonsterEdit.monsters.MonsterCatalog.catalog[c4.monsterIdx];if(m4.type==5){face=1-face;}}
break;
case 90:case 91:case 180:case 184:
if(c.loc.X<CharMgr.character[p.owner].loc.X){face=0;}else{face=1;}
break;
}
}
// Each slot is filled from the attacker's stats for this particle before any splitting or scaling.
for(int j=0;j<hVal.Length;j++){hVal[j]=CharMgr.character[p.owner].stats.GetAttackVal(p,j);}
// ratio is the share of slot 0 moved into slot 6. For example hVal[0]=40 with ratio .75 leaves 10
// in slot 0 and puts 30 in slot 6. It stays 0 for unlisted types and flags.
float ratio=0f;
switch(p.type){
case 5:
switch(p.flags){
case 19:case 20:case 21:case 22:case 23:case 24:case 36:case 39:case 40:case 41:case 42:case 43:case 44:case 45:case 56:case 57:case 67:case 68:case 69:case 75:case 76:case 123:case 124:case 125:case 131:case 132:case 133:case 135:case 142:case 164:case 187:case 205:case 206:case 207:case 214:case 219:case 220:case 221:case 228:case 230:
ratio=1f;break;
case 27:case 28:case 48:case 49:case 71:case 127:case 137:case 209:case 223:
ratio=0.75f;break;
case 25:case 26:case 29:case 30:case 46:case 47:case 50:case 51:case 63:case 64:case 70:case 72:case 86:case 113:case 126:case 128:case 136:case 138:case 141:case 180:case 208:case 210:case 213:case 222:case 224:case 227:
ratio=0.5f;break;
}
break;
case 11:ratio=0.8f;break;
case 49:case 61:case 92:case 118:case 161:ratio=1f;if(p.type==61 && (p.flags==95 || p.flags==94)){ratio=0f;}break;
case 52:case 99:case 126:ratio=.5f;break;
case 117:ratio=0.9f;break;
}
// With active equipment the owner's weapon can raise, halve or zero the ratio before the split.
if(p.owner>-1 && CharMgr.character[p.owner].equipment.active){ratio=ModifyBladeFac(CharMgr.character[p.owner],ratio);}
// The split overwrites slot 6, so any value GetAttackVal put there is replaced whenever ratio>0.
if(ratio>0f){float damage=hVal[0];hVal[0]=damage*(1f-ratio);hVal[6]=damage*ratio;}
// x is the poise damage. It is scaled by block multipliers or cut for flag 235 before it is
// subtracted.
float x=CharMgr.character[p.owner].stats.GetAttackPoiseDamage(p);
// A type-5 hit from the character holding this target doubles both slots. For a non-boss the total
// is then raised to a third of max HP, split evenly. Example: max HP 300 gives a threshold of 100,
// so a doubled total of 60 gains 20 in each slot.
if(p.type==5 && c.grabbedByExe>-1 && c.grabbedByExe==p.owner){
hVal[0]*=2f;hVal[6]*=2f;
if(!c.boss){float damageTotal=hVal[0]+hVal[6];float threshold=c.stats.GetMaxHP()/3f;if(damageTotal<threshold){hVal[0]+=(threshold-damageTotal)/2f;hVal[6]+=(threshold-damageTotal)/2f;}}
}
bool blocked=false;
bool blockAttempt=false;
// A block needs both the block key and one of the listed block animations; holding the key alone
// does not block.
if(c.keys.keyBlock){if(c.anim.animName==m.blockAnim || c.anim.animName==m.blockInAnim || c.anim.animName==m.blockAdvAnim || c.anim.animName==m.blockRetAnim || c.anim.animName==m.blockAbsAnim || c.anim.animName=="flyblockin" || c.anim.animName=="blockfly" || c.anim.animName=="blockland" || c.anim.animName=="blockjump" || c.anim.animName=="block" || c.anim.animName=="blockin" || c.anim.animName=="blockadv" || c.anim.animName=="blockret" || c.anim.animName=="blockabs" || c.anim.animName=="dblock" || c.anim.animName=="dblockin" || c.anim.animName=="dblockadv" || c.anim.animName=="dblockret" || c.anim.animName=="dblockabs" || c.anim.animName=="nblock" || c.anim.animName=="nblockin" || c.anim.animName=="nblockadv" || c.anim.animName=="nblockret" || c.anim.animName=="nblockabs" || c.anim.animName=="hblock" || c.anim.animName=="hblockin" || c.anim.animName=="hblockadv" || c.anim.animName=="hblockret" || c.anim.animName=="hblockabs" || c.anim.animName=="rblock" || c.anim.animName=="rblockin" || c.anim.animName=="rblockadv" || c.anim.animName=="rblockret" || c.anim.animName=="rblockabs" || c.anim.animName=="bblockabs"){blocked=true;}}
// A live parry window sets blockAttempt. The listed type-5 flags and all unlisted types cancel it.
// Types 24, 25 and 70 can be parried only with ring flag 37.
if(c.parryFrame>0f){
blockAttempt=true;
switch(p.type){
case 5:
switch(p.flags){
case 27:case 28:case 29:case 30:case 31:case 32:case 39:case 48:case 49:case 50:case 51:case 52:case 53:case 57:case 71:case 72:case 73:case 76:case 90:case 91:case 113:case 128:case 129:case 153:case 180:case 184:case 237:
blockAttempt=false;break;
}
break;
case 11:case 52:case 61:case 92:case 99:case 117:break;
case 24:case 25:case 70:blockAttempt=c.stats.GetRingFlag(37);break;
default:blockAttempt=false;break;
}
}
// A non-player whose facing equals the hit direction is not facing the hit, so the block fails.
// Invincibility also clears it here, though it is set again further down.
if(blocked){if(c.playerIdx==-1 && c.face==face){blocked=false;}if(c.buffs.GetInvincible()>.1f){blocked=false;}}
if(c.playerIdx>-1){c.GetPlayer().hitVibration=blocked?.35f:.5f;}
// Flags 186, 199 and 200 start grabs and can be neither blocked nor parried.
if(p.type==5){if(p.flags==186 || p.flags==199 || p.flags==200){blocked=false;blockAttempt=false;}}
// Block response: the target turns to face the hit, and (c.face-.5f)*-500 pushes it 250 units
// opposite its new facing. For face 1 that gives traj.X=-250. A block in state 1 uses the flying
// block animation with extra lift and 1.25x push.
if(blocked){
c.face=1-face;
c.anim.SetAnimation("blockabs",true,true);
if(c.state==1){c.anim.SetAnimation("blockflyabs",true,true);}
c.traj.X=(c.face-.5f)*-500f;
if(c.anim.animName=="blockflyabs"){c.traj.Y-=150f;c.traj.X*=1.25f;}
switch(p.type){
case 11:case 61:case 117:p.aux=0;break;
case 5:
switch(p.flags){
// Heavy type-5 flags multiply poise damage against a shield, and the owner's chargeVal adds 50 per
// unit. For example x=10 with flag 134 and chargeVal 2 becomes 150 before shield scaling.
case 133:case 135:case 136:case 137:case 138:case 139:case 140:case 141:case 142:case 219:case 221:case 222:case 223:case 224:case 225:case 226:case 227:case 228:x*=2f;break;
case 205:case 207:case 208:case 209:case 210:case 211:case 212:case 213:case 214:x*=1.8f;break;
case 134:x*=5.0f;break;
case 235:x*=10.0f;break;
}
if(p.owner>-1 && CharMgr.character[p.owner].script.chargeVal>0f){x+=CharMgr.character[p.owner].script.chargeVal*50f;}
break;
}
// The scaled poise damage is paid from the blocker's stamina.
x*=c.stats.GetShieldAdjustedPoise()*2f;
c.update.BurnStamina(x,1f);
// Big hits push a blocker further: 600 units in the air, or 450 with the heavy block animation on
// the ground.
if(GetBigHit(p)!=BIG_HIT_NONE){if(c.anim.animName=="blockflyabs"){c.traj.X=(c.face-.5f)*-1200f;}else{c.anim.SetAnimation("bblockabs",true,true);c.traj.X=(c.face-.5f)*-900f;}}
// Stamina below zero breaks the guard into stagger or jmid with a 250-unit push.
if(c.stamina<0f){
if(c.anim.animName=="blockflyabs"){c.anim.SetAnimation("jmid");}else{c.anim.SetAnimation("stagger");}
c.traj.X=(c.face-.5f)*-500f;
if(c.traj.X>800f)c.traj.X=800f;
if(c.traj.X<-800f)c.traj.X=-800f;
// Once stamina falls below the negative of max SP, blocked is cleared except for type-5 flag 37.
// The later if/else then treats the blow as a full unblocked hit.
if(c.stamina<c.stats.GetMaxSP()*-1f){if(p.type!=5 || p.flags!=37){blocked=false;c.traj.X=(c.face-.5f)*-500f;}}
}
// Damage runs with block=true only if the guard held, so it receives the block-reduced values.
if(blocked){audio.Sound.Play3DSound("shield",p.loc,0);Damage(c,p,true);}
}
// Invincibility forces blocked=true, which routes the target to the final branch. That branch
// deals no damage and plays no hit reaction.
if(c.buffs.GetInvincible()>.1f){blocked=true;}
switch(p.type){
case 5:
switch(p.flags){
case 0:case 1:case 2:case 4:
case 19:case 20:case 21:case 22:case 23:case 24:case 25:case 26:case 27:case 28:case 29:case 30:case 31:case 32:case 33:case 34:
case 40:case 41:case 42:case 43:case 44:case 45:case 46:case 47:case 48:case 49:case 50:case 51:case 52:case 53:case 54:case 55:
case 133:case 134:case 135:case 136:case 137:case 138:case 139:case 140:case 146:case 147:case 155:
case 205:case 206:case 207:case 208:case 209:case 210:case 211:case 212:case 213:
case 219:case 220:case 221:case 222:case 223:case 224:case 225:case 226:case 227:case 237:
// Arc type defaults to 3 and is swapped by creature kind; kinds 6, 7 and 8 also skip the crush
// sound. Any block or parry forces arc type 1.
int arcType=3;
bool crush=true;
switch(m.creature){case 4:arcType=6;break;case 7:case 8:arcType=0;crush=false;break;case 6:arcType=9;crush=false;break;}
if(blocked || blockAttempt){arcType=1;}
// A successful block pushes the attacker 300 units opposite to where it faces.
if(blocked && p.owner>-1){CharMgr.character[p.owner].traj.X+=(CharMgr.character[p.owner].face==1?-1f:1f)*300f;}
int arcFlags=0;
// Only the even flags 20 to 32 pass arcFlags=1 to the arc.
switch(p.flags){case 20:case 22:case 24:case 26:case 28:case 30:case 32:arcFlags=1;break;}
AddArc(p.loc,p.traj*.5f,p.rotation,p.owner,arcType,arcFlags);
if(!blocked && !blockAttempt){
MakeBloodSplash(c,p);
switch(p.flags){
case 31:case 32:case 33:case 34:case 52:case 53:case 54:case 55:case 134:case 139:case 140:case 211:case 212:
audio.Sound.Play3DSound("hammerhit",p.loc,0);if(crush){audio.Sound.Play3DSound("crush",p.loc,0);}break;
default:
// With active equipment and no slot-6 share (ratio 0) the hit sounds blunt; otherwise it plays the
// slash sound.
if(ratio==0f && CharMgr.character[p.owner].equipment.active){audio.Sound.Play3DSound("hit",p.loc,0);if(crush){audio.Sound.Play3DSound("crush",p.loc,0);}}else{audio.Sound.Play3DSound("slash",p.loc,0);}
break;
}
}
break;
case 17:case 18:case 36:case 56:case 63:case 64:case 67:case 68:case 69:case 70:case 71:case 72:case 75:case 86:case 113:case 123:case 124:case 125:case 126:case 127:case 128:case 141:case 153:case 164:case 180:case 187:case 230:
if(!blocked && !blockAttempt){if(ratio==0f && CharMgr.character[p.owner].equipment.active){audio.Sound.Play3DSound("hammerhit",p.loc,0);audio.Sound.Play3DSound("crush",p.loc,0);}else{audio.Sound.Play3DSound("slash",p.loc,0);}MakeBloodSplash(c,p);}
break;
case 39:case 57:case 76:case 132:case 142:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("whiphit",p.loc,0);MakeBloodSplash(c,p);}
break;
case 65:case 73:case 74:case 79:case 90:case 91:case 110:case 129:case 130:case 131:case 173:case 184:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("hit",p.loc,0);MakeBloodSplash(c,p);}
break;
case 37:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("hit",p.loc,0);}
break;
case 189:case 190:case 218:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("hit",p.loc,0);audio.Sound.Play3DSound("crush",p.loc,0);MakeBloodSplash(c,p);}
break;
case 235:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("crunch",p.loc,0);audio.Sound.Play3DSound("bass",p.loc,0);}
break;
}
break;
case 11:case 117:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("arrowhit",p.loc,0);MakeBloodSplash(c,p);}
break;
case 104:
if(!blocked && !blockAttempt && p.flags==45){audio.Sound.Play3DSound("slash",p.loc,0);MakeBloodSplash(c,p);}
break;
case 61:case 92:case 99:
if(!blocked && !blockAttempt){if(p.type==61 && (p.flags==94 || p.flags==95)){audio.Sound.Play3DSound("hit",p.loc,0);}else{audio.Sound.Play3DSound("slash",p.loc,0);MakeBloodSplash(c,p);}}
break;
case 52:case 53:case 60:case 62:case 83:case 96:case 108:case 126:case 144:case 174:case 176:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("hit",p.loc,0);MakeBloodSplash(c,p);}
break;
case 68:case 154:
if(!blocked && !blockAttempt){MakeBloodSplash(c,p);}
break;
case 76:case 173:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("crush",p.loc,0);MakeBloodSplash(c,p);}
break;
case 25:
MakeBloodSplash(c,p);
break;
case 24:
if(p.flags==9 && !blocked && !blockAttempt){audio.Sound.Play3DSound("hit",p.loc,0);MakeBloodSplash(c,p);}
break;
case 49:case 161:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("slash",p.loc,0);MakeBloodSplash(c,p);}
break;
case 70:case 74:
audio.Sound.Play3DSound("sorchit",p.loc,0);
break;
case 42:case 44:case 69:case 150:case 159:
audio.Sound.Play3DSound("zelem",p.loc,0);
if(!blocked && !blockAttempt){MakeBloodSplash(c,p);}
break;
case 175:
// Type 175 also applies buff 26 for 20 to the unblocked target.
if(!blocked && !blockAttempt){MakeBloodSplash(c,p);c.buffs.SetBuff(26,20f);}
break;
case 165:
if(!blocked && !blockAttempt){audio.Sound.Play3DSound("flametrap",c.loc,0);}
break;
}
// The target's ID is appended to the owner's hitSwipeIdx while room remains. For type 24 with
// flags 28 or 29 the count is reset to 0, so slot 0 is overwritten on every such hit.
if(p.owner>-1 && CharMgr.character[p.owner].update.hitSwipeCount<CharMgr.character[p.owner].update.hitSwipeIdx.Length){
CharMgr.character[p.owner].update.hitSwipeIdx[CharMgr.character[p.owner].update.hitSwipeCount]=c.ID;
CharMgr.character[p.owner].update.hitSwipeCount++;
if(p.type==24 && (p.flags==28 || p.flags==29)){CharMgr.character[p.owner].update.hitSwipeCount=0;}
}
bool staggered=false;
// An unalerted non-player outside a sanctuary switches to alertMode 2, abandons its current attack
// and turns on the attacker.
if(c.playerIdx==-1 && c.charAI.alertMode!=2 && c.sanctuaryIdx<0){
c.charAI.alertMode=2;c.charAI.alertFrame=10f;c.charAI.job=3;c.charAI.jobFrame=10f;c.charAI.attackType=0;c.charAI.attackFrame=-1f;
if(c.sanctuaryIdx>-1){if(p.owner>-1 && CharMgr.character[p.owner].playerIdx>-1){c.charAI.targetIdx=p.owner;}}else{c.charAI.targetIdx=p.owner;}
}
// Parry branch: no damage is dealt. A player parrying gets a camera jolt of about 20 units and ten
// spark particles 30 units in front of it. A type-5 attacker is staggered.
if(blockAttempt){
switch(p.type){case 11:case 61:case 117:p.aux=0;break;}
if(c.playerIdx>-1){
Player player=c.GetPlayer();
if(player!=null){
player.camMgr.scroll+=new Microsoft.Xna.Framework.Vector2(p.traj.X>0?1f:-1f,.5f)*Rand.GetRandomVec2(.8f,1.3f,.5f,1.0f)*20.0f;
player.camMgr.ZoomBump(1f);
for(int k=0;k<10;k++){ParticleManager.AddAdditiveParticle(8,new Microsoft.Xna.Framework.Vector2(c.loc.X+(c.face==1 ? 1.0f : -1.0f)*30f,p.loc.Y),Rand.GetRandomVec2(100f,1200f,-800f,400f)*new Microsoft.Xna.Framework.Vector2(c.face==1?1.0f:-1.0f,1f),0f,0f,-1,c.ID);}
}
}
audio.Sound.Play3DSound("shield",p.loc,0);
audio.Sound.Play3DSound("throw",p.loc,0);
audio.Sound.Play3DSound("bass",p.loc,0);
if(p.type==5){CharMgr.character[p.owner].anim.SetAnimation("stagger");}
retVal=true;
switch(p.type){
// With ring flag 37, projectile types 24, 25 and 70 are turned back. The particle is rotated by pi
// into the 0 to 2pi range and reinitialised with reversed velocity and the parrier as owner,
// keeping aux. The parrier is made ethereal for 1 so its reflected shot skips it.
case 24:case 25:case 70:
if(c.stats.GetRingFlag(37)){
retVal=false;
p.rotation+=3.1415927f;
if(p.rotation>(float)Math.PI*2)p.rotation-=(float)Math.PI*2;
int pAux=p.aux;
p.Init(p.type,p.loc,-p.traj,p.size,p.rotation,p.flags,c.ID);
p.aux=pAux;
c.etherealFrame=1f;
}
break;
}
}else if(!blocked){
// Flag 235 deals only 10% of its poise damage to an unblocked target.
if(p.type==5 && p.flags==235){x*=.1f;}
c.poise=c.poise-x;
// In these sitting or airborne animations poise is zeroed, so any unblocked hit staggers.
switch(c.anim.animName){case "sit":case "jlift":case "jspin":case "jhit":case "jmid":case "jfall":c.poise=0f;break;}
bool doneChest=false;
// Monster type 8 in the "chest" pose always staggers into chesthit. Once in chesthit, poise is
// reset to 10, so small hits do not restagger.
if(m.type==8){switch(c.anim.animName){case "chest":c.poise=0f;doneChest=true;break;case "chesthit":c.poise=10f;break;}}
// AI 18 keeps poise at 10 or more, so it never reaches the stagger test.
if(m.ai==18 && c.poise<10f){c.poise=10f;}
// A target held in the impaled or crushedin pose keeps poise of at least 1 and does not stagger
// out of it.
if(c.grabbedByExe>-1){switch(c.anim.animName){case "impaled":case "crushedin":if(c.poise<1f){c.poise=1f;}break;}}
if(c.poise<=0f){
staggered=true;
if(p.type!=5 || p.flags!=37){
// In state 2 only hovering monsters play the hit animation. Elsewhere, unless the monster type is
// 6, the target turns to face the hit and plays hit, or chesthit after the chest pose.
if(c.state==2){if(m.hover){c.anim.SetAnimation("hit");}}
else if(m.type!=6){if(doneChest){c.anim.SetAnimation("chesthit");}else{c.face=1-face;c.anim.SetAnimation("hit",true,true);}}
}
bool typeOK=false;
// In state 1 the target is lifted by 100. The animName check after trying fhit and jlift decides
// whether the juggle logic runs.
if(c.state==1){
c.traj.Y-=100f;
c.anim.SetAnimation("fhit");
c.anim.SetAnimation("jlift");
if(c.anim.animName=="jlift"){
switch(p.type){
case 5:
if(p.owner>-1){
// An attacker out of stamina ends the juggle for both characters.
if(CharMgr.character[p.owner].stamina<=0f){c.update.airJuggleFrame=CharMgr.character[p.owner].update.airJuggleFrame=0f;}
else{
switch(p.flags){
// If the attacker is already juggling, both get juggle frames and anchors 40 units either side of
// their midpoint. Example: target (100,0), attacker (0,0) facing right puts the target's anchor at
// (90,0) and the attacker's at (10,0).
case 19:case 20:case 21:case 22:case 25:case 26:case 33:case 34:
if(CharMgr.character[p.owner].update.airJuggleFrame>0f){
c.update.airJuggleFrame=.5f;
CharMgr.character[p.owner].update.airJuggleFrame=.5f;
float hDir=CharMgr.character[p.owner].face==1 ? 1.0f : -1.0f;
Microsoft.Xna.Framework.Vector2 cLoc=(c.loc+CharMgr.character[p.owner].loc)/2f;
c.update.airJuggleVec=cLoc+new Microsoft.Xna.Framework.Vector2(hDir*40,0f);
CharMgr.character[p.owner].update.airJuggleVec=cLoc+new Microsoft.Xna.Framework.Vector2(hDir*-40,0f);
c.update.airJuggleFrame=CharMgr.character[p.owner].update.airJuggleFrame=1.0f;
}
break;
// Flag 230 starts a juggle only for the target, anchored beside the midpoint at the attacker's
// height, and ends the attacker's own.
case 230:
c.update.airJuggleFrame=.5f;
float hDir2=CharMgr.character[p.owner].face==1 ? 1.0f : -1.0f;
Microsoft.Xna.Framework.Vector2 cLoc2=(c.loc+CharMgr.character[p.owner].loc)/2f;
c.update.airJuggleVec=new Microsoft.Xna.Framework.Vector2(cLoc2.X+hDir2*40,CharMgr.character[p.owner].loc.Y);
c.update.airJuggleFrame=1.0f;
CharMgr.character[p.owner].update.airJuggleFrame=0f;
break;
default:
c.update.airJuggleFrame=CharMgr.character[p.owner].update.airJuggleFrame=0f;
break;
}
}
}
break;
// Projectile hits throw the target along the projectile's direction at speed 800. A zero vector is
// skipped to avoid normalising it. typeOK then keeps the default knockback from overwriting this.
case 11:case 117:case 126:
c.traj=p.traj;
if(c.traj.X!=0f || c.traj.Y!=0f){c.traj.Normalize();c.traj*=800f;}
typeOK=true;
break;
}
}
}else if(p.type==5){if(p.flags==37 || p.flags==235){if(c.keys.keyBlock){c.anim.SetAnimation("stagger");}}}
// Poise is refilled after every stagger, so the next stagger needs a full bar of poise damage
// again.
c.poise=c.stats.GetMaxPoise();
// Default stagger knockback is 400 units opposite the target's facing.
if(!typeOK){c.traj.X=(c.face-0.5f)*-800f;}
// State-2 targets change the knockback by AI: AI 17 stops dead, AI 12 and 30 triple it, and others
// get 1.5x.
if(c.state==2){if(m.ai==17){c.anim.SetAnimation("hit");c.traj.X=0;}else if(m.ai==12 || m.ai==30){c.traj.X*=3f;}else{c.traj.X*=1.5f;}}
int bigHit=GetBigHit(p);
// Launch categories try jhit then jlift. Only if one is accepted does the target enter state 1
// with the category's velocity. For example KICK on a target facing 1 gives traj (-1600,-800).
switch(bigHit){
case BIG_HIT_UPPER:case BIG_HIT_KICK:case BIG_HIT_BLAST:case BIG_HIT_LIFTER:case BIG_HIT_MEGALIFTER:case BIG_HIT_SLAM:case BIG_HIT_SPINBLAST:
c.anim.SetAnimation("jhit");
if(c.anim.animName!="jhit")c.anim.SetAnimation("jlift");
if(c.anim.animName=="jhit" || c.anim.animName=="jlift"){
switch(bigHit){
case BIG_HIT_SLAM:c.anim.SetAnimation("jfall");c.traj.Y=2000f;c.traj.X=0;break;
case BIG_HIT_BLAST:c.traj.Y=-800f;c.traj.X=(c.face-.5f)*-2400f;break;
case BIG_HIT_SPINBLAST:c.traj.Y=-450f;c.traj.X=(c.face-.5f)*-2400f;c.anim.SetAnimation("jspin");break;
case BIG_HIT_KICK:c.traj.Y=-800f;c.traj.X=(c.face-.5f)*-3200f;break;
case BIG_HIT_UPPER:c.traj.Y=-1400f;c.traj.X=(c.face-.5f)*-1200f;break;
case BIG_HIT_LIFTER:c.traj.Y=-950f;c.traj.X=(c.face-.5f)*-100f;break;
case BIG_HIT_MEGALIFTER:c.traj.Y=-1550f;c.traj.X=(c.face-.5f)*-100f;break;
}
c.state=1;
}
break;
// GREATSWORD always pushes 600. Without active owner equipment it also tries a jhit launch to
// (1000 away, 700 up).
case BIG_HIT_GREATSWORD:
c.traj.X=(c.face-.5f)*-1200f;
if(p.owner>-1 && !CharMgr.character[p.owner].equipment.active){c.anim.SetAnimation("jhit");if(c.anim.animName=="jhit"){c.state=1;c.traj.Y=-700f;c.traj.X=(c.face-.5f)*-2000f;}}
break;
// TRAMPLE and TORTURETREE fling the target 2000 horizontally. TORTURETREE then removes vertical
// speed, or, if the target was already in state 1 before the hit, stops it and pops it up by 500.
case BIG_HIT_TRAMPLE:case BIG_HIT_TORTURETREE:
c.traj.X=(c.face-.5f)*-1200f;
if(p.owner>-1){
int just1=c.state;
if(!CharMgr.character[p.owner].equipment.active){
c.anim.SetAnimation("jhit");
if(c.anim.animName!="jhit")c.anim.SetAnimation("jlift");
if(c.anim.animName=="jhit" || c.anim.animName=="jlift"){c.state=1;c.traj.Y=-200f;c.traj.X=(c.face-.5f)*-4000f;}
}else{
c.anim.SetAnimation("jhit");
if(c.anim.animName!="jhit")c.anim.SetAnimation("jlift");
if(c.anim.animName=="jhit" || c.anim.animName=="jlift"){c.state=1;c.traj.Y=-100f;c.traj.X=(c.face-.5f)*-4000f;}
}
if(bigHit==BIG_HIT_TORTURETREE){c.traj.Y=0;if(just1==1){c.traj.X=0;c.traj.Y=-500f;}}
}
break;
}
}else if(c.state!=2){c.traj.X=((1-face)-.5f)*-100f;}
Damage(c,p,false);
if(p.owner>-1){
// Flags 186 and 200 grab only a target in state 0, and flag 199 grabs in any state, all only on
// defIdx 0. The hit character becomes the grabber of the particle's owner, and the owner is moved
// or snapped to match.
if(m.defIdx==0 && p.type==5){
bool doGrab=false;
switch(p.flags){case 186:if(c.state==0)doGrab=true;break;case 199:doGrab=true;break;case 200:if(c.state==0)doGrab=true;break;}
if(doGrab){
switch(p.flags){
case 186:case 199:case 200:
c.grabbing=p.owner;
CharMgr.character[p.owner].grabbedBy=c.ID;
if(c.playerIdx>-1){Player player=c.GetPlayer();if(player!=null){player.camMgr.ZoomBump(1f);}}
switch(p.flags){
case 186:
c.loc=CharMgr.character[p.owner].loc;
CharMgr.character[p.owner].anim.SetAnimation("devour");
break;
case 199:
audio.Sound.Play3DSound("hit",c.loc,0);
audio.Sound.Play3DSound("chunk",c.loc,0);
c.loc=CharMgr.character[p.owner].loc;
if(CharMgr.character[p.owner].state==1 && CharMgr.character[p.owner].traj.Y<100f){CharMgr.character[p.owner].traj.Y=100f;}
CharMgr.character[p.owner].anim.SetAnimation("eat");
break;
case 200:
Character chost=CharMgr.character[p.owner];
chost.loc=c.loc;
chost.state=0;
chost.traj.X*=0.25f;
audio.Sound.Play3DSound("hit",c.loc,0);
audio.Sound.Play3DSound("chunk",c.loc,0);
CharMgr.character[p.owner].anim.SetAnimation("slime");
break;
}
break;
}
}
}
if(CharMgr.character[p.owner].playerIdx>-1){
if(p.type==5){
bool doSpecialSlow=true;
if(CharMgr.character[p.owner].grabbingExe>-1){switch(CharMgr.character[p.owner].anim.animName){case "iexecute":case "bexecute":case "bgexecute":doSpecialSlow=false;break;}}
// A player's type-5 hit slows both characters for (1-ratio)/10. Ratio .5 gives .05; ratio 1 gives
// none. The slow is skipped during the listed execute animations.
if(doSpecialSlow){float tVal=(1.0f-ratio)/10.0f;CharMgr.character[p.owner].update.slowTime=tVal;c.update.slowTime=tVal;}
}
// On-hit perks for a player attacker each clamp the result: HP gains stop at max HP, and spCapDmg
// reductions stop at 0.
if(CharMgr.character[p.owner].buffs.GetClarityBuff()){CharMgr.character[p.owner].spCapDmg-=5f;if(CharMgr.character[p.owner].spCapDmg<0)CharMgr.character[p.owner].spCapDmg=0;}
if(CharMgr.character[p.owner].stats.GetCharmFlag(11)){CharMgr.character[p.owner].hp+=.5f;if(CharMgr.character[p.owner].hp>CharMgr.character[p.owner].stats.GetMaxHP())CharMgr.character[p.owner].hp=CharMgr.character[p.owner].stats.GetMaxHP();}
if(CharMgr.character[p.owner].stats.GetRingFlag(36)){CharMgr.character[p.owner].hp+=.5f;if(CharMgr.character[p.owner].hp>CharMgr.character[p.owner].stats.GetMaxHP())CharMgr.character[p.owner].hp=CharMgr.character[p.owner].stats.GetMaxHP();}
if(CharMgr.character[p.owner].stats.GetCharmFlag(12)){CharMgr.character[p.owner].spCapDmg-=.5f;if(CharMgr.character[p.owner].spCapDmg<0)CharMgr.character[p.owner].spCapDmg=0;}
// The catalog index is range-checked before lookup, so an empty or out-of-range slot applies no
// weapon perk.
if(CharMgr.character[p.owner].equipment.active && CharMgr.character[p.owner].equipment.loadout[CharMgr.character[p.owner].equipment.loadoutIdx,0].catalogIdx>-1 && CharMgr.character[p.owner].equipment.loadout[CharMgr.character[p.owner].equipment.loadoutIdx,0].catalogIdx<LootEdit.loot.LootCatalog.category[0].loot.Length){
LootDef cLoot=LootEdit.loot.LootCatalog.category[0].loot[CharMgr.character[p.owner].equipment.loadout[CharMgr.character[p.owner].equipment.loadoutIdx,0].catalogIdx];
switch(cLoot.flags){
case 7:CharMgr.character[p.owner].hp+=.5f;if(CharMgr.character[p.owner].hp>CharMgr.character[p.owner].stats.GetMaxHP())CharMgr.character[p.owner].hp=CharMgr.character[p.owner].stats.GetMaxHP();break;
case 8:CharMgr.character[p.owner].spCapDmg-=.5f;if(CharMgr.character[p.owner].spCapDmg<0)CharMgr.character[p.owner].spCapDmg=0;break;
}
}
}
// A ground monster hit by types 117 or 126 while its attack is less than 20 from landing is
// interrupted. It turns toward the shooter, staggers and is pushed 500.
if(c.state==0 && CharMgr.character[p.owner].playerIdx>-1){
switch(p.type){
case 117:case 126:
if(c.anim.animName==m.attackAnim || c.anim.animName==m.strongAnim || c.anim.animName==m.specialAnim){
float timeTilAttack=c.anim.GetTimeTilAttack();
if(timeTilAttack>-1f && timeTilAttack<20f){c.face=1-CharMgr.character[p.owner].face;c.anim.SetAnimation("stagger");c.traj.X=(c.face-.5f)*-1000f;}
}
break;
}
}
}
retVal=true;
// Fires only on the hit that crosses 75% max HP. For max 1000, HP going from 800 to 740 triggers
// it; a later hit from 740 does not.
if(c.boss && backupHP>c.stats.GetMaxHP()*.75f && c.hp<=c.stats.GetMaxHP()*.75f && PlayerMgr.IsSaltCharacter(c)){c.rects.MakeRealSaltBomb();PlayerMgr.RecoverSalt(c);}
if(c.charAI.attackType==39 && c.hp<c.stats.GetMaxHP()*.75f){c.anim.SetAnimation("die");}
if(p.owner>-1 && p.type==5){
if(staggered && !blocked && !blockAttempt){
switch(m.creature){case 0:case 1:case 2:if(CharMgr.character[p.owner].equipment.active){CharMgr.character[p.owner].draw.weaponGore=10.0f;}break;}
}
}
// Held targets in the impaled or crushedin pose cannot drop below 1 HP from this hit.
if(c.grabbedByExe>-1){switch(c.anim.animName){case "impaled":case "crushedin":if(c.hp<1f){c.hp=1f;}break;}}
// Runs on the killing hit, and also on every hit to a character that was already dead, so corpses
// can still be gibbed.
if((c.hp<=0f && backupHP>0f) || wasDead){
c.vox.Die();
// Any juggle ends on a kill; an attacker fully in a juggle (frame 1 or more) also has its motion
// stopped.
if(p.owner>-1 && CharMgr.character[p.owner].update.airJuggleFrame>0f){
if(CharMgr.character[p.owner].update.airJuggleFrame>=1.0f){CharMgr.character[p.owner].traj=new Microsoft.Xna.Framework.Vector2();}
CharMgr.character[p.owner].update.airJuggleFrame=0f;
}
c.update.airJuggleFrame=0f;
bool dropBody=false;
// Unlisted type-5 flags allow a body drop. The listed flags need the owner's ring flag 32, and
// types 24, 25, 60 and 126 allow it for the flags shown.
switch(p.type){
case 5:
switch(p.flags){
case 21:case 22:case 36:case 39:case 40:case 42:case 43:case 48:case 56:case 57:case 68:case 75:case 76:case 113:case 235:
dropBody=CharMgr.character[p.owner].stats.GetRingFlag(32);
break;
default:dropBody=true;break;
}
break;
case 24:switch(p.flags){case 0:case 1:dropBody=true;break;}break;
case 25:switch(p.flags){case 0:case 1:dropBody=true;break;}break;
case 60:case 126:dropBody=true;break;
}
if(dropBody){
// Even when allowed, gibbing also needs one of these: the target already in die, already dead
// before, in state 1 with negative prior HP, an overkill above half the catalog HP, or ring flag
// 32. Example: catalog HP 200 and a 120-point hit pass the overkill test.
if(!(c.anim.animName=="die") && !wasAnimDead && !(c.state==1 && backupHP<0f) && !(backupHP-c.hp>MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].hp/2f) && !(CharMgr.character[p.owner].stats.GetRingFlag(32))){dropBody=false;}
}else if(c.anim.animName=="die"){c.ethereal=true;}
int layerIdx=CharCols.GetLayer(c.loc);
// Layers 6 and 7 never gib.
switch(layerIdx){case 6:case 7:dropBody=false;break;}
if(dropBody){
// Gibbing needs a "gibbed" animation, so characters without one just die normally.
int gibIdx=c.anim.CheckAnim("gibbed");
if(gibIdx>-1){
if(!wasAnimDead){c.rects.MakeSaltBomb();}
if(PlayerMgr.IsSaltCharacter(c)){c.rects.MakeRealSaltBomb();PlayerMgr.RecoverSalt(c);}
QuakeManager.SetQuake(.5f,c.loc);
if(c.draw.charGib==null){c.draw.charGib=new CharGib();}
int gibVals=0;
if(p.type==5){
switch(p.flags){
case 25:case 26:case 29:case 30:case 31:case 32:case 33:case 34:case 46:case 47:case 50:case 51:case 52:case 53:case 54:case 55:case 70:case 72:case 73:case 74:case 126:case 128:case 129:case 130:
break;
default:
// Type-5 flags not listed above have an 80% chance to use gib variant 1 on a ground target.
if(Rand.CoinToss(.8f) && c.state==0){gibVals=1;}
break;
}
}
// A ground target with a "gibcap" animation maps variant 0 to 2 and 1 to 3.
if(c.state==0 && c.anim.CheckAnim("gibcap")>-1){switch(gibVals){case 1:gibVals=3;break;case 0:gibVals=2;break;}}
c.draw.charGib.Init(c,gibVals,new Microsoft.Xna.Framework.Vector2(face==1 ? 1.0f : -1.0f,0f),c.ID);
if(c.lastHitBy>-1 && c.lastHitBy<CharMgr.character.Length){Player lastPlayer=CharMgr.character[c.lastHitBy].GetPlayer();if(lastPlayer!=null){lastPlayer.camMgr.ZoomBump(1f);}}
// Drops, the death voice and the beast-kill tally happen only the first time dyingFrame is set;
// later hits on the corpse just refresh it.
if(c.dyingFrame<=0f){
if(!wasAnimDead){c.vox.Die();}
c.dyingFrame=1f;
c.update.TryDrop(p.owner);
if(c.playerIdx==-1)PlayerMgr.AddBeastKill(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx],c);
}else{c.dyingFrame=1f;}
}
}else if(wasAnimDead){
c.anim.SetAnimation("die");
if(c.state==1){c.anim.SetAnimation("jlift");}
c.ethereal=true;
}
}else if(staggered){c.vox.Hit();}
}else{retVal=true;}
// Monster type 6 never keeps horizontal speed from a hit, whatever branch ran.
if(m.type==6){c.traj.X=0;}
}
// After all characters, the particle's own location also hits smashables and salt statues.
smash.SmashMgr.DoHit(p);
map.pickups.SaltStatueMgr.DoHit(p,p.loc);
return retVal;
}

/// <summary>
/// Adjusts the slot-6 share by the main weapon's special. Special 4 closes half the gap to 1 (.5
/// becomes .75), 3 halves it (.5 becomes .25), and 9 zeroes it. An invalid catalog index leaves it
/// unchanged.
/// </summary>
private static float ModifyBladeFac(Character attacker,float bladeFac){
if(attacker.equipment.loadout[attacker.equipment.loadoutIdx,0].catalogIdx>-1 && attacker.equipment.loadout[attacker.equipment.loadoutIdx,0].catalogIdx<LootEdit.loot.LootCatalog.category[0].loot.Length){
LootDef cLoot=LootEdit.loot.LootCatalog.category[0].loot[attacker.equipment.loadout[attacker.equipment.loadoutIdx,0].catalogIdx];
switch(cLoot.special){
case 4:bladeFac=bladeFac+((1f-bladeFac)*.5f);break;
case 3:bladeFac*=.5f;break;
case 9:bladeFac=0f;break;
}
}
return bladeFac;
}

/// <summary>
/// Applies every positive hVal slot to c after its stat adjustment, with a further block reduction
/// when block is true. Slots 2 and 3 put 75% into a buff and deal 25% directly: 40 adjusted becomes
/// a 30 buff and 10 damage. Slot 5 goes entirely into buff 4 at double value.
/// </summary>
public static void Damage(Character c,Particle p,bool block){
for(int j=0;j<hVal.Length;j++){
if(hVal[j]>0){
float damage=(block?c.stats.GetBlockAdjustedDamage(c.stats.GetAdjustedDamage(hVal[j],j),j):c.stats.GetAdjustedDamage(hVal[j],j));
if(damage>0){
switch(j){
case 5:
float paF=1f;
// paF is the block reduction as a ratio of blocked to unblocked adjusted damage. Hits from
// non-player owners scale it further: x5 for flags 153 and 185, x3 for types 11, 61 and 117.
if(block){paF=c.stats.GetBlockAdjustedDamage(hVal[j],j)/c.stats.GetAdjustedDamage(hVal[j],j);}
if(p.owner>-1 && CharMgr.character[p.owner].playerIdx<=-1){
switch(p.type){
case 5:switch(p.flags){case 153:case 185:paF*=5.0f;break;}break;
case 11:case 61:case 117:paF*=3f;break;
}
}
c.buffs.SetBuff(4,damage*2f,paF);
break;
case 3:
c.buffs.SetBuff(2,damage*.75f);
c.update.Damage(new Microsoft.Xna.Framework.Vector2(c.loc.X,p.loc.Y),damage*.25f,j);
break;
case 2:
c.buffs.SetBuff(1,damage*.75f);
c.update.Damage(new Microsoft.Xna.Framework.Vector2(c.loc.X,p.loc.Y),damage*.25f,j);
c.rects.elementalHitRelative=p.loc-c.loc;
break;
default:
c.update.Damage(new Microsoft.Xna.Framework.Vector2(c.loc.X,p.loc.Y),damage,j);
break;
}
}
// Ring effects for a player target use the raw hVal values, not the adjusted damage, and run even
// when adjustment reduced the damage to zero. Ring 40 returns 10% on blocked type-5 hits, ring 39
// heals 10% on blocks at corruption 100 or more, and ring 41 returns 10% on any type-5 hit.
if(c.playerIdx>-1){
if(block){
if(j==0 || j==6){if(p.type==5 && p.owner>-1 && c.stats.GetRingFlag(40)){CharMgr.character[p.owner].update.Damage(new Microsoft.Xna.Framework.Vector2(CharMgr.character[p.owner].loc.X,p.loc.Y),hVal[j]*.1f,j);}}
if(j==0 || j==6){if(c.stats.GetRingFlag(39) && PlayerMgr.player[c.playerIdx].corruption>=100){c.AddHP(hVal[j]*.1f);}}
}
if(j==0 || j==6){if(p.type==5 && p.owner>-1 && c.stats.GetRingFlag(41)){CharMgr.character[p.owner].update.Damage(new Microsoft.Xna.Framework.Vector2(CharMgr.character[p.owner].loc.X,p.loc.Y),hVal[j]*.1f,j);}}
}
}
}
}

/// <summary>
/// A particle with no valid owner index is never on the target's team, so it can hit anyone.
/// </summary>
public static bool GetSameTeam(Character c,Particle p){
if(p.owner>-1 && p.owner<CharMgr.character.Length){Character owner=CharMgr.character[p.owner];return GetSameTeam(c,owner,true);}
return false;
}

public static bool GetSameTeam(Character c,Character owner){return GetSameTeam(c,owner,false);}

/// <summary>
/// Rules are checked in order and the first match wins: sanctuary membership, then NPC fight mode,
/// then monster types 5 and 6 against others, then PvP. Only if none of these decide is plain team
/// equality used.
/// </summary>
public static bool GetSameTeam(Character c,Character owner,bool attack){
int cTeam=c.team;
int oTeam=owner.team;
// A sanctuary target counts as team 0 and is shielded from grabbing team-0 owners. A player owner
// counts as a teammate unless the sanctuary is being desecrated.
if(c.sanctuaryIdx>-1){
sanctuary.Sanctuary s=map.MapMgr.sanctuaryMgr.sanctuaries[c.sanctuaryIdx];
cTeam=0;
if(oTeam==0 && owner.grabbing>-1)return true;
if(owner.playerIdx>-1){Player pO=owner.GetPlayer();return pO==null || !(s.desecrationFrame>0f) || (s.ContainsSanctuaryChar(c) && false);}
}
// A sanctuary owner counts as team 0 and never hits its own sanctuary. It spares a player unless
// desecration is under way with the owner outside the sanctuary, or the player's standing with its
// creed is negative.
if(owner.sanctuaryIdx>-1){
sanctuary.Sanctuary s=map.MapMgr.sanctuaryMgr.sanctuaries[owner.sanctuaryIdx];
oTeam=0;
if(c.sanctuaryIdx>-1 && c.sanctuaryIdx==owner.sanctuaryIdx)return true;
if(c.playerIdx>-1){
Player pO=c.GetPlayer();
if(pO!=null){if(s.desecrationFrame>0f && !s.ContainsSanctuaryChar(owner))return false;if(pO.creedStanding[s.creed]<0)return false;}
return true;
}
if(s.desecrationFrame>0f)return true;
}
// An NPC is on everyone's side except team 1 while in fight mode.
if(c.npcIdx>-1){if(c.npcFightMode && oTeam==1)return false;return true;}
if(owner.npcIdx>-1){if(owner.npcFightMode && cTeam==1)return false;return true;}
// Owners of monster type 5 or 6 can hit any other type unless the target is a boss or has a boss
// parent.
switch(MonsterEdit.monsters.MonsterCatalog.catalog[owner.monsterIdx].type){
case 5:case 6:
switch(MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type){
case 5:case 6:break;
default:if(c.bossParentIdx<=-1 && !c.boss)return false;break;
}
break;
}
if(owner.playerIdx>-1 && c.playerIdx>-1 && gamestate.GameStateManager.pvpMode){return false;}
return oTeam==cTeam;
}

/// <summary>
/// A fast-falling owner (traj.Y of 2000 or more) in a strong attack animation, or an equipped owner
/// in its landing animation, always slams. Otherwise the category comes from particle type and
/// flags, defaulting to NONE.
/// </summary>
private static int GetBigHit(Particle p){
if(p.owner>-1){
if(CharMgr.character[p.owner].traj.Y>=2000f){
switch(CharMgr.character[p.owner].anim.animName){
case "fstrong":case "dfstrong":case "fastrong":case "dfastrong":case "dfmstrong":case "fmstrong":case "dhfstrong":case "fhstrong":case "defstrong":case "festrong":case "dxfstrong":case "fxstrong":case "fdpstrong":case "fpstrong":
return BIG_HIT_SLAM;
}
}
if(CharMgr.character[p.owner].equipment.active){
switch(CharMgr.character[p.owner].anim.animName){
case "fstrongland":case "dfstrongland":case "fastrongland":case "dfastrongland":case "dfmstrongland":case "fmstrongland":case "dhfstrongland":case "fhstrongland":case "defstrongland":case "festrongland":case "dxfstrongland":case "fxstrongland":case "fdpstrongland":case "fpstrongland":
return BIG_HIT_SLAM;
}
}
}
switch(p.type){
case 5:
switch(p.flags){
case 15:case 185:return BIG_HIT_KICK;
case 4:case 18:case 64:return BIG_HIT_BLAST;
case 27:case 28:case 29:case 30:case 31:case 32:case 48:case 49:case 50:case 51:case 52:case 53:case 71:case 72:case 73:case 91:case 127:case 128:case 129:case 164:case 180:case 237:return BIG_HIT_GREATSWORD;
case 173:case 184:case 213:return BIG_HIT_TRAMPLE;
case 133:case 134:case 135:case 136:case 140:case 141:case 190:return BIG_HIT_LIFTER;
case 137:case 138:case 139:return BIG_HIT_MEGALIFTER;
case 205:case 206:case 207:case 208:case 209:case 210:case 211:case 212:return BIG_HIT_SLAM;
case 219:case 220:case 221:case 222:case 223:case 224:case 225:case 226:case 227:case 228:return BIG_HIT_SPINBLAST;
}
break;
case 42:case 44:case 76:case 83:case 173:return BIG_HIT_UPPER;
case 142:case 144:return BIG_HIT_TRAMPLE;
case 161:return BIG_HIT_MEGALIFTER;
case 176:return BIG_HIT_TORTURETREE;
}
return BIG_HIT_NONE;
}

private static void MakeBloodSplash(Character c,Particle p){
audio.Sound.Play3DSound("chunk",p.loc,0);
audio.Sound.Play3DSound("splat",p.loc,0);
// Spray velocity comes from the particle's trajectory times a random factor. Listed projectile
// types shrink it to 0.1%, so their blood barely travels. The Y component is then forced upward.
Microsoft.Xna.Framework.Vector2 v=p.traj*Rand.GetRandomVec2(-5f,5f,-10f,-20f);
if(p.type==5 && p.face==1){v*=new Microsoft.Xna.Framework.Vector2(1f,-1f);}
switch(p.type){
case 11:case 24:case 25:case 52:case 53:case 60:case 61:case 62:case 68:case 69:case 70:case 74:case 76:case 83:case 92:case 96:case 99:case 103:case 108:case 116:case 117:case 126:case 150:case 159:case 165:case 173:case 174:case 175:
v*=.001f;break;
}
if(v.Y>0){v.Y=-v.Y;}
MonsterDef m=MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx];
Microsoft.Xna.Framework.Vector2 loc=new Microsoft.Xna.Framework.Vector2(c.loc.X,p.loc.Y);
// A positive slot 8 adds ten radial particles with random angle, speed and size.
if(hVal[8]>0){
for(int i=0;i<10;i++){
float angle=Rand.GetRandomFloat(0f,(float)Math.PI*2);
int j=ParticleManager.AddAdditiveParticle(32,loc,new Microsoft.Xna.Framework.Vector2((float)Math.Cos(angle),(float)Math.Sin(angle))*Rand.GetRandomFloat(0f,100f),0f,0f,-1,p.owner);
if(j>-1){ParticleManager.particleList[5].particle[j].rotation=angle;ParticleManager.particleList[5].particle[j].frame=Rand.GetRandomFloat(1f,1.5f);ParticleManager.particleList[5].particle[j].size=Rand.GetRandomFloat(0f,50f);}
}
}
// Five bursts are spawned, chosen by creature kind. Kinds 6, 7 and 8 get a single additive
// particle each. Kind 4 uses its own particle set, and others randomly mix subtractive, refractive
// and gloop particles.
for(int i=0;i<5;i++){
switch(m.creature){
case 6:case 7:case 8:
ParticleManager.AddAdditiveParticle(7,loc,(v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f))*.1f,Rand.GetRandomFloat(.015f,.45f),0f,0,c.ID);
break;
default:
int particleType=4;int specType=13;int specParticleType=6;int specGloopType=146;
if(m.creature==4){particleType=88;specType=89;specParticleType=90;specGloopType=147;}
if(Rand.CoinToss(.5f)){ParticleManager.AddSubtractiveParticle(particleType,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.5f,1f),0f,0,c.ID);}
else if(m.creature!=4){ParticleManager.AddBackRefractParticle(148,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.1f,.5f),0f,0,c.ID);}
else{ParticleManager.AddNormalParticle(specType,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.5f,1f),0f,0,c.ID);}
int iIdx=ParticleManager.AddSubtractiveParticle(specParticleType,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.5f,1f),0f,0,c.ID);
if(iIdx>-1){ParticleManager.particleList[3].particle[iIdx].aux=1;}
if(Rand.CoinToss(.5f)){
iIdx=ParticleManager.AddNormalParticle(specGloopType,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.4f,.5f),0f,0,c.ID);
if(iIdx>-1)ParticleManager.particleList[4].particle[iIdx].aux=0;
}else{
iIdx=ParticleManager.AddSubtractiveParticle(specGloopType,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.4f,.5f),0f,0,c.ID);
if(iIdx>-1)ParticleManager.particleList[3].particle[iIdx].aux=1;
}
if(m.creature!=4){ParticleManager.AddBackRefractParticle(148,loc,v*Rand.GetRandomFloat(1f,50f)+Rand.GetRandomVec2(-150f,150f,-50f,50f),Rand.GetRandomFloat(.5f,.6f),0f,0,c.ID);}
break;
}
}
}

/// <summary>
/// Without an owner nothing is swept.
/// </summary>
private static void CheckSmashableHit(Particle p){
Character owner=null;
if(p.owner>-1){owner=CharMgr.character[p.owner];}
Microsoft.Xna.Framework.Vector2 pLoc=p.loc;
if(owner==null)return;
switch(p.type){
case 5:
switch(p.flags){
case 0:case 1:case 2:case 4:
case 17:case 18:case 19:case 20:case 21:case 22:case 23:case 24:case 25:case 26:case 27:case 28:case 29:case 30:case 31:case 32:case 33:case 34:
case 36:case 37:
case 39:case 40:case 41:case 42:case 43:case 44:case 45:case 46:case 47:case 48:case 49:case 50:case 51:case 52:case 53:case 54:case 55:case 56:case 57:
case 63:case 64:case 65:case 86:case 146:case 147:case 155:
case 187:case 189:case 190:case 218:case 230:case 235:case 237:
Microsoft.Xna.Framework.Vector2 pt2=new Microsoft.Xna.Framework.Vector2(owner.loc.X,pLoc.Y);
// Listed type-5 swings sweep from the owner's X at the particle's height to a tip 60 times the
// rotated trajectory past the particle. A point is placed every 40 units of horizontal span,
// inclusive: a span of 130 gives mN=3 and four points. Each point pushes 500 in the owner's facing
// direction.
Microsoft.Xna.Framework.Vector2 g3=pLoc+new Microsoft.Xna.Framework.Vector2((float)Math.Cos((double)(p.rotation*(p.face==0?-1f:1f)))*p.traj.X,(float)Math.Sin((double)(p.rotation*(p.face==0?-1f:1f)))*p.traj.Y)*60f;
float r=g3.X>pt2.X?g3.X-pt2.X:pt2.X-g3.X;
int mN=(int)(r/40.0f);
if(mN<1){mN=1;}
for(int mIdx=0;mIdx<=mN;mIdx++){
Microsoft.Xna.Framework.Vector2 hitPoint=pt2+(g3-pt2)*((float)mIdx/(float)mN);
smash.SmashMgr.DoHit(hitPoint,new Microsoft.Xna.Framework.Vector2((owner.face-.5f)*1000f,0f));
map.pickups.SaltStatueMgr.DoHit(p,hitPoint);
}
break;
}
break;
// Projectile types hit smashables only at their own location, with a weaker 50-unit push.
case 11:case 24:case 25:case 49:case 52:case 53:case 60:case 61:case 62:case 68:case 69:case 70:case 74:case 76:case 78:case 83:case 92:case 96:case 99:case 100:case 103:case 106:case 108:case 115:case 116:case 117:case 126:case 150:case 159:case 161:case 165:case 173:case 174:case 175:
smash.SmashMgr.DoHit(p.loc,new Microsoft.Xna.Framework.Vector2((owner.face-.5f)*100f,0f));
break;
}
}

/// <summary>
/// Spawns a burst of 36 particles with velocities up to 800 per axis, then sounds and a screen
/// quake. If c is a player, its camera gets a strong zoom and is scrolled down and back against its
/// facing.
/// </summary>
internal static void MakeBloodsplosion(Microsoft.Xna.Framework.Vector2 location,Character c,Character other){
for(int j=0;j<12;j++){
ParticleManager.AddSubtractiveParticle(122,location,Rand.GetRandomVec2(-1f,1f,-1f,1f)*800f,Rand.GetRandomFloat(.5f,1f),0f,0,-1);
ParticleManager.AddNormalParticle(122,location,Rand.GetRandomVec2(-1f,1f,-1f,1f)*800f,Rand.GetRandomFloat(.5f,1f),0f,1,-1);
ParticleManager.AddBackRefractParticle(122,location,Rand.GetRandomVec2(-1f,1f,-1f,1f)*800f,Rand.GetRandomFloat(.5f,1f),0f,1,-1);
}
audio.Sound.Play3DSound("bass",location,0);
audio.Sound.Play3DSound("crush",location,0);
audio.Sound.Play3DSound("crunch",location,0);
if(c!=null && c.playerIdx>-1){
Player player=c.GetPlayer();
if(player!=null){player.camMgr.ZoomBump(3f);player.camMgr.scroll.Y+=60f;player.camMgr.scroll.X+=(c.face==1 ? 1.0f : -1.0f)*-40f;}
}
QuakeManager.SetQuake(.5f,location);
}
}
}
