namespace VirtualAutopilot
{
    class QueueAdministrator
    {
        public QueueAdministrator()
        {
        }

        /// <summary>
        /// Chooses the waypoint source from the current state; LAND_PATTERN returns an empty new
        /// Waypoint, not null.
        /// </summary>
        public USAL.Waypoint GetValidWp()
        {
            VasArray VAS_array = GlobalArea_VAS.getInstance().vasArray;
            USAL.Waypoint wp = new USAL.Waypoint();
            switch (GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.GetVasStateType())
            {
                case VirtualAutopilotInterface.VasStateType.WAYPOINT_NAV:

                    if (GlobalArea_VAS.getInstance().NavigationQueue)
                    {
                        wp = GlobalArea_VAS.getInstance().fpmqueue.GetandStay();
                    }
                    else
                    {
                        wp = GlobalArea_VAS.getInstance().fmwarray.GetNextWP();
                    }
                    break;

                case VirtualAutopilotInterface.VasStateType.LAND_PATTERN:
                    break;

                case VirtualAutopilotInterface.VasStateType.HOLD_AT:
                    wp = GlobalArea_VAS.getInstance().HOLDqueue.GetNextWP();
                    break;

              
                default:
                  
                    if (GlobalArea_VAS.getInstance().NavigationQueue)
                    {
                        wp = GlobalArea_VAS.getInstance().fpmqueue.GetandStay();
                    }
                    else
                    {
                        wp = GlobalArea_VAS.getInstance().fmwarray.GetNextWP();
                    }
                    break;
            }

            return wp;

        }
    }
}
