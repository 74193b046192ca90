/*
 * EnableControl needs the windows to exist, because it reaches into them to add the tab. It then
 * wires two flows. Clicks on the panel's state buttons become a published ChangeVasState. State
 * changes raised by the exchange area are passed back to the panel on its own thread.
 */
using System;
using System.Windows.Controls;
using IcarusControls.WPF;
using VirtualAutopilotInterface;

namespace FlightMonitor
{
    /// <summary>
    /// Places the landing panel in a tab (main window in mode 2, secondary window in mode 3): its
    /// state buttons send ChangeVasState and follow the states the aircraft reports.
    /// </summary>
    public class LandingManagment
    {
        private ExchangeArea area;
        private LandingControl landingControl;

        public LandingManagment()
        {
            area = ExchangeArea.GetInstance();
            landingControl = new LandingControl();
        }

        public bool EnableControl()
        {
            try
            {
                TabItem tabItem = new TabItem();
                tabItem.Background = null;
                tabItem.Header = "Landing";
                tabItem.Content = landingControl;
                // AppMode 3 puts the tab in the secondary window; any other value uses the main
                // window's auxiliary host. A window that is still null throws into the catch
                // below, which returns false.
                if (area.AppMode == 3)
                    area.SecondaryWindows.MainTabHost.Items.Add(tabItem);
                else
                    area.MainWindows.AuxTabHost.Items.Add(tabItem);

                landingControl.ChangeCurrentVasState += new EventHandler(OnVasStateClick);
                area.ChangeVasState += new EventHandler(OnVasStateChange);
                area.SubscriveVariable(VariableList.vasstate);
                return true;
            }
            catch
            {
                LogTerminal.NewErrorMessage("Can not enable landing control");
                return false;
            }
        }

        private void OnVasStateClick(object sender, EventArgs e)
        {
            // The cast expects the panel to raise VasStateArgs; the chosen state goes out with a
            // new default StateParameters.
            area.PublishVariable(VariableList.ChangeVasState, new VasStates(((VasStateArgs)e).vasState, new StateParameters()));
        }

        private void OnVasStateChange(object sender, EventArgs e)
        {
            // BeginInvoke queues the update on the panel's dispatcher thread and returns without
            // waiting for it.
            landingControl.Dispatcher.BeginInvoke((Action)delegate { landingControl.OnVasStateChange(sender, e); });
        }
    }
}
