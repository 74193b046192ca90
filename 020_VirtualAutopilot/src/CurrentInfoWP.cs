using USAL;

namespace VirtualAutopilot
{
    /// <summary>
    /// Starts with id_ref 999, which Publisher.CurrentWaypoint treats as having no current
    /// waypoint.
    /// </summary>
    public class CurrentInfoWP
    {
        public id_wp wp_id;

        public CurrentInfoWP() 
        {
            this.wp_id = new id_wp();
            // declaro el wp con el id que declara el wp inicial o una idref vacio "999"
            this.wp_id.id_ref = 999;
        }

        public void ActualizeIdWP(id_wp wp_id)
        { 
        
        }
    }
}
