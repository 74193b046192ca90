/*
 * A user control that shows a waypoint queue as a row of numbered 30-pixel buttons, backed by
 * WpQueueData, which holds copies of the waypoints. In fixed-length mode the list is filled in
 * advance with null slots, a waypoint's id_ref picks its slot, and painting only recolours that
 * slot's button. In variable mode the list grows and shrinks, and the buttons are rebuilt to
 * match. Clicking a button shows that entry's fields. _HasFixedLength must be set before
 * _QueueLength, because the _QueueLength setter builds the slots for whichever mode is current.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using USAL;
using System.Collections.Generic;

namespace VirtualAutopilot
{
	public class UC_GenericQueue : System.Windows.Forms.UserControl
	{
		#region EVENT HANDLERS METHODS

		/// <summary>
		/// The button's text is its index into WpQueueData. A null entry is an empty fixed-length
		/// slot, and it blanks the detail boxes.
		/// </summary>
		private void bWp_Click(object sender, EventArgs e)
		{
			Button bWp = (Button)sender;
            Waypoint wmi = (Waypoint)WpQueueData[Convert.ToInt32(bWp.Text)];
            numericUpDown_index.Value = Convert.ToInt32(bWp.Text);
            if (wmi != null)
            {
                if (hasFixedLength)
                {
                    textBox_id_ref.Text = Convert.ToString(wmi.id.id_ref);
                }
                else
                {
                    textBox_id_ref.Text = Convert.ToString(wmi.id.id_ref);
                }
                textBox_id_leg.Text = Convert.ToString(wmi.id.id_leg);
                textBox_id_stage.Text = Convert.ToString(wmi.id.id_stage);
                // Latitude and longitude are stored in radians and shown in degrees.
                textBox_lat.Text = (wmi.latitude * 180 / Math.PI).ToString();
                textBox_lon.Text = (wmi.longitude * 180 / Math.PI).ToString();
                textBox_speed.Text = wmi.speed.ToString();
                textBox_alt.Text = wmi.altitude.ToString();
            }
            else
            {
                textBox_id_ref.Text = "";
                textBox_lat.Text = "";
                textBox_lon.Text = "";
                textBox_speed.Text = "";
                textBox_alt.Text = "";
            }

		}

		/// <summary>
		/// Buttons are laid out left to right, 30 pixels apart; for example, index 3 sits at x =
		/// 91. The text holds the index, and bWp_Click reads it back.
		/// </summary>
		private Button create_button(int index)
		{
			Button but = new Button();
			but.Height = 30; but.Width = 30; but.Location = new Point(1 + 30 * index, 1);
			but.BackColor = Color.White;
			but.FlatStyle = FlatStyle.Flat;
			but.Click += new System.EventHandler(this.bWp_Click);
			but.Text = index.ToString();
			return but;

		}

		#endregion 
		#region PUBLIC METHODS
		/// <summary>
		/// The waypoint is stored first. In fixed mode an out-of-range id throws an exception
		/// before the panel is touched.
		/// </summary>
		public void Paint_WP(Waypoint waypoint)
		{
			WpQueueData_AddWP(waypoint);
			panel_queue.Controls.Clear();
            
			if (hasFixedLength)
			{
				// The cast keeps the low 16 bits of id_ref; for example, 0x00020005 gives slot 5.
				ushort index = (ushort)waypoint.id.id_ref;
				ButQueue[index].BackColor = color;
			
			}
			else
			{
				// Variable-length mode sizes the button array to the list, so the new
				// button's index equals the count of earlier waypoints.
				int last = WpQueueData.Count - 1;
				Control[] temporaryArray = new Control[last + 1];
				
				for (int i = 0; i < last; ++i)
				{
					temporaryArray[i] = ButQueue[i];
				}
				temporaryArray[last] = create_button(last);
				temporaryArray[last].BackColor = color;
				ButQueue  = new Control[temporaryArray.Length];
				ButQueue = temporaryArray;

			}

			panel_queue.Controls.AddRange(ButQueue);
			// Each button takes 30 pixels plus a 4-pixel margin; for example, 12 buttons give a
			// width of 364, which is more than the visible 334, so the scroll bar is enabled.
			panel_queue.Width = panel_queue.Controls.Count * 30 + 4;
			
			if (panel_queue.Width > 334) hScrollBar1.Enabled = true;
			else hScrollBar1.Enabled = false;
			numericUpDown_index.Maximum = WpQueueData.Count - 1;
			numericUpDown_index.Minimum = 0;
			numericUpDown_index.Value = 0;

		}

		/// <summary>
		/// Resets the data to the state right after _QueueLength was set. Fixed mode keeps its
		/// buttons and turns them white. Variable mode drops all of its buttons.
		/// </summary>
		public void Clean_All()
		{
			WpQueueData_ClearAll();
			this.panel_queue.Controls.Clear();
			if (!hasFixedLength || ButQueue == null) ButQueue = new Control[0];
			panel_queue.Controls.AddRange(ButQueue);

			if (hasFixedLength)
			{
				for (int i = 0; i < ButQueue.Length; i++)
				{
					ButQueue[i].BackColor = Color.White;
				}
				panel_queue.Controls.AddRange(ButQueue);
				
			}
			else
			{
				panel_queue.Width = panel_queue.Controls.Count * 30 + 4;
				panel_queue.Refresh();
			}
		}

		/// <summary>
		/// In fixed mode the slot is nulled and its button turned white;
		/// panel_queue.Controls[index] relies on the panel's controls being in ButQueue order.
		/// </summary>
		public void Unpaint_WP(id_wp wpid)
		{
			WpQueueData_DeleteWP(wpid);

			if (hasFixedLength)
			{
				int index = (ushort)wpid.id_ref;
				Button waypoint = ((Button)panel_queue.Controls[index]);
				waypoint.BackColor = Color.White;
			
			}
			else
			{
				// The buttons are rebuilt, numbered 0 to Count-1, so every entry after the removed
				// one moves down by one index.
				Control[] desplazar = new Control[WpQueueData.Count ];
                for (int i = 0; i < WpQueueData.Count; i++)
				{
					desplazar[i] = create_button(i);
					desplazar[i].BackColor = color;
				}
                ButQueue = desplazar;
                panel_queue.Controls.Clear();
                panel_queue.Controls.AddRange(ButQueue);
                panel_queue.Width = panel_queue.Controls.Count * 30 + 4;
                if (panel_queue.Width > 334) hScrollBar1.Enabled = true;
                else hScrollBar1.Enabled = false;
                numericUpDown_index.Maximum = WpQueueData.Count - 1;
			} 

		}
		#endregion

        private bool hasAllIdInfo = false;
		public bool _HasAllIdInfo
		{
			get
			{
				return hasAllIdInfo;
			}
			set
			{
				hasAllIdInfo = value;
				if (hasAllIdInfo)
				{
					// At a height of 172 the id_leg/id_stage row, at y 149, is visible; at 145 it
					// is cut off.
					this.Height = 172;
				}
				else
				{
					this.Height = 145;
				}
			}

		}
		private bool hasFixedLength = false;
		public bool _HasFixedLength
		{
			get
			{
				return hasFixedLength;
			}
			set
			{
				hasFixedLength = value;
			}

		}

		// Maximum number of waypoints allowed in a queue
		private int QueueLength;
		public int _QueueLength
		{
			get
			{
				return QueueLength;
			}
			set
			{

				// Rebuilds the data and buttons from scratch. The panel is not cleared first, so
				// calling this setter again adds more buttons to it.
				QueueLength = value;
				WpQueueData_intialize(QueueLength);
				ButQueue = new Control[QueueLength];
				for (int i = 0; i < QueueLength; i++)
				{
					ButQueue[i] = create_button(i);
				}

				panel_queue.Controls.AddRange(ButQueue);
				panel_queue.Width = QueueLength * 30 + 4;
				if (panel_queue.Width > 334) hScrollBar1.Enabled = true;
				else hScrollBar1.Enabled = false;
				if (hasFixedLength)
				{
					numericUpDown_index.Maximum = WpQueueData.Count - 1;
				}
				else
				{
					// In variable mode the list starts empty, so only index 0 can be selected.
					numericUpDown_index.Maximum = 0;
				}
				numericUpDown_index.Minimum = 0;
				numericUpDown_index.Value = 0;
	
			}
		}
		private string QueueName;
		public string _QueueName
		{
			get
			{
				return QueueName;
			}
			set
			{
				QueueName = value;
				this.label_name.Text = QueueName;
			}
		}
		private System.Drawing.Color color;
		public System.Drawing.Color _WaypointColor
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
                this.button_color.BackColor = this.color;
			}
		}

		#region UAQs

		/// <summary>
		/// The buttons shown in panel_queue; the button at position i shows the text i.
		/// </summary>
		Control[] ButQueue;

		/// <summary>
		/// In fixed mode the list is filled with length null entries, so Count equals the queue
		/// length and id_ref can index it directly.
		/// </summary>
		private void WpQueueData_intialize(int length)
		{
			
			if (hasFixedLength)
			{
				WpQueueData.Clear();
				for (int i = 0; i < length; i++)
				{
					WpQueueData.Add(null);
				}
			}
			else
			{
				WpQueueData.Clear();
			}
		}

		/// <summary>
		/// The copy is stored, so later changes to the caller's object's fields do not reach the
		/// queue.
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

		private void WpQueueData_AddWP(Waypoint waypoint)
		{
			
			if (hasFixedLength)
			{
				Waypoint waypointAdd = new Waypoint();
				CloneWP(waypoint, out waypointAdd); 
				ushort index = (ushort)waypoint.id.id_ref;
				if ((index >= 0) && (index < WpQueueData.Count))
				{
					// RemoveAt followed by Insert replaces the slot and keeps Count the same.
					WpQueueData.RemoveAt(index);
					WpQueueData.Insert(index, waypointAdd);
				}
				else
					throw new System.ArgumentException("Out of range!");
	
			}
			else
			{
				Waypoint waypointAdd = new Waypoint();
				CloneWP(waypoint, out waypointAdd);
				WpQueueData.Add(waypointAdd);
			}
		}

		/// <summary>
		/// A linear scan that skips empty slots and compares ids with ==. It returns the first
		/// matching index, or -1.
		/// </summary>
		int searchByID(id_wp wp_id)
		{
			bool find = false;
			int i = 0;
			while ((find != true) && (i < WpQueueData.Count))
			{
				if (WpQueueData[i] != null)
				{
					if (wp_id == ((Waypoint)WpQueueData[i]).id)
						find = true;
					else
						i++;
				}
				else
					i++;

			}

			if (find == true) return i; else return -1;
		}

		private void DeleteAt(int index)
		{
			if ((WpQueueData.Count != 0) && (index < WpQueueData.Count))
			{
				// The slot is nulled instead of removed, so the indices of all later slots stay
				// the same.
				WpQueueData[index] = null;
			}
		}

		private void WpQueueData_DeleteWP(id_wp id)
		{

			if (hasFixedLength)
			{
				// On a little-endian machine this yields the low 16 bits of id_ref, the same slot
				// that the (ushort) cast in Paint_WP picks.
				byte[] array = BitConverter.GetBytes(id.id_ref);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(array);
				}
				ushort index = BitConverter.ToUInt16(array, 0);
				DeleteAt((int)index);
	
			}
			else
			{
				int index = searchByID(id);
				// If the id is not found, searchByID returns -1, and RemoveAt(-1) throws an
				// ArgumentOutOfRangeException.
				WpQueueData.RemoveAt((int)index);
			} 

		}

		private void WpQueueData_ClearAll()
		{
			WpQueueData_intialize(QueueLength);
		}
		#endregion

		#region Utilities

		/// <summary>
		/// On a little-endian machine the two helpers below split a 32-bit id_ref into its low half
		/// (offset 0) and high half (offset 2); for example, 0x00020005 gives index 5 and id 2.
		/// </summary>
		ushort id_ref_to_index(UInt32 id_ref)
		{
			byte[] array = BitConverter.GetBytes(id_ref);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(array);
			}
			return BitConverter.ToUInt16(array, 0);
		}

		ushort id_ref_to_id(UInt32 id_ref)
		{
			byte[] array = BitConverter.GetBytes(id_ref);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(array);
			}
			return BitConverter.ToUInt16(array, 2);
		}

		#endregion

		public UC_GenericQueue()
		{
			InitializeComponent();
			// Applies the same 334-pixel overflow rule as the paint methods to the panel's
			// designer size.
			if (panel_queue.Width > 334) hScrollBar1.Enabled = true;
			else hScrollBar1.Enabled = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.button_color = new System.Windows.Forms.Button();
            this.label_name = new System.Windows.Forms.Label();
            this.panel_queue = new System.Windows.Forms.Panel();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.numericUpDown_index = new System.Windows.Forms.NumericUpDown();
            this.textBox_id_ref = new System.Windows.Forms.TextBox();
            this.textBox_lon = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_alt = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_speed = new System.Windows.Forms.TextBox();
            this.textBox_lat = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.textBox_id_leg = new System.Windows.Forms.TextBox();
            this.textBox_id_stage = new System.Windows.Forms.TextBox();
            this.I = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_index)).BeginInit();
            this.SuspendLayout();
            // 
            // button_color
            // 
            this.button_color.BackColor = System.Drawing.Color.Blue;
            this.button_color.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_color.Location = new System.Drawing.Point(311, 1);
            this.button_color.Name = "button_color";
            this.button_color.Size = new System.Drawing.Size(20, 20);
            this.button_color.TabIndex = 155;
            this.button_color.UseVisualStyleBackColor = false;
            this.button_color.Click += new System.EventHandler(this.buttonColor_Click);
            // 
            // label_name
            // 
            this.label_name.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_name.Location = new System.Drawing.Point(-1, 1);
            this.label_name.Name = "label_name";
            this.label_name.Size = new System.Drawing.Size(336, 25);
            this.label_name.TabIndex = 154;
            this.label_name.Text = "Queue Name";
            this.label_name.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel_queue
            // 
            this.panel_queue.BackColor = System.Drawing.Color.White;
            this.panel_queue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_queue.Location = new System.Drawing.Point(0, 29);
            this.panel_queue.Name = "panel_queue";
            this.panel_queue.Size = new System.Drawing.Size(334, 34);
            this.panel_queue.TabIndex = 153;
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.LargeChange = 1;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 66);
            this.hScrollBar1.Maximum = 1000;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(334, 19);
            this.hScrollBar1.TabIndex = 152;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // numericUpDown_index
            // 
            this.numericUpDown_index.Location = new System.Drawing.Point(51, 99);
            this.numericUpDown_index.Maximum = new decimal(new int[] {
            19,
            0,
            0,
            0});
            this.numericUpDown_index.Name = "numericUpDown_index";
            this.numericUpDown_index.Size = new System.Drawing.Size(40, 20);
            this.numericUpDown_index.TabIndex = 151;
            // 
            // textBox_id_ref
            // 
            this.textBox_id_ref.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_id_ref.Location = new System.Drawing.Point(51, 123);
            this.textBox_id_ref.Name = "textBox_id_ref";
            this.textBox_id_ref.Size = new System.Drawing.Size(40, 20);
            this.textBox_id_ref.TabIndex = 146;
            this.textBox_id_ref.Text = "0";
            // 
            // textBox_lon
            // 
            this.textBox_lon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_lon.Location = new System.Drawing.Point(131, 123);
            this.textBox_lon.Name = "textBox_lon";
            this.textBox_lon.Size = new System.Drawing.Size(80, 20);
            this.textBox_lon.TabIndex = 147;
            this.textBox_lon.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(224, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(19, 13);
            this.label3.TabIndex = 141;
            this.label3.Text = "Alt";
            // 
            // textBox_alt
            // 
            this.textBox_alt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_alt.Location = new System.Drawing.Point(250, 99);
            this.textBox_alt.Name = "textBox_alt";
            this.textBox_alt.Size = new System.Drawing.Size(70, 20);
            this.textBox_alt.TabIndex = 145;
            this.textBox_alt.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(105, 103);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(22, 13);
            this.label4.TabIndex = 142;
            this.label4.Text = "Lat";
            // 
            // textBox_speed
            // 
            this.textBox_speed.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_speed.Location = new System.Drawing.Point(250, 123);
            this.textBox_speed.Name = "textBox_speed";
            this.textBox_speed.Size = new System.Drawing.Size(70, 20);
            this.textBox_speed.TabIndex = 148;
            this.textBox_speed.Text = "0";
            // 
            // textBox_lat
            // 
            this.textBox_lat.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_lat.Location = new System.Drawing.Point(131, 99);
            this.textBox_lat.Name = "textBox_lat";
            this.textBox_lat.Size = new System.Drawing.Size(80, 20);
            this.textBox_lat.TabIndex = 144;
            this.textBox_lat.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 103);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 140;
            this.label1.Text = "Index";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 125);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 150;
            this.label2.Text = "Id_ref";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(224, 127);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(26, 13);
            this.label6.TabIndex = 149;
            this.label6.Text = "Spe";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(105, 127);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(25, 13);
            this.label5.TabIndex = 143;
            this.label5.Text = "Lon";
            // 
            // textBox_id_leg
            // 
            this.textBox_id_leg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_id_leg.Location = new System.Drawing.Point(51, 149);
            this.textBox_id_leg.Name = "textBox_id_leg";
            this.textBox_id_leg.Size = new System.Drawing.Size(40, 20);
            this.textBox_id_leg.TabIndex = 156;
            this.textBox_id_leg.Text = "0";
            // 
            // textBox_id_stage
            // 
            this.textBox_id_stage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox_id_stage.Location = new System.Drawing.Point(149, 149);
            this.textBox_id_stage.Name = "textBox_id_stage";
            this.textBox_id_stage.Size = new System.Drawing.Size(40, 20);
            this.textBox_id_stage.TabIndex = 157;
            this.textBox_id_stage.Text = "0";
            // 
            // I
            // 
            this.I.AutoSize = true;
            this.I.Location = new System.Drawing.Point(12, 151);
            this.I.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.I.Name = "I";
            this.I.Size = new System.Drawing.Size(36, 13);
            this.I.TabIndex = 158;
            this.I.Text = "Id_leg";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(96, 151);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(48, 13);
            this.label8.TabIndex = 159;
            this.label8.Text = "Id_stage";
            // 
            // UC_Queue2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.PowderBlue;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label8);
            this.Controls.Add(this.I);
            this.Controls.Add(this.textBox_id_stage);
            this.Controls.Add(this.textBox_id_leg);
            this.Controls.Add(this.button_color);
            this.Controls.Add(this.label_name);
            this.Controls.Add(this.panel_queue);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.numericUpDown_index);
            this.Controls.Add(this.textBox_id_ref);
            this.Controls.Add(this.textBox_lon);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_alt);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_speed);
            this.Controls.Add(this.textBox_lat);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Name = "UC_Queue2";
            this.Size = new System.Drawing.Size(334, 145);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_index)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private System.Windows.Forms.Button button_color;
		private System.Windows.Forms.Label label_name;
		private System.Windows.Forms.Panel panel_queue;
		private System.Windows.Forms.HScrollBar hScrollBar1;
		private System.Windows.Forms.NumericUpDown numericUpDown_index;
		private System.Windows.Forms.TextBox textBox_id_ref;
		private System.Windows.Forms.TextBox textBox_lon;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox_alt;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox_speed;
		private System.Windows.Forms.TextBox textBox_lat;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		#endregion

		private System.Windows.Forms.ColorDialog colorDialog1;

		private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			// Maps the scroll value (0 to 1000) to the hidden width, using integer arithmetic; for
			// example, a width of 634 with a value of 500 shifts the panel to x = -150.
			panel_queue.Location = new Point(-(panel_queue.Width - 334) * hScrollBar1.Value / 1000, panel_queue.Location.Y);
		}
		private void buttonColor_Click(object sender, EventArgs e)
		{
			colorDialog1.Color = color;
			colorDialog1.ShowDialog();

			// White marks empty slots, so it is refused as a queue colour. Only buttons that are
			// not white, which are the painted ones, take the new colour.
			if (colorDialog1.Color != Color.White)
			{
				color = colorDialog1.Color;
				button_color.BackColor = color;
				foreach (Control bot in ButQueue)
				{
					if (bot.BackColor != Color.White)
						bot.BackColor = color;
                    
				}
			}
		}

		/// <summary>
		/// Holds the queued waypoint copies. In fixed mode there is one entry per button, with null
		/// for an empty slot.
		/// </summary>
		private ArrayList WpQueueData = new ArrayList();

		private System.Windows.Forms.TextBox textBox_id_leg;
		private System.Windows.Forms.TextBox textBox_id_stage;
		private System.Windows.Forms.Label I;
		private System.Windows.Forms.Label label8;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	}
}
