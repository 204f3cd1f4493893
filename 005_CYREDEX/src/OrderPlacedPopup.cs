using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Tells the user the order has been placed: the thank-you line over the order text. Do
    /// returns 1 when closed with OK, 0 otherwise.
    /// </summary>
    public partial class OrderPlacedPopup : Form
    {
        public OrderPlacedPopup()
        {
            InitializeComponent();
        }

        public int Do(string thank, string text)
        {
            labelThank.Text = thank;
            textMessage.Text = text;
            return ShowDialog() == DialogResult.OK ? 1 : 0;
        }
    }
}
