/*
 * Runs one timed world event as a small state machine: inactive, awaiting its start, active,
 * awaiting its end, and back to inactive. Update advances a timer by the frame's real time and
 * calls SetTime at each minute boundary, which picks the next state or posts a countdown message.
 * The switch that follows then acts on the current state. The event name chooses the behaviour:
 * "death_hill" toggles two map sequences from WorldEventsMgr and holds its transition while the
 * player is too close, and "candle_tree" switches WorldEventsMgr's candle mode.
 */
using MapEdit.map.sequence;
using ProjectTower.map;
using ProjectTower.player;

namespace ProjectTower.gameservices
{
    public class WorldEvent
    {
        /// <summary>
        /// Only compared against the literal event names. Any other name still cycles through the
        /// states but produces no messages or map changes.
        /// </summary>
        string name;

        // State data
        public int state;
        public const int STATE_INACTIVE = 0;
        public const int STATE_AWAITING_RING = 1;
        public const int STATE_ACTIVE = 2;
        public const int STATE_AWAITING_DEACTIVATION = 3;

        // Timer
        public float activeWindow;
        /// <summary>
        /// Seconds elapsed in the current window. Starting it equal to activeWindow keeps the timer
        /// idle until activeTime is set below the window.
        /// </summary>
        public float activeTime;

        // Init
        public WorldEvent(string name, float activeWindow)
        {
            this.name = name;
            this.activeWindow = activeWindow;
            this.activeTime = activeWindow;
        }

        /// <summary>
        /// From inactive, a time still inside the window queues the start. While active, it queues
        /// the end once the window is reached, or otherwise posts the whole minutes left,
        /// truncated: with activeWindow 600 and seconds 130, (600 - 130) / 60 gives 7, shown as
        /// "(7m)". Other states ignore the call.
        /// </summary>
        internal void SetTime(float seconds)
        {
            if (state == STATE_INACTIVE)
            {
                if (seconds < activeWindow)
                {
                    state = STATE_AWAITING_RING;
                }
            }
            else if (state == STATE_ACTIVE)
            {
                string timeLeftStr;
                int timeLeft;

                timeLeft = (int)((activeWindow - seconds) / 60.0f);
                timeLeftStr = timeLeft.ToString();

                if (seconds >= activeWindow)
                {
                    state = STATE_AWAITING_DEACTIVATION;
                }
                else
                {
                    //determine where to send message
                    switch (name)
                    {
                        case "death_hill":
                            WorldEventsMgr.AddMessage("The mountain persists... (" + timeLeftStr + "m)");
                            break;
                        case "candle_tree":
                            WorldEventsMgr.AddMessage("The tree glows... (" + timeLeftStr + "m)");
                            break;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Meant to be called each frame with the player whose distance gates the death_hill spawn
        /// and despawn. The timer runs only while activeTime is below activeWindow.
        /// </summary>
        internal void Update(Player p)
        {
            if (activeTime < activeWindow)
            {
                float prevTime = activeTime;
                activeTime += Game1.realTime;

                // Every minute, update the state and the remaining time display
                if((int)(prevTime / 60f) != (int)(activeTime / 60.0f))
                {
                    // SetTime runs only when the whole-minute part changes, e.g. from 119.9 to
                    // 120.02 seconds (1 to 2), so countdown messages appear once a minute rather
                    // than every frame.
                    SetTime(activeTime);
                }
            }

            switch (state)
            {
                case STATE_INACTIVE:
                    break;
                case STATE_AWAITING_RING:
                    // The state is set to active before the name check so the death_hill branch
                    // can override it.
                    state = STATE_ACTIVE;
                    switch (name)
                    {
                        case "death_hill":
                            // Distance is checked against the first event sequence only, and both
                            // sequences must be non-null for either to be switched on.
                            if (WorldEventsMgr.eventSequence[0].FarEnoughAway(p))
                            {
                                WorldEventsMgr.AddMessage("A mountain of the dead rises somewhere...");
                                Sequence s1 = WorldEventsMgr.eventSequence[0].GetSequence();
                                Sequence s2 = WorldEventsMgr.eventSequence[1].GetSequence();

                                if (s1 != null && s2 != null)
                                {
                                    s1.SetToOn(MapMgr.map);
                                    s2.SetToOn(MapMgr.map);
                                }
                            }
                            else
                            {
                                // Retry later, we're close to where it'll spawn; once the window
                                // has ended the event goes back to inactive instead
                                state = activeTime < activeWindow ? STATE_AWAITING_RING : STATE_INACTIVE;
                            }
                            break;
                        case "candle_tree":
                            WorldEventsMgr.AddMessage("A tree of souls glows brightly...");
                            WorldEventsMgr.candleMode = true; // Changes HUD
                            break;
                    }
                    break;
                case STATE_AWAITING_DEACTIVATION:
                    // The death_hill branch can put this back to awaiting deactivation, so the
                    // despawn is attempted again on each Update until the distance check passes.
                    state = STATE_INACTIVE;
                    switch (name)
                    {
                        case "death_hill":
                            if (WorldEventsMgr.eventSequence[0].FarEnoughAway(p))
                            {
                                WorldEventsMgr.AddMessage("The mountain of dead vanishes...");
                                Sequence s1 = WorldEventsMgr.eventSequence[0].GetSequence();
                                Sequence s2 = WorldEventsMgr.eventSequence[1].GetSequence();

                                if (s1 != null && s2 != null)
                                {
                                    s1.SetToOff(MapMgr.map);
                                    s2.SetToOff(MapMgr.map);
                                }
                            }
                            else
                            {
                                // Retry later, we're close to where it'll spawn
                                state = STATE_AWAITING_DEACTIVATION;
                            }
                            break;
                        case "candle_tree":
                            WorldEventsMgr.AddMessage("The tree of souls goes dark...");
                            WorldEventsMgr.candleMode = false; // Alters HUD
                            break;
                    }
                    break;
            }
        }


    }
}
