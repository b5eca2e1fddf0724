/*
 * Moves a homing magic bolt whose variant is the AUX_ value kept in p.aux. Init aims it along
 * traj, starts frame at 2 as a countdown and stores a target character index in face: for player
 * owners the nearest eligible non-teammate in range, otherwise the owner AI's target. Each Update
 * sets a speed from variant and elapsed frame, rebuilds traj from rotation and steers rotation
 * toward the target. A hit, a collision or frame reaching 0 spawns impact particles and a sound
 * and ends the bolt; until then it emits trail, spark and flare particles. Draw renders each
 * variant from the same sprite texture.
 */
using System;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.hit;
using ProjectTower.texturesheet;
using MapEdit;
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.particles.particles.magic
{
    /// <summary>
    /// The AUX_ constants select the variant held in p.aux; Update and Draw branch on it, and
    /// impact and spark particles are given the same aux value.
    /// </summary>
    class SorcerorBolt : BaseParticle
    {
        //constants
        public const int AUX_SORCERY      =  0;
        public const int AUX_WITCH        =  1;
        public const int AUX_ZAP          =  2;
        public const int AUX_GRIFF        =  3;
        public const int AUX_WITCH_RAPID  =  4;
        public const int AUX_HOLY         =  5;
        public const int AUX_GHOST        =  6;
        public const int AUX_STONE        =  7;
        public const int AUX_NAME         =  8;
        public const int AUX_WITCH_LASER  =  9;


        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            //store our params
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // Heading comes from traj's angle; Update replaces traj with rotation times a
            // per-variant speed on every tick, so only traj's direction matters here.
            p.rotation = Trig.GetAngle(traj, Vector2.Zero);
            p.flags = flags;
            p.owner = owner;

            //default
            p.frame = 2f;
            // frame starts at 2 and Update subtracts frameTime, so thresholds written as 2f - 0.5f
            // mean half a unit of time after spawn.
            p.rDir = Rand.GetRandomFloat(-9f, 9f);

            //default to sorcery
            p.aux = AUX_SORCERY;

            //assume no target
            p.face = -1;

            // face holds the homing target's character index, with -1 meaning none; it is only set
            // when the bolt has an owner.
            if (p.owner > -1)
            {
                Character ch = CharMgr.character[p.owner];

                if (ch.playerIdx > -1)
                {
                    //find the closest monster to cheat with
                    int newFace = -1;
                    float curDist = -1;
                    // Picks the nearest existing character, other than the owner, whose catalog
                    // type is 1 or 8, who is not on the owner's team and whose squared distance is
                    // under 2,000,000 (about 1414 units). curDist starts at -1, so the newFace ==
                    // -1 test admits the first candidate; with candidates at 900000 and then
                    // 400000 the second wins.
                    for (int i = 0; i < CharMgr.maxChars; i++)
                    {
                        if (i != p.owner && CharMgr.character[i].exists)
                        {
                            int t = MonsterCatalog.catalog[CharMgr.character[i].monsterIdx].type;
                            if (t == 1 || t == 8) {
                                if(!HitTeam.GetSameTeam(CharMgr.character[p.owner], CharMgr.character[i])){
                                    Vector2 deltaLoc = CharMgr.character[i].loc - p.loc;
                                    float d = deltaLoc.LengthSquared();
                                    if (d < 2000000f)
                                    {
                                        if (d < curDist || (newFace == -1))
                                        {
                                            curDist = d;
                                            newFace = i;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (newFace > -1)
                    {
                        p.face = newFace;
                    }
                }
                else
                {

                    // A non-player owner's bolt homes on its AI's current target when the AI has
                    // one.
                    if (ch.charAI != null && ch.charAI.targetIdx > -1)
                    {
                    	switch(p.aux){
                    		case AUX_WITCH_RAPID:
                    		case AUX_GRIFF:
                    		case AUX_GHOST:
                    			break;
                    		default:
                    			p.face = ch.charAI.targetIdx;
                    			break;
                    	}
                    }
                }
            }
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p, float frameTime)
        {
            //new position
            float speed = 500f;
            
            // Speed is chosen by variant and phase; sorcery, zap, holy and name keep 500.
            switch(p.aux){
                case AUX_WITCH_LASER:
                	speed = 1200f;
                	break;
            	case AUX_WITCH:{
	            	if(p.frame > (2f - 0.5f)){
	                    speed = 300;
	                }
	                else if(p.frame > 0.5f){
	                    // Witch ramps from 300 to 1300 while frame falls from 1.5 to 0.5: at frame
	                    // 1.0 speed is 300 + 0.5 * 1000 = 800.
	                    speed = 300 + (2f - 0.5f - p.frame) * 2 * 500f;
	                }
	                else{
	                    speed = 1300f;
	                }
            	}
                break;
                
                case AUX_GRIFF:
                	speed = 1200;
                break;
                
                case AUX_WITCH_RAPID:
                	speed = 1400;
                    if(p.frame > (2f - 0.2f)){
                        // Rapid witch starts slower and reaches 1400 after 0.2: at frame 2 it is
                        // 1400 - 0.2 * 1000 = 1200.
                        speed -= (p.frame - (2f - 0.2f)) * 1000;
                    }
                break;
                
                case AUX_GHOST:
                	speed = 1500;
                break;
                
                case AUX_STONE:
                	speed = 1500;
                    if(p.frame > (2f - 0.5f)){
                        // Stone slows from 1500 at spawn: at frame 1.6 it is 1500 - 0.4 * 1800 =
                        // 780, reaching 600 at frame 1.5, which then holds.
                        speed = 1500 - (2f - p.frame) * 2 * 900;
                    }
                    else{
                        speed = 600;
                    }
                break;
            }
            
            // Velocity is rebuilt from rotation every tick, so steering only has to change
            // rotation; traj keeps this value for the impact particles below.
            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * speed;
            
            p.loc += p.traj * frameTime;

            //homing?
            if (p.face > -1)
            {
            	// Rapid witch, griff and ghost bolts fly straight even when they have a target.
            	switch(p.aux){
            		case AUX_WITCH_RAPID:
            		case AUX_GRIFF:
            		case AUX_GHOST:
            			break;
            		default:
		                // Aims 50 units above the target's loc, as an angle relative to the
		                // current heading.
		                float desiredRotate = Trig.GetAngle(CharMgr.character[p.face].loc + new Vector2(0, -50f), p.loc) - p.rotation;
		                // The two loops wrap the difference into -π..π so the bolt turns the short
		                // way; a raw 5.5 becomes about -0.78.
		                for (; desiredRotate > MathHelper.Pi; desiredRotate -= MathHelper.TwoPi) { }
		                for (; desiredRotate < -MathHelper.Pi; desiredRotate += MathHelper.TwoPi) { }
		
		                // The default rate 4 applies to sorcery and holy, and to name once its
		                // first 0.5 has passed.
		                float turnRate = 4f;
		
		                switch (p.aux)
		                {
		                    case AUX_WITCH_LASER:
		                    	// Laser turns hard in its first 0.2 (rate 20), then barely turns
		                    	// (0.5).
		                    	if(p.frame > (2f - 0.2f)){
		                            turnRate = 20f;
		                        }
		                        else{
		                            turnRate = 0.5f;
		                        }
		                    	break;
		                    
		                    case AUX_WITCH:
		                        if (p.frame > (2f - 0.5f))
		                        {
		                            turnRate = 1.0f;
		                        }
		                        else if (p.frame > (2f - 1f))
		                        {
		                            // Witch's turn rate climbs from 1 to 5 as frame falls from 1.5
		                            // to 1.0 (frame 1.25 gives 1 + 0.25 * 8 = 3), then 5 * frame
		                            // decays it towards 0.
		                            turnRate = 1f + (2f - 0.5f - p.frame) * 2 * 4f;
		                        }
		                        else
		                        {
		                            turnRate = 5f * p.frame;
		                        }
		                        break;
		
		                    case AUX_ZAP:
		                        // Zap steering fades out: frame 2 gives 2.5, frame 1 gives 0.5,
		                        // and from 0.75 down it is clamped to 0.
		                        turnRate = (p.frame - 0.75f) * 2;
		                        if (turnRate < 0) turnRate = 0;
		                        break;
		
		                    case AUX_STONE:
		                        if (p.frame > (2f - 0.2f))
		                        {
		                            // Stone's turn rate ramps from 0 to 2 over its first 0.2, then
		                            // holds 2.
		                            turnRate = (2f - p.frame) * 10;
		                        }
		                        else
		                        {
		                            turnRate = 2f;
		                        }
		                        break;
		                        
		                    case AUX_NAME:
		                    	if(p.frame > (2f - 0.5f)){
		                    		turnRate = 0f;
		                    	}
		                    	break;
		                }
	                
		                // Rotation moves a fraction of the remaining angle each tick, so turning
		                // slows as the bolt lines up; at rate 4 and frameTime 1/60 a 0.6 rad error
		                // shrinks by 0.04.
		                p.rotation += desiredRotate * frameTime * turnRate;
            		break;
            	}
            }	

            // A hit or a collision at loc sets frame to -1, so after the subtraction below the
            // impact branch runs in this same update.
            if (HitManager.CheckHit(p))
            {
                p.frame = -1;
            }

            if (CharCols.TestCol(p.loc, false, 0f))
            {
                p.frame = -1;
            }

            float oldFrame = p.frame;
            p.frame -= frameTime;

            //fade?
            if(p.aux == AUX_NAME && oldFrame > (2f - 0.1f) && p.frame <= (2f - 0.1f)){
            	// As frame crosses 1.9, a name bolt gets one 50% chance to vanish with no impact
            	// particles or sound.
            	if(Rand.CoinToss(.5f)){
	                p.exists = false;
	                return;
	            }
            }

            //impact?
            if (p.frame <= 0)
            {
            	// On impact, each variant other than ghost, name and laser leaves one random
            	// additive particle carrying its aux; the returned index is applied to
            	// particleList[5].
            	switch(p.aux){
            		case AUX_GHOST:
            		case AUX_NAME:
            		case AUX_WITCH_LASER:
            			break;
            		default:
		                int pIdx = ParticleManager.AddAdditiveParticle(71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * 4 + p.traj * 0.5f, Rand.GetRandomFloat(0f, 1f), Rand.GetRandomFloat(0f, MathHelper.TwoPi), -1, -1);
		                if (pIdx > -1) { ParticleManager.particleList[5].particle[pIdx].aux = p.aux; }
            			break;
            	}

                switch (p.aux)
                {
                    case AUX_GHOST:
                        Sound.Play3DSound("sorchit",p.loc,0);
                        // Ghost instead throws four larger particles back against its travel
                        // direction.
                        for(int i=0; i <4; i++){
                            int pIdx = ParticleManager.AddAdditiveParticle(71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * -4 + p.traj * -Rand.GetRandomFloat(0f, 0.4f), Rand.GetRandomFloat(0.5f, 2f), Rand.GetRandomFloat(0f, MathHelper.TwoPi), -1, -1);
	                        if (pIdx > -1) { ParticleManager.particleList[5].particle[pIdx].aux = p.aux; }
                        }
                        break;
                        
            		case AUX_ZAP:
                    case AUX_GRIFF:
                        // Zap and griff play a different impact sound from the other variants.
                        Sound.Play3DSound("zelem",p.loc,0);
                        break;

                    default:
                        Sound.Play3DSound("sorchit",p.loc,0);
                        break;
                }

                p.exists = false;
            }
            else
            {
            	//new stone?
            	if(p.aux == AUX_STONE && (int)(p.frame * 5) != (int)(oldFrame * 5) && p.frame < (2f - .3f) && p.frame >= (2f - .5f) && Rand.CoinToss(.4f) && p.face > -1){
            		// int(frame * 5) changes every 0.2; inside 1.5 <= frame < 1.7 that only
            		// happens as frame drops below 1.6, so a stone bolt with a target gets at most
            		// one 40% roll. On success it re-aims at the target with up to 2 rad of random
            		// error and sheds three particles whose aux is AUX_GHOST.
            		float desiredRotate = Trig.GetAngle(CharMgr.character[p.face].loc + new Vector2(0, -50f), p.loc);
	                p.rotation = desiredRotate + Rand.GetRandomFloat(-2f, 2f);
            		for(int i = 0; i < 3; i++){
            			int pIdx = ParticleManager.AddAdditiveParticle(71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10) * -4 + p.traj * -Rand.GetRandomFloat(0f, 0.4f), Rand.GetRandomFloat(0.4f, 0.6f), Rand.GetRandomFloat(0f, MathHelper.TwoPi), -1, -1);
                        if (pIdx > -1) { ParticleManager.particleList[5].particle[pIdx].aux = AUX_GHOST; }
            		}
            	}
            	
                //trail
                if ((int) (p.frame * 60) != (int)(oldFrame * 60))
                {
                	// Trail particles spawn each time frame crosses a multiple of 1/60, so their
                	// count follows elapsed frame rather than the update rate; sorcery uses a
                	// front subtractive particle, and other trailing variants use the back list
                	// with aux 1.
                	switch(p.aux){
                		case AUX_SORCERY:{
		                    ParticleManager.AddSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -100, 10),
		                                                                       Rand.GetRandomFloat(0f, 0.5f), 0f, -1, -1);
                		}
                		break;
                		case AUX_NAME:
                		case AUX_WITCH_LASER:
                			//don't draw a trail
                			break;
                		
                		default:{
		                    int pIdx = ParticleManager.AddBackSubtractiveParticle(0, p.loc, Rand.GetRandomVec2(-10, 10, -100, 10), Rand.GetRandomFloat(0f, 0.75f), 0f, -1, -1);
		                    if (pIdx > -1)
		                    {
		                        //backtrail
		                        ParticleManager.particleList[0].particle[pIdx].aux = 1;
		                    }
                		}
                		break;
                	}

                    // Spark indices run from firstSpark to lastSpark - 1, with index 0 using
                    // particle list 3 and the rest list 7: by default one list-3 spark, sorcery
                    // one list-3 and two list-7, stone and name a single list-7 spark and so no
                    // flare.
                    int firstSpark = 0;
                    int lastSpark = 1;
                    switch (p.aux)
                    {
                        case AUX_SORCERY:
                        	lastSpark = 3;
                        	break;
                        
                        case AUX_STONE:
                        case AUX_NAME:
                            firstSpark = 1;
                            lastSpark = 2;
                            break;
                            
                        case AUX_WITCH_LASER:
                        	// Laser also adds a type 27 back subtractive particle along its
                        	// heading, passing its owner, besides the default single spark.
                        	ParticleManager.AddBackSubtractiveParticle(27,p.loc,Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(.3f, .4f),p.rotation,-1,p.owner);
                        	break;
                        
                    }
                    //SPARKS
                    for (int i = firstSpark; i < lastSpark; i++)
                    {
                        // Sorcery sparks get random rotations and the rest follow the bolt's
                        // heading; holy sparks have their rotation randomized right after
                        // creation.
                        int pIdx = ParticleManager.AddParticle((i == 0 ? 3 : 7),
                                                               71, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.2f, 0.6f), 
                                                               p.aux == AUX_SORCERY ? Rand.GetRandomFloat(0f, MathHelper.TwoPi) : p.rotation, -1, -1);
                        if (pIdx > -1)
                        {
                            ParticleManager.particleList[i == 0 ? 3 : 7].particle[pIdx].aux = p.aux;
                            if(p.aux == AUX_HOLY){
                            	ParticleManager.particleList[i == 0 ? 3 : 7].particle[pIdx].rotation = Rand.GetRandomFloat(0f, MathHelper.TwoPi);
                            }
                        }

                        //FLARES
                        if (i == 0)
                        {
                            // Only the index-0 pass adds a refract flare.
                            ParticleManager.AddBackRefractParticle(63, p.loc, Rand.GetRandomVec2(-10, 10, -10, 10), Rand.GetRandomFloat(0.2f, 0.6f), 0f, -1, -1);
                        }
                    }
                }
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
            


        public override void Draw(Particle p, float brite)
        {
            float t = 0;
            float l;


            // Every call draws from the sprites texture at loc's screen position, with its scale
            // multiplied by cannedDepth[0].
            switch (p.aux)
            {
                case SorcerorBolt.AUX_SORCERY:
                case SorcerorBolt.AUX_ZAP:
                    {
                        //sparks
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), 0,1f,1f,1f,1f);
                    }
                    break;

                case SorcerorBolt.AUX_HOLY:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f), 0,1f,1f,1f,1f);
                    break;

                case SorcerorBolt.AUX_GHOST:
                    {
                        //bolt
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), 0,1f,1f,1f,1f);

                        //core
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(4f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), p.rotation,1f,1f,1f,1f);

                        //burst
                        t = p.frame - (2f - 0.1f);
                        // t is positive only during the first 0.1 after spawn, so the large
                        // burst's last value falls from 1 to 0; at frame 1.95 it is 0.5.
                        if(t > 0)
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1f,1f) * ScrollManager.cannedDepth[0] * 3f, 0, 1f,1f,1f,t * 10);
                    }
                    break;

                case SorcerorBolt.AUX_STONE:
                    {
                        //bolt
                        Vector2 stoneColor = new Vector2(.8f,0f);
                        // Stone reuses the ghost layout with different trailing values: 0.8 for
                        // the bolt, 0 for the core and 0.1 for the burst.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), 0,stoneColor.X,1f,stoneColor.X,1f);

                        //core
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(4f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), p.rotation,stoneColor.Y,1f,stoneColor.Y,1f);

                        //burst
                        t = p.frame - (2f - 0.1f);
                        if(t > 0)
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1f,1f) * ScrollManager.cannedDepth[0] * 3f, 0, 0.1f,1f,0.1f,t * 10);
                    }
                    break;

                case SorcerorBolt.AUX_GRIFF:
                    {
                        // Griff's spawn burst lasts 0.1, its last value l * 10 going from 1 to 0.
                        if(p.frame > 1.9f)
                        {
                            l = p.frame - 1.9f;
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f), 0,1f,1f,1f,l*10f);
                        }

                        //enter
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), 0,1f,1f,1f,1f);
                    }
                    break;


                case SorcerorBolt.AUX_WITCH_LASER:
                    {
                        // Laser draws a thin 1 by 0.1 streak and then a smaller one over it, each
                        // with a fresh random length every frame, so its size flickers.
                        Vector2 v = new Vector2(1f, .1f) * ScrollManager.cannedDepth[0] * ProjectTower.Rand.GetRandomFloat(.6f, .8f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, v, p.rotation,1f,0f,0f,1f);
                        v = new Vector2(1f, .1f) * ScrollManager.cannedDepth[0] * ProjectTower.Rand.GetRandomFloat(.2f, .4f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, v, p.rotation,0f,0f,0f,1f);
                    }
                    break;

                // Witch's core takes a random sprite index from GetRandomInt(56, 59) and a random
                // rotation on every draw.
                case SorcerorBolt.AUX_WITCH:
                    {
                        //star
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1f,1f) * ScrollManager.cannedDepth[0] * 0.25f,0f,0f,0,0f,1);

                        //core
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), ProjectTower.Rand.GetRandomInt(56, 59), new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, ProjectTower.Rand.GetRandomFloat(0, MathHelper.TwoPi),0,0,0,.5f);

                        //corners
                        for (int ns = -1; ns < 2; ns += 2)
                        {
                            // ns takes -1 and then 1, placing the two corners 6 units left and
                            // right of loc and 6 units up.
                            Textures.tex[ParticleManager.spritesTexIdx].Draw( MapEdit.ScrollManager.GetScreenLoc( p.loc + new Vector2(ns * 6, -6)),0, (new Vector2(1f,1f) * ScrollManager.cannedDepth[0] * 0.1f), 0,1f,1f,1f,1f);
                        }
                    }
                    break;

                case SorcerorBolt.AUX_NAME:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.25f), p.rotation,1f,1f,1f,1f);

                    //burst
                    t = p.frame - (2f - 0.1f);
                    // Name's burst is stretched 1 by 5 and fades over the first 0.1 in the same
                    // way as ghost's.
                    if(t > 0)
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, new Vector2(1f,5f) * ScrollManager.cannedDepth[0] * 1f, 0,1f,1f,1f,t * 10);
                    break;

                case SorcerorBolt.AUX_WITCH_RAPID:
                    {
                        if( p.frame > (2f - 0.2f))
                        { //Boom!
                            // Rapid witch's boom shows only during the first 0.2, its last value l
                            // * 2 going from 0.4 to 0.
                            l = p.frame - (2f - 0.2f);
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, (new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f), p.rotation,1f,0.5f, 0.5f, l * 2);
                        }
                        
                        //multi-star
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),0, new Vector2(2f,1f) * ScrollManager.cannedDepth[0] * 0.25f, p.rotation,1f, 1f,1f,1f);

                        //core
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), ProjectTower.Rand.GetRandomInt(56, 59), new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 0.5f, ProjectTower.Rand.GetRandomFloat(0, MathHelper.TwoPi),1f,1f,1f,.5f);
                    }
                	break;
            }
        }
    }
}
