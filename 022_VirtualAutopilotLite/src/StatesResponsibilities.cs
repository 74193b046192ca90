/*
 * One public flag per vehicle state, from Stop through the safe-recovery states, marking whether
 * that state's responsibility is held; every flag starts false, and any code holding the object
 * may set them directly.
 */
using VirtualAutopilotInterface;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// Classe che contiene le responsabilità di ogni stato
    /// </summary>
    public class StatesResponsibilities
    {
        public bool Stop_Responsibility = false;//RESPONSABILITY
        public bool Confiure_Check_Responsibility = false;//RESPONSABILITY
        public bool Parking_Responsibility = false;//RESPONSABILITY
        public bool Auto_Taxi_Responsibility = false;
        public bool Manual_Taxi_Responsibility = false;          //RESPONSABILITY
        public bool Auto_Take_Off_Responsibility = false;          //RESPONSABILITY
        public bool Manual_Take_Off_Responsibility = false;
        public bool Waypoint_Navigation_Responsibility = false;          //RESPONSABILITY
        public bool Manual_Navitagion_Responsibility = false;
        public bool Directed_Responsibility = false;
        public bool Hold_Responsibility = false;
        public bool Land_Pattern_Responsibility = false;     //RESPONSABILITY
        public bool Auto_Land_Responsibility = false;        //RESPONSABILITY
        public bool Manual_Land_Responsibility = false;
        public bool Land_Abort_Responsibility = false;
        //States for safe-recovery (M4 part)
        public bool Safe_Hold_Responsibility = false;
        /// <summary>
        /// From Safe_Hold_Responsibility onward, the flags cover the safe-recovery states.
        /// </summary>
        public bool Safe_Return_Responsibility = false;

        /// <summary>
        /// Has no initializer, but a bool field still defaults to false, so it starts like the
        /// other flags.
        /// </summary>
        public bool Safe_Land_Responsibility;
        public bool Safe_Reaction_Responsibility = false;
        public bool Manual_Responsibility = false;
    }
}
