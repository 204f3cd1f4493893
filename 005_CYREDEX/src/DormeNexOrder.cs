using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Last look at a DormeNex order before it is uploaded: shows the PO number and the price of
    /// the order parameters and lets the user edit the comments and panel notes sent with it.
    /// </summary>
    public partial class DormeNexOrder : Form
    {
        public DormeNexOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// False when the user cancels; on OK the edited comments and panel notes are written back.
        /// </summary>
        public static bool Go(dynamic Params, ref string comments, ref string panelnotes)
        {
            using (DormeNexOrder dlg = new DormeNexOrder())
            {
                dlg.labelPONumber.Text = "PO number: " + (string)Params["ponumber"];
                dlg.labelPrice.Text = "Price: $" + string.Format("{0:0.00}", Convert.ToDouble(Params["price"]));
                dlg.Comments.Text = comments;
                dlg.PanelNotes.Text = panelnotes;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                comments = dlg.Comments.Text;
                panelnotes = dlg.PanelNotes.Text;
                return true;
            }
        }
    }
}
