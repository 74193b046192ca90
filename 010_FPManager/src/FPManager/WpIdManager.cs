/*
 * Hands out increasing integer waypoint ids from a static counter that starts at 1. After
 * Int32.MaxValue has been returned once, the counter goes back to 1, so ids repeat from then on.
 */
using System;
using System.Reflection;

namespace FPManager
{
	public static class WpIdManager
	{
        private static readonly log4net.ILog log =
                                log4net.LogManager.GetLogger(System.Reflection.MethodBase.
                                                             GetCurrentMethod().DeclaringType);

        private static int next_id=1;
        public static int NewId() 
		{
            int my_id = next_id;
            if (next_id == Int32.MaxValue) {
                log.Warn("Restarting wp ids at 1.");
                next_id = 1;
            } else {
                next_id++;
            }

			return my_id; 
		}
	}
}
