/*
 * Pushes variable changes for the autopilot to a Marea service container. One shared instance is
 * created on demand. Add_container must supply the container before any publish call, since each
 * method calls container.VariableChange with a name built from ident plus a suffix and, for
 * telemetry, the current object from GlobalArea_VAS.
 */
using System;
using Marea;
using VirtualAutopilotInterface;
using USAL;

namespace VirtualAutopilotLite
{    
    /// <summary>
    /// Method to publish change of parameter and state of FGaP interface.
    /// </summary>  
    public class Publisher
    {
        IServiceContainer container;
        protected static Publisher instance = null;
        /// <summary>
        /// Read from GlobalArea_VAS when the instance is built and again in Add_container, so a
        /// later change to the ident is picked up only there.
        /// </summary>
        string ident = GlobalArea_VAS.getInstance().vassettings.ident;

        private Publisher(){}

        public static Publisher getInstance()
        {
            if (instance == null)               
                instance = new Publisher();
            return instance;
        }

        public void Add_container(IServiceContainer container)
        {
            this.container = container;
            ident = GlobalArea_VAS.getInstance().vassettings.ident;
        }

        /// <summary>
        /// With ident "uav", this publishes under "uav.windestimated". Subscribers must match the
        /// exact case, which differs between suffixes such as .vasstate and .MainRwy.
        /// </summary>
        public void Windestimated()
        {
            container.VariableChange(ident + ".windestimated", GlobalArea_VAS.getInstance().parameters.windEstimated);
        }

        public void Missiontime()
        {
            container.VariableChange(ident + ".missiontime", GlobalArea_VAS.getInstance().parameters.missionTime);
        }

        public void Uavangles()
        {
            container.VariableChange(ident + ".uavangles", GlobalArea_VAS.getInstance().parameters.uavAngles);
        }

        public void Uavacceleration()
        {
            container.VariableChange(ident + ".uavacceleration", GlobalArea_VAS.getInstance().parameters.uavAcceleration);
        }

        public void Uavrateturn()
        {
            container.VariableChange(ident + ".uavrateturn", GlobalArea_VAS.getInstance().parameters.uavRateTurn);
        }

        public void Uavposition()
        {
            container.VariableChange(ident + ".uavposition", GlobalArea_VAS.getInstance().parameters.uavPosition);
        }

        public void Uavspeed()
        {
            container.VariableChange(ident + ".uavspeed", GlobalArea_VAS.getInstance().parameters.uavSpeed);
        }

        public void Airspeed()
        {
            container.VariableChange(ident + ".airspeed", GlobalArea_VAS.getInstance().parameters.airSpeed);
        }

        /// <summary>
        /// Unlike the other methods, this publishes the state passed as the argument and also
        /// writes it to the console.
        /// </summary>
        public void CurrentState(VirtualAutopilotInterface.VasStates CurrentState)
        {
            container.VariableChange(ident + ".vasstate", CurrentState);

            Console.WriteLine("Publish = " + CurrentState.ToString() + " State");

        }

        public void Bearing(USAL.Bearing bearing)
        {

            container.VariableChange(ident + ".bearing", bearing);
        }

        public void MainRwy(USAL.Runway runway)
        {
            container.VariableChange(ident + ".MainRwy", runway);
        }

        public void NavigationQueue()
        {
            container.VariableChange(ident + ".NavigationQueue", GlobalArea_VAS.getInstance().NavigationQueue);
        }
        public void CurrentWaypoint()
        {
            // Nothing is published while the id is null or still holds 999, the id_ref set by
            // CurrentInfoWP's constructor.
            if (GlobalArea_VAS.getInstance().currentinfoWP.wp_id == null || GlobalArea_VAS.getInstance().currentinfoWP.wp_id.id_ref==999)
            {

                return;
            }
            // Console.Write adds no line break, so the name and id_ref appear run together on the
            // console.
            container.VariableChange(ident + ".CurrentWaypoint", GlobalArea_VAS.getInstance().currentinfoWP.wp_id);
            Console.Write(ident + ".CurrentWaypoint");
            Console.Write(GlobalArea_VAS.getInstance().currentinfoWP.wp_id.id_ref);
        }
    }

}
