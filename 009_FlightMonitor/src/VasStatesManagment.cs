/*
 * Connects the VAS state screen to the exchange area in both directions. State change events from
 * the area are forwarded to the screen, and clicks on the screen publish a ChangeVasState variable
 * carrying the chosen state. The constructor also subscribes to the vasstate variable and places
 * the screen in a tab chosen by AppMode. Modes 1 and 3 wrap the screen in a VasWindows and insert
 * it first in the secondary window's tab host. Mode 2 puts it in a Viewbox at the end of the main
 * window's auxiliary tab host.
 */
using System;
using IcarusControls.WPF;
using System.Windows.Controls;
using VirtualAutopilotInterface;

namespace FlightMonitor
{
    public class VasStatesManagment
    {
        #region Attributes
        ExchangeArea area;
        VasScreen vasStateControl;
        VasWindows vasWindows;
        #endregion

        #region Constructor
        public VasStatesManagment()
        {
            area = ExchangeArea.GetInstance();
            vasStateControl = new VasScreen();
            vasWindows = new VasWindows();
            vasStateControl.ChangeCurrentVasState += new EventHandler(OnVasStateClick);
            area.ChangeVasState += new EventHandler(OnVasStateChange);
            SubscriveVariables();
            TabItem tabItem = new TabItem();
            
            tabItem.Background = null; ;
            tabItem.Header = "Vas States";

            // Any other mode adds no tab, leaving the screen reachable only through
            // VasStateControl.
            if (area.AppMode == 1)
            {
                vasWindows.vbVasStateScreen.Child = VasStateControl;
                tabItem.Content = vasWindows;
                area.SecondaryWindows.MainTabHost.Items.Insert(0, tabItem);

            }
            else if (area.AppMode == 2)
            {
                Viewbox hostViewBox = new Viewbox();
                hostViewBox.Stretch = System.Windows.Media.Stretch.Uniform;
                hostViewBox.Child = VasStateControl;
                tabItem.Content = hostViewBox;

                area.MainWindows.AuxTabHost.Items.Add(tabItem);

                
            }
            else if (area.AppMode == 3)
            {
                vasWindows.vbVasStateScreen.Child = VasStateControl;
                tabItem.Content = vasWindows;
                area.SecondaryWindows.MainTabHost.Items.Insert(0, tabItem);
            }

    
        }
        #endregion


        #region Variables Methods
        public void OnVasStateChange(object sender, EventArgs e)
        {
            vasStateControl.OnVasStateChange(sender, e);
        }
        #endregion

        #region Controls Methods
        public void OnVasStateClick(object sender, EventArgs e)
        {
             // The cast requires the screen to raise this event with VasStateArgs, and the
             // selected state is sent with a newly constructed StateParameters.
             area.PublishVariable(
                 VariableList.ChangeVasState,
                 new VasStates(((VasStateArgs)e).vasState,
                     new StateParameters()));
        }
        #endregion

        #region Properties
        public VasScreen VasStateControl
        {
            get { return vasStateControl; }
            set { vasStateControl = value; }
        }
        #endregion

        #region IMonitor Controls Methods
        public void SubscriveVariables()
        {
            area.SubscriveVariable(VariableList.vasstate);
        }

        # endregion
    }
}
