using System.Diagnostics;
namespace eDEPManager
{
    public class eDEPManager
    {
        protected Process p;
        protected bool ok;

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
            if (p == null)
            {
                p = Process.Start("java", "-jar eDEP-ADSB.jar -r eDEP.gsdk");
            }
        }

        /// <summary>
        /// Releases this side's handle and clears it, so a later OpeneDEP starts a new process.
        /// </summary>
        public void CloseeDEP()
        {
            if (p != null)
                p.Close();
            p = null;
        }


    }
}
