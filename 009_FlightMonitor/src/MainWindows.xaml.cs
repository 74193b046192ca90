/*
 * Builds the main window, registers it in the shared exchange area and adds the log terminal to
 * its grid. In AppMode 3 it opens a secondary window, and in AppMode 2 it adds an auxiliary tab
 * host to the custom grid. Both modes route log messages through this window's dispatcher and
 * start the settings manager. Any other mode does only the common steps.
 */
using IcarusControls.WPF;
using System.Windows.Controls;

namespace FlightMonitor
{
    public partial class MainWindows
    {

        private RefreshTick refreshTick;
        private TabControl auxTabControl;
        private LogTerminal terminal;
        public MainWindows()
        {
            InitializeComponent();

            // Registered first, so that code reaching the main window through the exchange area,
            // as VasStatesManagment does in mode 2, can find it.
            ExchangeArea.GetInstance().MainWindows = this;
            terminal = LogTerminal.GetInsntance();
            auxTabControl = new TabControl();
            auxTabControl.Background = null;

            if (ExchangeArea.GetInstance().AppMode == 3)
            {
                LogTerminal.dispatcher = this.Dispatcher;
                ExchangeArea.GetInstance().SecondaryWindows = new SecondaryWindows();
                ExchangeArea.GetInstance().SecondaryWindows.Show();

                ExchangeArea.GetInstance().SettingsManagment = new SettingsManagment();
                ExchangeArea.GetInstance().SettingsManagment.RunApplication();
            }
            else if (ExchangeArea.GetInstance().AppMode == 2)
            {
                LogTerminal.dispatcher = this.Dispatcher;
                customGrid.Children.Add(auxTabControl);
                ExchangeArea.GetInstance().SettingsManagment = new SettingsManagment();
                ExchangeArea.GetInstance().SettingsManagment.RunApplication();
            }
            logTerminalGrid.Children.Add(terminal);
        }

        #region Properties
        public System.Windows.Controls.TabControl AuxTabHost
        {
            get { return auxTabControl; }
            // The setter discards any value, so the property always returns the tab control
            // created in the constructor.
            set { }
        }
        #endregion
    }
}
