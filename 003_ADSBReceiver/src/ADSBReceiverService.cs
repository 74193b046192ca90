using System;
using System.Reflection;

using log4net;

using Marea;

using eDEPManager;

using AsterixTranscoder;

namespace ADSBReceiver
{
    public class ADSBReceiverService : IService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IServiceContainer container;

        // The ADSB CAT21 message
        CAT21Message ADSB_msg;
        private Boolean ok = false;
        private volatile Boolean end;
        private System.Threading.Thread th;

        public bool Start(IServiceContainer container)
        {
            log.Info("ADSB Receiver Started");

            container.RegisterService(this);
            this.container = container;

            // Set before the receive thread starts so that thread never sees a stale value.
            end = false;

            // Open eDEP connection
            eDEPManager.eDEPManager.GetInstance().OpeneDEP();

            // Start main thread
            th = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
            // Run blocks on each receive, so it runs on its own thread to let Start return to the
            // container. It can stay blocked in ReceiveFrom after Stop until one more datagram comes, so it
            // must not keep the process alive on quit.
            th.IsBackground = true;
            th.Start();

            return true;
        } // method Start

        public bool Stop(IServiceContainer container)
        {
            container.UnregisterService(this);

            log.Info("ADSB Manager service stopped");

            // Ask the receive thread to leave its loop
            end = true;

            // Close eDEP connection
            eDEPManager.eDEPManager.GetInstance().CloseeDEP();

            return true;
        } // method Stop

        public void EventFired(string id, Object value)
        {
        }  // method EventFired

        public void VariableChanged(string id, Object value)
        {
        } // method VariableChanged

        public Object FunctionCall(string name, Object[] parameters)
        {
            return null;
        } // method FunctionCall

        public ServiceDescription GetDescription()
        {

            ServiceDescription desc = new ServiceDescription();
            desc.Name = "ADSB Receiver";
            desc.Description = "This service provides the ADSB messages to the rest of the network.";

            // The single variable published here must match the name used in VariableChange inside
            // Run.
            desc.Variables = new VariableDescription[1];
            desc.Variables[0] = new VariableDescription();
            desc.Variables[0].Name = "ADSBMessage";

            return desc;
        } // method GetDescription

        // Thread Run method
        public void Run()
        {
            AsterixFactory factory = new AsterixFactory();

            // The loop runs until Stop sets the end flag, which is checked before each receive.
            while(!end){

                // Get ADSB message and Process the header
                factory.ProcessHeader(eDEPManager.UdpManager.GetInstance().ReceiveFrom());

                // Get the ADSB message
                ADSB_msg = (CAT21Message) factory.ReturnMessage();
                if (ADSB_msg == null)
                    continue; // not a CAT21 block

                string Callsign = "";
                double Latitude = 0.0;
                double Longitude = 0.0;
                double Altitude = 0.0;
                double Heading = 0.0;

                // Get message fields
                ADSB_msg.GetTargetIdentification().GetTargetIdentification(out Callsign);             
                ADSB_msg.GetPositionCoordinates().GetLatitude(out Latitude);
                // Published positions are in radians; the CAT21 fields are read in degrees, so
                // 40.0 degrees becomes about 0.698 rad.
                Latitude = Latitude * (Math.PI / 180.0);
                ADSB_msg.GetPositionCoordinates().GetLongitude(out Longitude);
                Longitude = Longitude * (Math.PI / 180.0);
                ADSB_msg.GetGeometricAltitude().GetGeometricAltitude(out Altitude);
                // Geometric altitude arrives in feet; 0.3048 converts it to metres, so 10000 ft
                // becomes 3048 m.
                Altitude = Altitude * 0.3048;
                // The heading is published in radians too; the CAT21 field gives degrees.
                ADSB_msg.GetMagneticHeading().GetMagneticHeading(out Heading);
                Heading = Heading * (Math.PI / 180.0);

                // Fields left unread by a getter keep their defaults of empty and 0.0.
                IADSB.IADSB toSend = new IADSB.IADSB(Callsign, Latitude, Longitude, Altitude, Heading);

                // Send the ADSB message
                this.container.VariableChange("ADSBMessage", toSend);

            } // while
        } // method Run
    } // class ADSBReceiverService
} // namespace ADSBReceiver
