using System.Diagnostics;
namespace eDEPManager
{
    public class eDEPManager
    {
        protected Process p;
        protected bool ok;
        // Services holding the simulation open (the ADS-B receiver and transmitter share it).
        protected int users = 0;

        protected eDEPManager()
        {
            p = null;
        }

        protected static eDEPManager instance = null;
        
        public static eDEPManager GetInstance()
        {
            if (instance == null)
                instance = new eDEPManager();
            return instance;
        }

        /// <summary>
        /// Starts the jar only when no process is held, so repeated calls share one simulation
        /// process.
        /// </summary>
        public void OpeneDEP()
        {
            users++;
            if (p == null)
            {
                p = Process.Start("java", "-jar eDEP-ADSB.jar -r eDEP.gsdk");
            }
        }

        /// <summary>
        /// Ends the simulation process once its last user closes and clears the handle, so a later
        /// OpeneDEP starts a new one.
        /// </summary>
        public void CloseeDEP()
        {
            if (users > 0) users--;
            if (users > 0) return;
            if (p != null)
            {
                if (!p.HasExited)
                    p.Kill();
                p.Close();
            }
            p = null;
        }


    }
}
