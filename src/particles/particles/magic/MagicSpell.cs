/*
 * Drives the spell particles that share this class: Init tunes speed, lifetime (the frame field)
 * and aim for each flags value, Update moves the particle once per tick, and Draw renders it.
 * Update runs a fixed order: move, hit test (skipped for flags 19, 38 and 41), wall test, then
 * count frame down by frameTime. Once frame reaches zero the flag's burst or sound plays and the
 * particle is removed; before that, the flag's per-tick emitter runs. Emitters spawn secondary
 * particles through ParticleManager, and FindTarg gives one flag's homing turn a target.
 */
using Microsoft.Xna.Framework;
using System;
using ProjectTower.particles;
using ProjectTower.audio;
using ProjectTower.map;
using MapEdit;
using ProjectTower.hit;
using ProjectTower.texturesheet;
using ProjectTower.character;
namespace ProjectTower.particles.particles.magic{
    /// <summary>
    /// Every behaviour below is chosen by p.flags, so a new flags value needs matching cases in
    /// Init, Update and Draw; a value with no case keeps the defaults (3 seconds of frame,
    /// unchanged traj) and draws only the glow.
    /// </summary>
    class MagicSpell:BaseParticle{
        /// <summary>
        /// The defaults are set first and the switch then overrides only what a flag needs, so
        /// flags such as 7, 20 and 38, which have no case here, keep frame 3 and the caller's traj.
        /// </summary>
        override public void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags,int owner){
            p.loc=loc;
            p.traj=traj;
            p.size=size;
            p.rotation=rotation;
            p.flags=flags;
            p.owner=owner;
            p.frame=3;//life
            p.rDir=Rand.GetRandomFloat(-9,9);
            p.grounded=false;

            switch(p.flags){
                case 0:
                    p.frame=0.1f;
                    // For flags 0 and 1 the two scalings give a net 0.4 of the passed traj, e.g.
                    // (100,0) becomes (40,0). rDir keeps the starting heading so Update can
                    // scatter each jump around it.
                    p.traj*=4;
                    p.rotation=Trig.GetAngle(traj,new Vector2());
                    p.traj*=0.1f;
                    p.rDir=p.rotation;
                    break;
                case 1:
                    p.frame=0.18f;
                    p.traj*=4;
                    p.rotation=Trig.GetAngle(traj,new Vector2());
                    p.traj*=0.1f;
                    p.rDir=p.rotation;
                    break;
                case 19:
                    p.frame=1;
                    p.traj*=0.5f;
                    break;
                case 28:
                case 29:
                    p.frame=1;
                    p.traj*=2;
                    p.rotation=Trig.GetAngle(traj,new Vector2());
                    p.rotation+=Rand.GetRandomFloat(-1,1)*0.1f;
                    // The final speed is a random 800 to 900 along the jittered heading (up to 0.1
                    // radian off), whatever the magnitude of the passed traj.
                    p.traj=new Vector2((float)(Math.Cos(p.rotation)),(float)(Math.Sin(p.rotation)))*Rand.GetRandomFloat(800,900);
                    break;
                case 31:
                    p.aux=1;
                    break;
                case 8:
                    p.frame=1;
                    break;
                case 41:
                    p.frame=3;
                    p.traj*=0.5f;
                    break;
                case 9:
                    break;
            }
            // base.Init runs last and receives the original arguments, not the values adjusted on
            // p above.
            base.Init(p,loc,traj,size,rotation,flags,owner);
        }
        /// <summary>
        /// Anything that sets frame to -1 before the countdown sends the particle into the expiry
        /// branch on this same tick, so its burst and sound still play.
        /// </summary>
        override public void Update(Particle p, float frameTime){
            // oldLoc is the position before this tick's move; expiry effects and trails use it to
            // place particles between the two positions.
            Vector2 oldLoc=p.loc;
            p.loc+=p.traj*frameTime;
            switch(p.flags){
                case 19:
                    break;
                case 38:
                    break;
                case 41:
                    break;
                default:
                    // The hit test runs at the already moved position, so a fast particle checks
                    // only where it lands each tick.
                    if(HitManager.CheckHit(p)){
                        p.frame=-1;
                    }
                    break;
            }
            if(CharCols.TestCol(p.loc,false)){
                p.frame=-1;
            }

            // oldFrame is taken after the hit and wall tests, so a tick that sets frame to -1
            // compares against -1, not the previous lifetime.
            float oldFrame=p.frame;
            p.frame-=frameTime;
            // Where frame crosses a multiple of 1/60 between oldFrame and frame, the emitters
            // below fire, giving about 60 emissions a second of lifetime but at most one per tick.
            // For example, oldFrame 0.52 gives 31 and frame 0.50 gives 30, so it fires.
            if(p.frame<=0){//if expiring
                switch(p.flags){//on details
                    case 41:
                    break;
                    case 28:
                        Sound.Play3DSound("zelem",p.loc);
                        break;
                    case 29:
                        Sound.Play3DSound("flamehit",p.loc);
                        break;
                    case 7:
                        Sound.Play3DSound("flamehit",p.loc);
                        // Each of the 8 rounds adds one additive and one subtractive particle,
                        // spread up to 40 and 50 units a second in each axis plus half the spell's
                        // own traj.
                        for(int z=0;z<8;z++){
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*4+p.traj*0.5f,Rand.GetRandomFloat(0,1),0,0);
                            ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*5+p.traj*0.5f,Rand.GetRandomFloat(0,1));
                        }
                        break;
                    case 31:
                        Sound.Play3DSound("flamehit",p.loc);
                        for(int z=0;z<8;z++){
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*4+p.traj*0.5f,Rand.GetRandomFloat(0,1),0,0);
                            ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*5+p.traj*0.5f,Rand.GetRandomFloat(0,1));
                        }
                        break;
                    case 8:
                        Sound.Play3DSound("flamehit",p.loc);
                        QuakeManager.SetQuake(0.5f,p.loc);
                        for(int z=0;z<8;z++){
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*4+p.traj*0.5f,Rand.GetRandomFloat(0,1)*1.5f,0,0);
                            ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*5+p.traj*0.5f,Rand.GetRandomFloat(0,1)*1.5f);
                        }
                        // These four start at oldLoc, the pre-move position, carrying a quarter of
                        // the traj plus up to 400 sideways and up to 200 in negative Y.
                        for(int z=0;z<4;z++){
                            ParticleManager.AddAdditiveParticle(54,oldLoc,p.traj*0.25f+Rand.GetRandomVec2(-400,400,-200,0),0.5f);
                        }
                        break;
                    case 0://shotgun
                        Sound.Play3DSound("zelem",p.loc);
                        break;
                    case 1:
                        Sound.Play3DSound("zelem",p.loc);
                        break;
                    case 19://bunny shot
                    case 20:
                        Sound.Play3DSound("zelem",p.loc);
                        // 24 directions at 15 degrees apart, 20 units above p.loc; even-numbered
                        // directions move at 500 and odd ones at 250, so the ring has two speeds.
                        for(int z=0;z<24;z++){
                            Vector2 burstTraj=new Vector2((float)Math.Cos(z/24.0f*Math.PI*2),(float)Math.Sin(z/24.0f*Math.PI*2));
                            ParticleManager.AddAdditiveParticle(69,p.loc+new Vector2(0,-20),burstTraj*250*(z%2==0?2:1),0,0,-1,p.owner);
                        }
                        // The extra three particles come only when the owner's character has
                        // playerIdx -1, at 0, 120 and 240 degrees with speed 300.
                        if(p.owner>-1 && CharMgr.character[p.owner].playerIdx==-1){
                            for(int z=0;z<3;z++){
                                float ang=z/3.0f*(float)Math.PI*2;
                                int idx=ParticleManager.AddAdditiveParticle(70,p.loc,new Vector2((float)Math.Cos(ang),(float)Math.Sin(ang))*300,0,ang,-1,p.owner);
                                if(idx>-1){
                                    // The returned index is looked up in particleList[5], so this
                                    // assumes additive particles live in that list; a negative
                                    // index means nothing was added and the guard skips it.
                                    ParticleManager.particleList[5].particle[idx].aux=2;
                                }
                            }
                        }
                        break;
                }
            }else{//if normal update
                switch(p.flags){//at life checkpoints
                    case 38:
                        // Only the first tick has oldFrame exactly 3, so the placement step runs
                        // once. It pushes the particle forward in steps of traj*0.025, up to 19
                        // steps, and stops before the first step that hits a wall. For example,
                        // traj (400,0) gives at most 190 units, and traj is then zeroed so the
                        // ring stays put.
                        if(oldFrame==3){
                            for(int z=1;z<20;z++){
                                Vector2 setLoc=p.loc;
                                p.loc+=p.traj*0.025f;
                                if(CharCols.TestCol(p.loc,false)){
                                    p.loc=setLoc;
                                    break;
                                }
                            }
                            p.traj=new Vector2();
                        }else{
                            // Frame counts down, so the spawn points cross in order 2.25, 2.20,
                            // 2.15, 2.10, 2.05. Each ring point (72 degrees apart, radius 100)
                            // spawns once, and Draw's fade for that point uses the same loopFrame.
                            for(int z=0;z<5;z++){
                                float loopFrame=2.05f+z*0.05f;
                                if(oldFrame>=loopFrame && p.frame<loopFrame){
                                    float ang=z/5.0f*(float)Math.PI*2+(p.frame-2)*0.5f;
                                    Vector2 ringTraj=new Vector2((float)Math.Cos(ang),(float)Math.Sin(ang));
                                    // The spawned particle gets 31 as its flags argument and then
                                    // has its frame forced to 2.01.
                                    int idx=ParticleManager.AddAdditiveParticle(24,p.loc+ringTraj*100,new Vector2(),1,0,31,p.owner);
                                    if(idx>-1){
                                        ParticleManager.particleList[5].particle[idx].frame=2.01f;
                                    }
                                }
                            }
                        }
                        break;
                    case 41:
                        // While frame is above 1 each 1/60 crossing adds two type-27 back
                        // particles; below 1 it instead slows traj by 5% per crossing.
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            if(p.frame>1){
                                ParticleManager.AddBackSubtractiveParticle(27,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*20,Rand.GetRandomFloat(0.25f,0.5f),Rand.GetRandomFloat(0,(float)Math.PI*2),-1,p.owner);
                                ParticleManager.AddBackRefractParticle(27,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*20,Rand.GetRandomFloat(0.25f,0.5f),Rand.GetRandomFloat(0,(float)Math.PI*2),-1,p.owner);
                            }else{
                                p.traj*=0.95f;
                            }
                        }
                        // Between frame 1.9 and 1.1 a 1/10 crossing fires about ten times a
                        // second, eight times in that window: a sound plus a normal particle whose
                        // aux is set to 9 in particleList[4].
                        if(p.frame<1.9f && p.frame>1.1f){
                            if((int)(p.frame*10)!=(int)(oldFrame*10)){
                                Sound.Play3DSound("darkspray",p.loc);
                                int who=ParticleManager.AddNormalParticle(70,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*100,0,0,0,p.owner);
                                if(who>-1){
                                    ParticleManager.particleList[4].particle[who].aux=9;
                                }
                            }
                        }
                        break;
                    case 9:
                        // i1 picks the four corners 100 units off in each axis: 0 gives (-1,-1), 1
                        // gives (1,-1), 2 gives (-1,1), 3 gives (1,1). loc is restored after each
                        // test, and the result is ignored, so a corner hit does not end the
                        // particle the way the centre hit above does.
                        for(int i1=0;i1<4;i1++){
                            Vector2 setLoc=p.loc;
                            p.loc+=new Vector2(i1%2==0?-1:1,i1/2==0?-1:1)*100;
                            HitManager.CheckHit(p);
                            p.loc=setLoc;
                        }
                        // Sounds fire on 1/30 crossings, half as often as the visuals below,
                        // picking one of two with even odds.
                        if((int)(p.frame*30)!=(int)(oldFrame*30)){
                            if(Rand.CoinToss(0.5f)){
                                Sound.Play3DSound("flametrap",p.loc,0);
                            }else{
                                Sound.Play3DSound("sword",p.loc,0);
                            }
                            
                        }
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            ParticleManager.AddAdditiveParticle(118,p.loc,new Vector2(),1,p.rotation);
                            ParticleManager.AddNormalParticle(1,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*50,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.6f)*1.5f,0,0,-1);
                            ParticleManager.AddAdditiveParticle(1,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*50,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.8f)*1.5f,0,0);
                            ParticleManager.AddBackRefractParticle(63,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*30,Rand.GetRandomVec2(-10,10,-200,10),Rand.GetRandomFloat(0.2f,0.4f)*1.5f);
                        }
                        break;
                    case 0://shotgun
                    case 1:
                        // Each 1/60 crossing is one jump of 100 to 150 units. A flag-0 particle
                        // with frame 0.1 gets about six jumps at 60 ticks a second, roughly 600 to
                        // 900 units in all.
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            // The spread is plus or minus 0.35 radian for flag 0 and four times
                            // that, 1.4, for flag 1, always around the starting heading kept in
                            // rDir.
                            p.rotation=p.rDir+Rand.GetRandomFloat(-0.35f,0.35f)*(p.flags==1?4:1);

                            Vector2 oldPLoc=p.loc;
                            p.loc+=new Vector2((float)Math.Cos(p.rotation),(float)Math.Sin(p.rotation))*Rand.GetRandomFloat(100,150);
                            // Same argument order as GetAngle(traj, origin) in Init, new point
                            // first, so rr follows the jump from oldPLoc to p.loc.
                            float rr=Trig.GetAngle(p.loc,oldPLoc);
                            ParticleManager.AddNormalParticle(29,(oldPLoc+p.loc)/2,Rand.GetRandomVec2(-10,10,-10,10),0.8f,rr);
                            ParticleManager.AddAdditiveParticle(29,(oldPLoc+p.loc)/2,Rand.GetRandomVec2(-10,10,-10,10),0.8f,rr);
                            ParticleManager.AddAdditiveParticle(28,(oldPLoc+p.loc)/2,Rand.GetRandomVec2(-10,10,-10,10)*20,Rand.GetRandomFloat(0.1f,0.2f),rr);
                            ParticleManager.AddAdditiveParticle(0,(oldPLoc+p.loc)/2,Rand.GetRandomVec2(-10,10,-100,10),Rand.GetRandomFloat(0f,0.8f),rr);
                            ParticleManager.AddAdditiveParticle(0,oldPLoc,Rand.GetRandomVec2(-10,10,-100,10),Rand.GetRandomFloat(0f,0.8f),rr);
                            // Samples the five interior points at 1/6 to 5/6 of the jump so a
                            // target between the ends is not skipped; the end point itself is
                            // tested by the move and hit checks at the top of the next tick.
                            for(int z=1;z<6;z++){//barrel check
                                Vector2 checkLoc=oldPLoc+(z/6.0f)*(p.loc-oldPLoc);
                                Vector2 setLoc=p.loc;
                                p.loc=checkLoc;
                                if(HitManager.CheckHit(p) || CharCols.TestCol(p.loc,false)){
                                    // This removes the particle without the expiry branch, so no
                                    // impact sound plays, and the loop keeps testing the remaining
                                    // points.
                                    p.exists=false;
                                }
                                p.loc=setLoc;
                            }
                        }
                        break;
                    case 28:
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            ParticleManager.AddAdditiveParticle(28,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*20,Rand.GetRandomFloat(0.1f,0.2f),p.rotation);
                            ParticleManager.AddAdditiveParticle(28,(p.loc+oldLoc)/2,Rand.GetRandomVec2(-10,10,-10,10)*20,Rand.GetRandomFloat(0.2f,0.5f),p.rotation);
                        }
                        break;
                    case 29:
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*10,Rand.GetRandomFloat(0.3f,0.4f),p.rotation,0);
                            ParticleManager.AddSubtractiveParticle(0,(p.loc+oldLoc)/2,Rand.GetRandomVec2(-10,10,-10,10)*10,Rand.GetRandomFloat(0.2f,0.3f),p.rotation);
                        }
                        break;
                    case 19://bunny shot
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            for(int z=0;z<3;z++){
                                ParticleManager.AddAdditiveParticle(42,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.6f));
                            }
                        }
                        break;
                    case 8:
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            ParticleManager.AddBackRefractParticle(63,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*30,Rand.GetRandomVec2(-10,10,-200,10),Rand.GetRandomFloat(0.2f,0.4f)*1.5f);
                            ParticleManager.AddNormalParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.6f)*1.5f,0,0);
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.4f)*1.5f,0,0);
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*10,Rand.GetRandomFloat(0.1f,0.2f)*1.5f,0,0);
                            ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-100,10),Rand.GetRandomFloat(0.0f,0.5f)*1.5f);
                        }
                        break;
                    case 7:
                        if((int)(p.frame*60)!=(int)(oldFrame*60)){
                            ParticleManager.AddBackRefractParticle(63,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*30,Rand.GetRandomVec2(-10,10,-200,10),Rand.GetRandomFloat(0.2f,0.4f));
                            ParticleManager.AddNormalParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.6f),0,0);
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.4f),0,0);
                            ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*10,Rand.GetRandomFloat(0.1f,0.2f),0,0);
                            ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-100,10),Rand.GetRandomFloat(0.0f,0.5f),0,0);
                        }
                        break;
                    case 31:
                        // Phase one (aux 1) drifts on its Init traj with the same emitter as flag
                        // 7 until frame drops below 2, about one second.
                        if(p.aux==1){
                            if((int)(p.frame*60)!=(int)(oldFrame*60)){
                                ParticleManager.AddBackRefractParticle(63,p.loc+Rand.GetRandomVec2(-1,1,-1,1)*30,Rand.GetRandomVec2(-10,10,-200,10),Rand.GetRandomFloat(0.2f,0.4f));
                                ParticleManager.AddNormalParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.6f),0,0);
                                ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10),Rand.GetRandomFloat(0.2f,0.4f),0,0);
                                ParticleManager.AddAdditiveParticle(1,p.loc,Rand.GetRandomVec2(-10,10,-10,10)*10,Rand.GetRandomFloat(0.1f,0.2f),0,0);
                                ParticleManager.AddSubtractiveParticle(0,p.loc,Rand.GetRandomVec2(-10,10,-100,10),Rand.GetRandomFloat(0.0f,0.5f),0,0);
                            }
                            // FindTarg may leave traj unchanged when no target qualifies, in which
                            // case the bolt keeps its drift direction at the new speed of 500.
                            if(p.frame<2){
                                FindTarg(p);
                                p.traj.Normalize();
                                p.traj*=500;
                                p.aux=0;
                                // ang points opposite to the new heading; it is passed to the ten
                                // type-128 particles with random jitter of up to one radian in the
                                // next argument.
                                float ang=Trig.GetAngle(p.traj,new Vector2())+(float)Math.PI;
                                for(int z=0;z<10;z++){
                                    ParticleManager.AddAdditiveParticle(128,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*200,ang,ang+Rand.GetRandomFloat(-1,1),31);
                                }
                                // The new frame of 0.65 lasts for the homing phase; aux is already
                                // 0, so the block below also runs on this same tick.
                                p.frame=0.65f;
                                Sound.Play3DSound("flamehit",p.loc);
                            }
                        }
                        if(p.aux==0){
                            if((int)(p.frame*60)!=(int)(oldFrame*60)){
                                ParticleManager.AddAdditiveParticle(110,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*200,Rand.GetRandomFloat(0.1f,0.6f),Trig.GetAngle(p.traj,new Vector2()));
                            }
                            // Up to seven extra sub-steps per tick, each spending frameTime of
                            // frame and moving traj*frameTime. The bolt moves eight times per
                            // tick, yet its range stays 500 times 0.65, about 325 units. Hits here
                            // remove it directly, without the expiry burst.
                            for(int i1=0;i1<7;i1++){
                                float oldFrameP=p.frame;
                                p.frame-=frameTime;
                                if(p.frame<=0){
                                    p.exists=false;
                                    break;
                                }else{
                                    if((int)(p.frame*60)!=(int)(oldFrameP*60)){
                                        ParticleManager.AddAdditiveParticle(110,p.loc,Rand.GetRandomVec2(-1,1,-1,1)*200,Rand.GetRandomFloat(0.1f,0.6f),Trig.GetAngle(p.traj,new Vector2()));
                                    }
                                }
                                p.loc+=p.traj*frameTime;
                                if(HitManager.CheckHit(p) || CharCols.TestCol(p.loc,false)){
                                    p.exists=false;
                                    break;
                                }
                            }   
                        }
                        break;
                }
            }
            //special destructions
            if(p.frame<=0){
                // Also catches expiry from the sub-steps above, whose frame can reach zero after
                // the expiry switch has already been passed.
                p.exists=false;
            }
        }
        /// <summary>
        /// Returns the index of the nearest qualifying character and points p.traj at its centre,
        /// unnormalised; returns -1 and leaves traj alone when the owner is -1 or nothing
        /// qualifies.
        /// </summary>
        public static int FindTarg(Particle p){
            if(p.owner>-1){
                Character owner=CharMgr.character[p.owner];
                float nearestDist=-1;
                int nearestChar=-1;
                for(int z=0;z<CharMgr.character.Length;z++){
                    Character c=CharMgr.character[z];
                    if(c.exists){
                        int mtype=MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].type;
                        // Characters whose catalog type is 2, 3, 5 or 6 are never chosen, and
                        // neither are those HitTeam counts as the owner's team.
                        if(mtype!=2 && mtype!=3 && mtype!=5 && mtype!=6){
                            if(!HitTeam.GetSameTeam(owner,c)){
                                Vector2 toC=c.rects.GetCenter()-p.loc;
                                // Distance is |dx|+|dy|, not straight-line. For example,
                                // (300,-250) gives 550 and is inside the 700 limit, but (500,500)
                                // gives 1000 and is out although it is about 707 away.
                                float toCMag=(toC.X<0?-toC.X:toC.X)+(toC.Y<0?-toC.Y:toC.Y);
                                if(toCMag<700){
                                    // nearestChar==-1 lets the first candidate in despite
                                    // nearestDist starting at -1; the strict less-than keeps the
                                    // lower index on a tie.
                                    if(toCMag<nearestDist || nearestChar==-1){
                                        nearestChar=z;
                                        nearestDist=toCMag;
                                    }
                                }
                            }
                        }
                    }
                }
                if(nearestChar>-1){
                    Vector2 dir=CharMgr.character[nearestChar].rects.GetCenter()-p.loc;
                    p.traj=dir;
                    return nearestChar;
                }
            }
            return -1;
        }
        /// <summary>
        /// Draw runs a glow for every flag and then the flag's sprites; the random scales make
        /// flags 41 and 19 flicker from one draw to the next.
        /// </summary>
        override public void Draw(Particle p, float brite){
            MapMgr.glowMgr.Add(0,ScrollManager.GetScreenLoc(p.loc),1,1,1,5,0);
            switch (p.flags){
                case 41:
                    // Two overlaid sprites: the first at 0.5 to 1 times the depth scale, the
                    // second at 1.5 to 2 with different colour values. The final argument takes
                    // p.frame, which falls from 3 to 0.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*Rand.GetRandomFloat(0.5f,1),
                        p.rotation,1,1,1,p.frame);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*Rand.GetRandomFloat(1.5f,2),
                        p.rotation,1,0.1f,0.1f,p.frame);
                    break;
                case 28:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,0.5f)*ScrollManager.cannedDepth[0]*1,
                        p.rotation,0.1f,0.1f,1,p.frame*4);
                    break;
                case 29:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f,
                        0,1,1,1,1);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),5, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f,
                        p.frame*4,1,1,1,1);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),6, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f,
                        -p.frame*4,1,1,1,1);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),7, new Vector2(4,1)*ScrollManager.cannedDepth[0]*0.2f,
                        p.rotation,1,1,1,0.2f);
                    break;
                case 30:
                    break;
                case 19:
                    // This draw rewrites aux and size at random each call, choosing cell 65 or 66
                    // and a flipped draw when aux is 2 or more; Update's case 19 reads neither
                    // field.
                    p.aux=Rand.GetRandomInt(0,4);
                    p.size=Rand.GetRandomFloat(2,5);
                    if(p.aux<2){
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc),65+p.aux%2, new Vector2(4,1)*ScrollManager.cannedDepth[0]*0.05f*p.size,
                            p.rotation,1,1,1,p.frame*4);
                    }else{
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(
                            ScrollManager.GetScreenLoc(p.loc),65+p.aux%2, new Vector2(2,1)*ScrollManager.cannedDepth[0]*0.05f*p.size,
                            p.rotation,1,1,1,p.frame*4);
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.05f*p.size,
                        p.rotation,1,1,1,p.frame*4);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.5f*p.size,
                        p.rotation,0.1f,0.1f,1,p.frame*4);
                    break;
                case 0:
                    // Three concentric copies at 0.25, 0.5 and 0.75 of the depth scale; flags 7,
                    // 31 (only while aux is 1) and 8 repeat this with other values, and 8 adds a
                    // 1.5 factor.
                    for(int z=0;z<3;z++){
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f*(z+1),
                            0,0.2f,0.3f,0.4f,1);
                    }
                    break;
                case 7:
                    for(int z=0;z<3;z++){
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f*(z+1),
                            0,0.4f,0.3f,0.2f,1);
                    }
                    break;
                case 31:
                    if(p.aux==1){
                        for(int z=0;z<3;z++){
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f*(z+1),
                                0,0.4f,0.3f,0.2f,1);
                        }
                    }
                    break;
                case 8:
                    for(int z=0;z<3;z++){
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f*(z+1)*1.5f,
                            0,0.4f,0.3f,0.2f,1);
                    }
                    break;
                case 38:
                    // Brightness ramps in over the first half second: frame 3 gives 0 and frame
                    // 2.5 gives 1, held at 1 after that.
                    float brightnessB=3-p.frame;
                    brightnessB*=2;
                    if(brightnessB>1){
                        brightnessB=1;
                    }
                    // The ring angle matches the spawn angles in Update, turning half a radian per
                    // unit of frame.
                    for(int z=0;z<5;z++){
                        float ang=z/5.0f*(float)Math.PI*2+(p.frame-2)*0.5f;
                        Vector2 ringLoc=p.loc+new Vector2((float)Math.Cos(ang),(float)Math.Sin(ang))*100;

                        // After frame passes a point's loopFrame its sprites dim five units per
                        // unit of frame, and the connecting lines two units. For example, z=0 at
                        // frame 1.8 gives br=-0.25, so it is hidden, while brc=0.5, so the lines
                        // stay at half.
                        float loopFrame=2.05f+z*0.05f;
                        float br=brightnessB;
                        if(p.frame<loopFrame){
                            br-=(loopFrame-p.frame)*5;
                        }
                        if(br>0){
                            // The two sprites use cells 5 to 8 in turn and spin in opposite
                            // directions at twice p.frame.
                            for(int i1=0;i1<2;i1++){
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                    ScrollManager.GetScreenLoc(ringLoc),(z+i1)%4+5, new Vector2(1,1)*ScrollManager.cannedDepth[0]*0.25f,
                                    p.frame*((z+i1)%2-0.5f)*4,1,1,1,br);
                            }
                        }
                        float brc=brightnessB;
                        if(p.frame<loopFrame){
                            brc-=(loopFrame-p.frame)*2;
                        }
                        if(brc>0){
                            // Lines go to the points two and three steps round the ring, so the
                            // five points form a star. Above frame 2 these end points turn at
                            // twice the ring's rate, and they meet the ring points exactly when
                            // frame reaches 2.
                            float angB=(z+3)/5.0f*(float)Math.PI*2+(p.frame-2)*(p.frame<2?0.5f:1);
                            Vector2 ringLocB=p.loc+new Vector2((float)Math.Cos(angB),(float)Math.Sin(angB))*100;

                            float angC=(z+2)/5.0f*(float)Math.PI*2+(p.frame-2)*(p.frame<2?0.5f:1);
                            Vector2 ringLocC=p.loc+new Vector2((float)Math.Cos(angC),(float)Math.Sin(angC))*100;

                            // Each line is drawn at the midpoint of its two ends, stretched five
                            // wide and rotated to the angle between them.
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc((ringLoc+ringLocB)/2),(z+1)%4+5, new Vector2(5,0.3f)*
                                ScrollManager.cannedDepth[0]*0.25f,Trig.GetAngle(ringLoc,ringLocB),1,brc,brc,brc);

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc((ringLoc+ringLocC)/2),(z+2)%4+5, new Vector2(5,0.3f)*
                                ScrollManager.cannedDepth[0]*0.25f,Trig.GetAngle(ringLoc,ringLocC),1,brc,brc,brc);
                        }
                    }
                    break;
            }
        }
    }
}
