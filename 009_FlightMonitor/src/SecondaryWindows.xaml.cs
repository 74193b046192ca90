/*
 * Secondary window that registers itself in the shared ExchangeArea and exposes its tab control as
 * MainTabHost. In stand-alone mode it also starts the application: log messages are routed through
 * its dispatcher and a settings manager is created and run.
 */
using System.Windows;
using System.Windows.Controls;
using IcarusControls.WPF;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for SecondaryWindows.xaml
    /// </summary>
    public partial class SecondaryWindows : Window
    {
        RefreshTick refreshTick;

        public SecondaryWindows()
        {
            InitializeComponent();
            ExchangeArea.GetInstance().SecondaryWindows = this;
            if (ExchangeArea.GetInstance().AppMode == AppModes.Strandar_Alone)
            {
                // The dispatcher is set before RunApplication, so log output during start-up
                // already goes through this window's dispatcher.
                IcarusControls.WPF.LogTerminal.dispatcher = this.Dispatcher;
                ExchangeArea.GetInstance().SettingsManagment = new SettingsManagment();
                ExchangeArea.GetInstance().SettingsManagment.RunApplication();
            }
        }

        public TabControl MainTabHost
        {
            get
            {
                return tcMainTabControl;
            }
        }
    }
}
