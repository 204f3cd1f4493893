using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Asks how many extra passes the router makes. Do returns the number entered, or 0 (no
    /// extra passes) when the user cancels.
    /// </summary>
    public partial class RouterExtraPasses : Form
    {
        const int MaxPasses = 99;

        public RouterExtraPasses()
        {
            InitializeComponent();
        }

        public int Do(int defaultPasses)
        {
            Passes.Text = defaultPasses.ToString();
            if (ShowDialog() != DialogResult.OK)
                return 0;
            return int.Parse(Passes.Text.Trim());
        }

        /// <summary>
        /// Closes with OK on a whole number from 0 to MaxPasses; anything else keeps the dialog
        /// open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            int n;
            DlgUtils.MsgTitle = Text;
            if (DlgUtils.Check(Passes, int.TryParse(Passes.Text.Trim(), out n) && n >= 0 && n <= MaxPasses, "Please enter a whole number of passes from 0 to " + MaxPasses))
                DialogResult = DialogResult.OK;
        }
    }
}
