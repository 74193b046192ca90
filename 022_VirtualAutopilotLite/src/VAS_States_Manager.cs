/*
 * Holds the current autopilot state and answers, for each target state, whether a move into it is
 * allowed from that current state. Every to… guard reads only VasCurrentState.vasStateType and
 * compares it with a fixed list of source states. None of them changes any state, so callers must
 * test the guard and then replace VasCurrentState themselves. Every guard accepts SafeReaction as
 * a source, and toManual accepts any state. VasCurrentState is a public field, so setting it to
 * null makes every guard except toManual throw a NullReferenceException.
 */
using System;
using VirtualAutopilotInterface;
using USAL;
using log4net;
using System.Reflection;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// Starts in ConfigureStep. In that state only toStop, toConfigureAndCheck and toManual return
    /// true; every other guard returns false.
    /// </summary>
    class VAS_States_Manager
    {
        #region Access Methods

        /// <summary>
        /// Allowed from ConfigureStep, Manual, Parking, PreTakeOff, Waiting_Take_Off and
        /// SafeReaction. Any other state returns false; for example, TakingOff, Landed or Orbit all
        /// return false here.
        /// </summary>
        public bool toStop()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.ConfigureStep))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Manual))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Parking))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.PreTakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_Take_Off))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed only from ConfigureStep itself or SafeReaction, so running configuration again
        /// is accepted while already in ConfigureStep.
        /// </summary>
        public bool toConfigureAndCheck()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.ConfigureStep))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed only from Manual or SafeReaction. From ConfigureStep, the initial state, this
        /// returns false.
        /// </summary>
        public bool toParking()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Manual))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Parking, PreTakeOff, Landed, Landing, WaitingToLand_Reversal and
        /// SafeReaction.
        /// </summary>
        public bool toAutoTaxi()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Parking))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.PreTakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Landed))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Landing))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_Reversal))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the same sources as toAutoTaxi, except that Waiting_Take_Off replaces PreTakeOff.
        /// From PreTakeOff this returns false while toAutoTaxi returns true; from Waiting_Take_Off
        /// it is the other way round.
        /// </summary>
        public bool toManualTaxi()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Parking))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_Take_Off))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Landed))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Landing))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_Reversal))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Waiting_Take_Off, PreTakeOff and SafeReaction.
        /// </summary>
        public bool toAutoTakeOff()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_Take_Off))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.PreTakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the sources of toAutoTakeOff plus TakeOff. Once the state is TakeOff, only this
        /// manual variant still returns true.
        /// </summary>
        public bool toManualTakeOff()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_Take_Off))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.PreTakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from TakingOff, TakeOff, Orbit, WaitingToLand_CanStart, Waiting_To_Land,
        /// Traffic, TrafficLinedUp, ManualNavigation and SafeReaction: nine sources.
        /// </summary>
        public bool toWaypointNavigation()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.TakingOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Traffic))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TrafficLinedUp))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.ManualNavigation))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Differs from toWaypointNavigation in two sources: Holding is accepted here and
        /// Waiting_To_Land is not. The other seven sources are the same.
        /// </summary>
        public bool toDirected()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Traffic))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TrafficLinedUp))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.ManualNavigation))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakingOff))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Orbit, Holding, Waiting_To_Land, SafeReaction and TakeOff. Holding is
        /// listed, so asking to enter Holding while already holding returns true.
        /// </summary>
        public bool toHold()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Holding, Waiting_To_Land, WaitingToLand_CanStart, SafeReaction and TakeOff.
        /// ManualNavigation is not one of its own sources, so re-entering it returns false.
        /// </summary>
        public bool toManualNavigation()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Accepts every source of toManualNavigation plus Orbit and LinedUp, seven states in all.
        /// </summary>
        public bool toLandPattern()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.LinedUp))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.TakeOff))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed only from LeaningToLand or SafeReaction; toManualLand checks the identical pair.
        /// </summary>
        public bool toAutoLand()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.LeaningToLand))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Landing, Landed and SafeReaction.
        /// </summary>
        public bool toLandAbort()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Landing))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Landed))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Uses the same two sources as toAutoLand, so both landing guards always give the same
        /// answer.
        /// </summary>
        public bool toManualLand()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.LeaningToLand))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed from Holding, Waiting_To_Land, WaitingToLand_CanStart, Orbit and SafeReaction
        /// itself. toSafeHold checks exactly the same five states.
        /// </summary>
        public bool toSafeReaction()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                // Re-entering SafeReaction from SafeReaction is accepted.
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Uses the same source set as toSafeReaction, so the two always agree.
        /// </summary>
        public bool toSafeHold()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Holding))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Waiting_To_Land))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.WaitingToLand_CanStart))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.Orbit))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
             
        }

        /// <summary>
        /// Allowed only from Traffic or SafeReaction.
        /// </summary>
        public bool toSafeReturn()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.Traffic))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Allowed only from TrafficLinedUp or SafeReaction.
        /// </summary>
        public bool toSafeLand()
        {
            if (VasCurrentState.vasStateType.Equals(VasStateType.TrafficLinedUp))
            {
                return true;
            }
            else if (VasCurrentState.vasStateType.Equals(VasStateType.SafeReaction))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Unconditional: Manual can be entered from any state. Unlike the other guards, this one
        /// never reads VasCurrentState, so it works even when that field is null.
        /// </summary>
        public bool toManual()
        {
            return true;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// The only value the guards consult. Nothing in this class updates it after construction;
        /// replacing it is the step that makes a transition take effect for later guard calls.
        /// </summary>
        public VasStates VasCurrentState = new VasStates(VasStateType.ConfigureStep, null);

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts equal to the initial current state. No guard reads or writes it.
        /// </summary>
        public VasStateType NextState = VasStateType.ConfigureStep;


        public VAS_States_Manager()
        {
        }

        #endregion
    }
}
