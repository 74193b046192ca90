/*
 * Converts one telemetry record from the simulator into the units kept in GlobalArea and publishes
 * it as the position and angles variables. In record mode it also appends the record to the
 * recording file.
 */
using System;
using System.Net.Sockets;
using System.Globalization;
using USAL;
using System.IO;

using Marea;
using System.Windows.Forms;
using VirtualAutopilotInterface;





namespace CompactVAS
{
    public class Data
    {
       

      
       GlobalArea GA = GlobalArea.getInstance();
      

       
    

       DateTime moment = new DateTime();

       System.IO.TextWriter telemetrywriter;
       
      

        public void Read(string[] a,CompactVASService CompactVASservice)
        {


        
            telemetrywriter = GA.telemetrywriter;



            // Parsing with the en-US culture reads the decimal point the same way on any locale.
            // Latitude, longitude and the three angles go from degrees to radians, and altitude
            // from feet to metres, so 5000 ft becomes 1524 m.
            GA.latitude = Double.Parse(a[0], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180;
            GA.longitude = Double.Parse(a[1], NumberStyles.Float, new CultureInfo("en-US"))* Math.PI / 180;
            GA.altitude = float.Parse(a[2], NumberStyles.Float, new CultureInfo("en-US")) * 0.3048; 
            GA.roll = (float)(float.Parse(a[3], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
            GA.pitch = (float)(float.Parse(a[4], NumberStyles.Float, new CultureInfo("en-US"))*Math.PI / 180);
        GA.yaw = (float)(float.Parse(a[5], NumberStyles.Float, new CultureInfo("en-US"))*Math.PI / 180);
        
      



            CompactVASservice.container.VariableChange("ECEPL.uavposition", new Position(GA.latitude, GA.longitude, (float)GA.altitude, 0));
            CompactVASservice.container.VariableChange("ECEPL.uavangles", new Angles(GA.roll, GA.pitch, GA.yaw));




            switch (GA.VASoperationalMode)
            {
                // Each line holds the tick count, then /uavposition/ or /uavangles/, then
                // space-separated values, which is the layout CheckLineandPublish splits on '/'
                // and ' ' when replaying.
                case 2:
                    //---TESTING CLOCKS---//
                    telemetrywriter.WriteLine(Environment.TickCount + "/uavposition/" + GA.latitude.ToString() + " " + GA.longitude.ToString() + " " + ((float)GA.altitude).ToString() + " " + "0");
                    telemetrywriter.WriteLine(Environment.TickCount + "/uavangles/" + GA.roll.ToString() + " " + GA.pitch.ToString() + " " + GA.yaw.ToString());
                    telemetrywriter.Flush();
                    break;
            
            }

        }

    }
}
