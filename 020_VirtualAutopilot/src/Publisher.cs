using System;
using Marea;
using VirtualAutopilotInterface;
using USAL;

namespace VirtualAutopilot
{
    /// <summary>
    /// Clase que implementa el publicador
    /// </summary>
    public class Publisher
    {
        /// <summary>
        /// Null until Add_container runs. Every publish method dereferences it, so calling one
        /// before that throws NullReferenceException.
        /// </summary>
        private IServiceContainer container;
        protected static Publisher instance;
        /// <summary>
        /// Read once when the singleton is built and read again in Add_container, so a change to
        /// the ident setting takes effect when a container is added.
        /// </summary>
        private string ident = GlobalArea_VAS.getInstance().vassettings.ident;

        /// <summary>
        /// Constructor
        /// </summary>
        private Publisher()
        {
        }

        /// <summary>
        /// Devuelve una instancia del publicador
        /// </summary>
        /// <returns></returns>
        public static Publisher getInstance()
        {
            // Lazy creation with no lock. Two threads calling this at the same moment could each
            // build an instance, and only the last one is kept.
            if (instance == null)
            {
                instance = new Publisher();
            }
            return instance;
        }

        /// <summary>
        /// Añade un contenedor al publicador
        /// </summary>
        /// <param name="container"></param>
        public void Add_container(IServiceContainer container)
        {
            this.container = container;
            ident = GlobalArea_VAS.getInstance().vassettings.ident;
        }

        public void Windestimated()
        {
            container.VariableChange(ident+".windestimated", GlobalArea_VAS.getInstance().parameters.windEstimated);
        }

        public void Missiontime()
        {
            container.VariableChange(ident+".missiontime", GlobalArea_VAS.getInstance().parameters.missionTime);
        }

        public void Uavangles()
        {
            container.VariableChange(ident+".uavangles", GlobalArea_VAS.getInstance().parameters.uavAngles);
        }

        public void Uavacceleration()
        {
            container.VariableChange(ident+".uavacceleration", GlobalArea_VAS.getInstance().parameters.uavAcceleration);
        }

        public void Uavrateturn()
        {
            container.VariableChange(ident+".uavrateturn", GlobalArea_VAS.getInstance().parameters.uavRateTurn);
        }

        public void Uavposition()
        {
            container.VariableChange(ident+".uavposition", GlobalArea_VAS.getInstance().parameters.uavPosition);
        }

        public void Uavspeed()
        {
            container.VariableChange(ident+".uavspeed", GlobalArea_VAS.getInstance().parameters.uavSpeed);
        }

        public void Airspeed()
        {
            container.VariableChange(ident+".airspeed", GlobalArea_VAS.getInstance().parameters.airSpeed);
        }

        /// <summary>
        /// The value is published under "&lt;ident&gt;.vasstate". The console line is for tracing
        /// only.
        /// </summary>
        public void CurrentState(VasStates CurrentState)
        {
            container.VariableChange(ident+".vasstate", CurrentState);
            Console.WriteLine("Publish = " + CurrentState.ToString() + " State");
        }
        
        public void Bearing(Bearing bearing)
        {
           container.VariableChange(ident + ".bearing", bearing);           
        }

        public void MainRwy(Runway runway)
        {
            container.VariableChange(ident + ".MainRwy", runway);
        }
        
        public void NavigationQueue()
        {
            // notifico la cola de navegacion
            container.VariableChange(ident+".NavigationQueue", GlobalArea_VAS.getInstance().NavigationQueue);
        }
        
        /// <summary>
        /// Skips publishing while the waypoint id is null or still the placeholder 999 that
        /// CurrentInfoWP sets in its constructor, which happens when the navigation queue is empty.
        /// </summary>
        public void CurrentWaypoint()
        {
            // estas lineas cubren el caso en que el VAS no tenga ningun waypoint en navigationQueue
            // caso en el que se publica un waypoint con id_ref 999 que no tiene null el campo wp_id,
            // por lo que la lógica del codigo no funcionaba
            if ((GlobalArea_VAS.getInstance().currentinfoWP.wp_id == null) ||
                (GlobalArea_VAS.getInstance().currentinfoWP.wp_id.id_ref == 999))
            {
                // no se imprime nada
            }
            else 
            {
                container.VariableChange(ident + ".CurrentWaypoint", GlobalArea_VAS.getInstance().currentinfoWP.wp_id);
                Console.Write(ident + ".CurrentWaypoint");
                Console.Write(GlobalArea_VAS.getInstance().currentinfoWP.wp_id.id_ref);
            }
        }


    }
}
