namespace FlightPlan.Optimizer.GUI
{
    partial class WfsSelectForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._btLoadEFFISHotspotsForm = new System.Windows.Forms.Button();
            this._btLoadEFFISFiresForm = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btLoadEFFISHotspotsForm
            // 
            this._btLoadEFFISHotspotsForm.Location = new System.Drawing.Point(124, 37);
            this._btLoadEFFISHotspotsForm.Name = "_btLoadEFFISHotspotsForm";
            this._btLoadEFFISHotspotsForm.Size = new System.Drawing.Size(148, 23);
            this._btLoadEFFISHotspotsForm.TabIndex = 0;
            this._btLoadEFFISHotspotsForm.Text = "EFFIS:Hotspots";
            this._btLoadEFFISHotspotsForm.UseVisualStyleBackColor = true;
            this._btLoadEFFISHotspotsForm.Click += new System.EventHandler(this._btLoadEFFISHotspotsForm_Click);
            // 
            // _btLoadEFFISFiresForm
            // 
            this._btLoadEFFISFiresForm.Location = new System.Drawing.Point(124, 67);
            this._btLoadEFFISFiresForm.Name = "_btLoadEFFISFiresForm";
            this._btLoadEFFISFiresForm.Size = new System.Drawing.Size(148, 23);
            this._btLoadEFFISFiresForm.TabIndex = 1;
            this._btLoadEFFISFiresForm.Text = "EFFIS:Fires";
            this._btLoadEFFISFiresForm.UseVisualStyleBackColor = true;
            this._btLoadEFFISFiresForm.Click += new System.EventHandler(this._btLoadEFFISFiresForm_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._btLoadEFFISHotspotsForm);
            this.groupBox1.Controls.Add(this._btLoadEFFISFiresForm);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(280, 99);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Available Forms";
            // 
            // WfsSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 99);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "WfsSelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FlightPlan Optimizer";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _btLoadEFFISHotspotsForm;
        private System.Windows.Forms.Button _btLoadEFFISFiresForm;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
