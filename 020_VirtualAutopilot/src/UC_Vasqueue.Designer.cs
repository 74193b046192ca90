namespace VirtualAutopilot
{
    partial class UC_Vasqueue
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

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
            // UC_Vasqueue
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
            this.Size = new System.Drawing.Size(334, 172);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_index)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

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
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.TextBox textBox_id_leg;
        private System.Windows.Forms.TextBox textBox_id_stage;
        private System.Windows.Forms.Label I;
        private System.Windows.Forms.Label label8;
    }
}
