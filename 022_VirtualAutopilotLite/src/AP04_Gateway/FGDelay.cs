using System;

using System.Timers;

namespace AP04_Gateway
{
    public class FGDelay
    {

        /// <summary>
        /// Fires once after 26 seconds. AutoReset is left at its default of true, so the handler
        /// runs again every 26 s, but it only keeps setting the flag to true.
        /// </summary>
        private Timer flightgear_rubish_delay = new Timer(26000);
        public Boolean startsending = false;


        public FGDelay()
        {
            flightgear_rubish_delay.Elapsed += new ElapsedEventHandler(flightgear_rubish_delay_Elapsed);
            flightgear_rubish_delay.Start(); // The delay applies only once: at the first FlightGear route set up

        }

        private void flightgear_rubish_delay_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. The flag changes from false to true only once.
            startsending = true;
        }
    }
}
