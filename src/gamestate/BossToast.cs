/*
 * Plays a boss introduction timed by a single counter, frame, which Set starts at 5 and Update
 * lowers toward 0. Set captures the current camera, aims the target at the boss and resets state.
 * Update holds at 5 until a player character is confirmed ready, then advances frame at a speed
 * that depends on the phase. UpdateScroll turns frame into camera movement: a pan in between 5 and
 * 4, a hold between 4 and 1, and a pan back below 1. Draw renders the title card from toastTarg
 * during the hold and fades it out between 1 and 0.5. GetNoUpdate lets the game loop freeze
 * gameplay during the hold.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectTower.director;
using ProjectTower.game;
using ProjectTower.hud;
using MapEdit;

namespace ProjectTower.gamestate {
    public class BossToast {
        /// <summary>
        /// True from Set until frame reaches 0 or the arena check in Update cancels the
        /// introduction.
        /// </summary>
        public static bool active;
        /// <summary>
        /// Timeline value from 5 down to 0; every phase boundary in this class is tested against
        /// it.
        /// </summary>
        public static float frame;
        public static RenderTarget2D toastTarg;
        /// <summary>
        /// Set raises this flag; Draw does nothing while it is set or while toastTarg is null.
        /// </summary>
        public static bool needsTarg;
        /// <summary>
        /// Camera scroll and zoom targets centred on the boss, computed in Set.
        /// </summary>
        public static Vector2 destVec;
        public static float destZoom;
        /// <summary>
        /// Random offsets in [0,640]×[0,360], reused between introductions; DrawWisps mirrors them
        /// into all four quadrants around the screen centre.
        /// </summary>
        public static Vector2[] wisp;
        public static StringBuilder title;
        private static StringBuilder locTitle;
        private static int bossIdx = 0;
        /// <summary>
        /// Gates the countdown; until it is true, Update only waits for a usable player character.
        /// </summary>
        public static bool confirmedOkay = false;

        /// <summary>
        /// Covers the same 1–4 window in which UpdateScroll holds the camera and Draw shows the
        /// title card.
        /// </summary>
        public static bool GetNoUpdate() {
            return active && frame < 4f && frame > 1f;
        }
        /// <summary>
        /// Expects camMgr.originVec and origZoom to hold the camera captured by Set.
        /// </summary>
        public static void UpdateScroll(CamMgr camMgr) {
            // Cleared every call so screen shake does not add to the scripted camera.
            QuakeManager.quake = 0f;
            if (frame > 4f) {
                Vector2 vec;
                float intensity = 1f;
                // As frame falls from 5 to 4, the argument runs from 0 to 1.
                float cameraPos =
                    Trig.GetCosProg(5f - frame);
                if (frame > 4.5f) {
                    // For frame above 4.5, the scroll only blends toward the eased target, e.g.
                    // frame 4.8 gives intensity 0.4. From 4.5 down it is fully applied.
                    intensity = (5f - frame) / (4.5f - 4f);
                }
                vec = camMgr.originVec + ((destVec - camMgr.originVec) * cameraPos);
                float zoomVec = camMgr.origZoom + ((destZoom - camMgr.origZoom) * cameraPos);
                ScrollManager.scroll = ScrollManager.scroll + ((vec - ScrollManager.scroll) * intensity);
                ScrollManager.zoom += (zoomVec - ScrollManager.zoom) * intensity;
                return;
            } else if (frame > 1f) {
                ScrollManager.scroll = destVec;
                ScrollManager.zoom = destZoom;
                return;
            }
            // The pan back uses frame directly, so at frame 1 the argument is 1, matching the end
            // of the pan in, and at frame 0 it reaches the progress function's starting argument
            // 0.
            float cameraPos2 = Trig.GetCosProg(frame);

            ScrollManager.scroll = camMgr.originVec + ((destVec - camMgr.originVec) * cameraPos2);
            ScrollManager.zoom = camMgr.origZoom + ((destZoom - camMgr.origZoom) * cameraPos2);
        }
		public static void Update() {
		    // Either the coop character or the main character being in state 0 with hp above 0
		    // confirms. The arena check still runs afterwards and can cancel the introduction even
		    // in the call that confirmed it.
		    if (confirmedOkay == false) {
                if (GameStateManager.coopPlayerIdx > -1) {
                    ProjectTower.character.Character charCoop =
                        ProjectTower.character.CharMgr.GetPlayerCharacter(
                            ProjectTower.player.PlayerMgr.GetCoopPlayer()
                        );
                    if (charCoop.state == 0 && charCoop.hp > 0f) {
                        confirmedOkay = true;
                    }
                }
                ProjectTower.character.Character charMain =
                    ProjectTower.character.CharMgr.GetPlayerCharacter(
                        ProjectTower.player.PlayerMgr.GetMainPlayer()
                    );
                if (charMain.state == 0 && charMain.hp > 0f) {
                    confirmedOkay = true;
                }
	            // Leaving every active arena before confirmation ends the introduction without
	            // playing it.
	            if (ProjectTower.map.MapMgr.map.triggerMgr.GetActiveArenaIdx(charMain) < 0) {
                    BossToast.active = false;
                    confirmedOkay = false;
	            }
                // The countdown starts on the call after confirmation.
                return;
            }
            float oldFrame = frame;
			// At these rates, 5→4 takes about 1.11 s, the 4→1 hold about 4.88 s (3/0.615), and 1→0
			// takes 1 s, all in scaled frame time.
			if (frame >= 4f)
				frame -= Game1.frameTime * 0.9f;
            else if (frame > 1f && frame < 4f)
                frame -= Game1.frameTime * 0.615f;
			else
				frame -= Game1.frameTime;
            // Fires once, on the frame that crosses from 4 into the hold.
            if (frame < 4f && oldFrame >= 4f) {
                ProjectTower.audio.Sound.PlaySnd("jail");
            }
			if (frame <= 0f)
				BossToast.active = false;
		}

		/// <summary>
		/// Restarts the introduction for the character at setBossIdx and stores the current scroll
		/// and zoom in camMgr as the pan origin. It also resets confirmation, so the countdown
		/// waits again.
		/// </summary>
		public static void Set(int setBossIdx, CamMgr camMgr) {
            try {

                // Allocated on first use only; later calls refill the same 32 slots.
                if (wisp == null) {
                    wisp = new Vector2[32];
                }
                for (int i = 0; i < wisp.Length; ++i) {
                    wisp[i] = Rand.GetRandomVec2(0f, 640f, 0f, 360f);
                }
                needsTarg = true;
                frame = 5f;
                active = true;
                camMgr.originVec = ScrollManager.scroll;
                camMgr.origZoom = ScrollManager.zoom;
                bossIdx = setBossIdx;
                confirmedOkay = false;
                ProjectTower.character.Character bossChar =
                    ProjectTower.character.CharMgr.character[bossIdx];
                MonsterEdit.monsters.MonsterDef def =
                    MonsterEdit.monsters.MonsterCatalog.catalog[bossChar.monsterIdx];
                // Giant monsters use their live rectangle height; other monsters use the catalog
                // box height. Two defIdx values override both.
                float boxHeight =
                    def.giant ? bossChar.rects.height : def.boxHeight;
                switch (def.defIdx) {
                case 21:
                    boxHeight = 400f;
                    break;
                case 29:
                    boxHeight = 1200f;
                    break;
                }
			    destVec = bossChar.loc;
                float hdFactor = ScrollManager.GetHdFactor();
                // Moves the target up by half the box height so the camera centres on the body
                // rather than the character's location.
                destVec.Y -= boxHeight / 2f;

                // Taller bosses get a zoom of larger magnitude, e.g. boxHeight 200 at hdFactor 1
                // gives -6, and 1200 gives -16.
                destZoom = ((-4f) - (boxHeight * 0.01f)) * hdFactor;
                
				// Setting the time since the last attack to -30 on the boss's AI.
				bossChar.charAI.timeSinceAttack = -30f;
                bossChar.anim.SetAnimation("activate");

                // Title in language index 0; the title in Game1.language is kept separately in
                // parentheses for the subtitle.
                title = new StringBuilder(def.title[0]);
                locTitle = new StringBuilder("(" + def.title[Game1.language] + ")");

                ProjectTower.player.PlayerMgr.GetMainPlayer().latestBossStr =
                    def.name;
                if (GameStateManager.coopPlayerIdx > -1) {
                    ProjectTower.player.PlayerMgr.GetCoopPlayer().latestBossStr =
                        def.name;
                }
            } catch (Exception) {
            }
		}



        /// <summary>
        /// Has two phases. From frame 1 to 0.5, the card fades out additively with alpha
        /// (frame-0.5)*2, so 1 at frame 1 and 0.5 at frame 0.75. During the 1–4 hold it builds the
        /// full card.
        /// </summary>
        public static void Draw() {
            float hdFactor = ScrollManager.GetHdFactor();
            if (!needsTarg && toastTarg != null) {
                if ((frame <= 1f) && (frame > 0.5f)) {
                    SpriteTools.BeginAdditive();
                    // Rotation (4-frame)*0.01 and scale 1.1+(5-frame)*0.03 continue the hold's
                    // slow turn and growth, e.g. scale 1.22 at frame 1.
                    SpriteTools.sprite.Draw(toastTarg, ScrollManager.screenSize / 2f,
                        new Rectangle?(new Rectangle(0, 0, toastTarg.Width, toastTarg.Height)),
                        new Color(1f, 1f, 1f, (frame - 0.5f) * 2f),
                        (4f - frame) * 0.01f,
                        new Vector2((float)toastTarg.Width, (float)toastTarg.Height) / 2f,
                        1.1f + (5f - frame) * 0.03f,
                        SpriteEffects.None,
                        1f
                        );
                    SpriteTools.End();
                }
                if ((frame < 4f) && (frame > 1f)) {
                    // Tint, brightness, burn and gamma parameters are set before the effect is
                    // used with the parchment as its cloud texture.
                    GameDraw.mainEffect.Parameters["tR"].SetValue(1f);
                    GameDraw.mainEffect.Parameters["tG"].SetValue(0.95f);
                    GameDraw.mainEffect.Parameters["tB"].SetValue(0.9f);

                    GameDraw.mainEffect.Parameters["bR"].SetValue(0.8f);
                    GameDraw.mainEffect.Parameters["bG"].SetValue(0.75f);
                    GameDraw.mainEffect.Parameters["bB"].SetValue(0.7f);

                    GameDraw.mainEffect.Parameters["brite"].SetValue(1.4f);
                    GameDraw.mainEffect.Parameters["burnR"].SetValue(-1.4f);
                    GameDraw.mainEffect.Parameters["burnG"].SetValue(-1.2f);
                    GameDraw.mainEffect.Parameters["burnB"].SetValue(-1f);
                    GameDraw.mainEffect.Parameters["gamma"].SetValue(-0.1f);
                    float tADD = 1f;
                    // Frame is at least 1 here, so this only adds scale jitter between 1 and 1.5,
                    // e.g. up to 0.03 at frame 1.2.
                    if (frame < 1.5f) {
                        tADD += Rand.GetRandomFloat(0f, (1.5f - frame)) * 0.1f;
                    }
                    GameDraw.mainEffect.Parameters["CloudsTexture"].SetValue(ProjectTower.map.LayerTintCatalog.parchmentTex);
                    GameDraw.mainEffect.Parameters["SampleTexture"].SetValue(toastTarg);
                    SpriteTools.BeginAlpha(GameDraw.mainEffect);
                    SpriteTools.sprite.Draw(toastTarg, ScrollManager.screenSize / 2f,
                        new Rectangle?(new Rectangle(0, 0, toastTarg.Width, toastTarg.Height)),
                        new Color(1f, 1f, 1f, 1f),
                        (4f - frame) * 0.01f,
                        new Vector2((float)toastTarg.Width, (float)toastTarg.Height) / 2f,
                        (1.1f + (5f - frame) * 0.03f) * tADD,
                        SpriteEffects.None,
                        1f
                        );
                    SpriteTools.End();
                    SpriteTools.BeginSubtractive();

                    ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(new Vector2(ScrollManager.screenSize.X / 2f, ScrollManager.screenSize.Y / 2f + (200f * hdFactor)), 0, new Vector2(16f, 2f), 0f, 1f, 1f, 1f, 0.5f);
                    SpriteTools.End();

                    SpriteTools.BeginAdditive();

                    // Alpha is 1 at frame 4 and drops to the 0.3 floor by about frame 3.35. Small
                    // flicker is added, and below 1.5 it rises again, e.g. +0.6 at frame 1.2.
                    float alpha = (frame - 3.5f) * 2f;
                    if (alpha < 0.3f) {
                        alpha = 0.3f;
                    }
                    alpha += Rand.GetRandomFloat(0f, 0.05f);
                    if (frame < 1.5f) {
                        alpha += ((1.5f - frame) * 2f);
                    }


                    SpriteTools.End();

                    {
                        ProjectTower.map.LayerTintCatalog.DrawParchmentOnly();
                    }
                    SpriteTools.BeginSubtractive();

                    // These two logo sprites are drawn subtractively under the parchment layer,
                    // scaled by the same jitter as the card.
                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 200f),
                        14,
                        new Vector2(1f, 1f) * 1.4f * tADD,
                        (float)(Math.PI),
                        1f, 1f, 1f,
                        alpha * 0.4f);
                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 200f),
                        13,
                        new Vector2(1f, 1f) * tADD,
                        0f,
                        1f, 1f, 1f,
                        alpha * 0.4f
                    );

                    DrawWisps();
                    Vector2 extraVec = new Vector2(
                        ScrollManager.screenSize.X / 2f, 
                        ScrollManager.screenSize.Y / 2f + (200f * hdFactor));
                    if (title != null) {
                        Text.DrawBigText(
                            title,
                            extraVec,
                            new Color(1f, 1f, 1f, 0.4f),
                            1f * hdFactor
                        );
                    }
                    SpriteTools.End();




                    SpriteTools.BeginAdditive();
                    // The card is drawn again additively at the card alpha, with the rotating logo
                    // layers on top; alternating spin directions come from using frame, -frame and
                    // frame*0.5 as angles.
                    SpriteTools.sprite.Draw(toastTarg, ScrollManager.screenSize / 2f,
                        new Rectangle?(new Rectangle(0, 0, toastTarg.Width, toastTarg.Height)),
                        new Color(1f, 1f, 1f, alpha),
                        (4f - frame) * 0.01f,
                        new Vector2((float)toastTarg.Width, (float)toastTarg.Height) / 2f,
                        1.1f + (5f - frame) * 0.03f * hdFactor,
                        SpriteEffects.None,
                        1f
                        );
                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 0f),
                        18,
                        new Vector2(1f, 1f) * (1f + (4f - frame) * 0.01f) * hdFactor,
                        frame,
                        1f, 1f, 1f,
                        alpha * 0.4f);

                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 0f),
                        10,
                        new Vector2(1f, 1f) * (1f + (4f - frame) * 0.01f) * hdFactor,
                        -frame,
                        1f, 1f, 1f,
                        alpha * 0.8f);

                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 0f),
                        11,
                        new Vector2(1f, 1f) * (1f + (4f - frame) * 0.01f) * hdFactor,
                        (frame * 0.5f),
                        1f, 1f, 1f,
                        alpha * 0.5f);

                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 0f),
                        12,
                        new Vector2(1f, 1f) * (1f + (4f - frame) * 0.01f) * hdFactor,
                        (float)(Math.PI),
                        1f, 1f, 1f,
                        alpha * 0.4f);

                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 0f),
                        12,
                        new Vector2(1f, 1f) * (1f + (4f - frame) * 0.01f) * hdFactor,
                        (float)(Math.PI) + (frame * 0.1f),
                        1f, 1f, 1f,
                        alpha * 0.4f);

                    ProjectTower.texturesheet.Textures.tex[LogoDraw.logoTexIdx].Draw(
                        ScrollManager.screenSize / 2f + new Vector2(0f, 200f) * hdFactor,
                        13,
                        new Vector2(1f, 1f) * hdFactor,
                        0f,
                        1f, 1f, 1f,
                        alpha*2f
                    );

                    extraVec = new Vector2(
                        ScrollManager.screenSize.X / 2f, 
                        ScrollManager.screenSize.Y / 2f + (200f * hdFactor));
                    // For any language other than index 0, the title moves up 32 units and a
                    // backing strip with the parenthesised localized title is drawn below it.
                    if (Game1.language != 0) {
                        extraVec.Y -= 32f * hdFactor;
                        SpriteTools.sprite.Draw(
                            InterfaceRender.interfaceTex,
                            extraVec + (new Vector2(0f, 35f) * hdFactor),
                            new Rectangle?(new Rectangle(640, 160, 128, 32)),
                            new Color(0.6f, 0.6f, 0.6f, alpha),
                            0f,
                            new Vector2(60f, 16f) * hdFactor,
                            new Vector2(4f, 0.7f),
                            SpriteEffects.None,
                            1f
                            );
                        Text.DrawText(
                            locTitle,
                            extraVec + (new Vector2(0f, 55f) * hdFactor),
                            new Color(1f, 1f, 1f, alpha * 1.2f),
                            0.7f * hdFactor
                        );
                    }

                    // An offset, doubled-size title and the big title are drawn with flickering
                    // alpha in [0.3, 0.4].
                    Text.DrawText(
                        title,
                        extraVec + (new Vector2(-8f, -6f) * hdFactor),
                        new Color(1f, 1f, 1f, Rand.GetRandomFloat(0.3f, 0.4f)),
                        2f * hdFactor
                    );
                    Text.DrawBigText(
                        title,
                        extraVec,
                        new Color(1f, 1f, 1f, Rand.GetRandomFloat(0.3f, 0.4f)),
                        1f * hdFactor
                    );




                    SpriteTools.End();



                }
            }
        }
        /// <summary>
        /// Wisps drift outward as frame falls, since progress=(18-frame)/12 grows from about 1.17
        /// at frame 4 to 1.42 at frame 1.
        /// </summary>
        internal static void DrawWisps() {
            Vector2 screenHalf = ScrollManager.screenSize / 2f;
            float rad = 1.5f;
            float alpha = 1f;
            float expand = 0.9f;
            float centerFactor = 0.8f;
            float progress = (18f - frame) / 12f;
            for (int a = 0; a < wisp.Length; ++a) {
                Vector2 vec = screenHalf + (wisp[a] * progress);
                // Equals the length of wisp[a]*progress divided by 2000, less 0.1, so only wisps
                // more than 200 units from the centre are drawn. E.g. offset (640,360) at progress
                // 1.25 gives about 918/2000-0.1 ≈ 0.36.
                float distFactor = (vec - (ScrollManager.screenSize / 2f)).Length() / 2000f;
                distFactor -= 0.1f;
                if (distFactor > 0f) {
                // Each wisp is drawn four times, mirrored in x, in y and in both, because every
                // stored offset is non-negative. The sprite index cycles through nine frames with
                // a%9, and even and odd wisps spin in opposite directions.
                ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(
                    screenHalf + (wisp[a] * progress),
                    a % 9 + 41,
                    new Vector2(1f,1f) * rad,
                    (a % 2 == 0 ? frame : -frame),
                    alpha,
                    expand,
                    centerFactor,
                    distFactor
                );
                ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].DrawFlipped(
                    screenHalf + (wisp[a] * progress * new Vector2(-1f, 1f)),
                    a % 9 + 41,
                    new Vector2(1f,1f) * rad,
                    (a % 2 == 0 ? frame : -frame) * -1f,
                    alpha,
                    expand,
                    centerFactor,
                    distFactor
                );
                ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].DrawFlipped(
                    screenHalf + (wisp[a] * progress * new Vector2(1f, -1f)),
                    a % 9 + 41,
                    new Vector2(1f,1f) * rad,
                    (float)(Math.PI) + ((a % 2 == 0 ? frame : -frame) * -1f),
                    alpha,
                    expand,
                    centerFactor,
                    distFactor
                );
                ProjectTower.texturesheet.Textures.tex[ProjectTower.particles.ParticleManager.spritesTexIdx].Draw(
                    screenHalf + (wisp[a] * progress * new Vector2(-1f, -1f)),
                    a % 9 + 41,
                    new Vector2(1f,1f) * rad,
                    (float)(Math.PI) + ((a % 2 == 0 ? frame : -frame)),
                    alpha,
                    expand,
                    centerFactor,
                    distFactor
                );
                }
            }
        }
        /// <summary>
        /// True only in the first second of the hold (frame between 3 and 4) once the render target
        /// is no longer pending.
        /// </summary>
        internal static bool GetNeedsDraw() {
            return !needsTarg && frame < 4f && frame > 3f;
        }
    }
}
