using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.particles.particles.debris;
using ProjectTower.particles.particles.glows;
using ProjectTower.particles.particles.gore;
using ProjectTower.particles.particles.hit;
using ProjectTower.particles.particles.magic;
using ProjectTower.particles.particles.magic.holy;
using ProjectTower.particles.particles.pickup;
using ProjectTower.particles.particles.proj;
using ProjectTower.particles.particles.pyro;
using ProjectTower.particles.particles.swords;
using ProjectTower.particles.particles.zaps;

namespace ProjectTower.particles
{
    /// <summary>
    /// Holds every live particle in eight lists, one per draw pass: 0 back subtractive, 1 back
    /// normal, 2 back additive, 3 subtractive, 4 normal, 5 additive, 6 back refract, 7 refract.
    /// A particle is added by number; particleType maps the number to the class that runs it.
    /// The Add methods return the slot index in their list, or -1 when nothing was added. A
    /// number whose class is not in this version of the code has no entry and adds nothing.
    /// </summary>
    public static class ParticleManager
    {
        public const int TOTAL_LISTS = 8;
        /// <summary>
        /// Slots per list. All 8 * 1024 = 8192 particles are made once in Init and reused.
        /// </summary>
        public const int MAX_PARTICLES = 1024;
        /// <summary>
        /// Every type number, including the ParticleSettings ones set at the end of Init, must be
        /// below this, or Init throws IndexOutOfRangeException.
        /// </summary>
        public const int TOTAL_TYPES = 185;

        public const int pCrystalGlowDiv = 2;
        public const int pPixelBit = 20;
        public const int pSpinDust5 = 30;

        public class ParticleList
        {
            public Particle[] particle;
            public int totalParticles;
            /// <summary>
            /// Where the next free-slot search starts. AddParticle moves it past each slot it
            /// fills.
            /// </summary>
            public int nextIdx;

            public ParticleList(int total)
            {
                totalParticles = total;
                particle = new Particle[total];
                for (int i = 0; i < total; i++)
                {
                    particle[i] = new Particle();
                    // ID is the slot index and never changes.
                    particle[i].ID = i;
                }
            }
        }

        public static ParticleList[] particleList;
        public static BaseParticle[] particleType;
        public static int spritesTexIdx;
        public static int swooshesTexIdx;
        public static bool indoors;
        // Points along each swoosh shape (swoosh draws 32 to 35), as fractions of the swoosh
        // size: X along the swing, Y across it.
        public static Vector2[][] swooshData;

        public static void Init()
        {
            spritesTexIdx = Textures.GetTextureIdx("sprites");
            swooshesTexIdx = Textures.GetTextureIdx("swooshes");

            particleList = new ParticleList[TOTAL_LISTS];
            for (int i = 0; i < TOTAL_LISTS; i++)
                particleList[i] = new ParticleList(MAX_PARTICLES);

            swooshData = new Vector2[4][];
            for (int d = 0; d < swooshData.Length; d++)
            {
                swooshData[d] = new Vector2[16];
                for (int i = 0; i < 16; i++)
                {
                    // All four shapes get the same half circle of radius 0.5: i = 0 gives (0,
                    // -0.5), i = 15 gives (0, 0.5), and the middle points lie near (0.5, 0).
                    float a = (i / 15f - 0.5f) * MathHelper.Pi;
                    swooshData[d][i] = new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * 0.5f;
                }
            }

            // Numbers with no class stay null. AddParticle checks for that, and Draw relies on
            // every live particle having a class.
            particleType = new BaseParticle[TOTAL_TYPES];
            particleType[2] = new Wisp();
            particleType[3] = new BloodArc();
            particleType[5] = new Hit();
            particleType[9] = new Slash();
            particleType[11] = new Arrow();
            particleType[12] = new ArrowTrail();
            particleType[18] = new Smashbit();
            particleType[19] = new RotWoodBit();
            particleType[20] = new SmashDust();
            particleType[21] = new MagicBuild();
            particleType[24] = new MagicSpell();
            particleType[25] = new BloodSpell();
            particleType[27] = new BloodBuild();
            particleType[31] = new SanctuaryGlow();
            particleType[32] = new SanctuaryBeam();
            particleType[35] = new MagicAura();
            particleType[36] = new HealAura();
            particleType[37] = new HealGlow();
            particleType[40] = new ElementalBit();
            particleType[41] = new ElementalDecay();
            particleType[46] = new BodyFire();
            particleType[48] = new SwordRuneCircle();
            particleType[51] = new PoisonBarf();
            particleType[52] = new AxeLob();
            particleType[53] = new Firepot();
            particleType[54] = new FlameTrail();
            particleType[55] = new Grenado();
            particleType[56] = new GrenadoTrail();
            particleType[57] = new SparkFarm();
            particleType[59] = new SmashSpark();
            particleType[60] = new GrenadoHit();
            particleType[61] = new Dagger();
            particleType[64] = new Waterpot();
            particleType[65] = new WaterHit();
            particleType[69] = new NovaBolt();
            particleType[70] = new SorcerorBolt();
            particleType[71] = new SorcerorTrail();
            particleType[72] = new Sorcerory();
            particleType[73] = new SorceryRune();
            particleType[74] = new SorceryRuneBolt();
            particleType[75] = new MegaSmashFarm();
            particleType[76] = new MegaSmashBit();
            particleType[77] = new MegaSmashFarmShort();
            particleType[78] = new DragonFire();
            particleType[79] = new TailSmashFarm();
            particleType[80] = new WildFire();
            particleType[81] = new HolyConeFarm();
            particleType[82] = new HolyConeBit();
            particleType[88] = new Poison();
            particleType[92] = new Scythe();
            particleType[93] = new ScytheTrail();
            particleType[94] = new PotsFire();
            particleType[95] = new PotsPoison();
            particleType[96] = new PotsFireChasers();
            particleType[97] = new PotsAux();
            particleType[98] = new PotsAuxGas();
            particleType[99] = new Hook();
            particleType[100] = new FlameJet();
            particleType[101] = new BuildGlow();
            particleType[102] = new BuildGlowBit();
            particleType[103] = new BuildGlowBlast();
            particleType[104] = new AuraFarm();
            particleType[105] = new AuraFarmBit();
            particleType[108] = new BlunderShot();
            particleType[109] = new BlunderBit();
            particleType[110] = new MuzzleFlash();
            particleType[111] = new BlunderRainFarm();
            particleType[112] = new Gold();
            particleType[114] = new GoldGlow();
            particleType[115] = new PoisonFire();
            particleType[117] = new Bolt();
            particleType[116] = new LavaBarf();
            particleType[119] = new FlameBladeTrap();
            particleType[121] = new Ash();
            particleType[122] = new BrainBit();
            particleType[123] = new Egg();
            particleType[125] = new JumpGlow();
            particleType[126] = new Flintshot();
            particleType[127] = new HitNumber();
            particleType[128] = new MagicSpray();
            particleType[129] = new BloodTrail();
            particleType[130] = new DemonBloodTrail();
            particleType[131] = new DesecrationGlow();
            particleType[132] = new DesecrationBit();
            particleType[133] = new HangIdea();
            particleType[134] = new EyeGlow();
            particleType[135] = new WaterSplash();
            particleType[136] = new Candle();
            particleType[137] = new WaterSplashBit();
            particleType[139] = new PriestTrap();
            particleType[140] = new PriestTrapFarm();
            particleType[142] = new Boulder();
            particleType[143] = new MegaSmashFarmFast();
            particleType[144] = new GasBlastFarm();
            particleType[145] = new GasBlastBit();
            particleType[146] = new Splash();
            particleType[147] = new RefractHolyWater();
            particleType[148] = new RefractSpray();
            particleType[149] = new BlueZapBuild();
            particleType[150] = new BlueZapZap();
            particleType[151] = new BlueNova();
            particleType[154] = new NightmareScreamFarm();
            particleType[155] = new NightmareScreamBit();
            particleType[156] = new NameBlade();
            particleType[157] = new NameVoidFarm();
            particleType[158] = new NameVoidBit();
            particleType[159] = new NameVoidZap();
            particleType[160] = new CloakBladeFarm();
            particleType[161] = new CloakBlade();
            particleType[162] = new BloodMagicTrail();
            particleType[163] = new EndWaterSplash();
            particleType[164] = new EndWaterSplashBit();
            particleType[165] = new SpellWord();
            particleType[166] = new SpellWordFarm();
            particleType[170] = new GuideDoor();
            particleType[171] = new GuideDoorBit();
            particleType[172] = new MegaSmashFarmTall();
            particleType[173] = new FastMegaSmashBit();
            particleType[174] = new BloodPot();
            particleType[175] = new BloodHit();
            particleType[176] = new TortureSmash();
            particleType[177] = new TortureSmashBit();
            particleType[179] = new UpgradeAura();
            particleType[180] = new Spark();
            particleType[181] = new ElementalStrike();
            particleType[182] = new ManaGlow();
            // These numbers come from ParticleSettings and must not match a number set above.
            // Assignments run in order, so a later class would replace the earlier one.
            particleType[(int)ParticleSettings.SettingName.pto_BlueNovaTrail] = new BlueNovaTrail();
            particleType[(int)ParticleSettings.SettingName.pto_BlueNovaBlast] = new NovaBlast();
            particleType[(int)ParticleSettings.SettingName.pto_BlueNovaSource] = new NovaSource();
            particleType[(int)ParticleSettings.SettingName.runes_glow1] = new SwordRune();
            particleType[(int)ParticleSettings.SettingName.runes_glow2] = new SwordRuneGlow();
            particleType[(int)ParticleSettings.SettingName.lb_litbit] = new LitBallZap();
            particleType[(int)ParticleSettings.SettingName.zap_BlueLine2] = new Zap();
        }

        public static void Reset()
        {
            // Only clears exists. nextIdx, owners and the other fields stay as they were until the
            // slot is next filled.
            for (int l = 0; l < particleList.Length; l++)
            {
                for (int i = 0; i < particleList[l].particle.Length; i++)
                    particleList[l].particle[i].exists = false;
            }
        }

        public static void RemoveCharacterParticles(int charID)
        {
            for (int l = 0; l < particleList.Length; l++)
            {
                for (int i = 0; i < particleList[l].particle.Length; i++)
                {
                    // owner defaults to -1 in the Add methods, so a charID of -1 removes every
                    // ownerless particle.
                    if (particleList[l].particle[i].owner == charID)
                        particleList[l].particle[i].exists = false;
                }
            }
        }

        public static void UpdateParticles()
        {
            for (int l = 0; l < particleList.Length; l++)
            {
                Particle[] list = particleList[l].particle;
                // A particle made live during this loop, in a slot not yet reached, is updated in
                // this same frame.
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].exists)
                        list[i].Update(Game1.frameTime);
                }
            }
        }

        public static void Draw(int listIdx)
        {
            // Does not Begin or End the SpriteBatch. listIdx must be 0 to 7.
            Particle[] list = particleList[listIdx].particle;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].exists)
                    particleType[list[i].type].Draw(list[i], 1f);
            }
        }

        /// <summary>
        /// Takes the next free slot of the list and sets it up as the particle number. A number with no class, a full list or a class that ends the particle in Init
        /// adds nothing.
        /// </summary>
        public static int AddParticle(int listIdx, int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags = 0, int owner = -1)
        {
            // A number outside 0 to 184, or one without a class, adds nothing rather than
            // throwing. listIdx is not checked and must be 0 to 7.
            if (type < 0 || type >= particleType.Length || particleType[type] == null)
                return -1;
            ParticleList list = particleList[listIdx];
            for (int n = 0; n < list.totalParticles; n++)
            {
                // Scans each slot once, wrapping. With nextIdx 1023, slot 1023 live and slot 0
                // free, slot 0 is taken and nextIdx becomes 1.
                int i = (list.nextIdx + n) % list.totalParticles;
                Particle p = list.particle[i];
                if (p.exists)
                    continue;
                // Advanced before Init, so the slot is passed over next time even if Init ends the
                // particle.
                list.nextIdx = (i + 1) % list.totalParticles;
                p.Init(type, loc, traj, size, rotation, flags, owner);
                // Init can leave the particle not existing; then -1 is returned and the slot stays
                // free.
                return p.exists ? i : -1;
            }
            // A full list drops the new particle and never overwrites live ones.
            return -1;
        }

        public static int AddBackSubtractiveParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(0, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddBackNormalParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(1, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddBackAdditiveParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(2, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddSubtractiveParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(3, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddNormalParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(4, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddAdditiveParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(5, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddBackRefractParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(6, type, loc, traj, size, rotation, flags, owner);
        }

        public static int AddRefractParticle(int type, Vector2 loc, Vector2 traj = default(Vector2), float size = 1f, float rotation = 0f, int flags = 0, int owner = -1)
        {
            return AddParticle(7, type, loc, traj, size, rotation, flags, owner);
        }

        /// <summary>
        /// The direction a part points for a facing and part rotation, with Y up: parts face left
        /// unless face is 1, which mirrors them.
        /// </summary>
        public static Vector2 GetTrajFromFaceRot(int face, float rot)
        {
            // Face 1 with rot 0 gives (1, 0), and any other face gives (-1, 0). Face 1 with rot
            // π/2 gives (0, -1), which points up when screen Y points down.
            if (face == 1)
                return new Vector2((float)Math.Cos(rot), -(float)Math.Sin(rot));
            return new Vector2(-(float)Math.Cos(rot), (float)Math.Sin(rot));
        }
    }
}
