/*
 * Mode menu shown before the service runs. Each mode button disables all three buttons, stores
 * mode 1, 2 or 3 in GlobalArea and enables OK; modes 2 and 3 also enable the path box. OK ends the
 * message loop with Application.Exit, so the caller's Application.Run returns and its switch runs
 * the chosen mode.
 */
using System;
using System.Windows.Forms;

namespace CompactVAS
{
    public partial class Menu : Form
    {
        public Menu()
        {
            InitializeComponent();
        }

        private void PLAY_Click(object sender, EventArgs e)
        {
            PLAY.Enabled = false;
            PLAYRECORD.Enabled = false;
            REPLAY.Enabled = false;
            GlobalArea.getInstance().VASoperationalMode = 1;
            ok.Enabled = true;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            PLAY.Enabled = false;
            PLAYRECORD.Enabled = false;
            REPLAY.Enabled = false;
            GlobalArea.getInstance().VASoperationalMode = 2;
            textBox1.Enabled = true;
            ok.Enabled = true;
        }

        private void REPLAY_Click(object sender, EventArgs e)
        {
            PLAY.Enabled = false;
            PLAYRECORD.Enabled = false;
            REPLAY.Enabled = false;
            GlobalArea.getInstance().VASoperationalMode = 3;
            textBox1.Enabled = true;
            // Pre-fills a default recording name for replay.
            textBox1.Text = "vuelobueno";
            ok.Enabled = true;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            switch (GlobalArea.getInstance().VASoperationalMode)
            {
                case 1:

                    Application.Exit();
                    break;
                case 2:
                    // An empty path leaves the menu open. Otherwise .txt is appended and
                    // StreamWriter creates or overwrites that file in the working directory.
                    if (textBox1.Text == "");
                    else
                    {
                        GlobalArea.getInstance().telemetrywriter = new System.IO.StreamWriter(textBox1.Text + ".txt");
                  


                        Application.Exit();
                    }
                    break;

                case 3:

                    if (textBox1.Text == "");
                    else
                    {
                        // If the named .txt file does not exist, opening it throws and
                        // Application.Exit is not reached.
                        GlobalArea.getInstance().telemetryreader = new System.IO.StreamReader(textBox1.Text + ".txt");

                        Application.Exit();
                    }


                    break;

            }
        }
    }
}
