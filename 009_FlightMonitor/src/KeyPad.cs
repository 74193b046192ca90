using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FlightMonitor
{
    /// <summary>
    /// On-screen keypad for touch screens: its keys type into the text box that last took focus
    /// (Currenttxt); C clears it.
    /// </summary>
    public class KeyPad : UserControl
    {
        public TextBox Currenttxt;

        public KeyPad()
        {
            UniformGrid grid = new UniformGrid { Columns = 3 };
            foreach (string key in new[] { "7", "8", "9", "4", "5", "6", "1", "2", "3", "-", "0", ".", "C" })
            {
                Button button = new Button { Content = key, MinWidth = 30, MinHeight = 30 };
                button.Click += new RoutedEventHandler(Key_Click);
                grid.Children.Add(button);
            }
            Content = grid;
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            if (Currenttxt == null) return;
            string key = (string)((Button)sender).Content;
            Currenttxt.Text = key == "C" ? string.Empty : Currenttxt.Text + key;
        }
    }
}
