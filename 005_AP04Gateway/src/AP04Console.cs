using System.Windows.Forms;

namespace AP04_Gateway
{
    /// <summary>
    /// The gateway's console window. It holds no controls yet; GlobalArea creates it and
    /// run.OpenConsoleAP04 shows it.
    /// </summary>
    public class AP04Console : Form
    {
        public AP04Console()
        {
            this.Text = "AP04 Console";
        }
    }
}
