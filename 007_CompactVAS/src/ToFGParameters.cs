using System;
using System.Text;

namespace CompactVAS
{
    // Conjunto de parámetros envíados a FG. Se actualiza en todo momento con los valores que llegan de Marea y de los sliders
    public class ToFGParameters
    {
        /// <summary>
        /// These defaults match the locks selected at start. A lock set to NONE becomes an empty
        /// string but still takes its own field in the message.
        /// </summary>
        private string alt_lock = "altitude-hold";
        private string sp_lock = "speed-with-throttle";
        private string head_lock = "true-heading-hold";

        public double Heading_Bug_value,
                AGL_Hold_value,
                Altitude_Hold_value,
                AoA_Hold_value,
                Pitch_Hold_value,
                Speed_with_throttle_value,
                True_heading_value,
                Vertical_speed_value;
        public double aileron, elevator, rudder, throttle;
        public byte brake;


        private bool ready;

        /// <summary>
        /// This leaves ready false, and all values stay at the default 0.
        /// </summary>
        public ToFGParameters() { }

        public ToFGParameters(bool ready)
        {
            this.Heading_Bug_value = 0;
            this.AGL_Hold_value = 0;
            this.Altitude_Hold_value = 0;
            this.AoA_Hold_value = 0;
            this.Pitch_Hold_value = 0;
            this.Speed_with_throttle_value = 0;
            this.True_heading_value = 0;
            this.Vertical_speed_value = 0;
            this.ready = ready;
        }

        //Actualizar algunos de los parámetros al recibir un Telemetry
        public void actualize_autopilot_data(double heading, double altitude, double speed, byte brake)
        {
            // Telemetry heading goes to the true-heading value, altitude to the AGL hold value and
            // speed to the throttle speed value. The other hold values are untouched here.
            this.True_heading_value = heading;
            this.AGL_Hold_value = altitude;
            this.Speed_with_throttle_value = speed;
            this.brake = brake;
        }

        //Actualizar los de control
        public void actualize_control_data(double aileron, double elevator, double throttle, double rudder)
        {
            // Inputs are scaled by 1/10000, so 5000 becomes 0.5. The argument order (aileron,
            // elevator, throttle, rudder) is not the order the fields are assigned in.
            this.aileron = (double)aileron / 10000;
            this.elevator = (double)elevator / 10000;
            this.rudder = (double)rudder / 10000;
            this.throttle = (double)throttle / 10000;
        }

        //Envía los parámetros de control a FG
        public void Send_Control()
        {
            /* Sending FG Message begin*/
            // The order of the parameters in the message is really important, because we don't send tag labels, like in a XML, for instance, only the value
            _FGMessage m = new _FGMessage();
            // The receiver maps fields by position only: aileron, elevator, throttle, rudder,
            // flaps. Reordering or inserting a field shifts every later value.
            m.AddFloat(aileron);       //Aileron
            m.AddFloat(elevator);       //Elevator
            m.AddFloat(throttle);       //Throttle
            m.AddFloat(rudder);        //Rudder
            // Flaps are always sent as 2, whatever the control state.
            m.AddFloat(2);              //Flaps
            m.AddLineSeparator();
            // Every field is digits, signs, dots or ASCII lock names, so ASCII encoding loses
            // nothing.
            byte[] msg = Encoding.ASCII.GetBytes(m.String());
            /* Sending FG Message end*/

            GlobalArea.getInstance().connections.ClientAutopilotFG2().Send(msg, msg.Length);
        }

        //Envía los parámetros de autopilot a FG
        public void Send_Autopilot()
        {

            /* Sending FG Message begin*/
            // The order of the parameters in the message is really important, because we don't send tag labels, like in a XML, for instance, only the value
            _FGMessage m = new _FGMessage();
            // The line is three lock names followed by eight values, eleven tab-separated fields
            // in this fixed order.
            m.AddString(head_lock);   //head_lock
            m.AddString(sp_lock);   //sp_lock
            m.AddString(alt_lock);
            m.AddFloat(Heading_Bug_value);   //Heading_Bug_value
            m.AddFloat(AGL_Hold_value);     //AGL_Hold_value
            m.AddFloat(Altitude_Hold_value);   //Altitude_Hold_value
            m.AddFloat(AoA_Hold_value);    //AoA_Hold_value
            m.AddFloat(Pitch_Hold_value);    //Pitch_Hold_value
            m.AddFloat(Speed_with_throttle_value);    //Speed_with_throttle_value
            m.AddFloat(True_heading_value);      //True_heading_value
            m.AddFloat(Vertical_speed_value);      //Vertical_speed_value
            m.AddLineSeparator();
            byte[] msg = Encoding.ASCII.GetBytes(m.String());
            /* Sending FG Message end*/

            GlobalArea.getInstance().connections.ClientAutopilotFG1().Send(msg, msg.Length);
        }

        public void autopilot_altitude_lock(AP_Altitude_locks altitude_lock)
        {
            // Any value with no case here leaves the current lock unchanged.
            switch (altitude_lock)
            {
                    case AP_Altitude_locks.AGL:
                        alt_lock = "agl-hold";
                        break;
                    case AP_Altitude_locks.ALTITUDE:
                        alt_lock = "altitude-hold";
                        break;
                    case AP_Altitude_locks.AoA:
                        alt_lock = "aoa-hold";
                        break;
                    case AP_Altitude_locks.Glidesclope:
                        alt_lock = "gs1-hold";
                        break;
                    case AP_Altitude_locks.PITCH:
                        alt_lock = "pitch-hold";
                        break;
                    case AP_Altitude_locks.VERTICAL_SPEED:
                        alt_lock = "vertical-speed-hold";
                        break;
                    case AP_Altitude_locks.NONE:
                        // An empty lock still occupies a slot, which shows up as two adjacent
                        // tabs.
                        alt_lock = "";
                        break;

            }
        }

        public void autopilot_speed_lock(AP_speed_locks speed_lock){
                switch (speed_lock)
                {
                    case AP_speed_locks.SP_PITCH_TRIM:
                        sp_lock = "speed-with-pitch-trim";
                        break;
                    case AP_speed_locks.SP_THROTTLE:
                        sp_lock = "speed-with-throttle";
                        break;
                    case AP_speed_locks.NONE:
                        sp_lock = "";
                        break;
        
                }
        }

        public void autopilot_heading_lock(AP_heading_locks heading_lock) {
            switch (heading_lock)
            {
                case AP_heading_locks.CDI_COURSE:
                    head_lock = "nav1-hold";
                    break;
                case AP_heading_locks.HEADING_BUG:
                    head_lock = "dg-heading-hold";
                    break;
                case AP_heading_locks.TRUE_HEADING:
                    head_lock = "true-heading-hold";
                    break;
                case AP_heading_locks.WINGS_LEVEL:
                    head_lock = "wing-leveler";
                    break;
                case AP_heading_locks.NONE:
                    head_lock = "";
                    break;

            }
        }
    }

    public enum AP_heading_locks { WINGS_LEVEL, HEADING_BUG, TRUE_HEADING, CDI_COURSE, NONE };
    public enum AP_Altitude_locks { VERTICAL_SPEED, PITCH, AoA, ALTITUDE, AGL, Glidesclope, NONE };
    public enum AP_speed_locks { SP_THROTTLE, SP_PITCH_TRIM, NONE };
}
