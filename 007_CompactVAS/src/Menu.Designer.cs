namespace CompactVAS
{
    partial class Menu {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.PLAY = new System.Windows.Forms.Button();
            this.PLAYRECORD = new System.Windows.Forms.Button();
            this.REPLAY = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.ok = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // PLAY
            // 
            this.PLAY.Location = new System.Drawing.Point(19, 52);
            this.PLAY.Name = "PLAY";
            this.PLAY.Size = new System.Drawing.Size(75, 54);
            this.PLAY.TabIndex = 0;
            this.PLAY.Text = "PLAY";
            this.PLAY.UseVisualStyleBackColor = true;
            this.PLAY.Click += new System.EventHandler(this.PLAY_Click);
            // 
            // PLAYRECORD
            // 
            this.PLAYRECORD.Location = new System.Drawing.Point(100, 52);
            this.PLAYRECORD.Name = "PLAYRECORD";
            this.PLAYRECORD.Size = new System.Drawing.Size(75, 54);
            this.PLAYRECORD.TabIndex = 1;
            this.PLAYRECORD.Text = "PLAY & RECORD";
            this.PLAYRECORD.UseVisualStyleBackColor = true;
            this.PLAYRECORD.Click += new System.EventHandler(this.button2_Click);
            // 
            // REPLAY
            // 
            this.REPLAY.Location = new System.Drawing.Point(186, 52);
            this.REPLAY.Name = "REPLAY";
            this.REPLAY.Size = new System.Drawing.Size(75, 54);
            this.REPLAY.TabIndex = 2;
            this.REPLAY.Text = "REPLAY";
            this.REPLAY.UseVisualStyleBackColor = true;
            this.REPLAY.Click += new System.EventHandler(this.REPLAY_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(97, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Select VAS mode";
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(19, 131);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(242, 20);
            this.textBox1.TabIndex = 4;
            // 
            // ok
            // 
            this.ok.Enabled = false;
            this.ok.Location = new System.Drawing.Point(186, 157);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 5;
            this.ok.Text = "OK";
            this.ok.UseVisualStyleBackColor = true;
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Path";
            // 
            // Menu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 208);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.REPLAY);
            this.Controls.Add(this.PLAYRECORD);
            this.Controls.Add(this.PLAY);
            this.Name = "Menu";
            this.Text = "VAS Menu";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button PLAY;
        private System.Windows.Forms.Button PLAYRECORD;
        private System.Windows.Forms.Button REPLAY;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button ok;
        private System.Windows.Forms.Label label2;
    }
}
