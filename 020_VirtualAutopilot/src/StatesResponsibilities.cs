/*
 * Plain holder of twenty public bool flags, one per named operating state or mode. All of them
 * default to false. Nothing in this class reads or sets them, so their meaning depends on the code
 * that uses them.
 */
namespace VirtualAutopilot
{
    public class StatesResponsibilities
    {
        public bool Stop_Responsibility;
        public bool Confiure_Check_Responsibility;
        public bool Parking_Responsibility;
        public bool Auto_Taxi_Responsibility;
        public bool Manual_Taxi_Responsibility;
        public bool Auto_Take_Off_Responsibility;
        public bool Manual_Take_Off_Responsibility;
        public bool Waypoint_Navigation_Responsibility;
        public bool Manual_Navitagion_Responsibility;
        public bool Directed_Responsibility;
        public bool Hold_Responsibility;
        public bool Land_Pattern_Responsibility;
        public bool Auto_Land_Responsibility;
        public bool Manual_Land_Responsibility;
        public bool Land_Abort_Responsibility;
        public bool Safe_Hold_Responsibility;
        public bool Safe_Return_Responsibility;
        public bool Safe_Land_Responsibility;
        public bool Safe_Reaction_Responsibility;
        public bool Manual_Responsibility;
    }
}
