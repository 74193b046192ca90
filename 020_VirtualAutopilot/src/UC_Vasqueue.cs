/*
 * WinForms control that shows a queue of waypoint slots as a row of numbered 30-pixel buttons,
 * with a detail area for the selected slot. Setting _QueueLength builds the buttons and fills
 * WpQueueData with one null per slot. It must happen before Paint_WP, Unpaint_WP, Clean_All or a
 * color change, because those index ButQueue or the panel's controls. Paint_WP stores a copy of a
 * waypoint and colors its button. Unpaint_WP empties the slot and whitens the button. Clicking a
 * button loads that slot into the text boxes. The scroll bar slides the panel when it is wider
 * than 334 pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using USAL;
using VirtualAutopilotInterface;

namespace VirtualAutopilot
{
    public partial class UC_Vasqueue : UserControl
    {
        #region Global Variables

        private bool hasAllIdInfo = true;
        /// <summary>
        /// Nothing in this class changes it, so _QueueLength takes the fixed-length branch.
        /// </summary>
        private bool hasFixedLength = true;

        #endregion

        #region Private Variables

        private Control[] ButQueue;
        private int QueueLength;
        private String QueueName;
        /// <summary>
        /// One entry per slot, holding a cloned Waypoint or null when the slot is empty. Slot i
        /// matches button i.
        /// </summary>
        private System.Collections.ArrayList WpQueueData = new System.Collections.ArrayList();
        #endregion

        #region Constructor

        public UC_Vasqueue()
        {
            InitializeComponent();
            // The designer sizes the panel at 334 wide, so the scroll bar starts disabled.
            if (panel_queue.Width > 334)
                hScrollBar1.Enabled = true;
            else
                hScrollBar1.Enabled = false;

        }

        #endregion

        private void bWp_Click(object sender, EventArgs e)
        {
            // Each button's text is its slot index. That text selects the data entry and the index
            // shown in the spin box.
            Button b = (Button)sender;
            USAL.Waypoint wp = (USAL.Waypoint)WpQueueData[Convert.ToInt32(b.Text)];
            numericUpDown_index.Value = Convert.ToInt32(b.Text);
            if (wp != null)
            {
                textBox_id_ref.Text = Convert.ToString(wp.id.id_ref);
                textBox_id_leg.Text = Convert.ToString(wp.id.id_leg);
                textBox_id_stage.Text = Convert.ToString(wp.id.id_stage);
                // Stored latitude and longitude are in radians and are shown in degrees. For
                // example, π/2 displays as 90.
                textBox_lat.Text = Convert.ToString((wp.latitude * 180) / Math.PI);
                textBox_lon.Text = Convert.ToString((wp.longitude * 180) / Math.PI);
                textBox_speed.Text = Convert.ToString(wp.speed);
                textBox_alt.Text = Convert.ToString(wp.altitude);
            }
            else
            {
                // An empty slot blanks every detail field.
                textBox_id_ref.Text = "";
                textBox_id_leg.Text = "";
                textBox_id_stage.Text = "";
                textBox_lat.Text = "";
                textBox_lon.Text = "";
                textBox_speed.Text = "";
                textBox_alt.Text = "";
            }
        }

        public int _QueueLength
        {
            get { return QueueLength; }
            set
            {
                // WpQueueData_intialize appends QueueLength nulls to whatever the list already
                // holds. The new buttons are added to the panel alongside any existing ones.
                QueueLength = value;
                WpQueueData_intialize();
                ButQueue = new Control[QueueLength];
                for (int i = 0; i < QueueLength; i++)
                {
                    ButQueue[i] = create_button(i);
                }
                panel_queue.Controls.AddRange(ButQueue);
                // 30 pixels per button plus 4 of border. With 11 slots the width is 334 and
                // scrolling stays off. With 12 it is 364 and scrolling turns on.
                panel_queue.Width = (QueueLength) * 30 + 4;
                if (panel_queue.Width > 334)
                    hScrollBar1.Enabled = true;
                else
                    hScrollBar1.Enabled = false;

                if (hasFixedLength)
                {
                    // Limits the index spin box to valid slots. For example, 20 slots give a
                    // maximum of 19.
                    numericUpDown_index.Maximum = WpQueueData.Count - 1;
                }
                else
                {
                    numericUpDown_index.Maximum = 0;
                }

                numericUpDown_index.Minimum = 0;
                numericUpDown_index.Value = 0;
            }
        }

        

        public String _QueueName
        {
            get { return QueueName; }
            set 
            { 
                QueueName = value;
                label_name.Text = QueueName;
            }
        }


        #region Methods

        private Button create_button(int index)
        {
            Button button = new Button();
            button.Height = 30;
            button.Width = 30;
            // Buttons sit side by side 30 pixels apart, so index 3 starts at x = 91.
            button.Location = new Point(1 + 30 * index, 1);
            button.BackColor = System.Drawing.Color.White;
            button.FlatStyle = FlatStyle.Flat;
            button.Click += new EventHandler(bWp_Click);
            button.Text = Convert.ToString(index);
            return button;
        }

        /// <summary>
        /// The waypoint is stored before its button is recolored. The button turns BlueViolet when
        /// both id_leg and id_stage equal "", and Violet otherwise. The colour chosen through
        /// button_color is not used here.
        /// </summary>
        public void Paint_WP(Waypoint waypoint, int index)
        {
            Color color = new Color();
            WpQueueData_AddWP(waypoint, index);
            if (waypoint.id.id_leg == "" && waypoint.id.id_stage == "")
            {
                color = Color.BlueViolet;
            }
            else
                color = Color.Violet;
            // Re-adding the whole ButQueue array keeps panel control i equal to button i.
            // Unpaint_WP depends on this by indexing panel_queue.Controls directly.
            panel_queue.Controls.Clear();
            ButQueue[index].BackColor = color;
            panel_queue.Controls.AddRange(ButQueue);
            // Width is taken from the panel's control count, which after the re-add is the number
            // of buttons.
            panel_queue.Width = (panel_queue.Controls.Count) * 30 + 4;
            if (panel_queue.Width > 334)
                hScrollBar1.Enabled = true;
            else
                hScrollBar1.Enabled = false;

            // Each paint resets the selection to slot 0 without refreshing the detail fields.
            numericUpDown_index.Maximum = WpQueueData.Count - 1;
            numericUpDown_index.Minimum = 0;
            numericUpDown_index.Value = 0;
        }

        public void Clean_All()
        {
            // Refills WpQueueData with QueueLength nulls, so the loop below whitens one button per
            // slot.
            WpQueueData_ClearAll();
            panel_queue.Controls.Clear();
            for (int i = 0; i < WpQueueData.Count; i++)
            {
                ButQueue[i].BackColor = Color.White;
                
            }
            panel_queue.Controls.AddRange(ButQueue);
        }

        #region Queue's Supporters

        private void WpQueueData_intialize()
        {
            for (int i = 0; i < QueueLength; i++)
            {
                WpQueueData.Add(null);
            }
        }

        /// <summary>
        /// Builds a new Waypoint and copies the five fields into it. Later reassignment of fields
        /// on the caller's waypoint therefore does not change the stored entry.
        /// </summary>
        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            outwp = new Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
        }

        private void WpQueueData_AddWP(Waypoint waypoint, int index)
        {
            Waypoint wp = new Waypoint();
            CloneWP(waypoint, out wp);
            WpQueueData[index] = wp;
        }

        /// <summary>
        /// Ignores an empty list and any index at or beyond Count instead of throwing.
        /// </summary>
        private void DeleteAt(int index)
        {
            if (WpQueueData.Count != 0)
            {
                if (index < WpQueueData.Count)
                {
                    WpQueueData[index] = null;
                }
            }
        }

        /// <summary>
        /// No bounds check: an index outside the list throws ArgumentOutOfRangeException from the
        /// ArrayList indexer.
        /// </summary>
        private void WpQueueData_DeleteWP(int index)
        {
            WpQueueData[index] = null;
        }

        private void WpQueueData_ClearAll()
        {
            WpQueueData.Clear();
            WpQueueData_intialize();
        }
        #endregion

        public void Unpaint_WP(int index)
        {
            WpQueueData_DeleteWP(index);
            // Assumes panel control index equals slot index, which Paint_WP and Clean_All keep by
            // re-adding ButQueue in order.
            Button b = (Button)panel_queue.Controls[index];
            b.BackColor = Color.White;
        }

        #endregion

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // Maps the scroll value (0 to 1000) to a left shift of the panel's overflow, using
            // integer arithmetic. For example, a width of 364 at value 500 shifts by -(30 × 500 /
            // 1000) = -15.
            panel_queue.Location = new Point(-(panel_queue.Width - 334) * hScrollBar1.Value / 1000, panel_queue.Location.Y);
        }

        public Color _WaypointColor
        {
            get { return color;  }
            set { color = value;
            button_color.BackColor = color;
            }
        }
        /// <summary>
        /// Colour shown on button_color and applied by buttonColor_Click to every painted button.
        /// </summary>
        Color color;
        private void buttonColor_Click(object sender, EventArgs e)
        {
            colorDialog1.Color = color;
            colorDialog1.ShowDialog();
            // White is refused because it marks empty slots. The dialog result is not checked: on
            // cancel the dialog keeps the current color set above, so painted buttons take that
            // color.
            if (colorDialog1.Color != Color.White)
            {
                color = colorDialog1.Color;
                button_color.BackColor = color;
                // Any button that is not white counts as painted and takes the new color.
                foreach (Control cont in ButQueue)
                    if (cont.BackColor != Color.White)
                        cont.BackColor = color;

            }
        }
    }
}
