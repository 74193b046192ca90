/*
 * Shows a small fixed-size window whose two buttons each open a separate data form.
 */
namespace FlightPlan.Optimizer.GUI
{
    using System;
    using System.Windows.Forms;

    public partial class WfsSelectForm : Form
    {
        public WfsSelectForm()
        {
            InitializeComponent();
        }

        // Buttons
        private void _btLoadEFFISHotspotsForm_Click(object sender, EventArgs e)
        {
            // Show is modeless, so each click opens another independent window and this form stays
            // usable.
            WfsHotspotsForm form = new WfsHotspotsForm();
            form.Show();
        }

        private void _btLoadEFFISFiresForm_Click(object sender, EventArgs e)
        {
            WfsFiresForm form = new WfsFiresForm();
            form.Show();
        }
    }
}
