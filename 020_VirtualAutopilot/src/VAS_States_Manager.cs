/*
 * Answers whether the vehicle may move to a given state from the one it is in now. Each toX method
 * compares VasCurrentState.vasStateType against its own list of permitted source states and
 * returns true on a match. The guards only read the state and change nothing, so a caller checks
 * the guard and then updates VasCurrentState itself. OUT_OF_RANGE is a permitted source in every
 * guard, and toManual accepts any state. Any state a guard does not list yields false.
 */
using System;
//slide 35 for transitions table

using VirtualAutopilotInterface;

using log4net;

namespace VirtualAutopilot
{
    class VAS_States_Manager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts in STOPPED; the second constructor argument is null, and the guards never look
        /// past vasStateType.
        /// </summary>
        public VasStates VasCurrentState = new VasStates (VasStateType.STOPPED, null);
        /// <summary>
        /// No guard reads or writes NextState.
        /// </summary>
        public VasStateType NextState = VasStateType.STOPPED;

        public bool toStop()
        {
            // toStop accepts STOPPED itself, CONFIGUREANDCHECK, PARKING, AUTOTAXI, MANUALTAXI and
            // OUT_OF_RANGE. From any takeoff, navigation, landing or safety state, for example
            // HOLD, it returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.STOPPED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.CONFIGUREANDCHECK))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.PARKING))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>

        //A CONFIGURAR E CHECKAR
        public bool toConfigureAndCheck()
        {
            // Only STOPPED and OUT_OF_RANGE are accepted; a request made while already in
            // CONFIGUREANDCHECK returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.STOPPED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>
        public bool toParking()
        {
            // PARKING is reachable only after CONFIGUREANDCHECK (or from OUT_OF_RANGE). Going
            // straight from STOPPED returns false, so the path is STOPPED, toConfigureAndCheck
            // true, set CONFIGUREANDCHECK, then toParking true.
            if (VasCurrentState.vasStateType.Equals(VasStateType.CONFIGUREANDCHECK))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>
        public bool toAutoTaxi()
        {
            // Sources are PARKING, AUTOTAXI itself, the three landing states MANUALLAND, AUTOLAND
            // and SAFELAND, and OUT_OF_RANGE. MANUALTAXI is not a source, so switching from manual
            // to automatic taxi returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.PARKING))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFELAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>
        public bool toManualTaxi()
        {
            // Same sources as toAutoTaxi except that the self-entry here is MANUALTAXI, so neither
            // taxi state can switch directly to the other.
            if (VasCurrentState.vasStateType.Equals(VasStateType.PARKING))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFELAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester 
        /// </summary>
        /// <returns></returns>
        public bool toAutoTakeOff()
        {
            // Either taxi state or OUT_OF_RANGE is accepted; a second request while already in
            // AUTOTAKEOFF returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester 
        /// </summary>
        /// <returns></returns>
        public bool toManualTakeOff()
        {
            // Accepts either taxi state, OUT_OF_RANGE and also AUTOTAKEOFF, so an automatic
            // takeoff can be handed to manual. The reverse is refused, because toAutoTakeOff has
            // no MANUALTAKEOFF source, and MANUALTAKEOFF cannot re-enter itself.
            if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAXI))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAKEOFF))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (waypoints)
        /// </summary>
        /// <returns></returns>
        public bool toWaypointNavigation()
        {
            // Nine sources: both takeoff states, WAYPOINT itself, MANUALNAV, HOLD, SAFEREACTION,
            // SAFERETURN, LANDABORT and OUT_OF_RANGE. DIRECTED is not among them, so going from
            // direct-to back to waypoint navigation returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAKEOFF))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAKEOFF))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFEREACTION))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFERETURN))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.LANDABORT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (direct to)
        /// </summary>
        /// <returns></returns>
        public bool toDirected()
        {
            // Nine sources as in toWaypointNavigation, except that DIRECTED replaces HOLD: from
            // HOLD this returns false, while DIRECTED may re-enter itself.
            if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFEREACTION))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFERETURN))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.LANDABORT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAKEOFF))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALTAKEOFF))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        public bool toHold()
        {
            // Accepts WAYPOINT, DIRECTED, HOLD itself, OUT_OF_RANGE and AUTOTAKEOFF; MANUALNAV and
            // MANUALTAKEOFF are not sources.
            if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAKEOFF))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (manual nav)
        /// </summary>
        /// <returns></returns>
        public bool toManualNavigation()
        {
            // Accepts DIRECTED, HOLD, MANUALNAV itself, OUT_OF_RANGE and AUTOTAKEOFF. WAYPOINT is
            // not a source, so from waypoint navigation this returns false, although toHold and
            // toDirected both accept WAYPOINT.
            if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOTAKEOFF))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester ( land pattern) ATTENTION REQUIREMENT 
        /// </summary>
        /// <returns></returns>
        public bool toLandPattern()
        {
            // Besides the four navigation states and OUT_OF_RANGE, this is the only guard that
            // accepts SAFEHOLD or MANUAL as a source. From SAFEHOLD, therefore, only
            // toLandPattern, toManual and toStop-free paths via OUT_OF_RANGE lead on.
            if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SAFEHOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUAL))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (avtolanding)
        /// </summary>
        /// <returns></returns>
        public bool toAutoLand()
        {
            // Only LANDPATTERN or OUT_OF_RANGE, so landing must go through the pattern first:
            // HOLD, toLandPattern true, set LANDPATTERN, then toAutoLand true.
            if (VasCurrentState.vasStateType.Equals(VasStateType.LANDPATTERN))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (landabort)
        /// </summary>
        /// <returns></returns>
        public bool toLandAbort()
        {
            // Only AUTOLAND, MANUALLAND or OUT_OF_RANGE; SAFELAND cannot be aborted. From
            // LANDABORT, toWaypointNavigation and toDirected accept the next move.
            if (VasCurrentState.vasStateType.Equals(VasStateType.AUTOLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALLAND))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>
        public bool toManualLand()
        {
            // Same two sources as toAutoLand, so either landing mode starts from LANDPATTERN.
            if (VasCurrentState.vasStateType.Equals(VasStateType.LANDPATTERN))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester 
        /// </summary>
        /// <returns></returns>
        public bool toSafeReaction()
        {
            // Accepts the four navigation states DIRECTED, HOLD, MANUALNAV and WAYPOINT plus
            // OUT_OF_RANGE; from a takeoff state it returns false.
            if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester -- safehold mode added ( not to save sf on embedded systems, start and continue but do nt want move)
        /// </summary>
        /// <returns></returns>
        public bool toSafeHold()
        {
            // Same source set as toSafeReaction.
            if (VasCurrentState.vasStateType.Equals(VasStateType.DIRECTED))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.HOLD))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.MANUALNAV))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WAYPOINT))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester (flying to home settled by remote by default ...if not invalid fill it with something....register to problem of home id invalid)
        /// </summary>
        /// <returns></returns>
        public bool toSafeReturn()
        {
            // Only SAFEREACTION or OUT_OF_RANGE. Together with toSafeLand this gives the chain
            // SAFEREACTION, SAFERETURN, SAFELAND, after which either taxi guard accepts SAFELAND.
            if (VasCurrentState.vasStateType.Equals(VasStateType.SAFEREACTION))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester
        /// </summary>
        /// <returns></returns>
        public bool toSafeLand()
        {
            // Only SAFERETURN or OUT_OF_RANGE, so safe landing is reached only at the end of the
            // safe-return chain.
            if (VasCurrentState.vasStateType.Equals(VasStateType.SAFERETURN))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.OUT_OF_RANGE))
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// call in tester ( if someone else takes the remote command)
        /// </summary>
        /// <returns></returns>
        public bool toManual()
        {
            // No check: true from every state, including STOPPED.
            return true;
        }
    }
}
