/*
 * Drives moving platforms that each own one Seg in a map layer, found through layerIdx and segIdx:
 * lifts that shuttle between marker rows of the collision grid, skiffs that rock and sail
 * sideways, and child platforms that follow a rotating base seg round a circle or round a looped
 * wheel track. Init or InitChildPlat records the seg indices and the kind. Update then moves the
 * seg once per tick, keeping its previous location in pSegLoc and the new one in segLoc. CheckLand
 * and UpdateCharacter compare those two positions to catch characters crossing the surface and to
 * carry riders along. Draw renders the seg and, for lifts, chain links, and for wheel platforms it
 * also wraps the stored rotation.
 */
namespace ProjectTower.map.entities
{
    using Microsoft.Xna.Framework;
    using ProjectTower.character;
    using ProjectTower.texturesheet;
    using SheetEdit;
    using System;
    using MapEdit;
    using MapEdit.map;
    using Microsoft.Xna.Framework.Graphics;

    public class Platform
    {
        /// <summary>
        /// Identifier compared against Character.platform to find which characters are riding this
        /// platform.
        /// </summary>
        public int ID;
        /// <summary>
        /// Index of the driven seg within map.layer[layerIdx].seg; every method looks the seg up
        /// again through these two indices.
        /// </summary>
        private int segIdx;
        public int layerIdx;
        /// <summary>
        /// The mode values written below as literals 0 to 3 and 5 match these constants.
        /// </summary>
        private const int MODE_UP = 0;
        private const int MODE_WAIT_TOP = 1;
        private const int MODE_DOWN = 2;
        private const int MODE_WAIT_BOTTOM = 3;
        private const int MODE_SAIL_AWAY = 4;
        private const int MODE_SAIL_WAIT = 5;
        private int mode;
        /// <summary>
        /// Accumulated Game1.frameTime for the pause at each end of a lift's track; reset to 0
        /// whenever a lift reaches an end.
        /// </summary>
        private float frame;
        /// <summary>
        /// Platform kinds; HORIZONTAL shares the lift motion in Update, and Init never assigns SPIN
        /// or WHEEL, which arrive through InitChildPlat's type argument.
        /// </summary>
        public const int TYPE_VERTICAL = 0;
        public const int TYPE_HORIZONTAL = 1;
        public const int TYPE_SPIN = 2;
        public const int TYPE_WHEEL = 3;
        public const int TYPE_SKIFF_LEFT = 4;
        public const int TYPE_SKIFF_RIGHT = 5;
        /// <summary>
        /// Lift track bounds as collision-grid row indices (32 px per row); -1 means the marker was
        /// not found during Init.
        /// </summary>
        private int minY;
        private int maxY;
        public int type;
        /// <summary>
        /// Skiff start position, restored when a sailing skiff nears a map edge.
        /// </summary>
        private Vector2 origLoc;
        /// <summary>
        /// Seg location before the latest Update; while it is the zero vector CheckLand refuses
        /// every landing.
        /// </summary>
        private Vector2 pSegLoc;
        /// <summary>
        /// Seg location after the latest Update.
        /// </summary>
        public Vector2 segLoc;
        /// <summary>
        /// Set from a seg string flag of the form "plat name"; named lifts start inactive.
        /// </summary>
        public string platName;
        /// <summary>
        /// Lifts move only while this is true, skiffs sail only while it is true, and riders can
        /// run off a skiff's ends only while it is false.
        /// </summary>
        public bool active;
        /// <summary>
        /// Base seg whose rotation (map.delta) drives SPIN and WHEEL children, plus this child's
        /// slot index around it.
        /// </summary>
        private int spinBaseSegIdx;
        private int spinBaseLayerIdx;
        private int spinCountIdx;
        /// <summary>
        /// Current tilt and draw angle in radians; pRotation holds the wheel value from before the
        /// latest Update.
        /// </summary>
        private float rotation;
        private float pRotation;
        /// <summary>
        /// Time a skiff has spent sailing; its sail speed grows with it.
        /// </summary>
        public float prog;

        public Platform(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Sets up a SPIN or WHEEL child by storing the base seg indices and slot index that Update
        /// uses to place this seg relative to the base. It returns true without computing anything;
        /// positions appear only once Update runs.
        /// </summary>
        internal bool InitChildPlat(Seg seg, int segIdx, int layerIdx, int baseSegIdx, int baseLayerIdx, int countIdx, int type)
        {
            this.spinBaseSegIdx = baseSegIdx;
            this.spinBaseLayerIdx = baseLayerIdx;
            this.spinCountIdx = countIdx;
            this.segIdx = segIdx;
            this.layerIdx = layerIdx;
            this.type = type;
            return true;
        }

        /// <summary>
        /// Reads the sprite cell's flags to pick the kind, then prepares per-kind state. It returns
        /// true only for a vertical lift whose end markers are found or for a skiff, so a
        /// horizontal flag yields false, and an unrecognised flag leaves type at its previous value
        /// (0, vertical, on a fresh object).
        /// </summary>
        internal bool Init(Seg seg, int i, int layer)
        {
            this.segIdx = i;
            this.layerIdx = layer;
            int flags = Textures.tex[seg.textureIdx].GetOriginalCell(seg.idx).flags;
            switch (flags)
            {
                case 10:
                    this.type = TYPE_HORIZONTAL;
                    break;

                case 9:
                    this.type = TYPE_VERTICAL;
                    break;
                case 84:
                    this.type = TYPE_SKIFF_LEFT;
                    break;
                case 83:
                    this.type = TYPE_SKIFF_RIGHT;
                    break;
            }
            switch (this.type)
            {
                case TYPE_VERTICAL:
                    {
                        this.maxY = -1;
                        this.minY = -1;
                        // Converts the seg's pixel location to collision-grid cells 64 px wide and
                        // 32 px tall, so a seg at (640, 960) reads cell (10, 30).
                        int cellX = (int)(seg.loc.X / 64f);
                        int cellY = (int)(seg.loc.Y / 32f);
                        // The bounds test excludes column 0 and row 0 as well as anything past the
                        // grid.
                        if ((((cellX > 0) && (cellY > 0)) && (cellX < MapMgr.map.xUnits)) && (cellY < MapMgr.map.yUnits))
                        {
                            int col = MapMgr.map.col[cellX, cellY].col;
                            // Collision value 12 marks the top of a lift track and 13 the bottom.
                            // A lift placed on a 12 starts waiting at the top and scans downward
                            // for the first 13; a lift on a 13 starts waiting at the bottom and
                            // scans upward. On neither, both bounds stay -1 and Init fails.
                            if (col == 12)
                            {
                                this.minY = cellY;
                                this.mode = 1;
                                for (int y = cellY; y < MapMgr.map.yUnits; y++)
                                {
                                    if (MapMgr.map.col[cellX, y].col == 13)
                                    {
                                        this.maxY = y;
                                        break;
                                    }
                                }
                            }
                            else if (col == 13)
                            {
                                this.maxY = cellY;
                                this.mode = 3;
                                // The upward scan stops before row 0, so a top marker in row 0 is
                                // never found.
                                for (int y = cellY; y > 0; y--)
                                {
                                    if (MapMgr.map.col[cellX, y].col == 12)
                                    {
                                        this.minY = y;
                                        break;
                                    }
                                }
                            }
                        }
                        // Both bounds must be found for the lift to work; a missing partner marker
                        // logs a console message and returns false.
                        if ((this.minY > -1) && (this.maxY > -1))
                        {
                            this.active = true;
                            this.platName = null;
                            // A flag split on spaces whose first word is "plat" names the lift and
                            // parks it until active is set; e.g. "plat gate" gives platName
                            // "gate".
                            if ((seg.strFlag != null) && (seg.strFlag != ""))
                            {
                                string[] strArray = seg.strFlag.Split(new char[] { ' ' });
                                if ((strArray.Length > 1) && (strArray[0] == "plat"))
                                {
                                    this.platName = strArray[1];
                                    this.active = false;
                                }
                            }
                            return true;
                        }
                        ProjectTower.gamestate.GameConsole.WriteLine("Can't init platform.");
                        return false;
                    }
                case TYPE_SKIFF_LEFT:
                case TYPE_SKIFF_RIGHT:
                    // Skiffs start parked (mode 5) at their placed location with zero sailing
                    // time.
                    this.origLoc = seg.loc;
                    this.mode = 5;
                    this.active = false;
                    this.prog = 0f;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Advances the platform one tick. Every branch saves the seg location into pSegLoc before
        /// moving and copies the result into segLoc afterwards, the pair CheckLand and
        /// UpdateCharacter rely on; the wheel branch also saves pRotation.
        /// </summary>
        internal void Update()
        {
            Map map = MapMgr.GetMap();
            Seg seg = map.layer[this.layerIdx].seg[this.segIdx];
            switch (this.type)
            {
                case TYPE_VERTICAL:
                case TYPE_HORIZONTAL:
                default:
                    {
                        // Track ends in pixels: top is the top edge of row minY and bottom the
                        // bottom edge of row maxY, e.g. minY 10 and maxY 20 give 320 and 672.
                        float top = this.minY * 32;
                        float bottom = (this.maxY + 1) * 32;
                        float speed = 800f;
                        float easeDist = 300f;
                        float minSpeedFactor = 0.15f;
                        float speedRange = 1f - minSpeedFactor;
                        // Within 300 px of either end the 800 px speed is scaled linearly down to
                        // 15 percent; e.g. 150 px below top gives 150/300*0.85+0.15 = 0.575, so
                        // 460. On a track shorter than 600 px both factors can apply and multiply.
                        if (seg.loc.Y < (top + easeDist))
                        {
                            speed *= (((seg.loc.Y - top) / easeDist) * speedRange) + minSpeedFactor;
                        }
                        if (seg.loc.Y > (bottom - easeDist))
                        {
                            speed *= (((bottom - seg.loc.Y) / easeDist) * speedRange) + minSpeedFactor;
                        }
                        this.pSegLoc = seg.loc;
                        // Lift cycle: wait at top (1), move down (2), wait at bottom (3), move up
                        // (0), then repeat. Y grows downward, so moving up subtracts.
                        if (this.active)
                        {
                            switch (this.mode)
                            {
                                case 1:
                                    this.frame += Game1.frameTime;
                                    // The pause ends once more than 2 of accumulated frameTime has
                                    // passed.
                                    if (this.frame > 2f)
                                    {
                                        this.mode = 2;
                                    }
                                    break;

                                case 3:
                                    this.frame += Game1.frameTime;
                                    if (this.frame > 2f)
                                    {
                                        this.mode = 0;
                                    }
                                    break;

                                case 0:
                                    seg.loc.Y -= Game1.frameTime * speed;
                                    seg.rotation = 0f;
                                    // Clamping against the opposite end guards against overshoot;
                                    // reaching the destination snaps to it, switches to the
                                    // waiting mode and restarts the pause timer.
                                    if (seg.loc.Y > bottom)
                                    {
                                        seg.loc.Y = bottom;
                                    }
                                    if (seg.loc.Y < top)
                                    {
                                        seg.loc.Y = top;
                                        this.mode = 1;
                                        this.frame = 0f;
                                    }
                                    break;

                                case 2:
                                    seg.loc.Y += Game1.frameTime * speed;
                                    seg.rotation = 0f;
                                    if (seg.loc.Y < top)
                                    {
                                        seg.loc.Y = top;
                                    }
                                    if (seg.loc.Y > bottom)
                                    {
                                        seg.loc.Y = bottom;
                                        this.mode = 3;
                                        this.frame = 0f;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // An inactive lift is pinned to whichever end its waiting mode names;
                            // other modes leave it where it is.
                            switch (this.mode)
                            {
                                case 1:
                                    seg.loc.Y = top;
                                    break;

                                case 3:
                                    seg.loc.Y = bottom;
                                    break;
                            }
                        }
                        this.segLoc = seg.loc;
                        return;
                    }
                case TYPE_SKIFF_LEFT:
                case TYPE_SKIFF_RIGHT:
                    {
                        // Skiff rocking: a tilt of at most 0.06 radians following the map's shared
                        // delta, applied whether or not the skiff sails.
                        this.rotation = ((float)Math.Cos(MapMgr.map.delta)) * 0.06f;
                        this.pSegLoc = seg.loc;
                        if (this.active)
                        {
                            this.prog += Game1.frameTime;
                            // Sail speed ramps at 30 per unit of prog and caps at 100 once prog
                            // passes about 3.33.
                            float sailSpeed = this.prog * 30f;
                            if (sailSpeed > 100f)
                            {
                                sailSpeed = 100f;
                            }
                            if (this.type == TYPE_SKIFF_LEFT)
                            {
                                seg.loc.X -= Game1.frameTime * sailSpeed;
                            }
                            else
                            {
                                seg.loc.X += Game1.frameTime * sailSpeed;
                            }
                            // Once within 100 px of either horizontal map edge (the map is
                            // xUnits*64 px wide), the skiff returns to its start, parks and resets
                            // its timer.
                            if ((seg.loc.X < 100f) || (seg.loc.X > (MapMgr.map.xUnits * 64) - 100))
                            {
                                seg.loc = this.origLoc;
                                this.active = false;
                                this.prog = 0f;
                                // Each player character riding this skiff (platform equal to ID)
                                // is detached and moved to fixed coordinates chosen by sailing
                                // direction, dropped to the ground there, and has its camera
                                // scroll jumped to it with boatInFrame set to 1.
                                for (int i = 0; i < CharMgr.maxChars; i++)
                                {
                                    Character c = CharMgr.character[i];
                                    if (c.exists && (c.playerIdx > -1))
                                    {
                                        player.Player player = c.GetPlayer();
                                        if ((player != null) && (c.platform == this.ID))
                                        {
                                            if (this.type == TYPE_SKIFF_LEFT)
                                            {
                                                c.loc = new Vector2(99384f, 14693f);
                                            }
                                            else
                                            {
                                                c.loc = new Vector2(1933f, 28845f);
                                            }
                                            c.platform = -1;
                                            c.loc.Y = CharCols.GetGround(CharMgr.character[i].loc);
                                            player.camMgr.scroll = c.loc;
                                            player.camMgr.boatInFrame = 1f;
                                        }
                                    }
                                }
                            }
                        }
                        this.segLoc = seg.loc;
                        return;
                    }
                case TYPE_WHEEL:
                    {
                        this.pSegLoc = seg.loc;
                        this.pRotation = this.rotation;
                        // The base seg spins with map.delta, and this child's position comes from
                        // a loop parameter that runs over 4π rather than 2π.
                        Seg baseSeg = map.layer[this.spinBaseLayerIdx].seg[this.spinBaseSegIdx];
                        baseSeg.rotation = map.delta;
                        // Each slot index shifts the parameter by 4π/6, so six slots divide the
                        // loop evenly. The next three lines reduce it to one 4π lap by keeping the
                        // fractional part; e.g. 14 gives 14/4π ≈ 1.114, fraction 0.114, times 4π ≈
                        // 1.434.
                        float angle = map.delta + (((this.spinCountIdx / 6f) * 6.2831855f) * 2f);
                        angle /= 12.566371f;
                        angle -= (float)((int)angle);
                        angle *= 12.566371f;
                        float radius = 240f;
                        float drop = 1000f;
                        // The loop is four π-long stages around two centres 1000 px apart
                        // vertically: a 240 px half circle over the base from left to right,
                        // straight down the right side, a half circle under the lower centre from
                        // right to left, and straight up the left side. At parameter 0 the
                        // platform is 240 px left of the base, at π/2 directly above it, at π 240
                        // px right.
                        if (angle < 3.1415927f)
                        {
                            seg.loc = baseSeg.loc + (new Vector2(-(float)Math.Cos(angle), -(float)Math.Sin(angle)) * radius);
                            // On curves the plank's rotation follows the arc; on the straights it
                            // is 2π going down and π going up, the latter pointing the plank's far
                            // endpoint left until the swaps in CheckLand and UpdateCharacter
                            // reorder it.
                            this.rotation = angle + 3.1415927f;
                        }
                        else if (angle < 6.2831855f)
                        {
                            seg.loc = baseSeg.loc + new Vector2(radius, drop * ((angle - 3.1415927f) / 3.1415927f));
                            this.rotation = 6.2831855f;
                        }
                        else if (angle < 9.424778f)
                        {
                            seg.loc = (baseSeg.loc + new Vector2(0f, drop)) + (new Vector2(-(float)Math.Cos(angle - 3.1415927f), -(float)Math.Sin(angle - 3.1415927f)) * radius);
                            // In the lower half circle the rotation lands between 4π and 5π; Draw
                            // later subtracts whole turns from the stored value.
                            this.rotation = (angle + 3.1415927f) + 3.1415927f;
                        }
                        else
                        {
                            seg.loc = baseSeg.loc + new Vector2(-radius, drop * (1f - ((angle - 9.424778f) / 3.1415927f)));
                            this.rotation = 3.1415927f;
                        }
                        this.segLoc = seg.loc;
                        return;
                    }
                case TYPE_SPIN:
                    {
                        this.pSegLoc = seg.loc;
                        Seg baseSeg = map.layer[this.spinBaseLayerIdx].seg[this.spinBaseSegIdx];
                        baseSeg.rotation = map.delta;
                        // Slots 1 and 2 are swapped before placement, so slots 0, 1, 2 and 3 sit
                        // at 0, π, π/2 and 3π/2 radians past the base rotation, on a 350 px
                        // circle.
                        int spinCountIdx = this.spinCountIdx;
                        if ((spinCountIdx == 1) || (spinCountIdx == 2))
                        {
                            spinCountIdx = 3 - spinCountIdx;
                        }
                        float angle = baseSeg.rotation + (spinCountIdx * 1.5707964f);
                        seg.loc = baseSeg.loc + (new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 350f);
                        this.segLoc = seg.loc;
                        return;
                    }
            }
        }

        /// <summary>
        /// Tests whether a character moving from pLoc to v crossed this platform's surface during
        /// the tick, comparing the character's old position with the platform's old position and
        /// the new one with the new. On a hit it snaps c.loc.Y to the surface and returns true.
        /// </summary>
        internal bool CheckLand(Character c, Vector2 pLoc, Vector2 v)
        {
            Seg seg = MapMgr.GetMap().layer[this.layerIdx].seg[this.segIdx];
            // A zero pSegLoc means no previous position has been recorded, so no landing is
            // possible.
            if ((this.pSegLoc.X == 0f) && (this.pSegLoc.Y == 0f))
            {
                return false;
            }
            switch (this.type)
            {
                case TYPE_WHEEL:
                    {
                        // Planks rotated within 45 degrees of vertical (π/4 up to 3π/4, or 5π/4 up
                        // to 7π/4) cannot be landed on.
                        if (this.rotation >= 0.7853982f)
                        {
                            if (this.rotation < 2.3561945f)
                            {
                                return false;
                            }
                            if ((this.rotation >= 3.926991f) && (this.rotation < 5.4977875f))
                            {
                                return false;
                            }
                        }
                        Vector2 left = this.segLoc;
                        // The plank spans 192 px (three 64 px cells) from segLoc along its
                        // rotation; the previous plank is built from pSegLoc with the current
                        // rotation. Endpoints are then swapped so left has the smaller X.
                        Vector2 right = this.segLoc + ((new Vector2((float)Math.Cos(this.rotation), (float)Math.Sin(this.rotation)) * 64f) * 3f);
                        Vector2 pLeft = this.pSegLoc;
                        Vector2 pRight = this.pSegLoc + ((new Vector2((float)Math.Cos(this.rotation), (float)Math.Sin(this.rotation)) * 64f) * 3f);
                        if (left.X > right.X)
                        {
                            Vector2 swap = right;
                            right = left;
                            left = swap;
                        }
                        if (pLeft.X > pRight.X)
                        {
                            Vector2 swap = pRight;
                            pRight = pLeft;
                            pLeft = swap;
                        }
                        if ((v.X > left.X) && (v.X < right.X))
                        {
                            // Linear interpolation of the plank's height at the character's X;
                            // e.g. left (0,100) and right (192,148) give 124 at X 96.
                            float surfaceY = left.Y + ((right.Y - left.Y) * ((v.X - left.X) / (right.X - left.X)));
                            float pSurfaceY = pLeft.Y + ((pRight.Y - pLeft.Y) * ((pLoc.X - pLeft.X) / (pRight.X - pLeft.X)));
                            if ((pLoc.Y < pSurfaceY) && (v.Y >= (surfaceY - 12f)))
                            {
                                c.loc.Y = surfaceY;
                                return true;
                            }
                            if ((pLoc.Y > pSurfaceY) && (v.Y <= (surfaceY - 12f)))
                            {
                                c.loc.Y = surfaceY;
                                return true;
                            }
                        }
                        return false;
                    }

                case TYPE_SKIFF_LEFT:
                case TYPE_SKIFF_RIGHT:
                    // Skiffs accept landings within 288 px either side of their centre, other
                    // kinds within 96 px, by checking for a crossing of the seg's Y between the
                    // previous and current tick.
                    if ((v.X < (seg.loc.X + 288f)) && (v.X > (seg.loc.X - 288f)))
                    {
                        if ((pLoc.Y < this.pSegLoc.Y) && (v.Y >= seg.loc.Y))
                        {
                            c.loc.Y = seg.loc.Y;
                            return true;
                        }
                        if ((pLoc.Y > this.pSegLoc.Y) && (v.Y <= seg.loc.Y))
                        {
                            c.loc.Y = seg.loc.Y;
                            return true;
                        }
                    }
                    return false;

                default:
                    if ((v.X < (seg.loc.X + 96f)) && (v.X > (seg.loc.X - 96f)))
                    {
                        if ((pLoc.Y < this.pSegLoc.Y) && (v.Y >= seg.loc.Y))
                        {
                            c.loc.Y = seg.loc.Y;
                            return true;
                        }
                        if ((pLoc.Y > this.pSegLoc.Y) && (v.Y <= seg.loc.Y))
                        {
                            c.loc.Y = seg.loc.Y;
                            return true;
                        }
                    }
                    return false;
            }
        }

        /// <summary>
        /// Keeps a rider attached for one tick: snaps Y to the seg, carries X with the platform's
        /// movement and enforces the platform's ends, clearing c.platform when the rider runs off
        /// or a wheel plank turns too steep. With drawOnly set it only fixes the rider's Y for
        /// drawing, leaving X and attachment untouched.
        /// </summary>
        internal void UpdateCharacter(Character c, Vector2 pLoc, Map map, bool drawOnly)
        {
            Seg seg = map.layer[this.layerIdx].seg[this.segIdx];
            // Baseline Y for every kind; attached wheel riders and skiff riders are then re-placed
            // on the sloped surface.
            c.loc.Y = seg.loc.Y;
            switch (this.type)
            {
                case TYPE_WHEEL:
                    {
                        Vector2 left = this.segLoc;
                        Vector2 right = this.segLoc + ((new Vector2((float)Math.Cos(this.rotation), (float)Math.Sin(this.rotation)) * 64f) * 3f);
                        Vector2 pLeft = this.pSegLoc;
                        // Unlike CheckLand, the previous plank here uses pRotation, so the carry
                        // below follows the plank's turning as well as its movement.
                        Vector2 pRight = this.pSegLoc + ((new Vector2((float)Math.Cos(this.pRotation), (float)Math.Sin(this.pRotation)) * 64f) * 3f);
                        if (left.X > right.X)
                        {
                            Vector2 swap = right;
                            right = left;
                            left = swap;
                        }
                        if (pLeft.X > pRight.X)
                        {
                            Vector2 swap = pRight;
                            pRight = pLeft;
                            pLeft = swap;
                        }
                        if (!drawOnly)
                        {
                            // Past an end the rider is pinned to it unless holding the run key
                            // toward that end, which detaches them.
                            if (c.loc.X < left.X)
                            {
                                if (c.keys.keyLeftRun)
                                {
                                    c.platform = -1;
                                }
                                else
                                {
                                    c.loc.X = left.X;
                                }
                            }
                            if (c.loc.X > right.X)
                            {
                                if (c.keys.keyRightRun)
                                {
                                    c.platform = -1;
                                }
                                else
                                {
                                    c.loc.X = right.X;
                                }
                            }
                            // Same steep ranges as CheckLand: the rider falls off once the plank
                            // is within 45 degrees of vertical.
                            if (this.rotation >= 0.7853982f)
                            {
                                if (this.rotation < 2.3561945f)
                                {
                                    c.platform = -1;
                                }
                                else if ((this.rotation >= 3.926991f) && (this.rotation < 5.4977875f))
                                {
                                    c.platform = -1;
                                }
                            }
                        }
                        if (c.platform != -1)
                        {
                            if (!drawOnly)
                            {
                                // Keeps the rider at the same fraction along the plank; e.g. old
                                // plank X 0 to 192 with the rider at 48 gives t 0.25, and a new
                                // plank X 10 to 202 moves the rider 10 px to 58. pX reproduces the
                                // rider's old X, so the shift is how far that fraction's point
                                // moved.
                                float t = (c.loc.X - pLeft.X) / (pRight.X - pLeft.X);
                                float pX = pLeft.X + ((pRight.X - pLeft.X) * t);
                                float newX = left.X + ((right.X - left.X) * t);
                                c.loc.X += newX - pX;
                                if (c.loc.X > right.X)
                                {
                                    c.loc.X = right.X;
                                }
                                if (c.loc.X < left.X)
                                {
                                    c.loc.X = left.X;
                                }
                            }
                            // Height on the plank at the rider's X, then clamped to lie between
                            // the two endpoint heights.
                            float surfaceY = left.Y + ((right.Y - left.Y) * ((c.loc.X - left.X) / (right.X - left.X)));
                            if (left.Y < right.Y)
                            {
                                if (surfaceY < left.Y)
                                {
                                    surfaceY = left.Y;
                                }
                                if (surfaceY > right.Y)
                                {
                                    surfaceY = right.Y;
                                }
                            }
                            else
                            {
                                if (surfaceY < right.Y)
                                {
                                    surfaceY = right.Y;
                                }
                                if (surfaceY > left.Y)
                                {
                                    surfaceY = left.Y;
                                }
                            }
                            c.loc.Y = surfaceY;
                        }
                        break;
                    }
                case TYPE_SPIN:
                    if (!drawOnly)
                    {
                        // Spin children carry the rider by the seg's horizontal movement only;
                        // vertical movement comes from the Y snap above.
                        c.loc.X += segLoc.X - pSegLoc.X;
                    }
                    break;

                case TYPE_SKIFF_LEFT:
                case TYPE_SKIFF_RIGHT:
                    {
                        if (!drawOnly)
                        {
                            c.loc.X += segLoc.X - pSegLoc.X;
                        }
                        float y = segLoc.Y;
                        // The rider's height follows the skiff's tilt: sin(rotation) times the
                        // offset from the skiff's centre, e.g. rotation 0.06 and 200 px right puts
                        // the rider about 12 px lower.
                        y += ((float)Math.Sin(this.rotation)) * (c.loc.X - segLoc.X);
                        c.loc.Y = y;
                        break;
                    }
            }
            // Only the end checks remain, which drawOnly skips; wheel ends were handled above.
            if (drawOnly)
            {
                return;
            }
            switch (this.type)
            {
                case TYPE_WHEEL:
                    break;

                case TYPE_SKIFF_LEFT:
                case TYPE_SKIFF_RIGHT:
                    // Skiff ends are 288 px from centre; a rider can run off only while the skiff
                    // is parked, otherwise it is held on board.
                    if (c.loc.X < (seg.loc.X - 288f))
                    {
                        if (c.keys.keyLeftRun && (active == false))
                        {
                            c.platform = -1;
                        }
                        else
                        {
                            c.loc.X = seg.loc.X - 288f;
                        }
                    }
                    if (c.loc.X > (seg.loc.X + 288f))
                    {
                        if (c.keys.keyRightRun && (active == false))
                        {
                            c.platform = -1;
                        }
                        else
                        {
                            c.loc.X = seg.loc.X + 288f;
                        }
                    }
                    break;

                default:
                    // Lifts and any other kind have ends 96 px from centre, and holding the run
                    // key toward an end detaches the rider.
                    if (c.loc.X < (seg.loc.X - 96f))
                    {
                        if (c.keys.keyLeftRun)
                        {
                            c.platform = -1;
                        }
                        else
                        {
                            c.loc.X = seg.loc.X - 96f;
                        }
                    }
                    if (c.loc.X > (seg.loc.X + 96f))
                    {
                        if (c.keys.keyRightRun)
                        {
                            c.platform = -1;
                        }
                        else
                        {
                            c.loc.X = seg.loc.X + 96f;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the platform's seg after culling against the screen, shading a wheel plank by its
        /// angle and hanging chain links above lifts.
        /// </summary>
        internal void Draw(Map map, float alpha)
        {
            Microsoft.Xna.Framework.Graphics.SpriteEffects none = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
            Seg seg = map.layer[this.layerIdx].seg[this.segIdx];
            Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
            // Culling: the seg's screen X must lie within 400 px of the screen, its screen Y must
            // be below 100 px above the top, and the track top (row minY) must be no more than 900
            // px below the bottom edge.
            if ((screenLoc.X > -400f) && (screenLoc.X < (ScrollManager.screenSize.X + 400f)))
            {
                Vector2 topLoc = ScrollManager.GetScreenLoc(new Vector2(seg.loc.X, this.minY * 32), seg.depth);
                if ((screenLoc.Y > -100f) && (topLoc.Y < (ScrollManager.screenSize.Y + 900f)))
                {
                    SheetEdit.TextureSheet.XTexture texture = Textures.tex[seg.textureIdx];
                    SheetEdit.TextureSheet.XSprite cell = texture.GetCell(seg.idx);
                    switch (this.type)
                    {
                        case TYPE_WHEEL:
                            {
                                float shade = 1f;
                                // Wraps the stored rotation down by whole turns, which also
                                // changes the value later read by CheckLand and UpdateCharacter;
                                // steep planks are drawn darker at 0.7 shade.
                                while (this.rotation > 6.2831855f)
                                {
                                    this.rotation -= 6.2831855f;
                                }
                                if (this.rotation >= 0.7853982f)
                                {
                                    if (this.rotation < 2.3561945f)
                                    {
                                        shade = 0.7f;
                                    }
                                    else if ((this.rotation >= 3.926991f) && (this.rotation < 5.4977875f))
                                    {
                                        shade = 0.7f;
                                    }
                                }
                                // Draws three copies 6 px apart vertically: the outer two use the
                                // seg's cell and the middle one the next cell.
                                for (int j = -1; j < 2; j++)
                                {
                                    int idx = seg.idx;
                                    if (j == 0)
                                    {
                                        idx++;
                                    }
                                    cell = texture.GetCell(idx);
                                    SpriteTools.sprite.Draw(texture.texture, ScrollManager.GetScreenLoc(seg.loc + new Vector2(0f, j * 6), seg.depth), new Nullable<Rectangle>(cell.srcRect), new Microsoft.Xna.Framework.Color(shade, shade, shade, alpha), this.rotation, cell.origin - new Vector2((float)cell.srcRect.X, (float)cell.srcRect.Y), new Vector2(1f, 1f) * ScrollManager.GetSize(seg.depth), none, 0f);
                                }
                                break;
                            }
                        case TYPE_SKIFF_LEFT:
                        case TYPE_SKIFF_RIGHT:
                            SpriteTools.sprite.Draw(texture.texture, screenLoc, new Nullable<Rectangle>(cell.srcRect), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), this.rotation, cell.origin - new Vector2((float)cell.srcRect.X, (float)cell.srcRect.Y), new Vector2(1f, 1f) * ScrollManager.GetSize(seg.depth), none, 0f);
                            break;

                        default:
                            SpriteTools.sprite.Draw(texture.texture, screenLoc, new Nullable<Rectangle>(cell.srcRect), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), 0f, cell.origin - new Vector2((float)cell.srcRect.X, (float)cell.srcRect.Y), new Vector2(1f, 1f) * ScrollManager.GetSize(seg.depth), none, 0f);
                            break;
                    }
                    // Only lifts (vertical, horizontal or an unlisted kind) go on to draw chains.
                    switch (this.type)
                    {
                        case TYPE_SPIN:
                        case TYPE_WHEEL:
                        case TYPE_SKIFF_LEFT:
                        case TYPE_SKIFF_RIGHT:
                            return;
                    }
                    // Chain links (cell seg.idx+1) are drawn every 160 px going up, starting 290
                    // px above the seg, ending with the first link placed above 100 px over the
                    // track top; e.g. seg Y 1000 with minY 20 (top 640, limit 540) draws links at
                    // 710, 550 and 390.
                    float chainY = seg.loc.Y - 130f;
                    while (chainY > ((this.minY * 32) - 100))
                    {
                        chainY -= 160f;
                        cell = texture.GetCell(seg.idx + 1);
                        screenLoc = ScrollManager.GetScreenLoc(new Vector2(seg.loc.X, chainY), seg.depth);
                        SpriteTools.sprite.Draw(texture.texture, screenLoc, new Nullable<Rectangle>(cell.srcRect), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), 0f, cell.origin - new Vector2((float)cell.srcRect.X, (float)cell.srcRect.Y), new Vector2(1f, 1f) * ScrollManager.GetSize(seg.depth), none, 1f);
                    }
                }
            }
        }

    }
}
