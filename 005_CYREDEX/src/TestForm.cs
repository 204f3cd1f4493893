using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Shows a prompt under a caption. Do returns 1 when the user answers OK, 0 otherwise.
    /// </summary>
    public partial class TestForm : Form
    {
        public TestForm()
        {
            InitializeComponent();
        }

        public int Do(string caption, string prompt)
        {
            Text = caption;
            labelPrompt.Text = prompt;
            return ShowDialog() == DialogResult.OK ? 1 : 0;
        }
    }
}
