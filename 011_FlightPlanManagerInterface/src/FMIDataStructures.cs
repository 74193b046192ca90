/*
 * Holds serializable request data for setting a condition result and for addressing a leg within a
 * stage, plus a static table that turns numeric result codes into readable messages. Codes are
 * grouped by hundreds, and each group's messages describe one operation such as upload, waypoint
 * generation, update, condition setting, goto leg or skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlightPlanManagerInterface
{
    [Serializable()]
    public class SetCondition
    {
        public string condId;
        public int condRes;

        /// <summary>
        /// The empty constructor lets the object be created without arguments, with the public
        /// fields filled in afterwards.
        /// </summary>
        public SetCondition()
        {

        }

        public SetCondition(string condId, int condRes)
        {
            this.condId = condId;
            this.condRes = condRes;
        }
    }

    [Serializable()]
    public class LegId
    {
        public string legId;
        public string stageId;

        public LegId()
        {

        }

        public LegId(string legId, string stageId)
        {
            this.legId = legId;
            this.stageId = stageId;
        }
    }

    public static class ErrorMessages
    {
        /// <summary>
        /// Indexes the dictionary directly, so an unlisted code such as 105 or 602 throws
        /// KeyNotFoundException rather than returning a default text.
        /// </summary>
        public static string GetMessage(int code)
        {
            return MessageDictionary[code];
        }

        /// <summary>
        /// Within each hundred block, x00 reports success and x01 is an unspecified error, while
        /// higher numbers name specific failures.
        /// </summary>
        public static Dictionary<int, string> MessageDictionary = new Dictionary<int, string>{
            {100, "Flight plan uploaded to Flight Plan Manager"},
            {101, "Unspecified Error"},
            {102, "Inconsistent flight plan"},
            {103, "Wp generation started; FlightPlan change not allowed"},
            {104, "Flight plan manager awaiting telemetry from VAS."},

            {200, "Waypoint generation successfully started"},
            {201, "Unspecified Error"},
            {202, "No FlightPlan available"},
            {203, "WP generation already started"},

            {300, "Update successfully applied"},
            {301, "Unspecified Error"},
            {302, "Inconsistent Update"},
            {303, "No flight plan available"},

            {400, "Condition successfully set"},
            {401, "Unspecified Error"},
            {402, "Condition not found"},
            {403, "Value out of bounds "},
            {404, "No flight plan available"},

            {500, "Goto leg command executed"},
            {501, "Unspecified Error"},
            {502, "Leg not found in current path"},
            {503, "Unknown leg"},

            {600, "Skip command executed"},
            {601, "Unspecified Error"}
        };
    }
}
