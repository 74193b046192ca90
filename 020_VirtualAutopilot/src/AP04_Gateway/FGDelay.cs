/*
 * Sets the public startsending flag when a 26-second timer started by the constructor elapses. The
 * timer keeps firing every 26 s, each time setting the flag to true again.
 */
namespace AP04_Gateway
{
    public class FGDelay
    {
        private System.Timers.Timer flightgear_rubish_delay = new System.Timers.Timer(26000);
        public bool startsending = false;

        public FGDelay()
        {
            flightgear_rubish_delay.Elapsed += new System.Timers.ElapsedEventHandler(flightgear_rubish_delay_Elapsed);
            flightgear_rubish_delay.Start();

        }

        private void flightgear_rubish_delay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            startsending = true;
        }
    }
}
